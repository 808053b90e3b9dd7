/*
 * Rate-us popup. The rate button raises RateUsEvent with Rated set to true, closes the popup and
 * tracks the rating in analytics. The skip button and the base exit both raise RateUsEvent with
 * Rated set to false before the base exit handling runs. Handlers attach on show and detach on
 * hide.
 */
using System;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupRateUsViewController : PopupViewController
    {
        public PopupRateUsViewPresenter PopupRateUsView;

        public PopupRateUsViewController() : base(UIPaths.KPopupRateUsView)
        {
        }

        public static PopupRateUsViewController Create()
        {
            return new PopupRateUsViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupRateUsView = (PopupRateUsViewPresenter)this.PopupViewPresenter;
            PopupRateUsView.RateUsButtonClicked += OnRateUsButtonClicked;
            // Skip reuses the exit handler, so both ways out report Rated false in the same way.
            PopupRateUsView.SkipButtonClicked += HandleExitButtonClicked;
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupRateUsView.RateUsButtonClicked -= OnRateUsButtonClicked;
            PopupRateUsView.SkipButtonClicked -= HandleExitButtonClicked;
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.RateUsEvent {Rated = false});
            // The not-rated event is raised before the base exit handling runs.
            base.HandleExitButtonClicked(sender, e);
        }

        void OnRateUsButtonClicked(object sender, EventArgs e)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.RateUsEvent {Rated = true});
            HideView();
            RateUs();
        }

        public void RateUs()
        {
            MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackRateUs();
        }
    }
}
