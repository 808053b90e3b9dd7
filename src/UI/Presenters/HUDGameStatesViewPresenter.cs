/*
 * Keeps the HUD's room panel in step with the current room and with its folded state, and forwards
 * each button click as this view's own event. InitButtons must run once before any click reaches a
 * listener. For the room buttons, a game event is raised on the global EventManager before the
 * view event. The bedroom upgrade button depends on two flags and on CurrentState together, so
 * each member that changes one of them (IsBedroomUpgradeActivate, ActivateGameState,
 * PlayAnimation) ends by calling RefreshBedroomUpgradeButton.
 */
using System;
using UI.Controllers;

namespace UI.Presenters
{
	/// <summary>
	/// The room buttons (gym, kitchen, bedroom), the shop button and the bed upgrade. The current room's
	/// button is marked; the show/hide button folds the panel. The room buttons and the show/hide button
	/// also tell the tutorial that they were used.
	/// </summary>
	public class HUDGameStatesViewPresenter : BaseViewPresenter
	{
		private const string RoomSprite = "bt-room";
		private const string CurrentRoomSprite = "bt-room_selected";

		public ButtonViewPresenter ShowHideGameStatesButton;
		public ButtonViewPresenter GymButton;
		public ButtonViewPresenter KitchenButton;
		public ButtonViewPresenter BedroomButton;
		public ButtonViewPresenter ShopButton;
		public ButtonViewPresenter BedroomUpgradeButton;

		public event EventHandler OnGymButtonClickedEvent;
		public event EventHandler OnKitchenButtonClickedEvent;
		public event EventHandler OnShopButtonClickedEvent;
		public event EventHandler OnBedroomButtonClickedEvent;
		public event EventHandler OnBedroomUpgradeButtonClickedEvent;

		private bool _isBedroomUpgradeActivate;
		private bool _isGameStatesMinimize;

		/// <summary>
		/// Holds the zero value of EGameState until ActivateGameState is first called.
		/// </summary>
		public EGameState CurrentState { get; private set; }

		public bool IsBedroomUpgradeActivate
		{
			get { return _isBedroomUpgradeActivate; }
			set
			{
				_isBedroomUpgradeActivate = value;
				RefreshBedroomUpgradeButton();
			}
		}

		public bool IsGameStatesMinimize
		{
			// Write-only and inverted: setting true calls PlayAnimation(false), which folds the
			// panel.
			set { PlayAnimation(!value); }
		}

		public void InitButtons()
		{
			// This button raises no view event, only the ShowHideGameStatesEvent game event.
			ShowHideGameStatesButton.ButtonClicked += OnShowHideGameStatesButtonClicked;
			GymButton.ButtonClicked += (sender, args) => Forward<GameEvents.GymButtonEvent>(OnGymButtonClickedEvent, sender, args);
			KitchenButton.ButtonClicked += (sender, args) => Forward<GameEvents.KitchenButtonEvent>(OnKitchenButtonClickedEvent, sender, args);
			BedroomButton.ButtonClicked += (sender, args) => Forward<GameEvents.SleepButtonEvent>(OnBedroomButtonClickedEvent, sender, args);
			ShopButton.ButtonClicked += (sender, args) => Forward(OnShopButtonClickedEvent, sender, args);
			BedroomUpgradeButton.ButtonClicked += (sender, args) => Forward(OnBedroomUpgradeButtonClickedEvent, sender, args);
		}

		public void ActivateGameState(EGameState state)
		{
			CurrentState = state;
			// For Gym, Kitchen or Bedroom exactly one room button gets the selected sprite. Any
			// other state leaves all three with the plain sprite.
			GymButton.Button.normalSprite = state == EGameState.Gym ? CurrentRoomSprite : RoomSprite;
			KitchenButton.Button.normalSprite = state == EGameState.Kitchen ? CurrentRoomSprite : RoomSprite;
			BedroomButton.Button.normalSprite = state == EGameState.Bedroom ? CurrentRoomSprite : RoomSprite;
			RefreshBedroomUpgradeButton();
		}

		/// <summary>
		/// Unfolds the panel (the room and shop buttons) or folds it to its show/hide button.
		/// </summary>
		public void PlayAnimation(bool show)
		{
			_isGameStatesMinimize = !show;
			// The show/hide button is left out so the panel can always be unfolded again. The
			// upgrade button is left to RefreshBedroomUpgradeButton.
			foreach (ButtonViewPresenter button in new[] { GymButton, KitchenButton, BedroomButton, ShopButton })
			{
				if (show)
				{
					button.Show();
				}
				else
				{
					button.Hide();
				}
			}
			RefreshBedroomUpgradeButton();
		}

		private void OnShowHideGameStatesButtonClicked(object sender, ButtonPresenterEventArgs args)
		{
			// Passing the current folded flag toggles the panel. When it is folded (true),
			// PlayAnimation(true) unfolds it and clears the flag, and the next click folds it
			// again.
			PlayAnimation(_isGameStatesMinimize);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ShowHideGameStatesEvent());
		}

		private void RefreshBedroomUpgradeButton()
		{
			// All three conditions are needed. For example, with the upgrade active and the player
			// in Bedroom, the button shows only while the panel is unfolded, and folding hides it.
			if (_isBedroomUpgradeActivate && CurrentState == EGameState.Bedroom && !_isGameStatesMinimize)
			{
				BedroomUpgradeButton.Show();
			}
			else
			{
				BedroomUpgradeButton.Hide();
			}
		}

		private static void Forward(EventHandler handler, object sender, EventArgs args)
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}

		private static void Forward<T>(EventHandler handler, object sender, EventArgs args) where T : new()
		{
			// The game event goes out before the view's handler runs, so its listeners see the
			// click first. T needs a parameterless constructor.
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new T());
			Forward(handler, sender, args);
		}
	}
}
