using System;

namespace UI.Presenters
{
	/// <summary>
	/// The bedroom's side buttons: the stamina refill and the bed (sleep or wake up).
	/// </summary>
	public class HUDBubblesViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter StaminaButton;
		public ButtonViewPresenter BedButton;

		public event EventHandler OnStaminaButtonClickedEvent;
		public event EventHandler OnBedroomButtonClickedEvent;

		private bool _hasStamina;

		public bool IsStaminaActivate
		{
			set { SetShown(StaminaButton, value); }
		}

		public bool IsBedroomActivate
		{
			set { SetShown(BedButton, value); }
		}

		/// <summary>
		/// Whether a stamina refill is owned; without one the stamina button is off.
		/// </summary>
		public bool HasStamina
		{
			get { return _hasStamina; }
			set
			{
				_hasStamina = value;
				StaminaButton.Button.isEnabled = value;
			}
		}

		public void InitButtons()
		{
			StaminaButton.ButtonClicked += (sender, args) =>
			{
				if (OnStaminaButtonClickedEvent != null)
				{
					OnStaminaButtonClickedEvent(sender, args);
				}
			};
			BedButton.ButtonClicked += (sender, args) =>
			{
				if (OnBedroomButtonClickedEvent != null)
				{
					OnBedroomButtonClickedEvent(sender, args);
				}
			};
		}

		public void PlayAnimation(bool show)
		{
			IsStaminaActivate = show;
			IsBedroomActivate = show;
		}

		private static void SetShown(ButtonViewPresenter button, bool show)
		{
			if (show)
			{
				button.Show();
			}
			else
			{
				button.Hide();
			}
		}
	}
}
