/*
 * Passes taps on a selfie button and a settings button on as this presenter's own events, dropping
 * them while HasTutorialActive is true. InitButtons must be called to subscribe; a second call
 * would subscribe again and raise each event twice per tap. Both buttons follow the panel's Show
 * and Hide, and the settings button can also be toggled on its own.
 */
using System;
using UnityEngine;


namespace UI.Presenters
{
    public class HUDSelfieTutorialViewPresenter : BaseViewPresenter
    {
        // Serialized Fields
        public ButtonViewPresenter SelfieButton;
        public ButtonViewPresenter SettingsButton;

        public event EventHandler OnSelfieButtonClickedEvent;
        public event EventHandler OnSettingsButtonClickedEvent;

        // Public Methods

        public void InitButtons()
        {
            SelfieButton.ButtonClicked += OnSelfieButtonClicked;
            SettingsButton.ButtonClicked += OnSettingsButtonClicked;
        }

        private void OnSelfieButtonClicked(object sender, EventArgs args)
        {
            // Returns before forwarding while HasTutorialActive is true, so listeners never see
            // the tap.
            if (HasTutorialActive) return;

            // forward event
            if (OnSelfieButtonClickedEvent != null)
                OnSelfieButtonClickedEvent(sender, args);
        }

        private void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            if (HasTutorialActive) return;

            // forward event
            if (OnSettingsButtonClickedEvent != null)
                OnSettingsButtonClickedEvent(sender, args);
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();

            SelfieButton.ShowWithoutTransition();
            SettingsButton.ShowWithoutTransition();
        }

        public override void HideWithoutTransition()
        {
            base.HideWithoutTransition();

            SelfieButton.HideWithoutTransition();
            SettingsButton.HideWithoutTransition();
        }

        public override void Show(System.Action endAnimationCallback)
        {
            base.Show(endAnimationCallback);

            SelfieButton.Show();
            SettingsButton.Show();
        }


        public override void Hide(System.Action endAnimationCallback)
        {
            base.Hide(endAnimationCallback);

            SelfieButton.Hide();
            SettingsButton.Hide();

        }

        /// <summary>
        /// Affects only the settings button; the panel and the selfie button keep their current
        /// state.
        /// </summary>
        public void ShowSettingsButton()
        {
            SettingsButton.Show();
        }

        public void HideSettingsButton()
        {
            SettingsButton.Hide();
        }
    }
}
