using System;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// The gym's bar of four activities. An owned activity shows its button and, while it can still be
	/// upgraded, its upgrade button; a locked one shows a locked button with its price and the player
	/// level it asks for.
	/// </summary>
	public class HUDActivitiesViewPresenter : BaseViewPresenter
	{
		private const float FadeTime = 0.3f;

		public ButtonViewPresenter TreadmillButtonUnlocked;
		public ButtonViewPresenter TreadmillButtonLocked;
		public ButtonViewPresenter TreadmillUpgradeButton;
		public ButtonViewPresenter JumpRopeButtonUnlocked;
		public ButtonViewPresenter JumpRopeButtonLocked;
		public ButtonViewPresenter JumpRopeUpgradeButton;
		public ButtonViewPresenter DumbbellsButtonUnlocked;
		public ButtonViewPresenter DumbbellsButtonLocked;
		public ButtonViewPresenter DumbbellsUpgradeButton;
		public ButtonViewPresenter BoxingButtonUnlocked;
		public ButtonViewPresenter BoxingButtonLocked;
		public ButtonViewPresenter BoxingUpgradeButton;

		public event EventHandler OnTreadmillButtonClickedEvent;
		public event EventHandler OnJumpRopeButtonClickedEvent;
		public event EventHandler OnDummbelsButtonClickedEvent;
		public event EventHandler OnBoxingButtonClickedEvent;
		public event EventHandler OnTreadmillUpgradeButtonClickedEvent;
		public event EventHandler OnJumpRopeUpgradeButtonClickedEvent;
		public event EventHandler OnDummbelsUpgradeButtonClickedEvent;
		public event EventHandler OnBoxingUpgradeButtonClickedEvent;

		public bool IsTreadmillActivate
		{
			get { return TreadmillButtonUnlocked.gameObject.activeSelf; }
			set { SetActivate(TreadmillButtonUnlocked, TreadmillButtonLocked, TreadmillUpgradeButton, value); }
		}

		public bool IsJumpRopeActivate
		{
			get { return JumpRopeButtonUnlocked.gameObject.activeSelf; }
			set { SetActivate(JumpRopeButtonUnlocked, JumpRopeButtonLocked, JumpRopeUpgradeButton, value); }
		}

		public bool IsDummblesActivate
		{
			get { return DumbbellsButtonUnlocked.gameObject.activeSelf; }
			set { SetActivate(DumbbellsButtonUnlocked, DumbbellsButtonLocked, DumbbellsUpgradeButton, value); }
		}

		public bool IsBoxingActivate
		{
			get { return BoxingButtonUnlocked.gameObject.activeSelf; }
			set { SetActivate(BoxingButtonUnlocked, BoxingButtonLocked, BoxingUpgradeButton, value); }
		}

		public bool IsTreadmillUpgradeActivate
		{
			set { TreadmillUpgradeButton.gameObject.SetActive(value); }
		}

		public bool IsJumpRopeUpgradeActivate
		{
			set { JumpRopeUpgradeButton.gameObject.SetActive(value); }
		}

		public bool IsDumbellsUpgradeActivate
		{
			set { DumbbellsUpgradeButton.gameObject.SetActive(value); }
		}

		public bool IsBoxingUpgradeActivate
		{
			set { BoxingUpgradeButton.gameObject.SetActive(value); }
		}

		/// <summary>
		/// Wires the buttons and writes their labels from the catalog.
		/// </summary>
		public void InitButtons()
		{
			// A locked button opens the unlock offer, as the owned one starts the activity: the
			// controller tells them apart by the activity's level.
			Wire(TreadmillButtonUnlocked, TreadmillButtonLocked, () => OnTreadmillButtonClickedEvent);
			Wire(JumpRopeButtonUnlocked, JumpRopeButtonLocked, () => OnJumpRopeButtonClickedEvent);
			Wire(DumbbellsButtonUnlocked, DumbbellsButtonLocked, () => OnDummbelsButtonClickedEvent);
			Wire(BoxingButtonUnlocked, BoxingButtonLocked, () => OnBoxingButtonClickedEvent);
			Wire(TreadmillUpgradeButton, null, () => OnTreadmillUpgradeButtonClickedEvent);
			Wire(JumpRopeUpgradeButton, null, () => OnJumpRopeUpgradeButtonClickedEvent);
			Wire(DumbbellsUpgradeButton, null, () => OnDummbelsUpgradeButtonClickedEvent);
			Wire(BoxingUpgradeButton, null, () => OnBoxingUpgradeButtonClickedEvent);
			// The tutorial's jump rope step ends on this button.
			JumpRopeButtonUnlocked.ButtonClicked += (sender, e) => GameEngine.Instance.EventManager.Raise(new GameEvents.JumpRopeButtonEvent());

			SetLabels(TreadmillButtonUnlocked, TreadmillButtonLocked, "com.fitthefat2.activity_treadmill");
			SetLabels(JumpRopeButtonUnlocked, JumpRopeButtonLocked, "com.fitthefat2.activity_jump_rope");
			SetLabels(DumbbellsButtonUnlocked, DumbbellsButtonLocked, "com.fitthefat2.activity_dumbbells");
			SetLabels(BoxingButtonUnlocked, BoxingButtonLocked, "com.fitthefat2.activity_boxing");
		}

		/// <summary>
		/// Fades the bar in or out.
		/// </summary>
		public void PlayAnimation(bool show)
		{
			TweenAlpha.Begin(gameObject, FadeTime, show ? 1f : 0f);
		}

		private void Wire(ButtonViewPresenter button, ButtonViewPresenter lockedButton, Func<EventHandler> clickedEvent)
		{
			EventHandler<ButtonPresenterEventArgs> handler = (sender, e) =>
			{
				EventHandler clicked = clickedEvent();
				if (clicked != null)
				{
					clicked(this, e);
				}
			};
			button.ButtonClicked += handler;
			if (lockedButton != null)
			{
				lockedButton.ButtonClicked += handler;
			}
		}

		private static void SetActivate(ButtonViewPresenter unlocked, ButtonViewPresenter locked, ButtonViewPresenter upgrade, bool value)
		{
			unlocked.gameObject.SetActive(value);
			locked.gameObject.SetActive(!value);
			if (!value)
			{
				upgrade.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The owned button's label holds the activity's name; the locked button's label its price and its
		/// LevelLabel the player level asked for.
		/// </summary>
		private static void SetLabels(ButtonViewPresenter unlocked, ButtonViewPresenter locked, string activityId)
		{
			ActivityDataModel activity = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(activityId);
			unlocked.ButtonLabel.text = activity.LocalizedDisplayName;
			locked.ButtonLabel.text = activity.Coins.ToString();
			locked.transform.Find("LevelLabel").GetComponent<UILabel>().text = activity.PlayerLevel.ToString();
		}
	}
}
