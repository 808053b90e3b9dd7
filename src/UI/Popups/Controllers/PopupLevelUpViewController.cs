/*
 * Shows the level-up popup and runs the claim that pays out the new level. On show it gathers the
 * food items and activity props that unlock at the player's current level, builds a localized list
 * of them for the presenter, and records their ids and the coin reward. Claiming hides the popup
 * and plays the coin particle animation; only when that finishes is the unlock, grant and coin
 * request sent to the server. On success it raises game events, shows an interstitial, syncs user
 * data and opens a free-gift popup; on failure it offers a retry that re-sends the same request.
 * The showFreeGift flag must be set before hiding, because HideView reads it to decide whether to
 * restore the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI.Popups.Models;
using UI.Popups.Presenters;
using UnityEngine;

namespace UI.Popups.Controllers
{
    public class PopupLevelUpViewController : PopupViewController
    {
        public PopupLevelUpViewPresenter PopupLevelUpView;

        /// <summary>
        /// Stays false until the claim button is pressed, so closing the popup any other way lets
        /// HideView restore the gym HUD, while a claim leaves the HUD to the claim flow.
        /// </summary>
        private bool showFreeGift;

        private PopupFreeGiftViewController GiftViewController;
        /// <summary>
        /// Both lists are filled in ShowView and sent as arrays on every claim attempt, retries
        /// included; the unlock list is also the payload of the ItemsUnlocked event.
        /// </summary>
        private List<string> itemsToUnlock = new List<string>();
        private List<string> itemsToGrant = new List<string>();
        /// <summary>
        /// Coin reward for the current level: it sets the particle count (cast to int) and is the
        /// amount sent to the server.
        /// </summary>
        private uint coins;

        public PopupLevelUpViewController() : base(UIPaths.KPopupLevelUpView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupLevelUpViewController Create()
        {
            return new PopupLevelUpViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            uint level = MonoBehaviourSingleton<PlayerManager>.Instance.Level;

            // Food lines come first as "<name> <unlocked text>", then two newlines leave a blank
            // gap before the prop lines. For example, two foods and one prop give two food lines,
            // one empty line, then one prop line.
            string itemsText = string.Empty;
            List<FoodItemDataModel> foodItems =  MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodByPlayerLevelAndLocked(level);
            for (int i = 0; i < foodItems.Count; i++)
            {
                itemsText += string.Format("{0} {1}\n",  MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$" + foodItems[i].DisplayName), MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$item.unlocked.text"));
                itemsToUnlock.Add(foodItems[i].ItemId);
            }

            itemsText += "\n";
            itemsText += "\n";

            // Each entry pairs an activity with its prop: the text shows the activity's name and
            // the prop's level, but the prop's own item id is what gets granted.
            Dictionary<ActivityDataModel, PropDataModel> props = MonoBehaviourSingleton<ActivityManager>.Instance.GetPropsByPlayerLevelAndLocked(level);

            foreach(var prop in props)
            {
                itemsText += string.Format("{0} {1} {2}\n", MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$" + prop.Key.DisplayName), prop.Value.Level, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$item.unlocked.text"));
                itemsToGrant.Add(prop.Value.ItemId);
            }

            PopupLevelUpView = (PopupLevelUpViewPresenter)this.PopupViewPresenter;
            PopupLevelUpView.ClaimButtonClicked += OnClaimButtonClicked;
            PopupLevelUpView.SetXP(MonoBehaviourSingleton<PlayerManager>.Instance.Level, MonoBehaviourSingleton<PlayerManager>.Instance.XpPercent);
            // The level is read again here; it is the same value as level above, so the reward
            // matches the listed unlocks.
            coins = MonoBehaviourSingleton<PlayerManager>.Instance.GetCoinsReward(MonoBehaviourSingleton<PlayerManager>.Instance.Level);
            PopupLevelUpView.SetButtons(itemsText, coins);
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            // The sleep tutorial check runs on every hide, claimed or not.
            MonoBehaviourSingleton<TutorialManager>.Instance.CheckAndApplySleepTutorial(false);
            if (!showFreeGift)
            {
                MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDAfterGymActivity();
            }
        }

        private void OnClaimButtonClicked(object sender, EventArgs e)
        {
            // Must be set before HideView, which reads it to decide whether to restore the HUD.
            showFreeGift = true;
            // The popup closes before the coins fly, and the server claim only starts from the
            // particle animation's completion callback.
            HideView();
            MonoBehaviourSingleton<GUIManager>.Instance.CollectParticlesFromPlayer(Resource.ResourceType.COINS, (int)coins, () => 
                {
                ClaimLevelUp();
            });
        }

        /// <summary>
        /// Retry path: it waits half a second of scaled game time and then re-sends the claim
        /// without replaying the particles. It is started as a coroutine on the GUIManager
        /// instance.
        /// </summary>
        IEnumerator ClaimLevelUpDelay()
        {
            yield return new WaitForSeconds(0.5f);
            ClaimLevelUp();
            yield return null;
        }


        /// <summary>
        /// A progress window covers the server call and is hidden in the callback whether the call
        /// succeeds or fails.
        /// </summary>
        private void ClaimLevelUp()
        {
            MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AwardItems);
            MonoBehaviourSingleton<PlayFabManager>.Instance.LevelUp(itemsToUnlock.ToArray(), itemsToGrant.ToArray(), coins, (success, errorMessage) =>
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
                    if (success)
                    {
                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ItemsUnlocked {ItemIds = itemsToUnlock});
                        // The props granted raise their activities' levels: the activities bar shows it.
                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivitiesUpdated());
                        MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("LevelUp");
                        MonoBehaviourSingleton<UserDataManager>.Instance.SyncToServer();
                        // A random level-up incentive supplies the free-gift popup's amount, type
                        // and description, and that popup is given the level-up video action.
                        IncentivesDataModel incentive = MonoBehaviourSingleton<IncentivesManager>.Instance.GetRandomIncentiveByCategory(IncentivesDataModel.EnumIncentiveType.LEVELUP);
                        GiftViewController = PopupFreeGiftViewController.Create();
                        GiftViewController.ShowView();
                        GiftViewController.ComeFromNextLevelUI();
                        GiftViewController.SetButtons(incentive.MaxAmount, incentive.EIncentiveType, PopupFreeGiftViewController.ActionType.WATCH_LEVELUP_VIDEO, incentive.DisplayDescription);
                    }
                    else
                    {
                        // HideView skipped the HUD because showFreeGift is true, so the failure
                        // branch restores it here. The retry button re-enters ClaimLevelUp through
                        // the delayed coroutine.
                        string errorText = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$levelup.networkerror.text");
                        string buttonRetryLabel = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$error.retry.text");
                        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, errorText, null, buttonRetryLabel, () =>
                            {
                                MonoBehaviourSingleton<GUIManager>.Instance.StartCoroutine(ClaimLevelUpDelay());
                            }
                        );
                        MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDAfterGymActivity();
                    }
                });
        }
    }
}
