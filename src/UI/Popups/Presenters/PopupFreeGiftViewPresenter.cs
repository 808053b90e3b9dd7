/*
 * Drives a free-gift popup that shows a gift model on a swinging prop, a localized reward
 * description, and a subtitle and button caption chosen by action type. It turns watch and skip
 * button clicks into its own WatchVideoButtonClicked and SkipVideoButtonClicked events. Show
 * subscribes only buttons whose GameObjects are active, and Hide unsubscribes them and discards
 * the model. A second Show without a Hide in between adds a second subscription, and the click is
 * then relayed twice.
 */
using UI.Popups.Controllers;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
    public class PopupFreeGiftViewPresenter : PopupViewPresenter
    {

		public ButtonViewPresenter WatchVideoButton;
		public ButtonViewPresenter SkipVideoButton;
		public UILabel CoinsLabel;
		public UILabel SubtitleLabelLabel;
		public UILabel DescriptionLabel;
		public GameObject PropDummy;
		protected GameObject _modelObject;
		protected TweenRotation _propDummyRotation;

        public event System.EventHandler WatchVideoButtonClicked;
		public event System.EventHandler SkipVideoButtonClicked;

		public void OnWatchVideoButtonClicked()
		{
			if (WatchVideoButtonClicked != null)
			{
				WatchVideoButtonClicked(this, System.EventArgs.Empty);
			}
        }
		public void OnSkipVideoButtonClicked()
		{
			if (SkipVideoButtonClicked != null)
			{
				SkipVideoButtonClicked(this, System.EventArgs.Empty);
			}
		}

        /// <summary>
        /// Writes only the coin amount as plain number text and touches neither the model nor the
        /// other labels.
        /// </summary>
        public void SetButtons(float coins)
        {
            CoinsLabel.text = coins.ToString();
        }
        /// <summary>
        /// Re-aims the prop swing, replaces the model and writes the description and action texts.
        /// An action type outside the three handled groups leaves the subtitle and button caption
        /// as they were.
        /// </summary>
        public void SetButtons(int rewardAmount, IncentivesDataModel.EnumIncentiveType incentiveType, PopupFreeGiftViewController.ActionType actionType, string description)
        {

			float oscAngle = SettingsGlobalsManager.Instance.GetSettings("ShopOscilationAngle").GetProperty<float>("Food");

			_propDummyRotation = PropDummy.GetComponent<TweenRotation>();
			_propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -oscAngle, _propDummyRotation.from.z);
			_propDummyRotation.to = new Vector3(_propDummyRotation.from.x, oscAngle, _propDummyRotation.from.z);

            // Any model left from an earlier call is hidden before the new gift model is made, so
            // repeated calls leave one model on the prop.
            if (_modelObject != null)
            {
                HideObject(_modelObject);
                _modelObject = null;
            }

            _modelObject = Create3dModel("Shop/Gift", PropDummy);
            ShowObject(_modelObject);

			// For these two incentive types the reward amount is divided by 60 and rounded up
			// before formatting, so 90 becomes 2 and 120 also becomes 2. Afterwards every '%' in
			// the resulting text becomes 'M'.
			if (incentiveType == IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN || incentiveType == IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS)
			{
				DescriptionLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry("$" + description), Mathf.CeilToInt(rewardAmount / 60f));
				DescriptionLabel.text = DescriptionLabel.text.Replace("%", "M");
			}
			else
			{
				// Other incentive types put the raw reward amount into the localized format.
				DescriptionLabel.text = string.Format(LocalizationManager.Instance.GetLocalizedEntry("$" + description), rewardAmount);
			}
            // Every handled action reuses the watch button and changes only its caption.
            if (actionType == PopupFreeGiftViewController.ActionType.SELFIE)
            {
                SubtitleLabelLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$freegiftmenu.shareselfie.text");

                WatchVideoButton.ButtonLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$selfiemenu.share.text");
            }
            else if (actionType == PopupFreeGiftViewController.ActionType.WATCH_GIFT_VIDEO || actionType == PopupFreeGiftViewController.ActionType.WATCH_LEVELUP_VIDEO)
            {
                SubtitleLabelLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$freegiftmenu.watchvideo.text");
                WatchVideoButton.ButtonLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$buttons.watch.text");
            }
            else if (actionType == PopupFreeGiftViewController.ActionType.FACEBOOK_LINK)
            {
                SubtitleLabelLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$freegiftmenu.facebook.text");
                WatchVideoButton.ButtonLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$buttons.fanpage.text");
            }
        }

		public override void Show(System.Action endAnimationCallback)
		{
			base.Show(endAnimationCallback);

			// A button whose GameObject is inactive is neither shown nor subscribed, and Hide
			// checks the same flag before unsubscribing.
			if (SkipVideoButton.gameObject.activeSelf)
			{
				SkipVideoButton.Show();
				SkipVideoButton.ButtonClicked += OnSkipVideoButtonPressed;
			}

			if (WatchVideoButton.gameObject.activeSelf)
			{
                WatchVideoButton.Show();
                WatchVideoButton.ButtonClicked += OnWatchVideoButtonPressed;
			}
		}

		public override void Hide(System.Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);

			// A hidden button is left on (the popup itself is off), so the next Show finds and shows it.
			if (SkipVideoButton != null && SkipVideoButton.gameObject.activeSelf)
			{
				SkipVideoButton.Hide(() => SkipVideoButton.gameObject.SetActive(true));
				SkipVideoButton.ButtonClicked -= OnSkipVideoButtonPressed;
			}

			if (WatchVideoButton != null && WatchVideoButton.gameObject.activeSelf)
			{
				WatchVideoButton.Hide(() => WatchVideoButton.gameObject.SetActive(true));
				WatchVideoButton.ButtonClicked -= OnWatchVideoButtonPressed;
			}

			if (_modelObject != null)
			{
				HideObject(_modelObject);
				_modelObject = null;
			}
		}

		void OnSkipVideoButtonPressed(object sender, ButtonPresenterEventArgs e)
		{
			OnSkipVideoButtonClicked();
		}

		void OnWatchVideoButtonPressed(object sender, ButtonPresenterEventArgs e)
		{
			OnWatchVideoButtonClicked();
		}
	}
}
