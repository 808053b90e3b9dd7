using System;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The offer to unlock a food (UpgradeFood view) or to unlock or upgrade an activity prop
	/// (UpgradeProp view): its model, name, description, player level and coin price, and the button
	/// that takes it.
	/// </summary>
	public class PopupUpgradePropViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter UnlockNowButton;
		public UILabel PropNameLabel;
		public UILabel PropDescriptionLabel;
		public UILabel LevelLabel;
		public UILabel CoinsLabel;
		public GameObject PropDummy;

		private GameObject _modelObject;

		/// <summary>
		/// Raised by the unlock button before the handlers that callers add to UnlockNowButton.
		/// </summary>
		public event EventHandler UnlockButtonButtonClicked;

		void Awake()
		{
			UnlockNowButton.ButtonClicked += OnUnlockNowButtonClicked;
		}

		/// <summary>
		/// The name and description are localization keys without the leading $.
		/// </summary>
		public void SetButtons(string modelPath, string propName, string propDescription, uint playerLevel, uint coins)
		{
			if (_modelObject != null)
			{
				HideObject(_modelObject);
			}
			_modelObject = Create3dModel(modelPath, PropDummy);
			ShowObject(_modelObject);

			PropNameLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + propName);
			PropDescriptionLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + propDescription);
			LevelLabel.text = playerLevel.ToString();
			CoinsLabel.text = coins.ToString();
		}

		/// <summary>
		/// A food eaten by hand is shown without its plate, as in the shop.
		/// </summary>
		public void SetFood(FoodItemDataModel food)
		{
			if (!food.UseSpoon && !food.IsDrink)
			{
				_modelObject.FindChild("plate").gameObject.SetActive(false);
			}
		}

		public override void Hide(Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);
			if (_modelObject != null)
			{
				HideObject(_modelObject);
				_modelObject = null;
			}
		}

		private void OnUnlockNowButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (UnlockButtonButtonClicked != null)
			{
				UnlockButtonButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
