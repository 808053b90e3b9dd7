/*
 * Offers a reward for an action: a selfie, a rewarded video, or opening a page link. SetButtons
 * stores the reward and action and writes them to the presenter, so it needs ShowView to have run
 * first. Accepting hides the popup, counts a gift and starts the action; skipping hides it and may
 * show an interstitial. Unless the incentive type is NONE, both paths end by reactivating the HUD
 * when ComeFromNextLevelUI was called, or else by resetting incentive values.
 */
using System;
using UnityEngine;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupFreeGiftViewController : PopupViewController
    {
        public enum ActionType { SELFIE, WATCH_GIFT_VIDEO, WATCH_LEVELUP_VIDEO, FACEBOOK_LINK }

        public PopupFreeGiftViewPresenter PopupFreeGiftView;

        protected int _rewardAmount;
        private ActionType _actionType;
        private string _description;
        private bool _comeFromNextLevelUI;
        private IncentivesDataModel.EnumIncentiveType _incentiveType;
        
        /// <summary>
        /// Lets callers choose the prefab, camera and layer behaviour; Create uses the top HUD
        /// camera with a forced layer.
        /// </summary>
        public PopupFreeGiftViewController(string path, GUIManager.CameraType cameraType, bool forceLayer) : base(path, cameraType, forceLayer) { }

        public PopupFreeGiftViewController() : base(UIPaths.KPopupFreeGiftView) { }

        public static PopupFreeGiftViewController Create()
        {
            return new PopupFreeGiftViewController(UIPaths.KPopupFreeGiftView, GUIManager.CameraType.TopHUDCamera, true);
        }

        public override void ShowView(System.Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupFreeGiftView = (PopupFreeGiftViewPresenter)PopupViewPresenter;
            PopupFreeGiftView.WatchVideoButtonClicked += OnWatchVideoButtonClicked;
            // Skip is wired to the exit handler, so skipping and closing behave the same.
            PopupFreeGiftView.SkipVideoButtonClicked += HandleExitButtonClicked;

            if (_actionType == ActionType.FACEBOOK_LINK)
                MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData("FacebookShown", true);
        }

        private void OnWatchVideoButtonClicked(object sender, EventArgs e)
        {
            HideView();

            // With no incentive type, nothing follows the hide: no gift event, no action, and no
            // HUD or incentive reset.
            if (_incentiveType == IncentivesDataModel.EnumIncentiveType.NONE)
                return;

            // A gift taken counts for the challenges on gifts.
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.IncentiveGiftUpdate() { Quantity = 1 });

            if (_actionType == ActionType.SELFIE)
            {
                MonoBehaviourSingleton<GUIManager>.Instance.TakeSelfie(_incentiveType, _rewardAmount);
            }
            else if (_actionType == ActionType.WATCH_GIFT_VIDEO || _actionType == ActionType.WATCH_LEVELUP_VIDEO)
            {
                // Both video types use the same rewarded-video call, carrying the incentive, the
                // amount and the next-level flag.
                MonoBehaviourSingleton<AdsManager>.Instance.ShowRewardedVideo(_incentiveType, _rewardAmount, false, _comeFromNextLevelUI);
            }
            else if (_actionType == ActionType.FACEBOOK_LINK)
            {
                // The page id comes from the "FacebookIncentive" settings. The reward is granted
                // right after the link is opened, with no check that the page was actually
                // visited.
                string fanPageId = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FacebookIncentive").GetProperty<string>("Id");
                Application.OpenURL(String.Format("fb://page/{0}", fanPageId));
                MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(_incentiveType, _rewardAmount, false);
            }

            if (_comeFromNextLevelUI)
                MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDAfterGymActivity();
            else
                MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            HideView();

            // Each video type uses its own interstitial placement name; selfie and link offers
            // show no interstitial on skip.
            if (_actionType == ActionType.WATCH_GIFT_VIDEO)
                MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("GiftIncentiveSkiped");
            else if (_actionType == ActionType.WATCH_LEVELUP_VIDEO)
                MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("LevelUpRewardSkiped");

            if (_comeFromNextLevelUI)
                MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDAfterGymActivity();
            else
                MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
        }

        public override void HideView(System.Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupFreeGiftView.WatchVideoButtonClicked -= OnWatchVideoButtonClicked;
            PopupFreeGiftView.SkipVideoButtonClicked -= HandleExitButtonClicked;
        }

        public void SetButtons(int rewardAmount, IncentivesDataModel.EnumIncentiveType incentiveType, ActionType actionType, string description)
        {
            _rewardAmount = rewardAmount;
            _incentiveType = incentiveType;
            _actionType = actionType;
            _description = description;
            PopupFreeGiftView.SetButtons(_rewardAmount, incentiveType, _actionType, _description);
        }

        /// <summary>
        /// Once set, the flag stays true for the life of this controller instance.
        /// </summary>
        public void ComeFromNextLevelUI()
        {
            _comeFromNextLevelUI = true;
        }
    }
}
