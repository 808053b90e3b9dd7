/*
 * Runs the treadmill HUD. The constructor loads the view onto the HUD camera, sets up its buttons
 * and subscribes to the stop-activity event. The setter methods pass indicator, range, tutorial
 * and stop-button changes straight to the presenter. A stop click ends the activity, hides the HUD
 * and shows an interstitial ad. Uninitialize removes the subscription that the constructor added.
 */
using System;
using Core.Data.Model;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDTreadmillViewController : HUDBaseController
    {
        private HUDTreadmillViewPresenter _treadmillView;

        public HUDTreadmillViewController()
        {
            InstantiateHud(UIPaths.KHUDTreadmillView, GUIManager.CameraType.HUDCamera);
            // The cast expects the loaded HUD view to be a HUDTreadmillViewPresenter; any other
            // type throws InvalidCastException here, before any buttons or events are set up.
            _treadmillView = (HUDTreadmillViewPresenter)HudView;
            _treadmillView.InitButtons();
            RegisterEvents();
        }


        public static HUDTreadmillViewController Create()
        {
            return new HUDTreadmillViewController();
        }

        public override void Hide()
        {
            if (HudView != null)
            {
                // The view object is destroyed and HudView cleared only when the presenter's hide
                // callback runs, but the controller is unregistered from GUIManager right away.
                HudView.Hide(delegate
                {
                    GameObject.Destroy(HudView.gameObject);
                    HudView = null;
                });
                MonoBehaviourSingleton<GUIManager>.Instance.UnregisterViewController(this);
            }
        }

        private void RegisterEvents()
        {
            _treadmillView.OnStopActivityButtonClickedEvent += OnStopActivityClicked;
        }

        private void UnregisterEvents()
        {
            _treadmillView.OnStopActivityButtonClickedEvent -= OnStopActivityClicked;
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        private void OnStopActivityClicked(object sender, EventArgs args)
        {
            // Clicks are ignored unless the game is currently in the treadmill state, so stopping
            // only happens while that state is active.
            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateTreadmill>())
            {
                var stateTreadmill =
                    MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateTreadmill;
                stateTreadmill.StopActivity(false);
                Hide();
                
                MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("ActivityStopped");
            }
        }

        public void SetIndicator(float amount)
        {
            _treadmillView.SetIndicator(amount);
        }

        public void SetRangeWidth(float range)
        {
            _treadmillView.SetRangeWidth(range);
        }

        public void SetRangePosition(float amount)
        {
            _treadmillView.SetRangePosition(amount);
        }
        
        public void SetTutorial(bool active)
        {
            _treadmillView.SetTutorial(active);
        }

        public void ActiveStopButton()
        {
            _treadmillView.ActiveStopButton();
        }

        public void HideStopButton()
        {
            _treadmillView.HideStopButton();
        }

        /// <summary>
        /// Only ActivityStopButton and TreadmillMetersButton map to an element; any other type
        /// falls through to null.
        /// </summary>
        public override GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.ActivityStopButton:
                    return _treadmillView.StopActivityButton.gameObject;
                case UIButtonType.TreadmillMetersButton:
                    return _treadmillView.MeterBackground;
            }

            return null;
        }
    }
}
