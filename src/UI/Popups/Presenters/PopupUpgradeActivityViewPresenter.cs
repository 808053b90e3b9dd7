using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The offer to upgrade an activity: its title, description, level and price, with the unlock and
	/// level buttons.
	/// </summary>
	public class PopupUpgradeActivityViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter UnlockButton;
		public ButtonViewPresenter LevelButton;
		public UILabel DescriptionLabel;
		public UILabel CoinsLabel;

		public event EventHandler UnlockButtonButtonClicked;
		public event EventHandler LevelButtonClicked;

		void Awake()
		{
			UnlockButton.ButtonClicked += (sender, e) => Raise(UnlockButtonButtonClicked);
			LevelButton.ButtonClicked += (sender, e) => Raise(LevelButtonClicked);
		}

		public void SetButtons(string title, string description, int level, int coins)
		{
			TitleLabel.text = title;
			DescriptionLabel.text = description;
			LevelButton.ButtonLabel.text = level.ToString();
			CoinsLabel.text = coins.ToString();
		}

		private void Raise(EventHandler clicked)
		{
			if (clicked != null)
			{
				clicked(this, EventArgs.Empty);
			}
		}
	}
}
