/*
 * Drives the HUD bubbles, which have a stamina button and a bedroom button. The constructor loads
 * the view, creates a settings popup and hooks both clicks, and Uninitialize unhooks them. Each
 * Show variant refreshes whether a stamina refill is owned and starts listening for powerup
 * events, and each Hide variant stops listening, so HasStamina tracks consumption only while the
 * bubbles are shown. The stamina click opens the inventory popup on the refill powerup, waking the
 * player first if asleep. The bedroom click starts or ends sleep, depending on the current game
 * state.
 */
using System;

using UI.Popups.Controllers;
using UI.Presenters;


namespace UI.Controllers
{
	public class HUDBubblesViewController : HUDBaseController
	{
        #region Properties
        HUDBubblesViewPresenter _bubblesView;

        /// <summary>
        /// True only while the inventory popup reports itself active; the stamina click is ignored
        /// otherwise.
        /// </summary>
        bool BubblesActive { get { return MonoBehaviourSingleton<GUIManager>.Instance.PopupInventoryViewController.InventoryActive; } }

        PopupSettingsViewController _popupSettingsViewController { get; set; }

        #endregion


        #region Public methods
        public static HUDBubblesViewController Create()
        {
            return new HUDBubblesViewController();
        }

        /// <summary>
        /// InstantiateHud must come first, because the cast reads HudView.
        /// </summary>
        public HUDBubblesViewController():base()
        {
            InstantiateHud( UIPaths.KHUDBubblesView, GUIManager.CameraType.HUDCamera );
            _bubblesView = (HUDBubblesViewPresenter) HudView;
            _bubblesView.InitButtons();
            _popupSettingsViewController = PopupSettingsViewController.Create();
            RegisterEvents();
        }

		/// <summary>
		/// Sets the two button flags directly from the caller's values.
		/// </summary>
		public void ActiveButtons(bool stamina, bool bedroom)
		{
			_bubblesView.IsStaminaActivate = stamina;
			_bubblesView.IsBedroomActivate = bedroom;
		}

		public void PlayAnimation(bool show)
		{
			_bubblesView.PlayAnimation (show);
		}
        #endregion

        #region Private methods
        private void RegisterEvents()
        {
            _bubblesView.OnStaminaButtonClickedEvent += OnStaminaButtonClicked;

            _bubblesView.OnBedroomButtonClickedEvent += OnBedroomButtonClicked;
        }

        private void UnregisterEvents()
        {
            _bubblesView.OnStaminaButtonClickedEvent -= OnStaminaButtonClicked;
            _bubblesView.OnBedroomButtonClickedEvent -= OnBedroomButtonClicked;
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// The base Show registers and activates the view first. HasStamina is then true when at
        /// least one StaminaRefill is in the inventory, and the listeners added here are removed
        /// again in Hide.
        /// </summary>
        public override void Show()
        {
            base.Show();
            _bubblesView.HasStamina = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.StaminaRefill) > 0;
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
        }

        public override void Hide()
        {
            base.Hide();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();
            _bubblesView.HasStamina = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.StaminaRefill) > 0;
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
        }

        public override void HideWithoutTransition()
        {
            base.HideWithoutTransition();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ReadyToNextItem>(OnReadyToNextItem);
        }

        /// <summary>
        /// Recomputes HasStamina on every click and stops when no refill is owned. While the player
        /// sleeps, the rest waits for the wake-up callback. There, if no tutorial is running and
        /// the shop tutorial is unfinished, the shop tutorial is applied instead of opening the
        /// inventory popup.
        /// </summary>
        void OnStaminaButtonClicked(object sender, EventArgs args)
        {
            if (!BubblesActive) {
                return;// we block this because we were having events while model was hidden from bedroomstate, etc
            }

            _bubblesView.HasStamina = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.StaminaRefill) > 0;
            if (!_bubblesView.HasStamina) return;
            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                GameStateSleep stateSleep = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                stateSleep.PlayerWakeUp(() =>
                {
                    if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial == null && !MonoBehaviourSingleton<TutorialManager>.Instance.IsShopTutorialFinished())
                        MonoBehaviourSingleton<TutorialManager>.Instance.CheckAndApplyShopTutorial(true, "StaminaButton");
                    else
                    {
                        var staminaPowerUp = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItem(PowerupDataModel.EnumPowerupType.StaminaRefill);

                        if (staminaPowerUp != null)
                            MonoBehaviourSingleton<GUIManager>.Instance.PopupInventoryViewController.SetPowerupItem(null, staminaPowerUp);
                    }
                });
            }
            else
            {
                var staminaPowerUp = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItem(PowerupDataModel.EnumPowerupType.StaminaRefill);

                if (staminaPowerUp != null)
                    MonoBehaviourSingleton<GUIManager>.Instance.PopupInventoryViewController.SetPowerupItem(null, staminaPowerUp);
            }
        }

        /// <summary>
        /// In the bedroom state, full stamina plays the full-of-stamina reaction; otherwise the
        /// patrol resets and sleep starts. In the sleep state, the player wakes and the bubbles
        /// hide. In any other state the click does nothing.
        /// </summary>
        void OnBedroomButtonClicked(object sender, EventArgs args)
        {
			if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>())
            {
				GameStateBedroom bedroom = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateBedroom;
                if (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
                {
                    bedroom.PlayFullOfStamina();
                }
                else
                {
					MonoBehaviourSingleton<Player>.Instance.ResetPatrol();
					bedroom.StartSleepActivity();
                }
            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                GameStateSleep stateSleep = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                stateSleep.PlayerWakeUp();
                Hide();
            }
        }

        /// <summary>
        /// Runs for any consumed powerup and counts refills again, so the flag turns false once the
        /// last one is used.
        /// </summary>
        void OnPowerupConsumed( GameEvents.PowerupConsumed e )
        {
            _bubblesView.HasStamina = MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.StaminaRefill) > 0;
        }

        void OnReadyToNextItem( GameEvents.ReadyToNextItem e )
        {
        }
        #endregion

    }
}
