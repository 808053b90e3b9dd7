using System;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// The treadmill's meter and its stop button. Positions are along the meter, from 0 to 1: the
	/// indicator moves over it and a tap counts as a step while it is inside the range.
	/// </summary>
	public class HUDTreadmillViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter StopActivityButton;
		public GameObject MeterBackground;
		public UISprite MeterIndicator;
		public UISprite MeterRange;
		public GameObject TutorialHand;

		public event EventHandler OnStopActivityButtonClickedEvent;

		void Awake()
		{
			TutorialHand.SetActive(false);
		}

		public void InitButtons()
		{
			StopActivityButton.ButtonClicked += OnStopActivityButtonClicked;
		}

		public void SetIndicator(float amount)
		{
			MeterIndicator.transform.localPosition = new Vector3(amount, 0f, 0f);
		}

		public void SetRangeWidth(float range)
		{
			Vector3 scale = MeterRange.transform.localScale;
			MeterRange.transform.localScale = new Vector3(range, scale.y, scale.z);
		}

		public void SetRangePosition(float amount)
		{
			MeterRange.transform.localPosition = new Vector3(amount, 0f, 0f);
		}

		public void SetTutorial(bool active)
		{
			TutorialHand.SetActive(active);
		}

		public void ActiveStopButton()
		{
			StopActivityButton.ShowWithoutTransition();
		}

		public void HideStopButton()
		{
			StopActivityButton.HideWithoutTransition();
		}

		private void OnStopActivityButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (OnStopActivityButtonClickedEvent != null)
			{
				OnStopActivityButtonClickedEvent(this, e);
			}
		}
	}
}
