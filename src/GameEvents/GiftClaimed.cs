/*
 * Class with no members, so its type is the only information it carries.
 */
namespace GameEvents
{
    public class GiftClaimed
    {
        #region Properties

        #endregion

    }
}
