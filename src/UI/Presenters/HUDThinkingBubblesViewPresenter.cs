/*
 * Drives a thinking bubble that follows the player's camera and hints at a need: food, sleep, the
 * gym or a free gift. InitButtons must run first, because it wires the click, stores the follow
 * offset and reads timings and thresholds from the ThinkingBubbleInfo settings. Update switches
 * between a shown countdown and a hidden countdown. When the hidden countdown ends, ShowBubble
 * asks RefreshBubbleType which bubble fits the current stats and room, and shows the bubble only
 * if one fits. Clicks are forwarded through OnBubbleButtonClickedEvent.
 */
namespace UI.Presenters
{
	using UnityEngine;
	using System;
	using UI;
	using UI.Controllers;

	public class HUDThinkingBubblesViewPresenter : BaseViewPresenter
	{
		public ButtonViewPresenter BubbleButton;

		public UIFollowTarget UIFollowTarget = null;

		public event EventHandler OnBubbleButtonClickedEvent;

		private float _bubbleShownTime = 10f;
		private float _bubbleHiddenTime = 120f;
		private float _resetTimeByAction = 10f;

		private float _bubblePercentStamina = 0.15f;
		private float _bubblePercentHunger = 0.2f;
		private bool _bubbleGiftActive = false;
		private bool _isBubbleActive = false;
		private EBubbleType _bubbleType = EBubbleType.NONE;

		private float _currentShownTime = 0;
		private float _currentHiddenTime = 0;
		private float _currentResetTime = 0;
		private float _regularOffsetY = 0;

		private bool _showBubbles = false;

		private bool _bubbleIsShown = true;

		public EBubbleType BubbleType { get { return _bubbleType; } }

		public bool IsBubbleActivate { get { return _isBubbleActive; } set { _isBubbleActive = value; } }

		public void InitButtons()
		{
			BubbleButton.ButtonClicked += OnBubbleButtonClicked;
			_regularOffsetY = UIFollowTarget.Offset.y;
			UIFollowTarget.Target = Player.Instance.cameraTransform;
			SettingsGlobalsDataModel bubbleSettings = SettingsGlobalsManager.Instance.GetSettings("ThinkingBubbleInfo");
			_bubbleHiddenTime = bubbleSettings.GetProperty<float>("HideTime");
			_bubbleShownTime = bubbleSettings.GetProperty<float>("ShowTime");
			_resetTimeByAction = bubbleSettings.GetProperty<float>("ResetActionTime");
			// The settings hold whole percents, so a StaminaPercent of 15 becomes the fraction
			// 0.15.
			_bubblePercentStamina = bubbleSettings.GetProperty<float>("StaminaPercent") / 100f;
			_bubblePercentHunger = bubbleSettings.GetProperty<float>("HungerPercent") / 100f;
			_bubbleGiftActive = bubbleSettings.GetProperty<bool>("GiftActive");
			_showBubbles = bubbleSettings.GetProperty<bool>("Show");
		}

		private void OnBubbleButtonClicked(object sender, EventArgs args)
		{
			if(OnBubbleButtonClickedEvent != null)
				OnBubbleButtonClickedEvent(sender, args);
		}

		public override void Show(Action endAnimationCallback)
		{
			base.Show(endAnimationCallback);
			BubbleButton.Show();
			GameEngine.Instance.EventManager.AddListener<GameEvents.ResetHUDTimes>(OnResetHUDTimes);
		}

		public override void Hide(Action endAnimationCallback)
		{
			// Only the bubble hides: the view stays active, so Update keeps timing the next bubble.
			BubbleButton.Hide(endAnimationCallback);
			GameEngine.Instance.EventManager.RemoveListener<GameEvents.ResetHUDTimes>(OnResetHUDTimes);
		}

		public bool RefreshBubbleType()
		{
			// Every exit path calls ResetTimes, which restarts all three countdowns and clears
			// _bubbleIsShown, so a caller must set the flag again after a true result.
			if(!_showBubbles || GameStateManager.Instance.PlayerIsInGymActivity)
			{
				ResetTimes();
				return false;
			}

			// While the player sleeps, the bubble rises to a fixed offset of 3; otherwise it goes
			// back to the offset stored in InitButtons.
			UIFollowTarget.Offset.y = PlayerManager.Instance.IsSleeping ? 3f : _regularOffsetY;
			_bubbleType = EBubbleType.NONE;
			float foodPercent = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.FOOD);
			float staminaPercent = StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA);
			bool isHungry = foodPercent <= _bubblePercentHunger;
			// Low stamina does not count as tired while the game is in the sleep state.
			bool isTired = staminaPercent <= _bubblePercentStamina && !GameStateManager.Instance.IsInState<GameStateSleep>();

			EGameState currentGameState = GUIManager.Instance.HUDGameStatesViewController.CurrentGameState;
			bool inBedRoom = (currentGameState == EGameState.Bedroom);
			bool inKichen = (currentGameState == EGameState.Kitchen);
			bool inGym = (currentGameState == EGameState.Gym);

			// When both needs are low, the lower percent wins and a tie goes to sleep: food 0.10
			// with stamina 0.12 gives FOOD, while 0.12 with 0.12 gives BEDROOM.
			if (isTired && isHungry)
			{
				if(foodPercent < staminaPercent)
					_bubbleType = EBubbleType.FOOD;
				else
					_bubbleType = EBubbleType.BEDROOM;
			}
			else if (isHungry)
				_bubbleType = EBubbleType.FOOD;
			else if (isTired)
				_bubbleType = EBubbleType.BEDROOM;
			else if (StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA))
				_bubbleType = EBubbleType.GYM;
			else if(_bubbleGiftActive && IncentivesManager.Instance.HasFreeGiftOnScreen)
				_bubbleType = EBubbleType.GIFT;
			else
			{
				ResetTimes();
				return false;
			}

			// No bubble appears for a need the player is already in the right room for, such as
			// FOOD in the kitchen; GIFT is never suppressed this way.
			if((_bubbleType == EBubbleType.BEDROOM && inBedRoom) ||
				(_bubbleType == EBubbleType.FOOD && inKichen) ||
				(_bubbleType == EBubbleType.GYM && inGym))
			{
				ResetTimes();
				return false;
			}

			RefreshBubbleSprite(_bubbleType);

			ResetTimes();
			return true;
		}

		/// <summary>
		/// A type with no case here, such as NONE, leaves the previous sprite in place.
		/// </summary>
		private void RefreshBubbleSprite(EBubbleType bubbleType)
		{
			switch (bubbleType)
			{
				case EBubbleType.BEDROOM:
					BubbleButton.Button.normalSprite = "ic-bubble_bedroom";
				break;

				case EBubbleType.FOOD:
					BubbleButton.Button.normalSprite = "ic-bubble_hunger";
				break;

				case EBubbleType.GYM:
					BubbleButton.Button.normalSprite = "ic-bubble_gym";
				break;

				case EBubbleType.GIFT:
					BubbleButton.Button.normalSprite = "ic-bubble_gift";
				break;
			}
		}

		public void ResetTimes()
		{
			_currentShownTime = _bubbleShownTime;
			_currentHiddenTime = _bubbleHiddenTime;
			_currentResetTime = _resetTimeByAction;
			_bubbleIsShown = false;
		}

		public void ResetBubble()
		{
			ResetTimes();
			ShowBubble(false);
		}

		private void Update() 
		{
			if(_bubbleIsShown)
			{
				// While shown, the countdown pauses during the shop tutorial, or during the sleep
				// tutorial when it has no current step.
				if(HasTutorialActive)
				{
					if(TutorialManager.Instance.CurrentTutorial.TutorialId == TutorialManager.TutorialShop || (TutorialManager.Instance.CurrentTutorial.TutorialId == TutorialManager.TutorialSleep
						&& TutorialManager.Instance.CurrentTutorialStep == null))
						return;
				}

				_currentShownTime -= Time.deltaTime;
				if(_currentShownTime <= 0)
				{
					_currentShownTime = _bubbleShownTime;
					ShowBubble(false);
				}
			}
			else
			{
				// While hidden, the reset countdown must run out before the hidden countdown
				// starts, so with reset 10 and hidden 120 the next attempt comes about 130 seconds
				// after ResetTimes.
				_currentResetTime -= Time.deltaTime;
				if(_currentResetTime <= 0)
				{
					_currentHiddenTime -= Time.deltaTime;
					if(_currentHiddenTime <= 0)
					{
						_currentHiddenTime = _bubbleHiddenTime;
						ShowBubble(true);
					}
				}
			}
		}

		/// <summary>
		/// Shows the given bubble type at once, skipping the stat and room checks, but it still
		/// does nothing when the Show setting is off.
		/// </summary>
		public void ForceBubbleState(EBubbleType bubbleType)
		{
			if(_showBubbles)
			{
				_bubbleType = bubbleType;
				_bubbleIsShown = true;
				RefreshBubbleSprite(_bubbleType);
				Show(null);
			}
		}

		public void ShowBubble(bool active)
		{
			if(active)
			{
				// _bubbleIsShown is set only after RefreshBubbleType returns, because that call
				// clears the flag through ResetTimes.
				if(RefreshBubbleType())
				{
					Show(null);
					_bubbleIsShown = true;
				}
				else
					Hide(null);
			}
			else
			{
				Hide(null);
				_bubbleIsShown = false;
			}
		}

		/// <summary>
		/// Subscribed in Show and removed in Hide, this restarts the reset and hidden countdowns so
		/// that the next bubble is pushed back.
		/// </summary>
		private void OnResetHUDTimes(GameEvents.ResetHUDTimes e)
		{
			_currentResetTime = _resetTimeByAction;
			_currentHiddenTime = _bubbleHiddenTime;
		}
	}
}
