/*
 * Carries one Enabled flag, which reads false until a sender explicitly sets it.
 */
namespace GameEvents
{
    public class MusicState
    {
        #region Properties
        public bool Enabled;

        #endregion

    }
}
