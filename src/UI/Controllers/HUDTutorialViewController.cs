/*
 * Drives one tutorial step shown as a popup and decides when that step is done. The data model
 * picks both the prefab under GUI/Tutorials and the camera. ShowView binds the presenter and
 * subscribes to touch, button and game events, and HideView removes the same set. A step completes
 * by the Next button, by a touch when it has no end event condition, or by the one game event
 * matching its id; completion hides the popup, hands the model to TutorialManager and clears it.
 * Skip follows the same order but calls TutorialManager.SkipTutorial.
 */
using System;
using UI.Popups.Controllers;
using UI.Presenters.Tutorials;
using UnityEngine;
using Lean;

namespace UI.Controllers
{
    public class HUDTutorialViewController : PopupViewController
    {
        private HUDTutorialViewPresenter _tutorialView;

        /// <summary>
        /// The step being shown. It becomes null once the step is completed or skipped, and every
        /// handler returns early on null, so late events do nothing.
        /// </summary>
        public TutorialDataModel _currentTutorialDataModel;

        /// <summary>
        /// normalCamera selects the HUD camera; otherwise the sub-HUD camera is used. The presenter
        /// is not bound yet; ShowView binds it.
        /// </summary>
        public HUDTutorialViewController(TutorialDataModel tutorialDataModel, bool normalCamera) : base(UIPaths.Combine("GUI/Tutorials", tutorialDataModel.PrefabType), normalCamera ? GUIManager.CameraType.HUDCamera : GUIManager.CameraType.SubHUDCamera, true)
        {
            _currentTutorialDataModel = tutorialDataModel;
        }

        /// <summary>
        /// Replaced from PopupViewPresenter on each ShowView, so a value set here lasts only until
        /// the next show.
        /// </summary>
        public HUDTutorialViewPresenter TutorialView
        {
            get
            {
                return _tutorialView;
            }
            set
            {
                _tutorialView = value;
            }
        }

        public static HUDTutorialViewController Create(TutorialDataModel tutorialDataModel, bool normalCamera)
        {
            return new HUDTutorialViewController(tutorialDataModel, normalCamera);
        }

        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);
            Debug.LogFormat("[TUTORIAL] showing tutorial {0}", _currentTutorialDataModel.TutorialId);
            // base.ShowView runs first so that PopupViewPresenter exists before it is cast and
            // initialised with the step's model.
            _tutorialView = (HUDTutorialViewPresenter)PopupViewPresenter;
            _tutorialView.InitView(_currentTutorialDataModel);
            // These subscriptions are made on every ShowView and HideView removes each one, so
            // show and hide must be paired or handlers would be added twice.
            LeanTouch.OnFingerDown += OnFingerDown;
            _tutorialView.OnNextButtonClickedEvent += OnNextButtonClicked;
            _tutorialView.OnSkipButtonClickedEvent += OnSkipButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShowHideGameStatesEvent>(OnShowHideGameStatesEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.GymButtonEvent>(OnGymButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.KitchenButtonEvent>(OnKitchenButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.SleepButtonEvent>(OnSleepButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopShown>(OnShopShownEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopClosed>(OnShopClosedEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopCartPurchase>(OnShopCartPurchaseEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopItemInfoEvent>(OnShopItemInfoEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.InventoryFoodButtonEvent>(OnInventoryFoodButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.JumpRopeButtonEvent>(OnJumpRopeButtonEvent);
            // Only the welcome step plays the award sound when shown.
            if(_currentTutorialDataModel.TutorialId == TutorialManager.TutorialWelcome)
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Slider Award", 1f, false, 0f);
            }
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            // Undoes every subscription made in ShowView. It dereferences _tutorialView, so
            // ShowView must have run first.
            base.HideView(endAnimationCallback);
            LeanTouch.OnFingerDown -= OnFingerDown;
            _tutorialView.OnNextButtonClickedEvent -= OnNextButtonClicked;
            _tutorialView.OnSkipButtonClickedEvent -= OnSkipButtonClicked;

            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShowHideGameStatesEvent>(OnShowHideGameStatesEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.GymButtonEvent>(OnGymButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.KitchenButtonEvent>(OnKitchenButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.SleepButtonEvent>(OnSleepButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopShown>(OnShopShownEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopClosed>(OnShopClosedEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopCartPurchase>(OnShopCartPurchaseEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopItemInfoEvent>(OnShopItemInfoEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.InventoryFoodButtonEvent>(OnInventoryFoodButtonEvent);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.JumpRopeButtonEvent>(OnJumpRopeButtonEvent);
        }

        /// <summary>
        /// A touch counts only while a step is loaded and the view reports it as shown. A step that
        /// has an end event condition ignores touches and waits for its game event or a button.
        /// </summary>
        public void OnFingerDown(Lean.LeanFinger touch)
        {
            if (_currentTutorialDataModel == null)
            {
                return;
            }

            if (!_tutorialView.TutorialShown)
            {
                return;
            }

            //Si no tiene evento de fin acaba congelado el juego hasta que el usuario toca
            if (string.IsNullOrEmpty(_currentTutorialDataModel.EndEventCondition))
            {
                CompleteTutorial();
                return;
            }

        }

        private void OnNextButtonClicked(object sender, EventArgs args)
        {
            CompleteTutorial();
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1", 1f, false, 0f);
        }

        private void OnSkipButtonClicked(object sender, EventArgs args)
        {
            SkipTutorial();
            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Botones 1", 1f, false, 0f);
        }

        private void CompleteTutorial()
        {
            // HideView runs first so that no further touch or event reaches this step. The model
            // goes to StartTutorial before it is cleared, because clearing it first would pass
            // null.
            HideView();
            MonoBehaviourSingleton<TutorialManager>.Instance.StartTutorial(_currentTutorialDataModel);
            _currentTutorialDataModel = null;
        }

        private void SkipTutorial()
        {
            // Same order as CompleteTutorial, but TutorialManager is told to skip instead of being
            // handed the model.
            HideView();
            MonoBehaviourSingleton<TutorialManager>.Instance.SkipTutorial();
            _currentTutorialDataModel = null;
        }

        /// <summary>
        /// This one event serves two steps: it completes either the game-state step or the shop
        /// step, and any other step ignores it.
        /// </summary>
        private void OnShowHideGameStatesEvent(GameEvents.ShowHideGameStatesEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if(_currentTutorialDataModel.TutorialId == TutorialManager.TutorialGameState)
                {
                    CompleteTutorial();
                }
                else if(_currentTutorialDataModel.TutorialId == TutorialManager.TutorialShop)
                {
                    CompleteTutorial();
                }
            }
        }

        /// <summary>
        /// Each handler from here on completes the step only when its id equals one specific
        /// TutorialManager step id. For example, a GymButtonEvent arriving while the shop step is
        /// shown is ignored.
        /// </summary>
        private void OnGymButtonEvent(GameEvents.GymButtonEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepGymGameState)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnJumpRopeButtonEvent(GameEvents.JumpRopeButtonEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepJumpRopeGameState)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnKitchenButtonEvent(GameEvents.KitchenButtonEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepKitchenGameState)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnSleepButtonEvent(GameEvents.SleepButtonEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepSleepGameState)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnShopShownEvent(GameEvents.ShopShown e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepShopButton)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnShopClosedEvent(GameEvents.ShopClosed e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepShopExitButton)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnShopCartPurchaseEvent(GameEvents.ShopCartPurchase e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepShopBuyFoodButton)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnShopItemInfoEvent(GameEvents.ShopItemInfoEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepShopInfoFoodButton)
                {
                    CompleteTutorial();
                }
            }
        }

        private void OnInventoryFoodButtonEvent(GameEvents.InventoryFoodButtonEvent e)
        {
            if (_currentTutorialDataModel != null)
            {
                if (_currentTutorialDataModel.TutorialId == TutorialManager.TutorialStepInventoryFoodButton)
                {
                    CompleteTutorial();
                }
            }
        }

        /// <summary>
        /// Returns the Next button's GameObject for TutorialNextButton and null for any other type.
        /// _tutorialView is set only in ShowView, so the view must have been shown first.
        /// </summary>
        public override GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.TutorialNextButton:
                    return _tutorialView.NextButton.Button.gameObject;
            }

            return null;
        }
    }
}
