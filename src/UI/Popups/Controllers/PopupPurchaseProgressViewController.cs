/*
 * Controller for the purchase progress popup. SetPurchaseType casts the loaded presenter and
 * forwards the progress type to it. It reads PopupViewPresenter on every call, because this class
 * does not override ShowView to cache it.
 */
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupPurchaseProgressViewController : PopupViewController
    {
        public PopupPurchaseProgressViewPresenter PopupPurchaseProgressView;

        public PopupPurchaseProgressViewController() : base(UIPaths.KPopupPurchaseProgressView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupPurchaseProgressViewController Create()
        {
            return new PopupPurchaseProgressViewController();
        }

        public void SetPurchaseType(GUIManager.ProgressType type)
        {
            PopupPurchaseProgressView = (PopupPurchaseProgressViewPresenter)this.PopupViewPresenter;
            PopupPurchaseProgressView.SetPurchaseType(type);
        }
    }
}
