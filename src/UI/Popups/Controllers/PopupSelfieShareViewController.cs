/*
 * Selfie share popup shown on the selfie camera with the player's weight, weight lost and days
 * played. While the player is in a gym activity, showing pauses game time and hiding restores the
 * previous time scale. It closes when a SelfieClosed game event arrives, resetting incentive
 * values first; that listener is added on show and removed on hide.
 */
using System;
using UI.Popups.Presenters;
using UnityEngine;

namespace UI.Popups.Controllers
{
    public class PopupSelfieShareViewController : PopupViewController
    {
        public PopupSelfieShareViewPresenter PopupSelfieShareView;
        /// <summary>
        /// Holds the time scale saved on show; the default of 1 is what hiding restores if the gym
        /// check was false on show but true on hide.
        /// </summary>
        private float previousTimeScale = 1.0f;

        public PopupSelfieShareViewController() : base(UIPaths.KPopupSelfieShareView, GUIManager.CameraType.UISelfieCamera, true)
        {
        }

        public static PopupSelfieShareViewController Create()
        {
            return new PopupSelfieShareViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            // HideView repeats this check instead of remembering its result, so both calls must
            // see the same gym state for the saved scale to come back.
            if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
            {
                previousTimeScale = Time.timeScale;
                Time.timeScale = 0;
            }

            base.ShowView(endAnimationCallback);
            PopupSelfieShareView = (PopupSelfieShareViewPresenter)this.PopupViewPresenter;
            PopupSelfieShareView.SetButtons(MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight, MonoBehaviourSingleton<FitnessManager>.Instance.WeightLost, MonoBehaviourSingleton<PlayerManager>.Instance.DaysPlayed);
            PopupSelfieShareView.Show();

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.SelfieClosed>(OnSelfieClosed);
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.SelfieClosed>(OnSelfieClosed);

            if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
            {
                Time.timeScale = previousTimeScale;
            }
        }

        void OnSelfieClosed(GameEvents.SelfieClosed e)
        {
            MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
            HideView();
        }
    }
}
