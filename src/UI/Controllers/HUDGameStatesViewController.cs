/*
 * Runs the HUD bar that moves the pet between gym, kitchen and bedroom, opens the shop and sells
 * bedroom upgrades. Room buttons play a click sound and switch state through ChangeGameState,
 * which builds the new state by reflection from its class name; the gym and kitchen paths wake a
 * sleeping pet first. Upgrades form a chain: the upgrade popup's unlock button checks the coin
 * price, then either buys or opens the no-coins popup, whose skip button reruns the same check.
 * The two handler fields hold the closures currently subscribed to those popup buttons so each can
 * be removed before it is replaced.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDGameStatesViewController : HUDBaseController
    {
        HUDGameStatesViewPresenter _hudView;

        /// <summary>
        /// Both popups are built once in the constructor and shared by every upgrade attempt.
        /// </summary>
        PopupNoCoinsViewController PopupNoCoinsViewController { get; set; }
        PopupUpgradePropViewController PopupUpgradePropViewController { get; set; }
        /// <summary>
        /// Holds the closure subscribed to the upgrade popup's unlock button. A field is needed
        /// because a lambda can only be unsubscribed through the same delegate instance.
        /// </summary>
        EventHandler<ButtonPresenterEventArgs> _upgradeClicked;
        /// <summary>
        /// Plays the same role for the no-coins popup's skip button, which reruns the purchase
        /// check.
        /// </summary>
        EventHandler<ButtonPresenterEventArgs> _retryUpgradeClicked;

        public HUDGameStatesViewController()
        {
            InstantiateHud(UIPaths.KHUDGameStatesView, GUIManager.CameraType.HUDCamera);
            _hudView = HudView as HUDGameStatesViewPresenter;
            _hudView.InitButtons();

            PopupNoCoinsViewController = PopupNoCoinsViewController.Create();
            PopupUpgradePropViewController = PopupUpgradePropViewController.Create(false);
            RegisterEvents();
        }

        public static HUDGameStatesViewController Create()
        {
            return new HUDGameStatesViewController();
        }

        private void RegisterEvents()
        {
            _hudView.OnGymButtonClickedEvent += OnGymButtonClicked;
            _hudView.OnKitchenButtonClickedEvent += OnKitchenButtonClicked;
            _hudView.OnShopButtonClickedEvent += OnShopButtonClicked;
            _hudView.OnBedroomButtonClickedEvent += OnBedroomButtonClicked;
            _hudView.OnBedroomUpgradeButtonClickedEvent += OnBedroomUpgradeButtonClicked;
        }

        private void UnregisterEvents()
        {
            _hudView.OnGymButtonClickedEvent -= OnGymButtonClicked;
            _hudView.OnKitchenButtonClickedEvent -= OnKitchenButtonClicked;
            _hudView.OnShopButtonClickedEvent -= OnShopButtonClicked;
            _hudView.OnBedroomButtonClickedEvent -= OnBedroomButtonClicked;
            _hudView.OnBedroomUpgradeButtonClickedEvent -= OnBedroomUpgradeButtonClicked;
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        public override void Show()
        {
            // The &= can only clear the upgrade flag, never set it. A true flag becomes false
            // while the pet sleeps, and a cleared flag stays cleared until ActivateGameState or a
            // successful purchase sets it again.
            _hudView.IsBedroomUpgradeActivate &= !MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping;
            base.Show();
        }

        public override void Hide()
        {
            // Closing the bar resets its minimized flag and hides the bubbles before the base hide
            // runs.
            _hudView.IsGameStatesMinimize = false;
            MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDBubbles(false);

            base.Hide();
        }

        private void OnGymButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1");

            // A sleeping pet must wake first, so the camera reset and the state change wait in the
            // wake-up callback. This path plays no transition reaction.
            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                var gs = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                gs.PlayerWakeUp(() =>
                {
                    MonoBehaviourSingleton<Player>.Instance.ResetCameraPosition();
                    ChangeGameState("GameStateGym");
                });
            }
            else
            {
                ChangeGameState("GameStateGym");
                LaunchTransitionAnimation();
            }
        }

        private void OnKitchenButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1");

            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                var gs = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                gs.PlayerWakeUp(() =>
                {
                    MonoBehaviourSingleton<Player>.Instance.ResetCameraPosition();

                    // After waking, if no tutorial is running and the shop tutorial is not
                    // finished, the kitchen press starts that tutorial and reshows the bar on the
                    // bedroom instead of changing state.
                    if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial == null &&
                        !MonoBehaviourSingleton<TutorialManager>.Instance.IsShopTutorialFinished())
                    {
                        MonoBehaviourSingleton<TutorialManager>.Instance.CheckAndApplyShopTutorial(true, "KitchenButton");
                        MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, EGameState.Bedroom);
                    }
                    else
                    {
                        ChangeGameState("GameStateKitchen");
                    }
                });
            }
            else
            {
                ChangeGameState("GameStateKitchen");
                LaunchTransitionAnimation();
            }
        }

        private void OnBedroomButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1");
            // In the bedroom this is the sleep button: the pet goes to bed as from the bed bubble.
            var bedroom = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateBedroom;
            // Outside the bedroom the press just moves there. Inside it, full stamina plays a
            // reaction instead of sleeping; otherwise the patrol is reset before sleep starts.
            if (bedroom == null)
            {
                ChangeGameState("GameStateBedroom");
                LaunchTransitionAnimation();
            }
            else if (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
            {
                bedroom.PlayFullOfStamina();
            }
            else
            {
                MonoBehaviourSingleton<Player>.Instance.ResetPatrol();
                bedroom.StartSleepActivity();
            }
        }
        
        private void OnShopButtonClicked(object sender, EventArgs args)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1");
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop(true, EShopState.Food);
        }

        private void OnBedroomUpgradeButtonClicked(object sender, EventArgs args)
        {
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_sleep");
            // Levels are uint, and the popup gets the data for level + 1; at level 3, for example,
            // it receives the prop data for level 4.
            uint levelActivity = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityData.ItemId);
            PropDataModel nextLevelActivity = activityData.GetPropData(levelActivity + 1);

            // Each open captures this press's activity and next-level data in the closure set up
            // below.
            PopupUpgradePropViewController.SetActivity(activityData, nextLevelActivity);
            PopupUpgradePropViewController.ShowView();
            // The handler of the last open replaces the one before, so one press starts one purchase.
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _upgradeClicked;
            _upgradeClicked = (s, e) => OnUpgradeActivityButtonClicked(activityData, nextLevelActivity);
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked += _upgradeClicked;
        }

        private void OnUpgradeActivityButtonClicked(ActivityDataModel activityData, PropDataModel nextLevelActivity)
        {
            // The unlock handler is removed first, so a second press while this purchase runs
            // starts nothing. Reopening the popup subscribes it again.
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _upgradeClicked;
            // cpl is the coin price of the next level, compared with the coins held. With cpl 150
            // and 200 coins the purchase starts; with 100 coins the no-coins popup opens, asking
            // for 150.
            uint cpl = MonoBehaviourSingleton<ActivityManager>.Instance.GetCoinsActivityCPL(activityData.ItemId, nextLevelActivity);

            if (cpl <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins)
            {
                MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
                
                nextLevelActivity.PurchaseDiscounted(cpl, "CPL Discount Purchase", delegate(bool success, string errorMessage)
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();

                    if (success)
                    {
                        uint newLevel = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityData.ItemId);
                        // The level is read again after the purchase. The upgrade button stays on
                        // only while the new level is below MaxActivityLevel, so buying the last
                        // level turns it off.
                        _hudView.IsBedroomUpgradeActivate = newLevel < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;

                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.BedBought());
                    }
                    else
                    {
                        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(
                            false,
                            MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"),
                            null,
                            null,
                            null);
                    }
                });
            }
            else
            {
                // On a shortfall the price goes to the no-coins popup, and its skip button is
                // wired to rerun this method with the same data.
                PopupNoCoinsViewController.Init(cpl);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _retryUpgradeClicked;
                _retryUpgradeClicked = (s, e) => OnUpgradeActivityButtonClicked(activityData, nextLevelActivity);
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _retryUpgradeClicked;
            }
        }

        private void InstantiateFx(Vector3 position, string fxName)
        {
            var fx = UnityEngine.Object.Instantiate(Resources.Load(fxName)) as GameObject;
            fx.transform.position = position;
        }

        private void ChangeGameState(string gameState)
        {
            // Cleanup runs before the new state is built: HUD timers are reset, the patrol is
            // cancelled and the animator activity is set to None.
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResetGameStateHUDTimes());
            MonoBehaviourSingleton<Player>.Instance.CancelPatrol();
            MonoBehaviourSingleton<Player>.Instance.animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.None);

            // set game state for the player
            Type classType = Type.GetType(gameState);
            // Type.GetType receives no assembly name, so the string must be the full name of a
            // type in this assembly that has a parameterless constructor. An unknown name gives
            // null and CreateInstance throws; a type that is not a GameState gives null through
            // the as-cast.
            var newGameState = Activator.CreateInstance(classType) as GameStateManager.GameState;
            MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(newGameState);
        }

        public void ActivateGameState(EGameState state)
        {
            // Uses the same level-versus-max check as after a purchase, so the upgrade button is
            // enabled below MaxActivityLevel before the presenter switches state.
            ActivityDataModel activityData = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_sleep");
            uint levelActivity = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityData.ItemId);

            _hudView.IsBedroomUpgradeActivate = levelActivity < MonoBehaviourSingleton<ActivityManager>.Instance.MaxActivityLevel;

            _hudView.ActivateGameState(state);
        }
        
        public EGameState CurrentGameState
        {
            get { return _hudView.CurrentState; }
        }

        public override GameObject GetButtonElement(UIButtonType type)
        {
            GameObject element = null;

            // Each listed case plays the bar animation before returning its button: false for the
            // show-hide button, true for the room and shop buttons. An unlisted type plays nothing
            // and returns null.
            switch (type)
            {
                case UIButtonType.ShowHideButton:
                {
                    _hudView.PlayAnimation(false);
                    element = _hudView.ShowHideGameStatesButton.Button.gameObject;
                    break;
                }
                
                case UIButtonType.GymButton:
                {
                    _hudView.PlayAnimation(true);
                    element = _hudView.GymButton.Button.gameObject;
                    break;
                }
                
                case UIButtonType.KitchenButton:
                {
                    _hudView.PlayAnimation(true);
                    element = _hudView.KitchenButton.Button.gameObject;
                    break;
                }
                
                case UIButtonType.SleepButton:
                {
                    _hudView.PlayAnimation(true);
                    element = _hudView.BedroomButton.Button.gameObject;
                    break;
                }

                case UIButtonType.ShopButton:
                {
                    _hudView.PlayAnimation(true);
                    element = _hudView.ShopButton.Button.gameObject;
                    break;
                }
            }

            return element;
        }

        private void LaunchTransitionAnimation()
        {
            var stamina = MonoBehaviourSingleton<StatsManager>.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);

            // The reaction plays only at a stamina value of 0.2 or more. For example, 0.25 plays
            // it and 0.15 skips it, while the state change still goes ahead.
            if(stamina >= 0.2f)
                MonoBehaviourSingleton<Player>.Instance.PlayReaction(AnimationConstants.Reaction.SceneTransition, false);
        }
    }
}
