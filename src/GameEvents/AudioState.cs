/*
 * Carries a single Enabled flag, which is false unless a sender sets it.
 */
namespace GameEvents
{
    public class AudioState
    {
        #region Properties
        public bool Enabled;
        #endregion

    }
}
