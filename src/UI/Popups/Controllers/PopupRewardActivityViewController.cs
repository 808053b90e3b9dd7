/*
 * Shows the reward popup after an activity. SetTexts turns an efficiency rating into one of six
 * grades and stores the activity results. ShowView displays the grade and coin amount and plays
 * the grade's sound. When the presenter's animation ends, the popup hides itself and passes the
 * stored results on through OnAnimationFinishedEvent. SetTexts must be called before ShowView;
 * otherwise the default grade PERFECT and zero coins are shown.
 */
using System;
using UI.Popups.Models;
using UI.Popups.Presenters;

namespace UI.Popups.Controllers
{
    public class PopupRewardActivityViewController : PopupViewController
    {
        /// <summary>
        /// Optional callback that runs after the popup hides. Its arguments are noStamina,
        /// nextLevelReached, efficiencyRating and coinAmount, in that order, as stored by SetTexts.
        /// </summary>
        public Action<bool, bool, float, int> OnAnimationFinishedEvent;

        /// <summary>
        /// Grades run from best to worst; SetTexts gives each one an efficiency band 0.16 wide.
        /// </summary>
        public enum RewardType
        {
            PERFECT,
            AWESOME,
            GREAT,
            WELL_DONE,
            GETTING_THERE,
            TRY_AGAIN
        }

        private RewardType _rewardType;
        private int _coinAmount;
        private float _efficiencyRating;
        private PopupRewardActivityViewPresenter PopupRewardActivityView;

        private bool _nextLevelReached;
        private bool _noStamina;

        public PopupRewardActivityViewController() : base(UIPaths.KPopupRewardActivityView, GUIManager.CameraType.TopHUDCamera, true)
        {
        }

        public static PopupRewardActivityViewController Create()
        {
            return new PopupRewardActivityViewController();
        }

        public void SetTexts(bool noStamina, bool nextLevelReached, float efficiencyRating, int coinAmount)
        {
            // Each band excludes its lower bound and includes its upper one: 0.8 is AWESOME, 0.81
            // is PERFECT and 0.16 is TRY_AGAIN. Ratings above 1, ratings at or below 0.16,
            // negative ratings and NaN all fall through to TRY_AGAIN, because every comparison
            // with NaN is false.
            if (efficiencyRating > 0.8f && efficiencyRating <= 1f)
            {
                _rewardType = RewardType.PERFECT;
            }
            else if (efficiencyRating > 0.64f && efficiencyRating <= 0.8f)
            {
                _rewardType = RewardType.AWESOME;
            }
            else if (efficiencyRating > 0.48f && efficiencyRating <= 0.64f)
            {
                _rewardType = RewardType.GREAT;
            }
            else if (efficiencyRating > 0.32f && efficiencyRating <= 0.48f)
            {
                _rewardType = RewardType.WELL_DONE;
            }
            else if (efficiencyRating > 0.16f && efficiencyRating <= 0.32f)
            {
                _rewardType = RewardType.GETTING_THERE;
            }
            else
            {
                _rewardType = RewardType.TRY_AGAIN;
            }

            _noStamina = noStamina;
            _nextLevelReached = nextLevelReached;
            _efficiencyRating = efficiencyRating;
            _coinAmount = coinAmount;
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            PopupRewardActivityView = (PopupRewardActivityViewPresenter)this.PopupViewPresenter;
            PopupRewardActivityView.AnimationFinished += OnAnimationFinished;
            PopupRewardActivityView.SetText(_rewardType, _coinAmount);
            PopupRewardActivityView.Show();

            // Each grade has its own sound clip; the cases are not in enum order, but all six
            // grades are covered.
            switch (_rewardType)
            {
                case RewardType.PERFECT:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Perfect");
                    break;
                case RewardType.AWESOME:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Awesome!");
                    break;
                case RewardType.GREAT:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Great Job");
                    break;
                case RewardType.GETTING_THERE:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Getting There");
                    break;
                case RewardType.WELL_DONE:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Well Done!");
                    break;
                case RewardType.TRY_AGAIN:
                    MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Try Again");
                    break;
            }
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            base.HideView(endAnimationCallback);
            PopupRewardActivityView.AnimationFinished -= OnAnimationFinished;
        }

        /// <summary>
        /// The popup hides first so it is gone before the callback runs. The callback gets the raw
        /// values saved in SetTexts, not the grade.
        /// </summary>
        public void OnAnimationFinished(object sender, EventArgs e)
        {
            HideView();

            if (OnAnimationFinishedEvent != null)
            {
                OnAnimationFinishedEvent(_noStamina, _nextLevelReached, _efficiencyRating, _coinAmount);
            }
        }
    }
}
