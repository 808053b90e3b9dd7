using System;
using System.Collections;
using UI.Popups.Presenters;
using UnityEngine;
using Utils;

namespace UI.Presenters.Tutorials
{
	/// <summary>
	/// One tutorial step on screen: its text, the arrow at the element it points at (found through the
	/// shown view controllers' GetButtonElement), the background fade, Next on a step that ends by a tap
	/// and Skip on a step that waits for a game event. TutorialShown turns true after the step's
	/// StartDelay; taps before that are not taken.
	/// </summary>
	public class HUDTutorialViewPresenter : PopupViewPresenter
	{
		public UILabel TextLabel;
		public UILabel TapContinueLabel;
		public UISprite Arrow;
		public UISprite BackgroundFade;
		public ButtonViewPresenter NextButton;
		public ButtonViewPresenter SkipButton;

		public event EventHandler OnNextButtonClickedEvent;
		public event EventHandler OnSkipButtonClickedEvent;

		private TutorialDataModel _tutorial;

		public bool TutorialShown { get; private set; }

		/// <summary>
		/// The element the arrow points at; null until its view is shown.
		/// </summary>
		public GameObject HighlightedElement { get; private set; }

		void Awake()
		{
			NextButton.ButtonClicked += OnNextButtonClicked;
			SkipButton.ButtonClicked += OnSkipButtonClicked;
		}

		public void InitView(TutorialDataModel tutorial)
		{
			_tutorial = tutorial;
			TutorialShown = false;
			HighlightedElement = null;

			TextLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$" + tutorial.Text);
			TextLabel.transform.localPosition = tutorial.TextOffsetPosition;
			TapContinueLabel.transform.localPosition = new Vector3(0f, tutorial.TapContinueYPosition, 0f);
			BackgroundFade.gameObject.SetActive(!tutorial.HideBackgroundFade);
			Arrow.gameObject.SetActive(false);
			// A step is left only by its own ending, never closed.
			ExitButton.gameObject.SetActive(false);

			// A step that waits for a game event ends only by that event or Skip; any other ends by a tap
			// or Next. A tap on Skip would also count as the tap, so Skip is only offered on the former.
			bool endsByTap = string.IsNullOrEmpty(tutorial.EndEventCondition);
			TapContinueLabel.gameObject.SetActive(endsByTap);
			NextButton.gameObject.SetActive(endsByTap);
			SkipButton.gameObject.SetActive(!endsByTap);

			StopAllCoroutines();
			StartCoroutine(ShowStep());
		}

		private IEnumerator ShowStep()
		{
			yield return new WaitForSeconds(_tutorial.StartDelay);
			TutorialShown = true;

			if (string.IsNullOrEmpty(_tutorial.WidgetObject) || string.IsNullOrEmpty(_tutorial.ButtonType))
			{
				yield break;
			}

			// The element's view may still be on its way in (a room change), so it is asked for again
			// each frame until it is there.
			UIButtonType buttonType = _tutorial.ButtonType.ToEnum<UIButtonType>();
			while (HighlightedElement == null)
			{
				HighlightedElement = MonoBehaviourSingleton<GUIManager>.Instance.GetButtonElement(_tutorial.WidgetObject, buttonType);
				if (HighlightedElement == null)
				{
					yield return null;
				}
			}

			if (_tutorial.HasArrow)
			{
				Arrow.gameObject.SetActive(true);
				Arrow.transform.position = HighlightedElement.transform.position;
				Arrow.transform.localPosition += (Vector3)_tutorial.ArrowOffsetPosition;
				Arrow.transform.localEulerAngles = new Vector3(0f, 0f, _tutorial.ArrowRotation);
			}
		}

		private void OnNextButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (OnNextButtonClickedEvent != null)
			{
				OnNextButtonClickedEvent(this, EventArgs.Empty);
			}
		}

		private void OnSkipButtonClicked(object sender, ButtonPresenterEventArgs e)
		{
			if (OnSkipButtonClickedEvent != null)
			{
				OnSkipButtonClickedEvent(this, EventArgs.Empty);
			}
		}
	}
}
