/*
 * Drives the HUD panel that holds the achievements, social challenge and inventory buttons. The
 * constructor loads the presenter and creates the challenges popup. It then subscribes handlers to
 * the presenter's three button events and to two game-wide events, and Uninitialize removes each
 * of those subscriptions. The challenge button's badge shows the pending-claim total read from
 * ChallengeManager, refreshed whenever the panel shows, the challenges popup closes or a challenge
 * completes. The inventory button toggles the inventory and picks its tab from the current game
 * state.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Controllers
{
    public class HUDConfigSocialViewController : HUDBaseController
    {
        private HUDConfigSocialViewPresenter _configSocialView;

        private PopupChallengesViewController _popupChallengesViewController { get; set; }

        public HUDConfigSocialViewController()
        {
            // InstantiateHud must come first, because it sets HudView, which the next line casts
            // to this panel's presenter type.
            InstantiateHud(UIPaths.KHUDConfigSocialView, GUIManager.CameraType.HUDCamera);
            _configSocialView = (HUDConfigSocialViewPresenter) HudView;
            _configSocialView.InitButtons();

            // The popup controller is created once here and reused by every challenge button press
            // and by HideSocialChallengesView.
            _popupChallengesViewController = PopupChallengesViewController.Create();

            RegisterEvents();
        }

        public static HUDConfigSocialViewController Create()
        {
            return new HUDConfigSocialViewController();
        }

        private void RegisterEvents()
        {
            _configSocialView.OnAchievementsButtonClickedEvent += OnAchievementsButtonClicked;
            _configSocialView.OnSocialChallengeButtonClickedEvent += OnSocialChallengeButtonClicked;
            _configSocialView.OnInventoryButtonClickedEvent += OnInventoryButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PopupChallengesClosed>(OnPopupChallengesClosed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChallengeComplete>(OnChallengeCompleted);
        }
        
        private void UnregisterEvents()
        {
            _configSocialView.OnAchievementsButtonClickedEvent -= OnAchievementsButtonClicked;
            _configSocialView.OnSocialChallengeButtonClickedEvent -= OnSocialChallengeButtonClicked;
            _configSocialView.OnInventoryButtonClickedEvent -= OnInventoryButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PopupChallengesClosed>(OnPopupChallengesClosed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChallengeComplete>(OnChallengeCompleted);
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        public override void Show()
        {
            base.Show();
            // The badge is read again on every show, not only on the two events, so it matches the
            // count at the moment the panel appears.
            RefreshBadgeNumber();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();
        }

        public override void HideWithoutTransition()
        {
            base.HideWithoutTransition();
        }

        private void OnSocialChallengeButtonClicked(object sender, EventArgs args)
        {
            _popupChallengesViewController.ShowView();
        }

        private void OnAchievementsButtonClicked(object sender, EventArgs args)
        {
            // Opens the leaderboard view of Unity's Social API rather than an in-game screen.
            Social.ShowLeaderboardUI();
        }

        private void OnInventoryButtonClicked(object sender, EventArgs args)
        {
            // A press while the inventory is open just closes it.
            if (MonoBehaviourSingleton<GUIManager>.Instance.IsInventoryShown())
            {
                MonoBehaviourSingleton<GUIManager>.Instance.ActivateInventory(false, EInventoryState.Food);
            }
            else
            {
                // The game-states HUD is hidden before any inventory opens. It stays hidden even
                // in a state not checked below, where no inventory opens at all.
                MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(false, EGameState.Bedroom);

                // Eating and drinking opens the Food tab. Gym, bedroom and sleep instead hide the
                // activities HUD first and open the Powerups tab.
                if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateEatandDrink>())
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActivateInventory(true, EInventoryState.Food);
                }
                else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() ||
                         MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>() ||
                         MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDActivities(false);
                    MonoBehaviourSingleton<GUIManager>.Instance.ActivateInventory(true, EInventoryState.Powerups);
                }
            }
        }

        private void RefreshBadgeNumber()
        {
            // The badge is set straight from the manager's current total, so repeated calls never
            // add up.
            _configSocialView.SocialChallengeButton.SetNumber(MonoBehaviourSingleton<ChallengeManager>.Instance.TotalPendingClaims);
        }

        /// <summary>
        /// Only passes the two flags to the presenter; nothing in this controller reads them back.
        /// </summary>
        public void ActiveButtons(bool inventoryEnable, bool inventoryShown)
        {
            _configSocialView.IsInventoryEnable = inventoryEnable;
            _configSocialView.IsInventoryShown = inventoryShown;
        }

        /// <summary>
        /// Maps a button type to its GameObject for callers that need the element itself.
        /// ChallengesButton maps to the achievements button, and any other type this panel lacks
        /// gives null.
        /// </summary>
        public override GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.ChallengesButton:
                {
                    return _configSocialView.AchievementsButton.gameObject;
                }
                
                case UIButtonType.InventoryButton:
                {
                    return _configSocialView.InventoryButton.gameObject;
                }
                
                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Both game events lead to the same badge refresh, and neither handler reads the event
        /// payload.
        /// </summary>
        private void OnPopupChallengesClosed(GameEvents.PopupChallengesClosed e)
        {
            RefreshBadgeNumber();
        }

        private void OnChallengeCompleted(GameEvents.ChallengeComplete e)
        {
            RefreshBadgeNumber();
        }

        public void UpdateScoreLeaderboard(int score)
        {
        }

        /// <summary>
        /// Forwards to the popup created in the constructor and hands on the optional callback for
        /// the end of the hide animation.
        /// </summary>
        public void HideSocialChallengesView(Action endAnimationCallback = null)
        {
            _popupChallengesViewController.HideView(endAnimationCallback);
        }
    }
}
