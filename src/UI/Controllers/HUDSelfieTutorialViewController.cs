/*
 * Controls the selfie tutorial HUD, which has a selfie button and a settings button. The
 * constructor loads the presenter, builds one settings popup reused by every press and subscribes
 * both button events; Uninitialize removes them. A selfie press is handed to
 * GUIManager.TakeSelfie. GetButtonElement and the show and hide methods give callers access to the
 * two buttons.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDSelfieTutorialViewController : HUDBaseController
    {
        private HUDSelfieTutorialViewPresenter _selfieTutorialView;
        
        /// <summary>
        /// GetButtonElement and the settings-button methods go through this property, so they use
        /// whichever presenter was set last.
        /// </summary>
        public HUDSelfieTutorialViewPresenter SelfieTutorialView { get { return _selfieTutorialView; } set { _selfieTutorialView = value; } }

        private PopupSettingsViewController _popupSettingsViewController { get; set; }
        
        public HUDSelfieTutorialViewController()
        {
            InstantiateHud(UIPaths.KHUDSelfieTutorialView, GUIManager.CameraType.HUDCamera);
            // InstantiateHud sets HudView, so it must run before this cast.
            _selfieTutorialView = (HUDSelfieTutorialViewPresenter) HudView;
            _selfieTutorialView.InitButtons();
            _popupSettingsViewController = PopupSettingsViewController.Create();

            RegisterEvents();
        }

        public static HUDSelfieTutorialViewController Create()
        {
            return new HUDSelfieTutorialViewController();
        }

        private void RegisterEvents()
        {
            _selfieTutorialView.OnSelfieButtonClickedEvent += OnSelfieButtonClicked;
            _selfieTutorialView.OnSettingsButtonClickedEvent += OnSettingsButtonClicked;
        }
        
        private void UnregisterEvents()
        {
            _selfieTutorialView.OnSelfieButtonClickedEvent -= OnSelfieButtonClicked;
            _selfieTutorialView.OnSettingsButtonClickedEvent -= OnSettingsButtonClicked;
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        private void OnSelfieButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<GUIManager>.Instance.TakeSelfie();
        }

        private void OnSettingsButtonClicked(object sender, EventArgs args)
        {
            _popupSettingsViewController.ShowView();
        }

        /// <summary>
        /// Unlisted button types give null, so callers must handle a missing element.
        /// </summary>
        public override GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.SelfieButton:
                {
                    return SelfieTutorialView.SelfieButton.gameObject;
                }
                
                case UIButtonType.SettingsButton:
                {
                    return SelfieTutorialView.SettingsButton.gameObject;
                }
                
                default:
                {
                    return null;
                }
            }
        }

        public void ShowSettingsButton()
        {
            // Only forwards to the presenter; the button's click event stays subscribed while it
            // is hidden.
            SelfieTutorialView.ShowSettingsButton();
        }

        public void HideSettingsButton()
        {
            SelfieTutorialView.HideSettingsButton();
        }
    }
}
