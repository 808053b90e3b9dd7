using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The link account view: a description, Switch (to the account this sign-in is already linked
	/// to) or Link, and Cancel.
	/// </summary>
	public class PopupLinkAccountViewPresenter : PopupViewPresenter
	{
		public UILabel DescriptionLabel;
		public ButtonViewPresenter SwitchButton;
		public ButtonViewPresenter LinkButton;
		public ButtonViewPresenter CancelButton;

		public event EventHandler SwitchButtonClicked;
		public event EventHandler LinkButtonClicked;
		public event EventHandler CancelButtonClicked;

		void Awake()
		{
			// The keys the prefab's labels hold; their LocalizedElement shows them in the current language.
			TitleLabel.text = "$account.link.title";
			SwitchButton.ButtonLabel.text = "$account.switch.button";
			LinkButton.ButtonLabel.text = "$account.link.button";
			CancelButton.ButtonLabel.text = "$buttons.cancel.text";

			SwitchButton.ButtonClicked += (sender, e) => Raise(SwitchButtonClicked);
			LinkButton.ButtonClicked += (sender, e) => Raise(LinkButtonClicked);
			CancelButton.ButtonClicked += (sender, e) => Raise(CancelButtonClicked);
		}

		public void SetButtons(bool switchAccountEnabled, string descriptionText)
		{
			DescriptionLabel.text = descriptionText;
			if (switchAccountEnabled)
			{
				LinkButton.HideWithoutTransition();
				SwitchButton.ShowWithoutTransition();
			}
			else
			{
				SwitchButton.HideWithoutTransition();
				LinkButton.ShowWithoutTransition();
			}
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
