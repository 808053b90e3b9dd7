/*
 * Controller for the login popup. On show it subscribes to the presenter's guest, store and social
 * connect buttons, and on hide it removes exactly those handlers. The protected constructor lets
 * subclasses load another view path on the top HUD camera, while the public one loads the default
 * login view through the path-only base constructor.
 */
using System;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupLoginViewController : PopupViewController
    {
        public PopupLoginViewPresenter PopupLoginView;
        /// <summary>
        /// Set to 200 only by the public constructor; the protected constructor leaves it at 0 for
        /// subclasses to assign.
        /// </summary>
        protected int _coins;

        protected PopupLoginViewController(string path) : base(path, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        /// <summary>
        /// Uses the path-only base constructor, so the camera and the flag come from that overload
        /// rather than from the values passed by the protected constructor.
        /// </summary>
        public PopupLoginViewController() : base(UIPaths.KPopupLoginView)
        {
            _coins = 200;
        }

        public static PopupLoginViewController Create()
        {
            return new PopupLoginViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            PopupLoginView = (PopupLoginViewPresenter)this.PopupViewPresenter;
            PopupLoginView.ConnectGuessButtonClicked += this.OnConnectGuessButtonClicked;
            PopupLoginView.ConnectPlaystoreButtonClicked += this.OnConnectPlaystoreButtonClicked;
            PopupLoginView.ConnectFacebookButtonClicked += this.OnConnectFacebookButtonClicked;
            PopupLoginView.ConnectAppstoreButtonClicked += this.OnConnectAppstoreButtonClicked;
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            // Unsubscribing mirrors ShowView one for one, so a show after a hide does not register
            // any handler twice.
            PopupLoginView.ConnectGuessButtonClicked -= this.OnConnectGuessButtonClicked;
            PopupLoginView.ConnectPlaystoreButtonClicked -= this.OnConnectPlaystoreButtonClicked;
            PopupLoginView.ConnectFacebookButtonClicked -= this.OnConnectFacebookButtonClicked;
            PopupLoginView.ConnectAppstoreButtonClicked -= this.OnConnectAppstoreButtonClicked;
        }

        void OnConnectGuessButtonClicked(object sender, EventArgs e)
        {
        }

        void OnConnectPlaystoreButtonClicked(object sender, EventArgs e)
        {
        }

        void OnConnectFacebookButtonClicked(object sender, EventArgs e)
        {
        }

        void OnConnectAppstoreButtonClicked(object sender, EventArgs e)
        {
        }
    }
}
