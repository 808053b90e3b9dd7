using System;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// Base of the popups' views: a title and an exit button, whose click raises ExitButtonClicked.
	/// </summary>
	public class PopupViewPresenter : BaseViewPresenter
	{
		public UILabel TitleLabel;
		public ButtonViewPresenter ExitButton;

		public event EventHandler ExitButtonClicked;

		private bool _exitButtonWired;

		public virtual void OnExitButtonClicked()
		{
			if (ExitButtonClicked != null)
			{
				ExitButtonClicked(this, EventArgs.Empty);
			}
		}

		public override void Show(Action endAnimationCallback = null)
		{
			if (!_exitButtonWired && ExitButton != null)
			{
				ExitButton.ButtonClicked += (sender, e) => OnExitButtonClicked();
				_exitButtonWired = true;
			}
			base.Show(endAnimationCallback);
		}

		/// <summary>
		/// Makes every button of the popup touchable again.
		/// </summary>
		public void ActivateButtons()
		{
			foreach (ButtonViewPresenter button in GetComponentsInChildren<ButtonViewPresenter>(true))
			{
				button.Enable();
			}
		}
	}
}
