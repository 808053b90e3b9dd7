/*
 * Runs the inventory popup, which lists the food and powerup items the player owns and lets the
 * player use one by tapping it or by dragging a prop out of it. ShowView finds the scene placers,
 * wires the presenter's button events and has ShowTab build each tab's item views through
 * CreateItemViews the first time the tab opens; later openings only rescale them. Using an item
 * instantiates its prefab and then places it under a food or drink placer, hands it to the game
 * state, applies it at once or defers it past a wake-up. After that, one unit of stock is removed.
 * The fields _currentShopFood, _currentPowerup, _currentItemView and _foodObjDragged carry the
 * item in use across press, drag, release and the FoodEaten or PowerupConsumed events. While one
 * of these is set, the exit and shop-shortcut buttons do nothing.
 */
using SRF;
using System;
using System.Collections.Generic;
using UI.Popups.Presenters;
using UI.Presenters;
using UnityEngine;

namespace UI.Popups.Controllers
{
	public class PopupInventoryViewController : PopupViewController
	{
        /// <summary>
        /// Assigned from the base PopupViewPresenter in ShowView and null until the popup has first
        /// been shown, which HideView and OnPopupStatsActive check for.
        /// </summary>
        public PopupInventoryViewPresenter PopupInventoryView;

        /// <summary>
        /// Scene objects tagged FoodPlacer and DrinksPlacer, looked up again on every ShowView.
        /// PutFoodOnPlate parents used items under them: drinks and all powerups go under the drink
        /// placer.
        /// </summary>
        private GameObject _foodPlacer;
        private GameObject _drinkPlacer;
        /// <summary>
        /// Prop instance created by OnDragPropButtonClicked and moved by the presenter's input. The
        /// release handlers treat null as no drag having happened; otherwise they reparent the prop
        /// onto a placer or destroy it.
        /// </summary>
        private GameObject _foodObjDragged;


        /// <summary>
        /// Set on press. _currentShopFood and _currentPowerup below mark the item in use and stay
        /// set until a FoodEaten or PowerupConsumed event applies its effects, a full-stat refusal
        /// clears them, or HideView runs.
        /// </summary>
        private ShopItemViewPresenter _currentItemView;
        private FoodItemDataModel _currentShopFood;
        private PowerupDataModel _currentPowerup;

        /// <summary>
        /// True only when a stats popup hid this one, so that this popup reopens when that one
        /// closes.
        /// </summary>
        private bool _hiddenByAnotherPanel;

        /// <summary>
        /// _state is the tab to show and _lastState the one shown before it. ActivateShopState
        /// shifts the values and ShowTab hides _lastState, then shows _state.
        /// </summary>
        private EInventoryState _state;
        private EInventoryState _lastState;

        private ShopSubContainerViewPresenter _currentContainer;

        /// <summary>
        /// Public backing field of InventoryActive. Writing the field directly skips the presenter
        /// update and the button enabling that the property setter does.
        /// </summary>
        public bool _inventoryActive = true;

        /// <summary>
        /// Tab keys ("food", "powerup") whose item views have been built since the last ShowView.
        /// Clearing it makes the next ShowTab rebuild that tab from current stock.
        /// </summary>
        private List<string> tabOpened = new List<string>();

        /// <summary>
        /// Listeners are registered at construction, so FoodEaten, PowerupConsumed,
        /// PopupStatsActive and ShopShown are handled whether or not the popup is showing.
        /// </summary>
        public PopupInventoryViewController() : base(UIPaths.KPopupInventoryView)
        {
            RegisterEvents();
        }

        public bool InventoryActive
        {
            get
            {
                return _inventoryActive;
            }
            // Mirrors the value to the presenter when one exists. True enables every coin button
            // of the current tab; false disables all of them, the pressed item included, because
            // inactiveCurrent is passed as false.
            set
            {
                _inventoryActive = value;

                if (PopupInventoryView != null)
                {
                    PopupInventoryView.InventoryActive = value;
                }
                ActiveElements(_inventoryActive, false);         
            }
        }

        public static PopupInventoryViewController Create()
        {
            return new PopupInventoryViewController();
        }

        /// <summary>
        /// Each show subscribes the four presenter button handlers and HideView removes them, so
        /// they stay single while shows and hides alternate.
        /// </summary>
        public override void ShowView(Action endAnimationCallback = null)
        {
            base.ShowView(endAnimationCallback);

            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Down Menu appears");

            // Forgets which tabs were built, so ShowTab recreates item views from the inventory as
            // it is now.
            tabOpened.Clear();

            _foodPlacer = GameObject.FindWithTag("FoodPlacer");
            _drinkPlacer = GameObject.FindWithTag("DrinksPlacer");

            // Explicit cast, so it throws if the loaded view carries another presenter type.
            PopupInventoryView = (PopupInventoryViewPresenter)PopupViewPresenter;

            PopupInventoryView.InitButtons();

            PopupInventoryView.DragPropButtonClicked += OnDragPropButtonClicked;
           PopupInventoryView.DiscardPropButtonClicked += OnDiscardPropButtonClicked;
            PopupInventoryView.OnPowerupsButtonClickedEvent += PowerupsButtonClicked;
            PopupInventoryView.OnFoodButtonClickedEvent += FoodButtonClicked;

            // In gym, bedroom or sleep the powerup tab is forced. Elsewhere _state keeps the tab
            // last chosen, or the enum's default value on first show.
            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() || 
                MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>() || 
                MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                ActivateShopState(EInventoryState.Powerups);
            }

            // Builds or rescales the tab in _state and makes it _currentContainer before
            // ActiveElements walks its buttons.
            ShowTab();

            ActiveElements(InventoryActive, false);
        }

        public override void HideView(Action endAnimationCallback = null)
        {
            // Never shown means no presenter and no subscribed handlers, so there is nothing to
            // hide or unwire.
            if (PopupInventoryView == null)
            {
                return;
            }
            base.HideView(endAnimationCallback);

            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Down Menu disappears");

            PopupInventoryView.DragPropButtonClicked -= OnDragPropButtonClicked;
           PopupInventoryView.DiscardPropButtonClicked -= OnDiscardPropButtonClicked;          
            PopupInventoryView.OnPowerupsButtonClickedEvent -= PowerupsButtonClicked;
            PopupInventoryView.OnFoodButtonClickedEvent -= FoodButtonClicked;


            // Clearing these drops any item in progress, so a FoodEaten or PowerupConsumed event
            // arriving after the hide applies no effects.
            _currentPowerup = null;
            _currentShopFood = null;
            _currentItemView = null;
        }

        public void RegisterEvents()
        {
            // Removes the same four listeners before adding them, so that calling this more than
            // once aims at a single subscription per event type.
            UnregisterEvents();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.FoodEaten>(OnFoodEaten);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);            
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.PopupStatsActive>(OnPopupStatsActive);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopShown>(OnShopShown);
        }

        public void UnregisterEvents()
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.FoodEaten>(OnFoodEaten);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PowerupConsumed>(OnPowerupConsumed);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.PopupStatsActive>(OnPopupStatsActive);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopShown>(OnShopShown);
        }

        /// <summary>
        /// Walks the current tab's item views and skips null entries. active true enables every
        /// coin button. active false disables them all, or, with inactiveCurrent true, all except
        /// _currentItemView. Example: dragging from the second of four items calls (false, true),
        /// which leaves only the second item's button enabled.
        /// </summary>
        private void ActiveElements(bool active, bool inactiveCurrent)
        {            
            if (_currentContainer != null && _currentContainer.ItemsViews != null)
            {
                for (int i = 0; i < _currentContainer.ItemsViews.Count; i++)
                {
                    if (_currentContainer.ItemsViews[i] == null)
                    {
                        continue;
                    }
                
                    if (active)
                    {
                        _currentContainer.ItemsViews[i].ItemCoinsButton.Enable();
                    }
                    else
                    {
                        if (inactiveCurrent)
                        {
                            if (_currentItemView != _currentContainer.ItemsViews[i])
                            {
                                _currentContainer.ItemsViews[i].ItemCoinsButton.Disable();
                            }
                        }
                        else
                        {
                            _currentContainer.ItemsViews[i].ItemCoinsButton.Disable();
                        }               
                    }
                }
            }
        }

        private void PowerupsButtonClicked(object sender, EventArgs e)
        {
            // Ignored during a tutorial. Otherwise switches to the powerup tab and reapplies
            // button enabling to it.
            if (PopupInventoryView.HasTutorialActive) { return; }

            ActivateShopState(EInventoryState.Powerups);
            ShowTab();

            ActiveElements(InventoryActive, false);
        }

        /// <summary>
        /// The food tab is shown inside the popup only outside gym, bedroom and sleep. In those
        /// states the button leaves for the kitchen instead, or starts the shop tutorial when no
        /// tutorial is running and the shop tutorial is unfinished.
        /// </summary>
        private void FoodButtonClicked(object sender, EventArgs e)
        {
            if (PopupInventoryView.HasTutorialActive) { return; }


            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                // While asleep the player wakes first: the camera reset and the kitchen change or
                // tutorial happen in the callback, while the popup hides at once.
                GameStateSleep state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                state.PlayerWakeUp(() =>
                {
                    MonoBehaviourSingleton<Player>.Instance.ResetCameraPosition();                    
                    if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial == null && !MonoBehaviourSingleton<TutorialManager>.Instance.IsShopTutorialFinished())
                    {
                        MonoBehaviourSingleton<TutorialManager>.Instance.CheckAndApplyShopTutorial(true, "KitchenButton");
                        MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
                    }
                    else
                    {
                        MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateKitchen());
                    }
                });

                HideView();
            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>())
            {
                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial == null && !MonoBehaviourSingleton<TutorialManager>.Instance.IsShopTutorialFinished())
                {
                    MonoBehaviourSingleton<TutorialManager>.Instance.CheckAndApplyShopTutorial(true, "KitchenButton");
                    MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
                }
                else
                {
                    MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateKitchen());
                }

                HideView();
            }
            else
            {
                ActivateShopState(EInventoryState.Food);
                ShowTab();

                ActiveElements(InventoryActive, false);
            }
        }      

        /// <summary>
        /// Only records the states; nothing changes on screen until ShowTab. Example: Food followed
        /// by Powerups leaves _lastState at Food and _state at Powerups.
        /// </summary>
        public void ActivateShopState(EInventoryState state)
        {
            _lastState = _state;
            _state = state;        
        }

        /// <summary>
        /// List index 0 holds the food tab and index 1 the powerup tab.
        /// The tab left behind (_lastState) is hidden and deactivated before the new one is shown.
        /// </summary>
        private void ShowTab()
        {
            ShopSubContainerViewPresenter foodStateContainer = PopupInventoryView.InventoryContainerViewList[0];
            ShopSubContainerViewPresenter powerupStateContainer = PopupInventoryView.InventoryContainerViewList[1];

            if (_lastState == EInventoryState.Food)
            {
                foodStateContainer.HideWithoutTransition();
                foodStateContainer.gameObject.SetActive(false);
            }
            else if (_lastState == EInventoryState.Powerups)
            {
                powerupStateContainer.HideWithoutTransition();
                powerupStateContainer.gameObject.SetActive(false);
            }

            if (_state == EInventoryState.Food)
            {
                PopupInventoryView.ActivateInventoryState(EInventoryState.Food);
                foodStateContainer.gameObject.SetActive(true);    

                // First opening of the tab since ShowView builds views from inventory stock; later
                // openings only rescale the views already there.
                if (!tabOpened.Contains("food"))
                {
                    tabOpened.Add("food");
                    List<ShopItemViewPresenter> foodItemViews = CreateItemViews("food");
                    foodStateContainer.ShowItems(foodItemViews, false);
                    foodStateContainer.ShowWithoutTransition();
                }
                else
                {
                    foodStateContainer.ResscaleItems();
                }
                      
                foodStateContainer.ShowWithoutTransition();

                // ActiveElements and both Remove...FromInventory methods act on _currentContainer,
                // so it has to follow the visible tab.
                _currentContainer = foodStateContainer;
            }
            else if (_state == EInventoryState.Powerups)
            {
                PopupInventoryView.ActivateInventoryState(EInventoryState.Powerups);
                powerupStateContainer.gameObject.SetActive(true);

                if (!tabOpened.Contains("powerup"))
                {
                    tabOpened.Add("powerup");
                    List<ShopItemViewPresenter> powerupItemViews = CreateItemViews("powerup");
                    powerupStateContainer.ShowItems(powerupItemViews, false);
                    powerupStateContainer.ShowWithoutTransition();
                }
                else {
                    powerupStateContainer.ResscaleItems();
                }
               

                powerupStateContainer.ShowWithoutTransition();

                _currentContainer = powerupStateContainer;
            }      
        }
                
        /// <summary>
        /// Returns one view per owned item plus, as the last entry, a shortcut view whose button
        /// opens the shop on the matching tab. Any other type string returns null.
        /// </summary>
        private List<ShopItemViewPresenter> CreateItemViews(string type)
        {

            if (type == "food")
            {
                Dictionary<FoodItemDataModel, InventoryEntry> foodItems = MonoBehaviourSingleton<InventoryManager>.Instance.FoodItemsDictionary;

                List<ShopItemViewPresenter> itemViews = InstantiateItemViews(foodItems);

                for (int i = 0; i < itemViews.Count; i++)
                {
                    // The view's Name holds the item id, which is resolved back to the data model;
                    // that model then serves as the key into the inventory dictionary to read the
                    // amount.
                    FoodItemDataModel shopItem = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetails(itemViews[i].Name);
                    SetupItemsViewData(itemViews[i], shopItem, foodItems[shopItem].Amount);
                }

                ShopItemViewPresenter shortcutTab = InstantiateItemShopShorcutViews();

                shortcutTab.ItemCoinsButton.ButtonClicked += (object sender, ButtonPresenterEventArgs e) => { OnFoodSortcutItemButtonClicked(); };

                itemViews.Add(shortcutTab);

                return itemViews;
            }
            else if (type == "powerup")
            {
                Dictionary<PowerupDataModel, InventoryEntry> powerupItems = MonoBehaviourSingleton<InventoryManager>.Instance.PowerupItemsDictionary;

                List<ShopItemViewPresenter> itemViews = InstantiateItemViews(powerupItems);

                for (int i = 0; i < itemViews.Count; i++)
                {
                    PowerupDataModel shopItem = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupDetails(itemViews[i].Name);
                    // A powerup view whose id the powerup manager does not resolve is left without
                    // data or button handlers.
                    if (shopItem != null)
                        SetupItemsViewData(itemViews[i], shopItem, powerupItems[shopItem].Amount);
                }

                ShopItemViewPresenter shortcutTab = InstantiateItemShopShorcutViews();

                shortcutTab.ItemCoinsButton.ButtonClicked += (object sender, ButtonPresenterEventArgs e) => { OnPowerupSortcutItemButtonClicked(); };

                itemViews.Add(shortcutTab);

                return itemViews;
            }

            return null;
        }

        private List<ShopItemViewPresenter> InstantiateItemViews(Dictionary<FoodItemDataModel, InventoryEntry> items)
        {
            // Capacity is count + 1 to leave room for the shortcut view that CreateItemViews
            // appends.
            List<ShopItemViewPresenter> itemViewList = new List<ShopItemViewPresenter>(items.Count + 1);

            foreach (KeyValuePair<FoodItemDataModel, InventoryEntry> item in items)
            {
                // Drinks and solid food use different prefabs, but both are later filled by the
                // food overload of SetupItemsViewData.
                var itemView = MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType(item.Key.IsDrink ? "drink" : "food")).GetComponent<ShopItemViewPresenter>();
                itemView.Name = item.Key.ItemId;
                itemView.IsInventoryItem(true);

                itemViewList.Add(itemView);
            }

            return itemViewList;
        }

        private List<ShopItemViewPresenter> InstantiateItemViews(Dictionary<PowerupDataModel, InventoryEntry> items)
        {
            List<ShopItemViewPresenter> itemViewList = new List<ShopItemViewPresenter>(items.Count + 1);

            foreach (KeyValuePair<PowerupDataModel, InventoryEntry> item in items)
            {
                var itemView = MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType("powerup")).GetComponent<ShopItemViewPresenter>();
                itemView.Name = item.Key.ItemId;
                itemView.IsInventoryItem(true);

                itemViewList.Add(itemView);
            }

            return itemViewList;
        }

        private ShopItemViewPresenter InstantiateItemShopShorcutViews()
        {
            // The empty type falls to the else branch of GetPrefabForShopItemType and gives the
            // open-shop view. No Name is set, since this view stands for no item.
            var itemView = MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType(string.Empty)).GetComponent<ShopItemViewPresenter>();
            itemView.IsInventoryItem(true);

            return itemView;
        }

        /// <summary>
        /// Any type other than drink, food or powerup maps to the open-shop view path.
        /// </summary>
        private GameObject GetPrefabForShopItemType(string type)
        {
            string localPath = string.Empty;
            if (type == "drink")
            {
                localPath = UIPaths.KInventoryDrinkView;
            }
            else if (type == "food")
            {
                localPath = UIPaths.KInventoryFoodView;
            }
            else if (type == "powerup")
            {
                localPath = UIPaths.KInventoryPowerupView;
            }
            else
            {
                localPath = UIPaths.KInventoryOpenShopView;
            }
            return Resources.Load<GameObject>(localPath);
        }

        private void SetupItemsViewData(ShopItemViewPresenter itemView, FoodItemDataModel shopItem, int amount)
        {
            // This cast throws unless the prefab's component is an InventoryItemViewPresenter, so
            // inventory prefabs must carry that type.
            InventoryItemViewPresenter inventoryView = (InventoryItemViewPresenter)itemView;
            inventoryView.SetButtons("Food", shopItem.DisplayName, shopItem.ShopPrefabName, amount, string.Empty);
            // Only items that are neither drinks nor eaten with a spoon get true here.
            inventoryView.SetFood(!shopItem.UseSpoon && !shopItem.IsDrink);

            // Each lambda captures this view and model, so click, press and release all act on the
            // same item.
            itemView.ItemCoinsButton.ButtonClicked += (object sender, ButtonPresenterEventArgs e) => { OnInventoryFoodButtonClicked(itemView, shopItem); };
            itemView.ItemCoinsButton.ButtonPressed += (object sender, ButtonPresenterEventArgs e) => { OnInventoryFoodPressed(itemView, shopItem); };
            itemView.ItemCoinsButton.ButtonReleased += (object sender, ButtonPresenterEventArgs e) => { OnInventoryFoodButtonRelease(itemView, shopItem); };
        }

        private void SetupItemsViewData(ShopItemViewPresenter itemView, PowerupDataModel shopItem, int amount)
        {
            InventoryItemViewPresenter inventoryView = (InventoryItemViewPresenter)itemView;

            // NoWeightGain and DoubleWeightLoss use the powerup button layout. Other types show
            // the display name only when PowerupEffectTime is -1 and pass an empty string
            // otherwise.
            if (shopItem.EPowerupType == PowerupDataModel.EnumPowerupType.NoWeightGain || shopItem.EPowerupType == PowerupDataModel.EnumPowerupType.DoubleWeightLoss)
            {
                inventoryView.SetPowerupButtons("Powerup", shopItem.DisplayName, shopItem.ShopPrefabName, amount);
            }
            else
            {
                inventoryView.SetButtons("Powerup", shopItem.PowerupEffectTime == -1 ? shopItem.DisplayName : string.Empty, shopItem.ShopPrefabName, amount, string.Empty);
            }

            itemView.ItemCoinsButton.ButtonClicked += (object sender, ButtonPresenterEventArgs e) => { OnInventoryPowerupButtonClicked(itemView, shopItem); };
            itemView.ItemCoinsButton.ButtonPressed += (object sender, ButtonPresenterEventArgs e) => { OnInventoryPowerupPressed(itemView, shopItem); };
            itemView.ItemCoinsButton.ButtonReleased += (object sender, ButtonPresenterEventArgs e) => { OnInventoryPowerupButtonRelease(itemView, shopItem); };
        }

        protected override void HandleExitButtonClicked(object sender, EventArgs e)
        {
            // Exit is blocked while an item is in use or a tutorial is active; otherwise the popup
            // closes and restores the HUD for the current game state.
            if (_currentShopFood != null || _currentPowerup != null)
            {
                return;
            }

            if (PopupInventoryView.HasTutorialActive) { return; }

            CloseView(true);
        }

        /// <summary>
        /// showGameSates true restores the HUD for eat-and-drink, gym, bedroom or sleep, while any
        /// other state only hides. OnShopShown passes false so that the shop keeps the screen.
        /// </summary>
        public void CloseView(bool showGameSates)
        {
            if (showGameSates)
            {
                if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateEatandDrink>())
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Kitchen);
                }
                else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>())
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Gym);
                }
                else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
                }
            }

            HideView();
        }

        /// <summary>
        /// Same guards as the exit button. Hides this popup before opening the shop on the food
        /// tab.
        /// </summary>
        private void OnFoodSortcutItemButtonClicked()
        {
            if (_currentShopFood != null || _currentPowerup != null)
            {
                return;
            }

            if (PopupInventoryView.HasTutorialActive) { return; }

            HideView();
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop(true, EShopState.Food);
        }

        private void OnPowerupSortcutItemButtonClicked()
        {
            if (_currentShopFood != null || _currentPowerup != null)
            {
                return;
            }

            if (PopupInventoryView.HasTutorialActive) { return; }

            HideView();
            MonoBehaviourSingleton<GUIManager>.Instance.ActivePopupShop(true, EShopState.Powerups);
        }
        
        /// <summary>
        /// Tap-to-use path. During a tutorial the tap counts only when the current step is the
        /// inventory food button step.
        /// </summary>
        private void OnInventoryFoodButtonClicked(ShopItemViewPresenter itemView, FoodItemDataModel shopFood)
        {
            if (!InventoryActive)
            {
                return;
            }

            if (PopupInventoryView.HasTutorialActive)
            {
                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep == null)
                    return;

                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep != null)
                {
                    if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep.TutorialId != TutorialManager.TutorialStepInventoryFoodButton)
                    {
                        return;
                    }
                }
            }

            // When food is full or infinite food is on, the item is not used: the tracked state is
            // cleared, the player plays the full reaction and the inventory is re-enabled.
            if (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.FOOD) || MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood)
            {
                _currentPowerup = null;
                _currentShopFood = null;
                _currentItemView = null;
                MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
                MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(AnimationConstants.Triggers.IsFoodFull);
                InventoryActive = true;
                return;
            }

            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Blue Food Button");
            GameObject foodViewObj = Resources.Load<GameObject>("Shop/Food/" + shopFood.ShopPrefabName);
            GameObject foodObj = GameObject.Instantiate(foodViewObj);

            // Kept so that OnFoodEaten can apply this item's effects when the eat event arrives.
            _currentShopFood = shopFood;

            // PutFoodOnPlate disables the inventory, and it stays disabled until InventoryActive
            // is set true again, for example by ActivateNextStepInventory.
            PutFoodOnPlate(foodObj, shopFood.IsDrink, false);

            // Stock drops by one when the item is placed, before it is eaten.
            RemoveFoodItemFromInventory(itemView, shopFood);
        }

        /// <summary>
        /// Press only records the item and asks the presenter to watch finger movement; no prop
        /// exists until OnDragPropButtonClicked creates _foodObjDragged.
        /// </summary>
        private void OnInventoryFoodPressed(ShopItemViewPresenter itemView, FoodItemDataModel shopFood)
        {
            if (!InventoryActive)
            {
                return;
            }

            _currentItemView = itemView;
            _currentShopFood = shopFood;

            PopupInventoryView.CheckMovementFinger(true);
        }

        /// <summary>
        /// Release ends a drag: scrolling is restored, input stops following the prop and the
        /// item's dummy icon is shown again.
        /// </summary>
        private void OnInventoryFoodButtonRelease(ShopItemViewPresenter itemView, FoodItemDataModel shopFood)
        {
            if (PopupInventoryView.HasTutorialActive)
            {
                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep == null)
                    return;

                if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep != null)
                {
                    if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep.TutorialId != TutorialManager.TutorialStepInventoryFoodButton)
                    {
                        return;
                    }
                }
            }

            PopupInventoryView.ActiveScroll(true);
            PopupInventoryView.SetInput(false, null);
            itemView.PropDummy.gameObject.SetActive(true);

            // A release without a drag clears only _currentShopFood; _currentItemView keeps the
            // pressed view.
            if (_foodObjDragged == null)
            {
                _currentShopFood = null;
                return;
            }

            // With food full or infinite food on, the dragged prop is destroyed instead of placed,
            // and the stock is left as it was.
            if (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.FOOD) || MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood)
            {
                if (_foodObjDragged != null)
                {
                    GameObject.Destroy(_foodObjDragged);
                    _foodObjDragged = null;
                }

                _currentPowerup = null;
                _currentShopFood = null;
                _currentItemView = null;
                MonoBehaviourSingleton<Player>.Instance.StopCurrentReaction();
                MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(AnimationConstants.Triggers.IsFoodFull);

                InventoryActive = true;
                return;
            }

            // The dragged instance itself is reparented onto the placer, so no new prefab is
            // loaded here.
            PutFoodOnPlate(_foodObjDragged, shopFood.IsDrink, false);

            RemoveFoodItemFromInventory(itemView, shopFood);
        }

        /// <summary>
        /// Ignored when no inventory food is in use, so eating from any other source has no effect
        /// here.
        /// </summary>
        private void OnFoodEaten(GameEvents.FoodEaten e)
        {
            if (_currentShopFood == null)
            {
                return;
            }

            for (int i = 0; i < e.FoodItems.Count; i++)
            {
                if (e.FoodItems[i] == null)
                {
                    continue;
                }
                // Eaten objects are destroyed, null entries skipped, then the effects are applied
                // at factor 1.
                GameObject.Destroy(e.FoodItems[i]);
            }

            _currentShopFood.ApplyEffects(1f);
            _currentShopFood = null;
        }

        /// <summary>
        /// Makes the powerup prop off-screen at -1000 on each axis and routes it by game state. Gym
        /// or bedroom hand it to the current state as a GameStateDrinkPowerup. A gym activity
        /// applies effects at once and destroys the prop. Sleep defers through wake-up, and any
        /// other state places it on the drink placer. Stock is removed in every branch except
        /// sleep.
        /// </summary>
        public void SetPowerupItem(ShopItemViewPresenter itemView, PowerupDataModel shopPowerup)
        {
            GameObject powerupViewObj = Resources.Load<GameObject>("Shop/Powerup/" + shopPowerup.PrefabName);
            GameObject powerupObj = GameObject.Instantiate(powerupViewObj);
            powerupObj.transform.localPosition = Vector3.one * -1000;

            _currentPowerup = shopPowerup;

            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>())
            {
                InventoryActive = false;
                GameStateDrinkPowerup state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateDrinkPowerup;
                state.SetPowerup(powerupObj);
            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
            {
                shopPowerup.ApplyEffects(1f);
                GameObject.Destroy(powerupObj);
                HideView();

            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                InventoryActive = false;
                GameStateSleep state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                // While asleep, the player is woken first. The powerup is re-sent through this
                // method with no item view once the wake-up ends, so it lands in whichever state
                // the wake-up leads to. The stock is removed then, not now.
                state.PlayerWakeUp(() =>
                {
                    // The itemView is null here, so RemovePowerupFromInventory decrements the
                    // stock but touches no view.
                    MonoBehaviourSingleton<GUIManager>.Instance.PopupInventoryViewController.SetPowerupItem(null, shopPowerup);
                });

                HideView();
                return;
            }
            else
            {
                PutFoodOnPlate(powerupObj, false, true);
            }

            RemovePowerupFromInventory(itemView, shopPowerup);
        }

        /// <summary>
        /// Tap path for powerups. A stamina refill is refused when stamina is full or infinite food
        /// is on; a hunger refill is refused when food is full or infinite food is on. A refusal
        /// clears state, plays the matching full reaction and keeps stock; every other case goes to
        /// SetPowerupItem.
        /// </summary>
        private void OnInventoryPowerupButtonClicked(ShopItemViewPresenter itemView, PowerupDataModel shopPowerup)
        {
            if (!InventoryActive)
            {
                return;
            }

            if ((shopPowerup.EPowerupType == PowerupDataModel.EnumPowerupType.StaminaRefill && (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA) || MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood)))
            {
                _currentPowerup = null;
                _currentShopFood = null;
                _currentItemView = null;
                MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(AnimationConstants.Triggers.IsStaminaFull);
                InventoryActive = true;
                return;
            }
            else if (shopPowerup.EPowerupType == PowerupDataModel.EnumPowerupType.HungerRefill && (MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.FOOD) || MonoBehaviourSingleton<PowerupItemsManager>.Instance.HasInfiniteFood))
            {
                _currentShopFood = null;
                _currentPowerup = null;
                _currentItemView = null;
                MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(AnimationConstants.Triggers.IsFoodFull);
                InventoryActive = true;
                return;
            }

            SetPowerupItem(itemView, shopPowerup);
        }

        private void OnInventoryPowerupPressed(ShopItemViewPresenter itemView, PowerupDataModel shopPowerup)
        {
            if (!InventoryActive)
            {
                return;
            }

            _currentItemView = itemView;
            _currentPowerup = shopPowerup;

            PopupInventoryView.CheckMovementFinger(true);
        }

        /// <summary>
        /// Unlike the food release, there is no tutorial check, and a release without a drag
        /// returns before scroll and input are restored.
        /// </summary>
        private void OnInventoryPowerupButtonRelease(ShopItemViewPresenter itemView, PowerupDataModel shopPowerup)
        {
            if (_foodObjDragged == null)
            {
                _currentPowerup = null;
                return;
            }

            PopupInventoryView.ActiveScroll(true);
            PopupInventoryView.SetInput(false, null);
            itemView.PropDummy.gameObject.SetActive(true);

            // A refusal keeps the stock and plays the food-full reaction for hunger refills and
            // the stamina-full one otherwise.
            if ((shopPowerup.EPowerupType == PowerupDataModel.EnumPowerupType.StaminaRefill && MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.STAMINA)) ||
                (shopPowerup.EPowerupType == PowerupDataModel.EnumPowerupType.HungerRefill && MonoBehaviourSingleton<StatsManager>.Instance.IsFullResource(StatDataModel.EnumStatsType.FOOD)))
            {
                if (_foodObjDragged != null)
                {
                    GameObject.Destroy(_foodObjDragged);
                    _foodObjDragged = null;
                }

                _currentPowerup = null;
                _currentShopFood = null;
                _currentItemView = null;
                MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(shopPowerup.EPowerupType == PowerupDataModel.EnumPowerupType.HungerRefill ? AnimationConstants.Triggers.IsFoodFull : AnimationConstants.Triggers.IsStaminaFull);

                InventoryActive = true;
                return;
            }

            // Routing follows SetPowerupItem. Here the gym or bedroom branch builds a fresh
            // off-screen prop for the state and destroys the dragged one, and the gym-activity
            // branch destroys the dragged prop after applying effects.
            _currentPowerup = shopPowerup;

            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() || MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>())
            {
                InventoryActive = false;

                GameObject powerupViewObj = Resources.Load<GameObject>("Shop/Powerup/" + shopPowerup.PrefabName);
                GameObject powerupObj = GameObject.Instantiate(powerupViewObj);
                powerupObj.transform.localPosition = Vector3.one * -1000;

                GameStateDrinkPowerup state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateDrinkPowerup;
                state.SetPowerup(powerupObj);

                GameObject.Destroy(_foodObjDragged);
                _foodObjDragged = null;
            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
            {
                shopPowerup.ApplyEffects(1f);
                GameObject.Destroy(_foodObjDragged);
                _foodObjDragged = null;
                HideView();
            }
            else if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                InventoryActive = false;
                GameStateSleep state = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState as GameStateSleep;
                // Same wake-up path as in SetPowerupItem, which removes the stock. The dragged prop
                // is destroyed because the callback creates a fresh instance.
                state.PlayerWakeUp(() =>
                {
                    MonoBehaviourSingleton<GUIManager>.Instance.PopupInventoryViewController.SetPowerupItem(null, shopPowerup);
                });
                GameObject.Destroy(_foodObjDragged);
                _foodObjDragged = null;

                HideView();
                return;
            }
            else
            {
                PutFoodOnPlate(_foodObjDragged, false, true);
            }

            RemovePowerupFromInventory(itemView, shopPowerup);
        }

        /// <summary>
        /// Only acts while a powerup from this inventory is in use. Destroys the consumed objects,
        /// asks the ads manager for an interstitial, then applies the effects and clears the
        /// powerup.
        /// </summary>
        private void OnPowerupConsumed(GameEvents.PowerupConsumed e)
        {
            if (_currentPowerup == null)
            {
                return;
            }

            for (int i = 0; i < e.PowerupItems.Count; i++)
            {
                if (e.PowerupItems[i] == null)
                {
                    continue;
                }
                GameObject.Destroy(e.PowerupItems[i]);
            }

            MonoBehaviourSingleton<AdsManager>.Instance.ShowInterstitial("PowerupConsumed");
            _currentPowerup.ApplyEffects(1f);
            _currentPowerup = null;
        }

        /// <summary>
        /// Needs a prior press, so _currentItemView and one of _currentShopFood or _currentPowerup
        /// must be set; food is chosen when both are.
        /// </summary>
        private void OnDragPropButtonClicked(object sender, EventArgs e)
        {
            if (!InventoryActive)
            {
                return;
            }

            // Disables every item's button except the pressed one for the length of the drag.
            ActiveElements(false, true);

            MonoBehaviourSingleton<SoundManager>.Instance.PlayUI("FX/Blue Food Button");
            _currentItemView.PropDummy.gameObject.SetActive(false);

            GameObject prefab = null;

            if (_currentShopFood != null)
            {
                prefab = Resources.Load<GameObject>("Shop/Food/" + _currentShopFood.PrefabName);
            }
            else if (_currentPowerup != null)
            {
                prefab = Resources.Load<GameObject>("Shop/Powerup/" + _currentPowerup.PrefabName);
            }

            Transform currentTransform = _currentItemView.PropDummy.transform;
            GameObject propInstantiated = GameObject.Instantiate(prefab);
            // Spawned at the dummy's screen position with z -1, scale 0.1 and the popup's layer,
            // then handed to the presenter's input to follow the finger.
            propInstantiated.transform.position = new Vector3(currentTransform.position.x, currentTransform.position.y, -1f);
            propInstantiated.transform.localEulerAngles = currentTransform.localEulerAngles;
            propInstantiated.transform.localScale = Vector3.one * 0.1f;
            propInstantiated.gameObject.SetLayerRecursive(PopupInventoryView.gameObject.layer);
            _foodObjDragged = propInstantiated;

            PopupInventoryView.SetInput(true, propInstantiated);
        }

        /// <summary>
        /// Disables the inventory and moves the object to the PowerupItems or FoodItems layer.
        /// Powerups and drinks are parented to the drink placer, other food to the food placer.
        /// ResetLocal runs after parenting, so its local values apply relative to the placer; then
        /// a BoxCollider is added and InventoryFoodButtonEvent is raised.
        /// </summary>
        private void PutFoodOnPlate(GameObject foodObj, bool isDrink, bool isPowerup)
        {
            InventoryActive = false;

            if (isPowerup)
            {
                foodObj.transform.gameObject.SetLayerRecursive(LayerMask.NameToLayer("PowerupItems"));
                foodObj.transform.parent = _drinkPlacer.transform;
            }
            else
            {
                foodObj.transform.gameObject.SetLayerRecursive(LayerMask.NameToLayer("FoodItems"));
                if (isDrink)
                {
                    foodObj.transform.parent = _drinkPlacer.transform;
                }
                else
                {
                    foodObj.transform.parent = _foodPlacer.transform;
                }
            }
            foodObj.CleanNameClone();
            foodObj.transform.ResetLocal();
            foodObj.AddComponent<BoxCollider>();
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.InventoryFoodButtonEvent>(new GameEvents.InventoryFoodButtonEvent());
        }

        private void OnDiscardPropButtonClicked(object sender, EventArgs e)
        {
            // This method has nothing on purpose
        }

        /// <summary>
        /// RemoveItemFromInventory returns the amount left. At 0 the view leaves the current tab;
        /// otherwise its label shows the new count. Example: a stock of 3 becomes 2 and the label
        /// reads 2.
        /// </summary>
        private void RemoveFoodItemFromInventory(ShopItemViewPresenter itemView, FoodItemDataModel shopFood)
        {
            int amount = MonoBehaviourSingleton<InventoryManager>.Instance.RemoveItemFromInventory(shopFood, 1);
            if (amount == 0)
            {
                _currentContainer.RemoveItem(itemView);
            }
            else
            {
                InventoryItemViewPresenter inventoryPresenter = (InventoryItemViewPresenter)itemView;
                inventoryPresenter.SetAmount(amount.ToString());
            }
        }

        /// <summary>
        /// Same as the food version, but a null itemView, as passed after a wake-up, changes only
        /// the stock.
        /// </summary>
        private void RemovePowerupFromInventory(ShopItemViewPresenter itemView, PowerupDataModel shopPowerup)
        {
            int amount = MonoBehaviourSingleton<InventoryManager>.Instance.RemoveItemFromInventory(shopPowerup, 1);

            if (itemView != null)
            {
                if (amount == 0)
                {
                    _currentContainer.RemoveItem(itemView);
                }
                else
                {
                    InventoryItemViewPresenter inventoryPresenter = (InventoryItemViewPresenter)itemView;
                    inventoryPresenter.SetAmount(amount.ToString());
                }
            }
        }

        /// <summary>
        /// Hides the popup while a stats popup is open if it was showing, and reshows it only if
        /// the hide happened here. ShowView clears tabOpened, so the tabs are rebuilt on return.
        /// </summary>
        private void OnPopupStatsActive(GameEvents.PopupStatsActive e)
        {
            if (e.Active)
            {
                if (PopupInventoryView == null)
                {
                    return;
                }
                if (PopupInventoryView.IsShown)
                {
                    _hiddenByAnotherPanel = true;
                    HideView();
                }
            }
            else
            {
                if (_hiddenByAnotherPanel)
                {
                    ShowView();
                }

                _hiddenByAnotherPanel = false;
            }
        }

        /// <summary>
        /// Showing the shop closes this popup without restoring the HUD.
        /// </summary>
        private void OnShopShown(GameEvents.ShopShown e)
        {
            CloseView(false);
        }

        /// <summary>
        /// Re-enables the item buttons and raises ReadyToNextItem, ending the disabled period
        /// started by PutFoodOnPlate or the powerup paths.
        /// </summary>
        public void ActivateNextStepInventory()
        {
            InventoryActive = true;
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ReadyToNextItem>(new GameEvents.ReadyToNextItem());
        }

        /// <summary>
        /// Only the hamburger inventory button type is resolved, by a scene path lookup. Every
        /// other type, and a failed lookup, return null.
        /// </summary>
        public override GameObject GetButtonElement(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.HamburguerInventoryButton:
                    GameObject inventoryBtn = GameObject.Find("InventoryFoodView/MiddleHUDPanel");

                    if (inventoryBtn != null)
                    {
                        return inventoryBtn;
                    }
                    else
                    {
                        return null;
                    }
            }
            return null;
        }

    }
}
