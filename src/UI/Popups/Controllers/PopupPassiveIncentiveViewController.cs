/*
 * A free-gift popup variant that loads the passive incentive view on the top HUD camera and
 * presets the reward to 200; all showing and claiming behaviour comes from the base class.
 */
using UI.Popups.Models;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupPassiveIncentiveViewController : PopupFreeGiftViewController
    {
        public PopupPassiveIncentiveViewPresenter PopupPassiveIncentiveView;

        public PopupPassiveIncentiveViewController() : base(UIPaths.KPopupPassiveIncentiveView, GUIManager.CameraType.TopHUDCamera, true)
        {
            _rewardAmount = 200;
        }

        public static PopupPassiveIncentiveViewController Create()
        {
            return new PopupPassiveIncentiveViewController();
        }
    }
}
