using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The offer to unlock an activity: its name, description, the player level it asks for and its
	/// price, and the buy button.
	/// </summary>
	public class PopupUnlockActivityViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter BuyButton;
		public UILabel NameLabel;
		public UILabel DescriptionLabel;
		public UILabel LevelLabel;
		public UILabel CoinsLabel;

		/// <summary>
		/// Raised by the buy button before the handlers that callers add to BuyButton.
		/// </summary>
		public event EventHandler BuyButtonButtonClicked;

		void Awake()
		{
			BuyButton.ButtonClicked += OnBuyButtonClicked;
		}

		/// <summary>
		/// The name and description are localization keys without the leading $.
		/// </summary>
		public void SetButtons(string name, string description, uint playerLevel, uint coins)
		{
			TitleLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$buttons.unlock.text");
			NameLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + name);
			DescriptionLabel.text = LocalizationManager.Instance.GetLocalizedEntry("$" + description);
			LevelLabel.text = playerLevel.ToString();
			CoinsLabel.text = coins.ToString();
		}

		private void OnBuyButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (BuyButtonButtonClicked != null)
			{
				BuyButtonButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
