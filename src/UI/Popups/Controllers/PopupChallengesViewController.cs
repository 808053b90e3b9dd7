/*
 * Shows the challenges popup on the top HUD camera and closes it when the presenter's claim button
 * is clicked.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupChallengesViewController : PopupViewController
    {
        public PopupChallengesViewPresenter PopupChallengesView;

        public PopupChallengesViewController() : base(UIPaths.KPopupChallengesView, GUIManager.CameraType.TopHUDCamera, true) { }
        
        public static PopupChallengesViewController Create()
        {
            return new PopupChallengesViewController();
        }
        
        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupChallengesView = PopupViewPresenter as PopupChallengesViewPresenter;
            // The presenter exists only after base.ShowView. The claim handler unsubscribes itself
            // before hiding, so each show adds one subscription and one claim removes it.
            PopupChallengesView.ClaimButtonClicked += OnClaimedButtonClicked;
        }

        private void OnClaimedButtonClicked(object sender, EventArgs e)
        {
            PopupChallengesView.ClaimButtonClicked -= OnClaimedButtonClicked;
            HideView();
        }
    }
}
