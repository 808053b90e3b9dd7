using System;

namespace UI.Presenters
{
	/// <summary>
	/// The social buttons (achievements, challenges with their pending claims) and the inventory toggle.
	/// </summary>
	public class HUDConfigSocialViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter AchievementsButton;
		public BadgeButtonViewPresenter SocialChallengeButton;
		public ButtonViewPresenter InventoryButton;

		public event EventHandler OnAchievementsButtonClickedEvent;
		public event EventHandler OnSocialChallengeButtonClickedEvent;
		public event EventHandler OnInventoryButtonClickedEvent;

		public bool IsInventoryEnable
		{
			set { InventoryButton.Button.isEnabled = value; }
		}

		/// <summary>
		/// The inventory button shows whether a tap opens or closes the inventory.
		/// </summary>
		public bool IsInventoryShown
		{
			set { InventoryButton.Button.normalSprite = value ? "bt-inventory_close" : "bt-inventory"; }
		}

		public void InitButtons()
		{
			AchievementsButton.ButtonClicked += (sender, args) => Forward(OnAchievementsButtonClickedEvent, sender, args);
			SocialChallengeButton.ButtonClicked += (sender, args) => Forward(OnSocialChallengeButtonClickedEvent, sender, args);
			InventoryButton.ButtonClicked += (sender, args) => Forward(OnInventoryButtonClickedEvent, sender, args);
		}

		private static void Forward(EventHandler handler, object sender, EventArgs args)
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}
	}
}
