/*
 * Runs the in-game shop popup: it builds five tabs (food, powerups, wardrobe, coin bundles and
 * special packs), fills each tab with item views the first time it is opened, and routes every
 * item button to a buy, unlock, equip or info action. Coin-priced food and powerups go into a
 * local cart that is sent as one purchase after a short timer. Real-money items go through
 * PaymentManager, and a callback then refreshes the PlayFab inventory. ShowView subscribes the tab
 * buttons and the resource listener, and HideView removes them again. _state picks the tab
 * ChangeTab shows, and _lastState picks the tab ResetTabs hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.Popups;
using UI.Popups.Presenters;
using UI.Presenters;
using UnityEngine;
using PlayFab.ClientModels;

namespace UI.Popups.Controllers {
	/// <summary>
	/// Owns three child popups (no coins, upgrade prop, item info) and reuses them for every item,
	/// rebinding one stored handler each time.
	/// </summary>
	public class PopupShopViewController : PopupViewController {
		
		#region Public fields

		/// <summary>
		/// Set from PopupViewPresenter when the view is first shown; it stays null until then, and
		/// ShowView uses that null to decide whether to build the view.
		/// </summary>
		public PopupShopViewPresenter PopupShopView;

		#endregion
		#region Private fields
		
		/// <summary>
		/// Tab that ChangeTab will show; written only through ActivateShopState.
		/// </summary>
		private EShopState _state;
		/// <summary>
		/// Tab shown before the last ActivateShopState call; ResetTabs hides the container for this
		/// state before the new one is shown.
		/// </summary>
		private EShopState _lastState;

		/// <summary>
		/// Keys of tabs whose item views have already been created ("food", "powerups", "wardrobe",
		/// "coins", "specialpack"); cleared only when the view is built, so revisiting a tab
		/// rescales its items instead of instantiating them again.
		/// </summary>
		private List<string> _tabOpened = new List<string>();
		/// <summary>
		/// Overwritten by every GetMarketPrice call made while item views are set up, and later
		/// copied into ShopItemBougth events as their Currency.
		/// </summary>
		private string _currencyCode = "USD";

		/// <summary>
		/// Seconds the cart waits after an add before PurchaseWithCart submits everything collected
		/// so far as one purchase.
		/// </summary>
		private float _purchaseTimeout = 1.5f;
		/// <summary>
		/// The single handler bound to the upgrade popup's UnlockNowButton; kept in a field so the
		/// previous item's handler can be removed before a new one is added.
		/// </summary>
		private EventHandler<ButtonPresenterEventArgs> _unlockNowHandler;
		/// <summary>
		/// The single handler bound to the no-coins popup's SkipVideoButton, shared by the food,
		/// powerup and unlock flows and swapped the same way.
		/// </summary>
		private EventHandler<ButtonPresenterEventArgs> _skipVideoHandler;
		/// <summary>
		/// View and data model of the wardrobe item currently shown as equipped;
		/// OnEquipWardrobeButtonClicked refreshes this pair when another item is equipped.
		/// </summary>
		private ShopItemViewPresenter _equippedWardrobeItem = null;
		private WardrobeDataModel _equippedWardrobeItemDataModel = null;
		/// <summary>
		/// Pending coin purchases keyed by item id, so buying the same item again raises its
		/// Quantity instead of adding a second request. While it is not empty, HideView refuses to
		/// close.
		/// </summary>
		private Dictionary<string, ItemPurchaseRequest> _itemsToPurchase = new Dictionary<string, ItemPurchaseRequest>();
		/// <summary>
		/// Sum of coin prices of everything in the cart; AvailableCoins subtracts it and ResetCart
		/// sets it back to zero.
		/// </summary>
		private uint _itemsToPurchasePrice = 0;

        #endregion
        #region Popup controllers

        private PopupNoCoinsViewController PopupNoCoinsViewController
        {
            get;
            set;
        }

        private PopupInfoFoodViewController PopupInfoFoodViewController
        { 
            get; 
            set; 
        }

        private PopupUpgradePropViewController PopupUpgradePropViewController
        { 
            get; 
            set; 
        }

		#endregion
		#region Properties
        
        /**
         * @name AvailableCoins
         * @desc Access the avaliable coins currently stored by user.
         * @type {uint}
         */
		private uint AvailableCoins { 
			// Coins the player can still spend before the cart is submitted. Example: 500 coins
			// held and 120 coins in the cart gives 380.
			get { 
				return MonoBehaviourSingleton<InventoryManager>.Instance.Coins - _itemsToPurchasePrice;
			} 
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Creates the child popups once, so every shop opening reuses the same instances.
		/// </summary>
		public PopupShopViewController() : base(UIPaths.KPopupShopView) {
            PopupNoCoinsViewController = PopupNoCoinsViewController.Create();
            PopupUpgradePropViewController = PopupUpgradePropViewController.Create(true);
            PopupInfoFoodViewController = PopupInfoFoodViewController.Create();
        }
		#endregion

		#region API methods
        
        /**
         * @name Create
         * @desc Creates the shop view controller.
         * @return {PopupShopViewController}
         */
		public static PopupShopViewController Create() {
			// Each call makes a new controller with its own child popups and an empty cart.
			return new PopupShopViewController();
		}

        /**
         * @name ActivateShopState
         * @desc This method will be called to activate a specific state.
         * @return void
         */
		public void ActivateShopState(EShopState state) {
			// Only records the states; nothing is shown until ChangeTab runs, which ShowView and
			// the tab button handlers both do right after.
			_lastState = _state;
			_state = state;
		}

        /**
         * @name ShowView
         * @desc Show the current View into screen.
         * @return void
         */
		public override void ShowView(Action endAnimationCallback = null) {
			// A second ShowView while open would subscribe the button events twice, so it returns
			// early.
			if (IsShown) {
				return;
			}
			// First show: no presenter exists yet, so the prefab is loaded and the per-tab cache
			// is cleared so every tab builds its items into the new view.
			if (PopupShopView == null) {
				_tabOpened.Clear();
				LoadPrefabs();
				InitViewData();
			} else {
				// Later shows reuse the presenter that HideView deactivated at the end of its hide
				// animation.
				PopupViewPresenter.gameObject.SetActive(true);
			}
            
			PopupViewPresenter.Show(endAnimationCallback);
			OnViewShown();

			MonoBehaviourSingleton<GUIManager>.Instance.RegisterViewController(this);
			// The cast is needed before ChangeTab and the subscriptions below, which all go
			// through PopupShopView.
			PopupShopView = PopupViewPresenter as PopupShopViewPresenter;
			// Shows whatever tab _state holds, so callers that want a given tab call
			// ActivateShopState before ShowView.
			ChangeTab();
			PopupShopView.InitCoins(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
			// These five subscriptions and the resource listener are removed one for one in
			// HideView; keeping that pairing stops handlers from piling up across openings.
			PopupShopView.OnPowerupsButtonClickedEvent += PowerupsButtonClicked;
			PopupShopView.OnCoinsButtonClickedEvent += CoinsButtonClicked;
			PopupShopView.OnFoodButtonClickedEvent += FoodButtonClicked;
			PopupShopView.OnWardrobeButtonClickedEvent += WardrobeButtonClicked;
			PopupShopView.OnSpecialPackButtonClickedEvent += SpecialPackButtonClicked;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(OnResourceUpdate);
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopShown>(new GameEvents.ShopShown());
		}

        /**
         * @name HideView
         * @desc Hide the current View.
         * @return void
         */
		public override void HideView(Action endAnimationCallback = null) {
			// Cannot hide view while purchase is undergoing
			if (_itemsToPurchase.Count > 0) {
				// Returning here also leaves the view registered and subscribed, so a later close
				// after the cart has been sent performs the whole teardown.
				return;
			}

			// The presenter is deactivated only after the hide animation ends; the callback also
			// clears any progress window still on screen.
			PopupShopView.Hide(() => {
					OnViewHidden();
					MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
					PopupShopView.gameObject.SetActive(false);
				});
			MonoBehaviourSingleton<GUIManager>.Instance.UnregisterViewController(this);

			PopupShopView.OnPowerupsButtonClickedEvent -= PowerupsButtonClicked;
			PopupShopView.OnCoinsButtonClickedEvent -= CoinsButtonClicked;
			PopupShopView.OnFoodButtonClickedEvent -= FoodButtonClicked;
			PopupShopView.OnWardrobeButtonClickedEvent  -= WardrobeButtonClicked;
			PopupShopView.OnSpecialPackButtonClickedEvent -= SpecialPackButtonClicked;
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ResourcesEvent>(OnResourceUpdate);

			// Every container is hidden without transition so the next ShowView starts with only
			// the tab that ChangeTab turns on.
			for (int i = 0; i < PopupShopView.ShopContainerList.Count; i++) {
				PopupShopView.ShopContainerList[i].HideWithoutTransition();
			}

			// Restores the HUD for the scene the player returns to. The switch matches on the type
			// name of the current game state, so renaming one of those state classes silently
			// skips its case; unlisted states change no HUD.
			GameStateManager.GameState currentGameState = MonoBehaviourSingleton<GameStateManager>.Instance.currentGameState;
			if (currentGameState != null) {
				switch (currentGameState.ToString()) {
					case "GameStateKitchen":
					case "GameStateEatandDrink":
						MonoBehaviourSingleton<GUIManager>.Instance.ActivateInventory(true, EInventoryState.Food);
						MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(false, UI.Controllers.EGameState.Bedroom);
						break;
					case "GameStateBedroom":
					case "GameStateSleep":
						MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
						break;
					case "GameStateGym":
						MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Gym);
						break;
				}
			}

			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopClosed>(new GameEvents.ShopClosed());
		}

        #endregion

		#region Button Events

		/// <summary>
		/// Each tab button only stores the new state and redraws; ChangeTab does the hiding of the
		/// old tab and the showing of the new one.
		/// </summary>
		private void CoinsButtonClicked(object sender, EventArgs e) {
			ActivateShopState(EShopState.Coins);
			ChangeTab();
		}

		private void PowerupsButtonClicked(object sender, EventArgs e) {
			ActivateShopState(EShopState.Powerups);
			ChangeTab();
		}

		private void FoodButtonClicked(object sender, EventArgs e) {
			ActivateShopState(EShopState.Food);
			ChangeTab();
		}

		private void WardrobeButtonClicked(object sender, EventArgs e) {
			ActivateShopState(EShopState.Wardrobe);
			ChangeTab();
		}

		private void SpecialPackButtonClicked(object sender, EventArgs e) {
			ActivateShopState(EShopState.SpecialPack);
			ChangeTab();
		}
		#endregion

		#region Event Callbacks
		
		/// <summary>
		/// Only coin changes matter here; the label is driven to the full inventory balance, not
		/// AvailableCoins.
		/// </summary>
		private void OnResourceUpdate(GameEvents.ResourcesEvent e) {
			if (e.ResourceType == Resource.ResourceType.COINS) {
				PopupShopView.SetCoinsIncreaser(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Container indices are fixed by position: 0 food, 1 powerups, 2 wardrobe, 3 coins, 4
		/// special pack. ChangeTab uses the same mapping, so reordering ShopContainerList in the
		/// prefab means changing both methods.
		/// </summary>
		private void ResetTabs() {
			// Hide the tab you were opened the last time you accesed the shop in the same run time
			if (_lastState == EShopState.Food) {
				PopupShopView.ShopContainerList[0].HideWithoutTransition();
				PopupShopView.ShopContainerList[0].gameObject.SetActive(false);
			}
			else if (_lastState == EShopState.Powerups) {
				PopupShopView.ShopContainerList[1].HideWithoutTransition();
				PopupShopView.ShopContainerList[1].gameObject.SetActive(false);
			}
			else if (_lastState == EShopState.Wardrobe) {
				PopupShopView.ShopContainerList[2].HideWithoutTransition();
				PopupShopView.ShopContainerList[2].gameObject.SetActive(false);
			}
			else if (_lastState == EShopState.Coins) {
				PopupShopView.ShopContainerList[3].HideWithoutTransition();
				PopupShopView.ShopContainerList[3].gameObject.SetActive(false);
			}
			else if (_lastState == EShopState.SpecialPack) {
				PopupShopView.ShopContainerList[4].HideWithoutTransition();
				PopupShopView.ShopContainerList[4].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Plays the tab sound, hides the previous tab, then shows the container for _state. The
		/// first visit to a tab (checked through _tabOpened) instantiates and fills its
		/// sub-containers; later visits only call ResscaleItems on them.
		/// </summary>
		public void ChangeTab() {
			MonoBehaviourSingleton<SoundManager>.Instance.PlayUI ("FX/Pop up");
			ResetTabs();
			if (_state == EShopState.Food) {
				PopupShopView.ActivateShopState(EShopState.Food);
				ShopContainerViewPresenter shopContainerPresenter = PopupShopView.ShopContainerList[0];
				shopContainerPresenter.gameObject.SetActive(true);
				// Sub-containers 0 to 2 get fast, normal and healthy food; sub-container 3 is
				// given null items.
				if (!_tabOpened.Contains("food")) {
					_tabOpened.Add("food");
					List<ShopItemViewPresenter> subShopContainerFastFood = CreateFoodItemViews(FoodItemDataModel.EnumFoodType.FAST);
					shopContainerPresenter.SubContainers[0].ShowItems(subShopContainerFastFood);
					List<ShopItemViewPresenter> subShopContainerNormalFood = CreateFoodItemViews(FoodItemDataModel.EnumFoodType.NORMAL);
					shopContainerPresenter.SubContainers[1].ShowItems(subShopContainerNormalFood);
					List<ShopItemViewPresenter> subShopContainerHealthyFood = CreateFoodItemViews(FoodItemDataModel.EnumFoodType.HEALTHY);
					shopContainerPresenter.SubContainers[2].ShowItems(subShopContainerHealthyFood);
					// Null is passed for the unused fourth row.
					shopContainerPresenter.SubContainers[3].ShowItems(null);
				}
				else {
					for (int i = 0; i < shopContainerPresenter.SubContainers.Count; i++) {
						shopContainerPresenter.SubContainers[i].ResscaleItems();
					}
				}
				
				shopContainerPresenter.SetButtons(true);
				shopContainerPresenter.ShowWithoutTransition();
			}
			else if (_state == EShopState.Powerups) {
				PopupShopView.ActivateShopState(EShopState.Powerups);
				ShopContainerViewPresenter shopContainerPresenter = PopupShopView.ShopContainerList[1];
				shopContainerPresenter.gameObject.SetActive(true);
				if (!_tabOpened.Contains("powerups")) {
					_tabOpened.Add("powerups");
					// One sub-container per powerup type, in the order stamina refill, hunger
					// refill, no weight gain, double weight loss; only the first is passed the
					// extra true argument.
					List<ShopItemViewPresenter> energy = CreatePowerupsItemViews(PowerupDataModel.EnumPowerupType.StaminaRefill, shopContainerPresenter);
					shopContainerPresenter.SubContainers[0].ShowItems(energy, true);
					List<ShopItemViewPresenter> hunger = CreatePowerupsItemViews(PowerupDataModel.EnumPowerupType.HungerRefill, shopContainerPresenter);
					shopContainerPresenter.SubContainers[1].ShowItems(hunger);
					List<ShopItemViewPresenter> noWeight = CreatePowerupsItemViews(PowerupDataModel.EnumPowerupType.NoWeightGain, shopContainerPresenter);
					shopContainerPresenter.SubContainers[2].ShowItems(noWeight);
					List<ShopItemViewPresenter> doubleWeight = CreatePowerupsItemViews(PowerupDataModel.EnumPowerupType.DoubleWeightLoss, shopContainerPresenter);
					shopContainerPresenter.SubContainers[3].ShowItems(doubleWeight);
				}
				else {
					for (int i = 0; i < shopContainerPresenter.SubContainers.Count; i++) {
						shopContainerPresenter.SubContainers[i].ResscaleItems();
					}
				}

				shopContainerPresenter.SetButtons(true);
				shopContainerPresenter.ShowWithoutTransition();
			}
			else if (_state == EShopState.Wardrobe) {
				PopupShopView.ActivateShopState(EShopState.Wardrobe);
				ShopContainerViewPresenter shopContainerPresenter = PopupShopView.ShopContainerList[2];
				shopContainerPresenter.gameObject.SetActive(true);
				// Wardrobe uses a single sub-container holding every wardrobe item.
				if (!_tabOpened.Contains("wardrobe")) {
					_tabOpened.Add("wardrobe");
					List<ShopItemViewPresenter> wardrobeList = CreateWardrobeItemViews();
					shopContainerPresenter.SubContainers[0].ShowItems(wardrobeList);
				}
				else {
					// Raised only on revisits; the first visit builds the items instead.
					MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopTabWardrobeChanged>(new GameEvents.ShopTabWardrobeChanged());
					for (int i = 0; i < shopContainerPresenter.SubContainers.Count; i++) {
						shopContainerPresenter.SubContainers[i].ResscaleItems();
					}
				}

				shopContainerPresenter.SetButtons(true);
				shopContainerPresenter.ShowWithoutTransition();
			}
			else if (_state == EShopState.Coins) {
				PopupShopView.ActivateShopState(EShopState.Coins);
				ShopContainerViewPresenter shopContainerPresenter = PopupShopView.ShopContainerList[3];
				shopContainerPresenter.gameObject.SetActive(true);
				if (!_tabOpened.Contains("coins")) {
					_tabOpened.Add("coins");
					// Two rows of three bundles: offset 0 takes bundles 0 to 2 and offset 3 takes
					// bundles 3 to 5; the two remaining rows are given null.
					List<ShopItemViewPresenter> shopContainerRow1 = GetCoinsSubset(3, 0);
					shopContainerPresenter.SubContainers[0].ShowItems(shopContainerRow1);
					List<ShopItemViewPresenter> shopContainerRow2 = GetCoinsSubset(3, 3);
					shopContainerPresenter.SubContainers[1].ShowItems(shopContainerRow2);
					shopContainerPresenter.SubContainers[2].ShowItems(null);
					shopContainerPresenter.SubContainers[3].ShowItems(null);
				}
				else {
					for (int i = 0; i < shopContainerPresenter.SubContainers.Count; i++) {
						shopContainerPresenter.SubContainers[i].ResscaleItems();
					}
				}

				shopContainerPresenter.SetButtons(true);
				shopContainerPresenter.ShowWithoutTransition();
			}
			else if (_state == EShopState.SpecialPack) {
				PopupShopView.ActivateShopState(EShopState.SpecialPack);
				ShopContainerViewPresenter shopContainerPresenter = PopupShopView.ShopContainerList[4];
				shopContainerPresenter.gameObject.SetActive(true);
				if (!_tabOpened.Contains("specialpack")) {
					_tabOpened.Add("specialpack");
					// Each special-pack type becomes one single-item list in its own row, in the
					// order beginner, intermediate, expert, remove ads.
					ShopItemViewPresenter beginnerPack = CreateSpecialPacksItemViews(SpecialPackDataModel.EnumSpecialPackType.Beginner, shopContainerPresenter);
					shopContainerPresenter.SubContainers[0].ShowItems(new List<ShopItemViewPresenter>() { beginnerPack });
					ShopItemViewPresenter intermediatePack = CreateSpecialPacksItemViews(SpecialPackDataModel.EnumSpecialPackType.Intermediate, shopContainerPresenter);
					shopContainerPresenter.SubContainers[1].ShowItems(new List<ShopItemViewPresenter>() { intermediatePack });
					ShopItemViewPresenter expertPack = CreateSpecialPacksItemViews(SpecialPackDataModel.EnumSpecialPackType.Expert, shopContainerPresenter);
					shopContainerPresenter.SubContainers[2].ShowItems(new List<ShopItemViewPresenter>() { expertPack });
					ShopItemViewPresenter removeAdPack = CreateSpecialPacksItemViews(SpecialPackDataModel.EnumSpecialPackType.RemoveAds, shopContainerPresenter);
					shopContainerPresenter.SubContainers[3].ShowItems(new List<ShopItemViewPresenter>() { removeAdPack });
				}
				else {
					for (int i = 0; i < shopContainerPresenter.SubContainers.Count; i++) {
						shopContainerPresenter.SubContainers[i].ResscaleItems();
					}
				}
				
				shopContainerPresenter.SetButtons(true);
				shopContainerPresenter.ShowWithoutTransition();
			}
			// Repeated after the branches so the presenter ends in _state even when _state matches
			// none of the five cases.
			PopupShopView.ActivateShopState(_state);
		}

		/// <summary>
		/// Views and models are paired by index: InstantiateFoodItemViews returns one view per
		/// model in the same order, so view i is set up with model i.
		/// </summary>
		private List<ShopItemViewPresenter> CreateFoodItemViews(FoodItemDataModel.EnumFoodType type) {
			List<FoodItemDataModel> shopItems = MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodsByType(type);
			List<ShopItemViewPresenter> shopItemViews = InstantiateFoodItemViews(shopItems);
			for (int i = 0; i < shopItemViews.Count; i++) {
				SetupFoodItemsViewData(shopItemViews[i], shopItems[i]);
			}
			return shopItemViews;
		}

		/// <summary>
		/// Same index pairing as for food; each view also learns its container through
		/// SetContainer.
		/// </summary>
		private List<ShopItemViewPresenter> CreatePowerupsItemViews(PowerupDataModel.EnumPowerupType powerupType, ShopContainerViewPresenter containerViewPresenter) {
			List<PowerupDataModel> shopItems = MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupsByType(powerupType);
			List<ShopItemViewPresenter> shopItemViews = InstantiatePowerupsItemViews(shopItems);
			for (int i = 0; i < shopItemViews.Count; i++) {
				SetupPowerupItemsViewData(shopItemViews[i], shopItems[i]);
				SetContainer(shopItemViews[i], containerViewPresenter);
			}
			return shopItemViews;
		}
  
		/// <summary>
		/// Special packs have one item per type, so this returns a single view rather than a list.
		/// </summary>
		private ShopItemViewPresenter CreateSpecialPacksItemViews(SpecialPackDataModel.EnumSpecialPackType specialPackType, ShopContainerViewPresenter containerViewPresenter) {
			SpecialPackDataModel shopItem = MonoBehaviourSingleton<SpecialPackItemsManager>.Instance.GetSpecialPackByType(specialPackType);
			ShopItemViewPresenter shopItemView = InstantiateSpecialPackItemViews(shopItem);
			SetupSpecialPackItemsViewData(shopItemView, shopItem);
			SetContainer(shopItemView, containerViewPresenter);
			return shopItemView;
		}

		/// <summary>
		/// Uses every wardrobe item the manager returns; setup also records which view shows the
		/// equipped item.
		/// </summary>
		private List<ShopItemViewPresenter> CreateWardrobeItemViews() {
			List<WardrobeDataModel> shopItems = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeItems();
			List<ShopItemViewPresenter> shopItemViews = InstantiateWardrobeItemViews(shopItems);
			for (int i = 0; i < shopItemViews.Count; i++) {
				SetupWardrobeItemsViewData(shopItemViews[i], shopItems[i]);
			}
			return shopItemViews;
		}

		/// <summary>
		/// elements is how many bundles to take and offset where to start in the manager's list,
		/// e.g. (3, 3) takes the fourth to sixth bundles.
		/// </summary>
		private List<ShopItemViewPresenter> GetCoinsSubset(int elements, int offset) {
			List<CoinsDataModel> shopItems = MonoBehaviourSingleton<CoinsItemsManager>.Instance.GetCoinsSubset(elements, offset);
			List<ShopItemViewPresenter> shopItemViews = InstantiateCoinsItemViews(shopItems);
			for (int i = 0; i < shopItemViews.Count; i++) {
				SetupCoinsItemsViewData(shopItemViews[i], shopItems[i]);
			}
			return shopItemViews;
		}

		/// <summary>
		/// Drinks and foods use different prefabs, chosen per item by IsDrink. The list capacity is
		/// one more than the item count, but only one view per item is added.
		/// </summary>
		private List<ShopItemViewPresenter> InstantiateFoodItemViews(List<FoodItemDataModel> items) {
			// Set the views where the items are going to be standed
			List<ShopItemViewPresenter> foodItemViews = new List<ShopItemViewPresenter>(items.Count + 1);
			
			for (int i = 0; i < items.Count; i++) {
                GameObject foodPrefab = GetPrefabForShopItemType(items[i].IsDrink ? "drink" : "food");
                foodItemViews.Add(MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(foodPrefab, GUIManager.CameraType.HUDCamera).GetComponent<ShopItemViewPresenter>());
			}
			return foodItemViews;
		}
		
		/// <summary>
		/// Every powerup uses the same prefab; one view is added per model so indices line up with
		/// the models.
		/// </summary>
		private List<ShopItemViewPresenter> InstantiatePowerupsItemViews(List<PowerupDataModel> items) {
			// Set the views where the items are going to be standed
			List<ShopItemViewPresenter> shopItems = new List<ShopItemViewPresenter>(items.Count + 1);
			
			for (int i = 0; i < items.Count; i++) {
				shopItems.Add(MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType("powerup"), GUIManager.CameraType.HUDCamera).GetComponent<ShopItemViewPresenter>());
			}
			return shopItems;
		}

		/// <summary>
		/// The data model argument is not read; the prefab depends only on the item type.
		/// </summary>
		private ShopItemViewPresenter InstantiateSpecialPackItemViews(SpecialPackDataModel items) {
			return MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType("specialpack"), GUIManager.CameraType.HUDCamera).GetComponent<ShopItemViewPresenter>();
		}

		/// <summary>
		/// One wardrobe view per model, in model order.
		/// </summary>
		private List<ShopItemViewPresenter> InstantiateWardrobeItemViews(List<WardrobeDataModel> items) {
			List<ShopItemViewPresenter> shopItems = new List<ShopItemViewPresenter>(items.Count + 1);
			for (int i = 0; i < items.Count; i++) {
				shopItems.Add(MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType("wardrobe"), GUIManager.CameraType.HUDCamera).GetComponent<ShopItemViewPresenter>());
			}
			return shopItems;
		}
		
		/// <summary>
		/// One coins view per model, in model order.
		/// </summary>
		private List<ShopItemViewPresenter> InstantiateCoinsItemViews(List<CoinsDataModel> items) {
			List<ShopItemViewPresenter> shopItems = new List<ShopItemViewPresenter>(items.Count + 1);
			for (int i = 0; i < items.Count; i++) {
				shopItems.Add(MonoBehaviourSingleton<GUIManager>.Instance.InstantiatePrefabInsideNGUIHierarchy(GetPrefabForShopItemType("coins"), GUIManager.CameraType.HUDCamera).GetComponent<ShopItemViewPresenter>());
			}
			return shopItems;
		}

		/// <summary>
		/// Maps an item type string to a prefab path; "food" and any unmatched string fall back to
		/// the food view. Resources.Load returns null when no asset exists at the path.
		/// </summary>
		private GameObject GetPrefabForShopItemType(string itemType) {
			string prefabName = UIPaths.KShopFoodView;
			switch (itemType) {
			case "drink": prefabName = UIPaths.KShopDrinkView; break;
			case "wardrobe": prefabName = UIPaths.KShopWardrobeView; break;
			case "powerup": prefabName = UIPaths.KShopPowerupView; break;
			case "coins": prefabName = UIPaths.KShopCoinsView; break;
			case "specialpack": prefabName = UIPaths.KShopSpecialPackView; break;
			};
			
            return Resources.Load(prefabName) as GameObject;
		}

		/// <summary>
		/// Gives the item view a reference to the container it sits in.
		/// </summary>
		private void SetContainer(ShopItemViewPresenter itemView, ShopContainerViewPresenter containerViewPresenter) {
			itemView.SetContainer(containerViewPresenter);
		}

		// Set the data for each item		
		private void SetupFoodItemsViewData(ShopItemViewPresenter itemView, FoodItemDataModel shopItem) {
			// An item is for sale when its level requirement is met or it is already unlocked;
			// otherwise its coins button leads to the coin unlock flow.
			bool     avalabeForSale = shopItem.CanUnlock(UnlockType.Level) || shopItem.Unlocked();
			
			// Set the dataModel for the button
			itemView.SetDataModel(shopItem);
			// Bind the data to the view.
			itemView.SetButtons("Food", shopItem.LocalizedDisplayName, shopItem.ShopPrefabName, shopItem.Coins, shopItem.ShopOfferTag);
			// Marked as food only for items that are neither drinks nor spoon items.
			itemView.SetFood(!shopItem.UseSpoon && !shopItem.IsDrink);
			// The item's food value is shown against the player's maximum food storage.
			itemView.SetFoodProgressLevel(shopItem.Food, (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));
			// Event when clicked on info button
			itemView.InfoButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
				OnInfoButtonClicked(shopItem);
			};
			
			// user can buy the food items
			if (avalabeForSale) {
				// The affordability flag compares against the full inventory balance, not
				// AvailableCoins; OnBuyFoodButtonClicked checks against the cart-adjusted amount
				// at click time.
				itemView.SetFoodLocked(false, shopItem.Coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, shopItem.PlayerLevel);
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnBuyFoodButtonClicked(itemView, shopItem);
				};
			}
			// User can not buy, description about how to unlock the item
			else {
				// Locked items show as unaffordable whatever the balance and wait for the unlock
				// flow.
				itemView.SetFoodLocked(true, false, shopItem.PlayerLevel);
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnUnlockFoodItemButtonClicked(itemView, shopItem);
				};
			}
		}
		
		// Set the data for each item		
		private void SetupPowerupItemsViewData(ShopItemViewPresenter itemView, PowerupDataModel shopItem) {
			// Set the dataModel for the button
			itemView.SetDataModel(shopItem);
			// Bind the data to the view.
			itemView.SetButtons("Powerup", shopItem.LocalizedDisplayName, shopItem.ShopPrefabName, (shopItem.Price > 0) ? shopItem.DisplayPrice : shopItem.Coins, shopItem.ShopOfferTag);
			
			// user can buy the powerup items
			if (shopItem.Price > 0) {
				string formattedPrice = string.Empty;
				_currencyCode = string.Empty;
				// When the store supplies a localized price, it is shown either as is or with the
				// currency code put in front. Example: "1.99" with code "EUR" shows "EUR 1.99".
				// When it does not, a dollar label is built from DisplayPrice.
				if (MonoBehaviourSingleton<PaymentManager>.Instance.GetMarketPrice(shopItem.ItemId, out formattedPrice, out _currencyCode)) {
					// Apple microtransaction prices already contain currency code
					if (formattedPrice.Contains(_currencyCode)) {
						itemView.SetCurrency(formattedPrice);
					} else {
						itemView.SetCurrency(_currencyCode + ' ' + formattedPrice);
					}
				} else {
					itemView.SetCurrency("$ " + shopItem.DisplayPrice.ToString());
				}
				// Real-money powerups are never shown locked or unaffordable here.
				itemView.SetLocked(false, false, 1);
			}
			else {
				// Coin-priced powerups show the coin sprite and are flagged affordable against the
				// full inventory balance.
				itemView.SetCoinsSprite(true);
				itemView.SetLocked(false, shopItem.Coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
			}
			// One buy handler for both price kinds; OnBuyPowerupButtonClicked splits on Price.
			itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
				OnBuyPowerupButtonClicked(itemView, shopItem);
			};
			
			// Event when clicked on info button
			itemView.InfoButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
				OnInfoButtonClicked(shopItem);
			};
		}
		
		// Set the data for each item		
		private void SetupSpecialPackItemsViewData(ShopItemViewPresenter itemView, SpecialPackDataModel shopItem) {
			// A purchased pack still shows its price label, but its buy handler is not bound, so
			// the button does nothing.
			bool purchased = shopItem.Purchased();
			
			// Set the dataModel for the button
			itemView.SetDataModel(shopItem);
			// Bind the data to the view.
			itemView.SetButtons("SpecialPack", shopItem.LocalizedDisplayName, shopItem.ShopPrefabName, shopItem.Price, shopItem.ShopOfferTag);
			itemView.SetSpecialPackPurchased(purchased);
				string formattedPrice = string.Empty;
			_currencyCode = string.Empty;
			// Same market-price labeling as powerups, done for every special pack whatever its
			// price.
			if (MonoBehaviourSingleton<PaymentManager>.Instance.GetMarketPrice(shopItem.ItemId, out formattedPrice, out _currencyCode)) {
				// Apple microtransaction prices already contain currency code
				if (formattedPrice.Contains(_currencyCode)) {
					itemView.SetCurrency(formattedPrice);
				} else {
					itemView.SetCurrency(_currencyCode + ' ' + formattedPrice);
				}
			} else {
				itemView.SetCurrency("$ " + shopItem.DisplayPrice.ToString());
			}
			if (!purchased) {
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnBuySpecialPackButtonClicked(itemView, shopItem);
				};
			}
			
			// Event when clicked on info button
			itemView.InfoButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
				OnInfoButtonClicked(shopItem);
			};
		}

		// Set the data for each item		
		private void SetupCoinsItemsViewData(ShopItemViewPresenter itemView, CoinsDataModel shopItem) {
			// Set the dataModel for the button
			itemView.SetDataModel(shopItem);
			// Bind the data to the view.
			itemView.SetButtons("Coins", shopItem.AwardDisplayName, shopItem.ShopPrefabName, shopItem.Price, shopItem.ShopOfferTag);

			// user can buy the coins items
			if (shopItem.Price > 0) {
				string formattedPrice = string.Empty;
				_currencyCode = string.Empty;
				if (MonoBehaviourSingleton<PaymentManager>.Instance.GetMarketPrice(shopItem.ItemId, out formattedPrice, out _currencyCode)) {
					// Apple microtransaction prices already contain currency code
					if (formattedPrice.Contains(_currencyCode)) {
						itemView.SetCurrency(formattedPrice);
					} else {
						itemView.SetCurrency(_currencyCode + ' ' + formattedPrice);
					}
				} else {
					itemView.SetCurrency("$ " + shopItem.DisplayPrice.ToString());
				}
			}
			
			// The handler is bound whatever the price; OnBuyCoinsButtonClicked treats a zero price
			// as a rewarded-video offer.
			itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
				OnBuyCoinsButtonClicked(itemView, shopItem);
			};
		}

		// Set the data for each item		
		private void SetupWardrobeItemsViewData(ShopItemViewPresenter itemView, WardrobeDataModel shopItem) {
			// Check if the item is the current wardrobe equipped on player
			bool isCurrent = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe.ItemId.Equals(shopItem.ItemId);
			if (isCurrent) {
				_equippedWardrobeItemDataModel = shopItem;
				_equippedWardrobeItem = itemView;
			}
			// Check if the item has been purchased
			bool purchased = shopItem.Purchased();
			// Set the dataModel for the button
			itemView.SetDataModel(shopItem);
			// Bind the data to the view.
			itemView.SetButtons("Wardrobe", shopItem.DisplayName, shopItem.ItemId, (shopItem.Price > 0) ? shopItem.DisplayPrice : shopItem.Coins, shopItem.ShopOfferTag);
			// Locked means not purchased; the middle argument (new equip) is false during initial
			// setup.
			itemView.SetWardrobeLocked(!purchased, false, isCurrent);
			
			// Set the action for already purchased wardrobe item
			if (purchased) {
				// Owned items equip on click; unowned items go to purchase, and
				// AddWardrobeToInventory binds the equip handler after a successful purchase.
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnEquipWardrobeButtonClicked(itemView, shopItem);
				};
			}
			// Set the action for not yet purchased wardrobe item
			else {
				string formattedPrice = string.Empty;
				_currencyCode = string.Empty;
				// Market price labeling as for the other real-money items, done only for unowned
				// wardrobe items.
				if (MonoBehaviourSingleton<PaymentManager>.Instance.GetMarketPrice(shopItem.ItemId, out formattedPrice, out _currencyCode)) {
					// Apple microtransaction prices already contain currency code
					if (formattedPrice.Contains(_currencyCode)) {
						itemView.SetCurrency(formattedPrice);
					} else {
						itemView.SetCurrency(_currencyCode + ' ' + formattedPrice);
					}
				} else {
					itemView.SetCurrency("$ " + shopItem.DisplayPrice.ToString());
				}
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnPurchaseWardrobeItemButtonClicked(itemView, shopItem);
				};
			}
		}

		/// <summary>
		/// Refreshes only the lock and equip visuals of an already built wardrobe view; no handlers
		/// are added. If the item is the current outfit, it becomes the tracked equipped pair.
		/// </summary>
		private void SetupWardrobeButtonData(ShopItemViewPresenter itemView, WardrobeDataModel shopItem, bool isNewEquip) {
			// Check if the item is the current wardrobe equipped on player
			bool isCurrent = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe.ItemId.Equals(shopItem.ItemId);
			if (isCurrent) {
				_equippedWardrobeItemDataModel = shopItem;
				_equippedWardrobeItem = itemView;
			}
			// Check if the item has been purchased
			bool purchased = shopItem.Purchased();
			// Bind the data to the view.
			itemView.SetWardrobeLocked(!purchased, isNewEquip, isCurrent);
		}
		#endregion

        #region On Click Button Action

        private void OnUnlockFoodItemButtonClicked(ShopItemViewPresenter itemView, FoodItemDataModel shopItem) {
			// During a tutorial, unlock clicks are ignored.
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			// The coins-button handler bound at setup is never replaced, so once an item is
			// unlocked, clicks arrive here and are sent on to buying.
			if (shopItem.Unlocked()) {
				OnBuyFoodButtonClicked(itemView, shopItem);
				return;
			}

            // The upgrade popup is shared by every food item, so the previous item's UnlockNow
            // handler is removed before this item's handler is bound; one click then unlocks only
            // this item.
            PopupUpgradePropViewController.SetProp(shopItem);
            PopupUpgradePropViewController.ShowView();
            // The popup unlocks only the item it was last opened for.
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _unlockNowHandler;
            _unlockNowHandler = delegate(System.Object sender, ButtonPresenterEventArgs e) {
                OnUnlockNowFoodButtonClicked(itemView, shopItem);
            };
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked += _unlockNowHandler;
        }

        /// <summary>
        /// Unbinds itself first so the unlock runs once per click. The check uses GetFoodCoins as
        /// the unlock cost against the full balance. Example: cost 200 with 150 coins opens the
        /// no-coins popup for 200.
        /// </summary>
        private void OnUnlockNowFoodButtonClicked(ShopItemViewPresenter itemView, FoodItemDataModel shopItem) {
            PopupUpgradePropViewController.PopupUpgradePropView.UnlockNowButton.ButtonClicked -= _unlockNowHandler;

            if (shopItem.GetFoodCoins() <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins) {
                // The progress window covers the asynchronous unlock and is hidden in its callback
                // whether it succeeds or not.
                MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
                shopItem.Unlock(UnlockType.Coins, delegate(bool success, string errorMessage) {
                    MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
                    if (success) {
                        // On success the view is unlocked with an affordability flag from the new
                        // balance, and the coin label follows the new balance.
                        itemView.IsLocked = false;
                        itemView.SetFoodLocked(false, shopItem.Coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, shopItem.PlayerLevel);
                        PopupShopView.SetCoinsIncreaser(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
                        // The unlock handler bound during setup now routes to buying, as the item
                        // is unlocked.
                        MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemBougth>(new GameEvents.ShopItemBougth() {
                            Currency = "Virtual",
                            Price = shopItem.Coins,
                            ItemId = shopItem.ItemId,
                            DisplayName = shopItem.DisplayName,
                            Type = _state.ToString()
                        });
                        OnItemBought(itemView.PropDummy, itemView.OriginalScale);
                    } else {
                        MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
                    }
                });

            } else {
                // The no-coins popup's skip-video button is rebound to retry this same unlock for
                // this item, replacing any handler left by another flow.
                PopupNoCoinsViewController.Init(shopItem.GetFoodCoins());
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoHandler;
                _skipVideoHandler = delegate(System.Object sender, ButtonPresenterEventArgs e) {
                    OnUnlockNowFoodButtonClicked(itemView, shopItem);
                };
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _skipVideoHandler;
            }

        }

        /// <summary>
        /// Items already present in the inventory dictionary are ignored; after a purchase the
        /// original purchase handler stays bound next to the equip handler, and this guard stops it
        /// from acting.
        /// </summary>
        private void OnPurchaseWardrobeItemButtonClicked(ShopItemViewPresenter itemView, WardrobeDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			if (MonoBehaviourSingleton<InventoryManager>.Instance.WardrobeItemsDictionary.ContainsKey(shopItem.ItemId)) {
				return;
			}
			// The progress window opened here is closed by AddWardrobeToInventory on every path.
			MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			// Free items skip the payment call and go straight to the success path with success
			// set to true.
			if (shopItem.Price == 0) {
				AddWardrobeToInventory(true, itemView, shopItem);
			}
			else {
				MonoBehaviourSingleton<PaymentManager>.Instance.BuyWardrobe(AddWardrobeToInventory, itemView, shopItem);
			}
		}

        /// <summary>
        /// Skip-video path for food: unbinds the shared handler so it fires once, then adds the
        /// item to the cart.
        /// </summary>
        private void OnBuyNowFoodButtonClicked(ShopItemViewPresenter itemView, FoodItemDataModel shopItem)
        {
            PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoHandler;
            AddFoodItemToInventory(itemView, shopItem);
        }

        /// <summary>
        /// Skip-video path for coin powerups: unbinds the shared handler, then takes the success
        /// path of AddPowerupItemToInventory directly.
        /// </summary>
        private void OnBuyNowPowerupButtonClicked(ShopItemViewPresenter itemView, PowerupDataModel shopItem)
        {
            PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoHandler;
            AddPowerupItemToInventory(true, itemView, shopItem);
        }

		/// <summary>
		/// During a tutorial, buying is allowed only while the current step is the shop buy-food
		/// step; a null step also blocks it.
		/// </summary>
		private void OnBuyFoodButtonClicked(ShopItemViewPresenter itemView, FoodItemDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep == null || MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep.TutorialId != TutorialManager.TutorialStepShopBuyFoodButton) {
					return;
				}
			}

			// Compares against AvailableCoins so pending cart items count as spent. Example: 100
			// coins with 60 already in the cart leaves 40, so a 50-coin item opens the no-coins
			// popup.
			if (shopItem.Coins <= AvailableCoins) {
                AddFoodItemToInventory(itemView, shopItem);
                // Set only on the cart path, not when the no-coins popup opens.
                PopupShopView.itemBought = true;
            }
            else
            {
                // The popup is told the item's price, and its skip-video button is bound to buy
                // this item.
                PopupNoCoinsViewController.Init(shopItem.Coins);
                PopupNoCoinsViewController.ShowView();
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoHandler;
                _skipVideoHandler = delegate(System.Object sender, ButtonPresenterEventArgs e)
                {
                    OnBuyNowFoodButtonClicked(itemView, shopItem);
                };
                PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _skipVideoHandler;
            }
		}

		/// <summary>
		/// Price zero means a coin powerup, handled like food through the cart; any other price is
		/// a real-money purchase with AddPowerupItemToInventory as the completion callback.
		/// </summary>
		private void OnBuyPowerupButtonClicked(ShopItemViewPresenter itemView, PowerupDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			if (shopItem.Price == 0) {
				if (shopItem.Coins <= AvailableCoins) {
					AddPowerupItemToInventory(true, itemView, shopItem);
				} else {
                    PopupNoCoinsViewController.Init(shopItem.Coins);
                    PopupNoCoinsViewController.ShowView();
                    PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked -= _skipVideoHandler;
                    _skipVideoHandler = delegate(System.Object sender, ButtonPresenterEventArgs e)
                    {
                        OnBuyNowPowerupButtonClicked(itemView, shopItem);
                    };
                    PopupNoCoinsViewController.PopupNoCoinsView.SkipVideoButton.ButtonClicked += _skipVideoHandler;
                }
			} else {
				// The progress window shown here is hidden in AddPowerupItemToInventory, on
				// failure at once or after the inventory fetch.
				MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
				MonoBehaviourSingleton<PaymentManager>.Instance.BuyPowerup(AddPowerupItemToInventory, itemView, shopItem);
			}
		}

		/// <summary>
		/// Already purchased packs are ignored, and during a tutorial every click is ignored.
		/// </summary>
		private void OnBuySpecialPackButtonClicked(ShopItemViewPresenter itemView, SpecialPackDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			if (shopItem.Purchased()) {
				return;
			}
			MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			MonoBehaviourSingleton<PaymentManager>.Instance.BuySpecialPack(AddSpecialPackToInventory, itemView, shopItem);
		}

		private void OnBuyCoinsButtonClicked(ShopItemViewPresenter itemView, CoinsDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			// A zero or negative price marks a rewarded-video bundle: the video is asked to grant
			// CoinAward coins and the shop is asked to close, which HideView refuses while the
			// cart still holds items.
			if (shopItem.Price <= 0) {
				MonoBehaviourSingleton<AdsManager>.Instance.ShowRewardedVideo(IncentivesDataModel.EnumIncentiveType.COINS, (int)shopItem.CoinAward, false, false);
				HideView();
			} else {
				// Paid bundles go through PaymentManager, and AddCoinsToInventory hides this
				// progress window.
				MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
				MonoBehaviourSingleton<PaymentManager>.Instance.BuyCoins(AddCoinsToInventory, itemView, shopItem);
			}
		}


		/// <summary>
		/// Powerup info reuses the food info popup, configured with SetPowerup.
		/// </summary>
		private void OnInfoButtonClicked(PowerupDataModel item) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			PopupInfoFoodViewController.SetProp(item, false, false);
            PopupInfoFoodViewController.SetPowerup(item);
            PopupInfoFoodViewController.ShowView();
		}

		/// <summary>
		/// The info event is raised before the tutorial check, so it fires even when the tutorial
		/// then blocks the popup.
		/// </summary>
		private void OnInfoButtonClicked(FoodItemDataModel item) {
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemInfoEvent>(new GameEvents.ShopItemInfoEvent());
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			PopupInfoFoodViewController.SetProp(item, false, true);
			PopupInfoFoodViewController.SetFood(item);
			PopupInfoFoodViewController.ShowView();
		}

		/// <summary>
		/// Special packs use the same info popup with only SetProp called.
		/// </summary>
		private void OnInfoButtonClicked(SpecialPackDataModel item) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}

			PopupInfoFoodViewController.SetProp(item, true, false);
			PopupInfoFoodViewController.ShowView();
		}

		/// <summary>
		/// Clicking the outfit already shown as equipped does nothing.
		/// </summary>
		private void OnEquipWardrobeButtonClicked(ShopItemViewPresenter itemView, WardrobeDataModel shopItem) {
			if (PopupShopView.HasTutorialActive) {
				return;
			}
			
			if (itemView == _equippedWardrobeItem) {
				return;
			}
			// Both refreshes run after SetWardrobe, so each recomputes whether it is current
			// against the outfit the manager holds at that point; the new item is refreshed last
			// so it ends as the tracked equipped pair.
			MonoBehaviourSingleton<Player>.Instance.SetWardrobe(shopItem);
			SetupWardrobeButtonData(_equippedWardrobeItem, _equippedWardrobeItemDataModel, false);
			SetupWardrobeButtonData(itemView, shopItem, true);
		}
		#endregion

		#region Button Actions Methods
		
		/// <summary>
		/// Coin food purchases are only added to the cart here; the network purchase happens when
		/// the cart timer fires, while the animation and sound play at once.
		/// </summary>
		private void AddFoodItemToInventory(ShopItemViewPresenter itemView, FoodItemDataModel shopItem) {
			PurchaseWithCart("PurchaseCart", shopItem);
			OnItemBought(itemView.PropDummy, itemView.OriginalScale);
		}

		/// <summary>
		/// Shared callback for coin and real-money powerups. Coin ones go to the cart; paid ones
		/// wait for the inventory to be fetched again before the bought event and animation. On
		/// failure the progress window is closed and an error shown.
		/// </summary>
		private void AddPowerupItemToInventory(bool success, ShopItemViewPresenter itemView, PowerupDataModel shopItem) {
			if (success) {
				if (shopItem.Price == 0) {
					PurchaseWithCart("PurchaseCart", shopItem);
					OnItemBought(itemView.PropDummy, itemView.OriginalScale);
				} else {
					// The store purchase is already done at this point; the fetch brings the local
					// inventory in line before reporting the purchase.
					MonoBehaviourSingleton<PlayFabManager>.Instance.FetchUserInventory(delegate(bool fetchSuccess, string errorMessage) {
						MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
						if (fetchSuccess) {
							MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemBougth>(new GameEvents.ShopItemBougth() {
								Currency = _currencyCode,
								Price = shopItem.Price,
								ItemId = shopItem.ItemId,
								DisplayName = shopItem.DisplayName,
								Type = _state.ToString()
							});
							OnItemBought(itemView.PropDummy, itemView.OriginalScale);
							// When PowerupAmount is anything other than 1, one unit of the item is
							// taken from the inventory after a paid purchase.
							if (shopItem.PowerupAmount != 1) {
								MonoBehaviourSingleton<InventoryManager>.Instance.RemoveItemFromInventory(shopItem, 1);
							}
						} else {
							MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
						}
					});
				}
			}
			else {
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
				MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
			}
		}

		/// <summary>
		/// Coin bundles always arrive by payment; after the inventory fetch the coin label follows
		/// the new balance and the coin sound variant plays.
		/// </summary>
		private void AddCoinsToInventory(bool success, ShopItemViewPresenter itemView, CoinsDataModel shopItem) {
			if (success) {
				MonoBehaviourSingleton<PlayFabManager>.Instance.FetchUserInventory(delegate(bool fetchSuccess, string errorMessage) {
					MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
					if (fetchSuccess) {
						PopupShopView.SetCoinsIncreaser(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemBougth>(new GameEvents.ShopItemBougth() {
							Currency = _currencyCode,
							Price = shopItem.Coins,
							ItemId = shopItem.ItemId,
							DisplayName = shopItem.DisplayName,
							Type = _state.ToString()
						});
						OnItemBought(itemView.PropDummy, itemView.OriginalScale, true);
					} else {
						MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
					}
				});
			}
			else {
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
				MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
			}
		}

		/// <summary>
		/// Special-pack callback: same fetch-then-report sequence as coin bundles, with the
		/// standard purchase sound.
		/// </summary>
		private void AddSpecialPackToInventory(bool success, ShopItemViewPresenter itemView, SpecialPackDataModel shopItem) {
			if (success) {
				MonoBehaviourSingleton<PlayFabManager>.Instance.FetchUserInventory(delegate(bool fetchSuccess, string errorMessage) {
					MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
					if (fetchSuccess) {
						PopupShopView.SetCoinsIncreaser(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemBougth>(new GameEvents.ShopItemBougth() {
							Currency = _currencyCode,
							Price = shopItem.Coins,
							ItemId = shopItem.ItemId,
							DisplayName = shopItem.DisplayName,
							Type = _state.ToString()
						});
						OnItemBought(itemView.PropDummy, itemView.OriginalScale);
					} else {
						MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
					}
				});
			}
			else {
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
				MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
			}
		}

		/// <summary>
		/// The equip handler is bound as soon as payment succeeds, even before the inventory fetch
		/// returns; once the fetch succeeds, the view is refreshed to show the item as owned.
		/// </summary>
		private void AddWardrobeToInventory(bool success, ShopItemViewPresenter itemView, WardrobeDataModel shopItem) {
			if (success) {
				itemView.ItemCoinsButton.ButtonClicked += delegate(System.Object sender, ButtonPresenterEventArgs e) {
					OnEquipWardrobeButtonClicked(itemView, shopItem);
				};
				MonoBehaviourSingleton<PlayFabManager>.Instance.FetchUserInventory(delegate(bool fetchSuccess, string errorMessage) {
					MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
					if (fetchSuccess) {
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopItemBougth>(new GameEvents.ShopItemBougth() {
							Currency = _currencyCode,
							Price = shopItem.Coins,
							ItemId = shopItem.ItemId,
							DisplayName = shopItem.DisplayName,
							Type = _state.ToString()
						});
						OnItemBought(itemView.PropDummy, itemView.OriginalScale);
						SetupWardrobeButtonData(itemView, shopItem, false);
					} else {
						MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
					}
				});
			}
			else {
				MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
				MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
			}
		}

		/// <summary>
		/// Animates the item and plays a sound; the areCoins flag picks "FX/Coins", otherwise
		/// "FX/BuyCoins".
		/// </summary>
		private void OnItemBought(GameObject propDummy, Vector3 originalScale, bool areCoins = false) {
			ShowItemAnimation(propDummy, originalScale);
			
			MonoBehaviourSingleton<SoundManager>.Instance.PlayUI (areCoins ? "FX/Coins" : "FX/BuyCoins");
		}

		/// <summary>
		/// Adds the item to the cart, lowers the coin label to the cart-adjusted balance, and
		/// starts a timer of _purchaseTimeout seconds under purchaseId; when it fires, the whole
		/// cart is sent to PlayFab as one purchase.
		/// </summary>
		private void PurchaseWithCart(string purchaseId, ShopItemDataModel shopItem) {
			AddToCart(shopItem.DisplayName, shopItem.ItemId, shopItem.Coins);
			PopupShopView.SetCoinsIncreaser(AvailableCoins);

			MonoBehaviourSingleton<GameEngine>.Instance.StartTimer(purchaseId, _purchaseTimeout, delegate() {
				MonoBehaviourSingleton<GUIManager>.Instance.ShowProgressWindow(GUIManager.ProgressType.AddToInventory);
				// The ids and total are copied into locals because ResetCart clears the shared
				// cart right after StartPurchase is called, while the completion callback may run
				// later.
				List<string> itemIds = _itemsToPurchase.Keys.ToList();
				uint price = _itemsToPurchasePrice;
				MonoBehaviourSingleton<PlayFabManager>.Instance.StartPurchase(_itemsToPurchase.Values.ToList(), delegate(bool success, string errorMessage) {
					MonoBehaviourSingleton<GUIManager>.Instance.HideProgressWindow();
					if (success) {
						MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackCheckout(price, "Virtual", itemIds.Count);
						MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise<GameEvents.ShopCartPurchase>(new GameEvents.ShopCartPurchase() {
							ItemIds = itemIds,
							Price = price
						});
					} else {
						// On failure the label returns to the real inventory balance, undoing the
						// cart-adjusted value shown earlier.
						MonoBehaviourSingleton<GUIManager>.Instance.ShowError(false, MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.purchase.error.text"));
						PopupShopView.SetCoinsIncreaser(MonoBehaviourSingleton<InventoryManager>.Instance.Coins);
					}
				});

				// Clearing right after the request is sent lets a new cart start at once and lets
				// HideView close again.
				ResetCart();
			});
		}

		/// <summary>
		/// Punch-scales the item model by its original scale for 0.8 seconds; views without a model
		/// get no animation.
		/// </summary>
		private void ShowItemAnimation(GameObject propDummy, Vector3 originalScale) {
			if(propDummy != null) {
				iTween.PunchScale(propDummy, iTween.Hash(
						"amount", originalScale,
						"time", 0.8f
					)
				);
			}
		}
		#endregion

		#region Base button actions
		/**
* @name HandleExitButtonClicked
* @desc Handles the ExitButton click action for this view.
* @param sender reference to the sender object.
* @param e the event arguments.
* @return void
*/
		protected override void HandleExitButtonClicked(object sender, EventArgs e) {
			// During a tutorial the shop closes only at the shop exit step; a null step also keeps
			// it open.
			if (PopupShopView.HasTutorialActive) {
				if (MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep == null || MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorialStep.TutorialId != TutorialManager.TutorialStepShopExitButton) {
					return;
				}
			}
			HideView();
		}

		/**
* @name GetButtonElement
* @desc Get HUD Buttons from the Shop to interact.
* @param {UIButtonType} type
* @return {GameObject}
*/
        public override GameObject GetButtonElement(UI.UIButtonType type)
        {
			// Looks up tutorial target objects by hierarchy path. The two hamburger cases return
			// null when no object exists at that path, and any other type also returns null.
			switch (type) {
			case UIButtonType.HamburguerButton:
				GameObject coinButton = GameObject.Find ("ShopFoodView/CoinsButton");
				if (coinButton != null) {
					return coinButton;
				}
				break;
			case UIButtonType.HamburguerButtonInfo:
				GameObject infoButton = GameObject.Find ("ShopFoodView/InfoButton");
				if (infoButton != null) {
					return infoButton;
				}
				break;
			case UIButtonType.ExitButton:
			    return PopupShopView.ExitButton;
			}
			return null;
		}

		#endregion

		#region Cart management

		/// <summary>
		/// Example: adding a 30-coin item twice gives one request with Quantity 2 and raises the
		/// cart total by 60. Analytics is tracked per add, not per submitted cart.
		/// </summary>
		private void AddToCart(string name, string itemId, uint price) {
			ItemPurchaseRequest itemToPurchase = null;
			if (_itemsToPurchase.TryGetValue(itemId, out itemToPurchase)) {
				itemToPurchase.Quantity++;
			} else {
				itemToPurchase = new ItemPurchaseRequest() {
					ItemId = itemId,
					Quantity = 1
				};
				_itemsToPurchase.Add(itemId, itemToPurchase);
			}
			_itemsToPurchasePrice += price;

			MonoBehaviourSingleton<AnalyticsManager>.Instance.TrackAddToCart(price, "Virtual", name, _state.ToString(), itemId);
		}

		/// <summary>
		/// Both fields are reset together so AvailableCoins matches an empty cart again.
		/// </summary>
		private void ResetCart() {
			_itemsToPurchasePrice = 0;
			_itemsToPurchase.Clear();
		}
		#endregion //Cart management
	}
}
