/*
 * Awake passes the Accept and Cancel clicks on as plain events with EventArgs.Empty. SetButtons
 * fills the texts and shows or hides Cancel without a transition, so one instance can be reused
 * for different prompts.
 */
using System;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// The error and alert prompt: title, description, Accept and an optional Cancel. A null title or
	/// accept text keeps the prefab's own.
	/// </summary>
	public class PopupErrorViewPresenter : PopupViewPresenter
	{
		public UILabel DescriptionLabel;
		public ButtonViewPresenter AcceptButton;
		public ButtonViewPresenter CancelButton;

		public event EventHandler AcceptButtonClicked;
		public event EventHandler CancelButtonClicked;

		void Awake()
		{
			// Subscribed once in Awake, so reusing the popup never attaches these handlers twice.
			AcceptButton.ButtonClicked += OnAcceptButtonClicked;
			CancelButton.ButtonClicked += OnCancelButtonClicked;
		}

		public void SetButtons(bool showCancel, string title, string description, string acceptTitle)
		{
			if (title != null)
			{
				TitleLabel.text = title;
			}
			// Unlike the title and accept text, the description is always overwritten.
			DescriptionLabel.text = description;
			if (acceptTitle != null)
			{
				AcceptButton.ButtonLabel.text = acceptTitle;
			}
			if (showCancel)
			{
				// Cancel's visibility carries over between uses until a later SetButtons call
				// changes it.
				CancelButton.ShowWithoutTransition();
			}
			else
			{
				CancelButton.HideWithoutTransition();
			}
		}

		private void OnAcceptButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (AcceptButtonClicked != null)
			{
				AcceptButtonClicked(this, EventArgs.Empty);
			}
		}

		private void OnCancelButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (CancelButtonClicked != null)
			{
				CancelButtonClicked(this, EventArgs.Empty);
			}
		}
	}
}
