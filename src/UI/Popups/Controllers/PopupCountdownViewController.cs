/*
 * Shows a countdown popup, hides it when the presenter reports that the countdown finished, and
 * then forwards that moment to subscribers of OnCountdownFinishedEvent.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupCountdownViewController : PopupViewController
    {
        private PopupCountdownViewPresenter PopupCountdownView;

        public PopupCountdownViewController () : base(UIPaths.KPopupCountdownView, GUIManager.CameraType.TopHUDCamera, true) { }

        public static PopupCountdownViewController Create()
        {
            return new PopupCountdownViewController();
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupCountdownView = (PopupCountdownViewPresenter)PopupViewPresenter;
            // Subscribing before Show ensures the finish notification is not missed.
            PopupCountdownView.CountdownFinished += OnCountdownFinished;
            PopupCountdownView.Show();
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupCountdownView.CountdownFinished -= OnCountdownFinished;
        }

        /// <summary>
        /// Raised after the popup hides, with this controller as sender and null event arguments.
        /// </summary>
        public event EventHandler OnCountdownFinishedEvent;

        public void OnCountdownFinished(object sender, EventArgs e)
        {
            HideView();
            if(OnCountdownFinishedEvent!=null)
                OnCountdownFinishedEvent(this,null);
        }
    }
}
