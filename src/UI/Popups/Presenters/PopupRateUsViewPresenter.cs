using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The rate-us view: a request to rate the game, Rate and Skip.
	/// </summary>
	public class PopupRateUsViewPresenter : PopupViewPresenter
	{
		public UILabel DescriptionLabel;
		public ButtonViewPresenter RateUsButton;
		public ButtonViewPresenter SkipButton;

		public event EventHandler RateUsButtonClicked;
		public event EventHandler SkipButtonClicked;

		void Awake()
		{
			// The keys the prefab's labels hold; their LocalizedElement shows them in the current language.
			TitleLabel.text = "$ratemenu.title.text";
			DescriptionLabel.text = "$ratemenu.description.text";
			RateUsButton.ButtonLabel.text = "$ratemenu.rate.text";
			SkipButton.ButtonLabel.text = "$ratemenu.skip.text";

			RateUsButton.ButtonClicked += (sender, e) => Raise(RateUsButtonClicked);
			SkipButton.ButtonClicked += (sender, e) => Raise(SkipButtonClicked);
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
