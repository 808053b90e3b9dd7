using System;
using System.Collections;
using UnityEngine;

namespace UI.Popups.Presenters
{
	/// <summary>
	/// Counts down the seconds before an activity ("ActivityPopups" setting CountdownSeconds), then
	/// raises CountdownFinished.
	/// </summary>
	public class PopupCountdownViewPresenter : PopupViewPresenter
	{
		public UILabel CountdownLabel;

		public event EventHandler CountdownFinished;

		void Awake()
		{
			// No exit: closed early, the countdown would never finish.
			ExitButton.HideWithoutTransition();
		}

		public override void Show(Action endAnimationCallback = null)
		{
			base.Show(endAnimationCallback);
			// Shown again while counting, it starts over, so one count runs at a time.
			StopAllCoroutines();
			StartCoroutine(Count());
		}

		private IEnumerator Count()
		{
			int seconds = SettingsGlobalsManager.Instance.GetSettings("ActivityPopups").GetProperty<int>("CountdownSeconds");
			for (int left = seconds; left > 0; left--)
			{
				CountdownLabel.text = left.ToString();
				yield return new WaitForSeconds(1f);
			}
			if (CountdownFinished != null)
			{
				CountdownFinished(this, EventArgs.Empty);
			}
		}
	}
}
