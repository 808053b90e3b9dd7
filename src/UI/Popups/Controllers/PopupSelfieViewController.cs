/*
 * Selfie popup that offers sharing or skipping and can pay an incentive reward set through
 * SetCoinsReward. Sharing writes a high-resolution selfie and, if a path comes back, listens for
 * ShareMedia and starts native sharing; the reward is added only when that event reports success.
 * Skipping resets incentive values when a reward was pending. Every hide raises SelfieClosed, the
 * event the share popup waits for to close itself.
 */
using System;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupSelfieViewController : PopupViewController
    {
        public PopupSelfieViewPresenter PopupSelfieView;
        private IncentivesDataModel.EnumIncentiveType _incentiveType;
        private int _amount;

        public PopupSelfieViewController() : base(UIPaths.KPopupSelfieView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupSelfieViewController Create()
        {
            return new PopupSelfieViewController();
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            PopupSelfieView = (PopupSelfieViewPresenter)this.PopupViewPresenter;
            PopupSelfieView.SetButtons(MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight, MonoBehaviourSingleton<FitnessManager>.Instance.WeightLost, MonoBehaviourSingleton<PlayerManager>.Instance.DaysPlayed);
            PopupSelfieView.Show();

            PopupSelfieView.ShareButtonClicked += OnShareButtonClicked;
            PopupSelfieView.ExitButtonClicked += OnSkipButtonClicked;
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);

            PopupSelfieView.ShareButtonClicked -= OnShareButtonClicked;
            PopupSelfieView.ExitButtonClicked -= OnSkipButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.SelfieClosed());
        }

        /// <summary>
        /// Call before the buttons are used. An amount of 0 or less means no reward, so neither
        /// skipping nor sharing touches the incentives.
        /// </summary>
        public void SetCoinsReward(IncentivesDataModel.EnumIncentiveType incentiveType, int amount)
        {
            _incentiveType = incentiveType;
            _amount = amount;
        }

        void OnShareButtonClicked(object sender, EventArgs e)
        {
            // A null or empty path skips sharing altogether; the popup still closes and no reward
            // is given.
            var path = MonoBehaviourSingleton<GUIManager>.Instance.WriteHighResolutionSelfie();

            if (!string.IsNullOrEmpty(path))
            {
                // The listener is added before sharing starts so the result event is not missed.
                // It stays registered after HideView until OnSharingDone removes it.
                MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShareMedia>(OnSharingDone);
                ShareUtils.ShareImage(path, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$share.sharemessage"));
            }

            HideView();
        }

        void OnSkipButtonClicked(object sender, EventArgs e)
        {
            if (_amount > 0)
            {
                MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
            }

            HideView();
        }

        void OnSharingDone(GameEvents.ShareMedia e)
        {
            // The listener is removed on the first ShareMedia event, success or not, so one share
            // pays at most once. On failure the incentive values are left unchanged.
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShareMedia>(OnSharingDone);

            if (e.Success && _amount > 0)
            {
                MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(_incentiveType, _amount, false);
                MonoBehaviourSingleton<IncentivesManager>.Instance.ResetIncentiveValues();
            }
        }
    }
}
