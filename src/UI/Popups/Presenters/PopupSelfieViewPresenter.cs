using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The selfie popup over the share card: the pet's weight, the weight lost and the days played, with
	/// Share and exit buttons.
	/// </summary>
	public class PopupSelfieViewPresenter : PopupViewPresenter
	{
		public UILabel WeightLabel;
		public UILabel PoundsLostLabel;
		public UILabel DaysLabel;
		public ButtonViewPresenter ShareButton;

		public event EventHandler ShareButtonClicked;

		// The controller closes the popup itself on exit (a skip), so exit is raised here alone and not
		// through the base event, whose handler would close it a second time.
		public new event EventHandler ExitButtonClicked;

		void Awake()
		{
			ShareButton.ButtonClicked += OnShareButtonClicked;
		}

		public void SetButtons(float weight, float weightLost, long days)
		{
			// Truncated, as on the share card.
			WeightLabel.text = ((int)weight).ToString();
			PoundsLostLabel.text = ((int)weightLost).ToString();
			DaysLabel.text = string.Format(MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$selfiemenu.days.text"), days);
		}

		public override void OnExitButtonClicked()
		{
			if (ExitButtonClicked != null)
			{
				ExitButtonClicked(this, EventArgs.Empty);
			}
		}

		private void OnShareButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (ShareButtonClicked != null)
			{
				ShareButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
