using System;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The level-up popup: the level reached with its XP bar, the foods and props it unlocks, the coins
	/// reward and the Claim button, whose click raises ClaimButtonClicked.
	/// </summary>
	public class PopupLevelUpViewPresenter : PopupViewPresenter
	{
		public UILabel LevelLabel;
		public UISprite XPBar;
		public UILabel ItemsLabel;
		public UILabel CoinsLabel;
		public ButtonViewPresenter ClaimButton;

		public event EventHandler ClaimButtonClicked;

		void Awake()
		{
			ClaimButton.ButtonClicked += OnClaimButtonClicked;
		}

		/// <summary>
		/// xpPercent is 0..1, the share of the way to the next level.
		/// </summary>
		public void SetXP(uint level, float xpPercent)
		{
			LevelLabel.text = level.ToString();
			XPBar.fillAmount = xpPercent;
		}

		public void SetButtons(string itemsText, uint coins)
		{
			ItemsLabel.text = itemsText;
			CoinsLabel.text = coins.ToString();
		}

		private void OnClaimButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (ClaimButtonClicked != null)
			{
				ClaimButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
