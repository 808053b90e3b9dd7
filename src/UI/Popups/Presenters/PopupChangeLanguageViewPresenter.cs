/*
 * Turns clicks on the English and Spanish buttons into its own EnglishButtonClicked and
 * SpanishButtonClicked events, and listens to the buttons only between Show and Hide.
 * SelectLanguageButton marks the current language by disabling its button and enabling the other
 * one.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	public class PopupChangeLanguageViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter EnglishButton;
		public ButtonViewPresenter SpanishButton;

		public event EventHandler EnglishButtonClicked;
		public event EventHandler SpanishButtonClicked;

		public void OnEnglishButtonClicked()
		{
			// With no subscriber the click is dropped instead of throwing; the Spanish event is
			// handled the same way.
			if (EnglishButtonClicked != null)
			{
				EnglishButtonClicked(this, EventArgs.Empty);
			}
		}

		public void OnSpanishButtonClicked()
		{
			if (SpanishButtonClicked != null)
			{
				SpanishButtonClicked(this, EventArgs.Empty);
			}
		}

		public override void Show(Action endAnimationCallback)
		{
			base.Show(endAnimationCallback);
			SpanishButton.Show();
			EnglishButton.Show();

			SpanishButton.ButtonClicked += OnSpanishButtonPressed;
			EnglishButton.ButtonClicked += OnEnglishButtonPressed;
		}

		public override void Hide(Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);
			SpanishButton.Hide();
			EnglishButton.Hide();
			// Removing the handlers here pairs with the additions in Show, so repeated Show and
			// Hide cycles never raise an event more than once per click.
			SpanishButton.ButtonClicked -= OnSpanishButtonPressed;
			EnglishButton.ButtonClicked -= OnEnglishButtonPressed;
		}

		void OnSpanishButtonPressed(object sender, ButtonPresenterEventArgs e)
		{
			OnSpanishButtonClicked();
		}

		void OnEnglishButtonPressed(object sender, ButtonPresenterEventArgs e)
		{
			OnEnglishButtonClicked();
		}

		public void SelectLanguageButton(Languages selectedLanguage)
		{
			// Any other Languages value leaves both buttons as they were.
			switch (selectedLanguage)
			{
				case Languages.enGB:
					EnglishButton.Disable();
					SpanishButton.Enable();
					break;
				case Languages.esES:
					EnglishButton.Enable();
					SpanishButton.Disable();
					break;
			}
		}

	}
}
