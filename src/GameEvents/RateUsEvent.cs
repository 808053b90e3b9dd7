/*
 * Holds one Rated flag, which stays false unless a sender sets it to true.
 */
namespace GameEvents
{
    public class RateUsEvent
    {
        #region Properties
        public bool Rated;

        #endregion

    }
}
