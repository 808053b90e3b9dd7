/*
 * Shows a thinking bubble on the HUD; tapping it moves the player to the game state the bubble
 * points at. The constructor loads the prefab, prepares its buttons and subscribes to the bubble
 * click, which stays attached until Uninitialize. The game-state listener is added by Show or
 * ShowWithoutTransition and removed by Hide or HideWithoutTransition, so the bubble resets on
 * state changes only while the HUD is showing. New game states are built from their type name
 * through reflection.
 */
using System;
using UI.Presenters;


namespace UI.Controllers
{
    public class HUDThinkingBubblesViewController : HUDBaseController
    {
        private HUDThinkingBubblesViewPresenter _bubblesView;

        private GameStateManager.GameState state;
        /// <summary>
        /// Bubble type copied from the view at the start of each click.
        /// </summary>
        private EBubbleType _bubbleType;

        public HUDThinkingBubblesViewController()
        {
            InstantiateHud(UIPaths.KHUDThinkingBubblesView, GUIManager.CameraType.HUDCamera);
            _bubblesView = (UI.Presenters.HUDThinkingBubblesViewPresenter)HudView;
            _bubblesView.InitButtons();
            RegisterEvents();
        }


        public static HUDThinkingBubblesViewController Create()
        {
            return new HUDThinkingBubblesViewController();
        }

        #region UI Listeners

        /// <summary>
        /// Only the bubble click is wired here; the state-change listener follows show and hide
        /// instead.
        /// </summary>
        void RegisterEvents()
        {
            _bubblesView.OnBubbleButtonClickedEvent += OnBubbleButtonClicked;
        }

        void UnregisterEvents()
        {
            _bubblesView.OnBubbleButtonClickedEvent -= OnBubbleButtonClicked;
        }

        public override void Uninitialize()
        {
            UnregisterEvents();
        }

        #endregion

        #region Presenter Listeners
        /// <summary>
        /// Only this path calls ShowBubble(true). ShowWithoutTransition attaches the listener but
        /// leaves the bubble as it is.
        /// </summary>
        public override void Show()
        {
            base.Show();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnChangeNewState);

            _bubblesView.ShowBubble(true);
        }

        public override void Hide()
        {
            base.Hide();
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChangeNewState>(OnChangeNewState);
        }

        public override void ShowWithoutTransition()
        {
            base.ShowWithoutTransition();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(OnChangeNewState);
        }

        public override void HideWithoutTransition()
        {
            base.HideWithoutTransition();
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ChangeNewState>(OnChangeNewState);
        }

        public void ForceBubbleState(EBubbleType bubbleType)
        {
            _bubblesView.ForceBubbleState(bubbleType);
        }

        #endregion

        #region Listeners

        /// <summary>
        /// If the player is already in the bubble's target state, or its paired state (Sleep for
        /// Bedroom, EatandDrink for Kitchen), the bubble is reset and no state change happens.
        /// Otherwise the matching state is created by name. A GIFT bubble never changes state: it
        /// raises GiftGlowing with IsShow true and then resets.
        /// </summary>
        void OnBubbleButtonClicked(object sender, EventArgs args)
        {
            _bubbleType = _bubblesView.BubbleType;
            switch (_bubbleType)
            {
                case EBubbleType.BEDROOM:
                    if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>())
                    {
                        _bubblesView.ResetBubble();
                        return;
                    }
                    ChangeGameState("GameStateBedroom");
                    break;
                case EBubbleType.FOOD:
                    if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateKitchen>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateEatandDrink>())
                    {
                        _bubblesView.ResetBubble();
                        return;
                    }
                    ChangeGameState("GameStateKitchen");
                    break;
                case EBubbleType.GYM:
                    if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>())
                    {
                        _bubblesView.ResetBubble();
                        return;
                    }
                    ChangeGameState("GameStateGym");
                    break;
                case EBubbleType.GIFT:
                    MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.GiftGlowing>(new GameEvents.GiftGlowing() { IsShow = true });
                    _bubblesView.ResetBubble();
                    break;
            }
        }

        /// <summary>
        /// Any new state except exactly GameStateSleep resets the bubble, so the bubble survives
        /// only a change into sleep.
        /// </summary>
        void OnChangeNewState(GameEvents.ChangeNewState e)
        {
            if(e.newState.GetType() == typeof(GameStateSleep))
            {
                return;
            }

            _bubblesView.ResetBubble();
        }

		/// <summary>
		/// Sets the animator's Activity parameter to None before switching. Type.GetType must be
		/// able to resolve the bare name passed in, and Activator.CreateInstance needs a
		/// parameterless constructor. A type that is not a GameState becomes null through the as
		/// cast.
		/// </summary>
		void ChangeGameState(string gameState)
		{
			MonoBehaviourSingleton<Player>.Instance.animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.None);
			Type classType = Type.GetType(gameState);
            GameStateManager.GameState newGameState = Activator.CreateInstance(classType) as GameStateManager.GameState;
            MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(newGameState);
		}

        #endregion
    }
}
