/*
 * Relays clicks from four sign-in buttons to the popup's own public events, so listeners subscribe
 * to the popup instead of to each button. Show opens the popup, shows every button and hooks each
 * button's ButtonClicked to a private handler. Hide hides the buttons and unhooks the same
 * handlers. Each handler calls the matching On... method, which raises its event with this popup
 * as sender. Show and Hide must alternate: a second Show without a Hide adds each handler again,
 * so one click would raise its event twice.
 */
using System;
using UI.Presenters;

namespace UI.Popups.Presenters
{
	public class PopupLoginViewPresenter : PopupViewPresenter
	{
		public ButtonViewPresenter ConnectGuess;

		public ButtonViewPresenter ConnectPlaystore;

		public ButtonViewPresenter ConnectAppstore;

		public ButtonViewPresenter ConnectFacebook;

		public event EventHandler ConnectGuessButtonClicked;

		public event EventHandler ConnectPlaystoreButtonClicked;

		public event EventHandler ConnectAppstoreButtonClicked;

		public event EventHandler ConnectFacebookButtonClicked;

		/// <summary>
		/// Raises the event only when it has subscribers, since invoking a null delegate throws.
		/// Being public, it can also be called directly to raise the event without a click.
		/// </summary>
		public void OnConnectGuessButtonClicked()
		{
			if (this.ConnectGuessButtonClicked != null)
			{
				this.ConnectGuessButtonClicked(this, EventArgs.Empty);
			}
		}

		public void OnConnectPlaystoreButtonClicked()
		{
			if (this.ConnectPlaystoreButtonClicked != null)
			{
				this.ConnectPlaystoreButtonClicked(this, EventArgs.Empty);
			}
		}

		public void OnConnectAppstoreButtonClicked()
		{
			if (this.ConnectAppstoreButtonClicked != null)
			{
				this.ConnectAppstoreButtonClicked(this, EventArgs.Empty);
			}
		}

		public void OnConnectFacebookButtonClicked()
		{
			if (this.ConnectFacebookButtonClicked != null)
			{
				this.ConnectFacebookButtonClicked(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The button's event args are dropped, so listeners receive EventArgs.Empty with this
		/// popup as sender.
		/// </summary>
		private void HandleConnectGuessClicked(object sender, ButtonPresenterEventArgs e)
		{
			OnConnectGuessButtonClicked();
		}

		private void HandleConnectPlaystoreClicked(object sender, ButtonPresenterEventArgs e)
		{
			OnConnectPlaystoreButtonClicked();
		}

		private void HandleConnectAppstoreClicked(object sender, ButtonPresenterEventArgs e)
		{
			OnConnectAppstoreButtonClicked();
		}

		private void HandleConnectFacebookClicked(object sender, ButtonPresenterEventArgs e)
		{
			OnConnectFacebookButtonClicked();
		}

		public override void Show(Action endAnimationCallback)
		{
			base.Show(endAnimationCallback);
			ConnectFacebook.Show(null);
			ConnectGuess.Show(null);
			ConnectPlaystore.Show(null);
			ConnectAppstore.Show(null);
			// Handlers are attached here and detached in Hide, which keeps one subscription per
			// open popup.
			ConnectPlaystore.ButtonClicked += HandleConnectPlaystoreClicked;
			ConnectGuess.ButtonClicked += HandleConnectGuessClicked;
			ConnectAppstore.ButtonClicked += HandleConnectAppstoreClicked;
			ConnectFacebook.ButtonClicked += HandleConnectFacebookClicked;
		}

		public override void Hide(Action endAnimationCallback)
		{
			base.Hide(endAnimationCallback);
			ConnectPlaystore.Hide(null);
			ConnectGuess.Hide(null);
			ConnectAppstore.Hide(null);
			ConnectFacebook.Hide(null);
			ConnectPlaystore.ButtonClicked -= HandleConnectPlaystoreClicked;
			ConnectGuess.ButtonClicked -= HandleConnectGuessClicked;
			ConnectAppstore.ButtonClicked -= HandleConnectAppstoreClicked;
			ConnectFacebook.ButtonClicked -= HandleConnectFacebookClicked;
		}
	}
}
