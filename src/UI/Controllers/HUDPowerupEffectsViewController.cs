/*
 * Keeps the powerup effects HUD in step with two timed powerups. The active flags are computed
 * from PowerupItemsManager's remaining times when the panel is built, and again on every
 * PowerupTemporaryConsumed event. They are then passed to the presenter's InitButtons.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDPowerupEffectsViewController : HUDBaseController
    {
        private HUDPowerupEffectsViewPresenter _effectsView;

        public HUDPowerupEffectsViewController()
        {
            InstantiateHud(UIPaths.KHUDPowerupEffectsView, GUIManager.CameraType.HUDCamera);
            _effectsView = (HUDPowerupEffectsViewPresenter) HudView;
            // This is the controller's own InitButtons, which computes the flags, not the
            // presenter's. It needs _effectsView, which the line above sets.
            InitButtons();

            RegisterEvents();
        }

        public static HUDPowerupEffectsViewController Create()
        {
            return new HUDPowerupEffectsViewController();
        }

        private void RegisterEvents()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PowerupTemporaryConsumed>(OnPowerupTemporaryConsumed);
        }
        
        private void UnregisterEvents()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PowerupTemporaryConsumed>(OnPowerupTemporaryConsumed);
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
        }

        private void OnPowerupTemporaryConsumed(GameEvents.PowerupTemporaryConsumed e)
        {
            InitButtons();
        }

        private void InitButtons()
        {
            // An effect counts as active when its remaining time is positive or exactly -1. For
            // example, 30 and -1 are active, while 0 and -5 are not.
            bool isInfiniteFoodActive = MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain > 0 || MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeNoWeightGain == -1;
            bool isDietActive = MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss > 0 || MonoBehaviourSingleton<PowerupItemsManager>.Instance.RemainingTimeDoubleWeightLoss == -1;
            _effectsView.InitButtons(isInfiniteFoodActive, isDietActive);
        }
    }
}
