/*
 * Shows the real-life exercise popup on the top HUD camera and lets the presenter set up its own
 * buttons. Closing it requests an interstitial tagged for this popup and then runs the base exit
 * handling.
 */
using System;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupRealLifeExerciseViewController : PopupViewController
    {
        public PopupRealLifeExerciseViewPresenter PopupRealLifeExerciseView;

        public PopupRealLifeExerciseViewController() : base(UIPaths.KPopupRealLifeExerciseView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupRealLifeExerciseViewController Create()
        {
            return new PopupRealLifeExerciseViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            PopupRealLifeExerciseView = (PopupRealLifeExerciseViewPresenter)this.PopupViewPresenter;
            PopupRealLifeExerciseView.SetButtons();
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("HealthKitClaimed");
            base.HandleExitButtonClicked(sender, e);
        }
    }
}
