/*
 * Exercises the shop and inventory popups opened through GUIManager. Item views are found by their
 * displayed name or item id and tapped or dragged through the UI camera. Coins, inventory amounts
 * and stats are then read back from the managers. Coin purchases go through a cart that is sent
 * after a timer, so buys are followed by a wait of a few seconds before balances are checked. The
 * static flag that makes store purchases succeed is reset in a finally block.
 */
using System;
using System.Linq;
using OnePF;
using UI;
using UI.Controllers;
using UI.Popups.Controllers;
using UI.Popups.Presenters;
using UI.Presenters;
using UI.Presenters.Tutorials;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop and the inventory as GUIManager opens them, touched through NGUI: buying with coins, the
/// no-coins popup, unlocking a food, equipping an outfit, eating and using a powerup from the inventory,
/// and the inventory hiding itself.
/// </summary>
public class ShopTests : GameTest
{
	/// <summary>
	/// Boots with tutorials ended, then opens the shop on the given tab and returns GUIManager's
	/// controller for it.
	/// </summary>
	private static PopupShopViewController OpenShop(EShopState tab)
	{
		BootAndEndTheTutorials();
		GUIManager.Instance.ActivePopupShop(true, tab);
		return GUIManager.Instance.PopupShopViewController;
	}

	/// <summary>The shop's view of the item whose name it shows.</summary>
	private static ShopItemViewPresenter ShopView(PopupShopViewController shop, string name)
	{
		// Searches every tab, row and item view by the shown name; Single throws when no view or
		// more than one view carries that name, so names must be unique across all tabs.
		return shop.PopupShopView.ShopContainerList.SelectMany(tab => tab.SubContainers).SelectMany(row => row.ItemsViews)
			.Single(view => view.ItemNameLabel.text == name);
	}

	private static PopupInventoryViewController OpenInventory(EInventoryState tab)
	{
		GUIManager.Instance.ActivateInventory(true, tab);
		return GUIManager.Instance.PopupInventoryViewController;
	}

	/// <summary>The inventory's view of the item; null when there is none.</summary>
	private static ShopItemViewPresenter InventoryView(PopupInventoryViewController inventory, string itemId)
	{
		// Null views are skipped and items are matched by id; SingleOrDefault returns null once an
		// item has left the inventory.
		return inventory.PopupInventoryView.InventoryContainerViewList.SelectMany(row => row.ItemsViews)
			.SingleOrDefault(view => view != null && view.Name == itemId);
	}

	private static void Tap(ButtonViewPresenter button)
	{
		// No wait follows the tap, so callers wait wherever an effect takes time.
		Assert.True(UICamera.Tap(button.gameObject), button.name + " does not react");
	}

	/// <summary>Buys the item from the shop tab with coins; the cart reaches the server after its timer.</summary>
	private static void BuyWithCoins(PopupShopViewController shop, EShopState tab, ShopItemDataModel item)
	{
		// Reopens the shop on the tab so the item's view is on screen; the 3 s wait lets the
		// cart's timer run out and the coins be charged.
		GUIManager.Instance.ActivePopupShop(true, tab);
		Tap(ShopView(shop, item.LocalizedDisplayName).ItemCoinsButton);
		Wait(3f);
	}

	[Fact]
	public void FoodIsBoughtWithCoinsThroughTheCart()
	{
		PopupShopViewController shop = OpenShop(EShopState.Food);
		FoodItemDataModel burger = FoodItemsManager.Instance.GetFoodDetails("food_burger");
		ShopItemViewPresenter view = ShopView(shop, burger.LocalizedDisplayName);
		uint coins = InventoryManager.Instance.Coins;
		// The burger is listed at 10 coins, so two taps put 20 in the cart.
		Assert.Equal("10", view.CoinsLabel.text);
		Assert.Equal(coins.ToString(), shop.PopupShopView.CoinsLabel.text);
		var checkouts = new System.Collections.Generic.List<GameEvents.ShopCartPurchase>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.ShopCartPurchase>(checkouts.Add);

		Tap(view.ItemCoinsButton);
		Tap(view.ItemCoinsButton);
		// At 1.2 s the cart's timer has not ended: the label already shows the cart deducted,
		// while the balance is unchanged.
		Wait(1.2f);

		// The label counts the cart down at once; the server is asked when the cart's timer ends.
		Assert.Equal((coins - 20).ToString(), shop.PopupShopView.CoinsLabel.text);
		Assert.Equal(coins, InventoryManager.Instance.Coins);
		// At 3.2 s in all the timer is over, so the charge and both burgers have landed.
		Wait(2f);
		Assert.Equal(coins - 20, InventoryManager.Instance.Coins);
		Assert.Equal(2, InventoryManager.Instance.FoodItemsDictionary[burger].Amount);
		Assert.Equal((coins - 20).ToString(), shop.PopupShopView.CoinsLabel.text);
		// The checkout carries what the cart held.
		GameEvents.ShopCartPurchase checkout = Assert.Single(checkouts);
		// Two units give one id: the checkout lists the item once, with the full price of 20.
		Assert.Equal(new[] { "food_burger" }, checkout.ItemIds);
		Assert.Equal(20d, checkout.Price);
	}

	[Fact]
	public void AnItemPastTheBalanceOpensTheNoCoinsPopupThatLeadsToTheCoinsTab()
	{
		PopupShopViewController shop = OpenShop(EShopState.Powerups);
		PowerupDataModel doubleWeightLoss = PowerupItemsManager.Instance.GetPowerupDetails("powerup_doubleweightloss");
		ShopItemViewPresenter view = ShopView(shop, doubleWeightLoss.LocalizedDisplayName);
		uint coins = InventoryManager.Instance.Coins;
		// With the item at 80 coins, a balance from 80 to 159 covers one unit but not two: 80 ≤
		// coins < 160.
		Assert.InRange(coins, 80u, 159u);

		Tap(view.ItemCoinsButton);
		Assert.Null(GameObject.Find("PopupNoCoinsView"));
		// 80 coins are in the cart: another 80 are past the balance.
		Tap(view.ItemCoinsButton);
		GameObject noCoins = GameObject.Find("PopupNoCoinsView");
		Assert.NotNull(noCoins);
		PopupNoCoinsViewPresenter noCoinsView = noCoins.GetComponent<PopupNoCoinsViewPresenter>();
		// The first unit, already in the cart, still goes through after the popup has opened.
		Wait(3f);
		Assert.Equal(coins - 80, InventoryManager.Instance.Coins);
		Assert.Equal(1, InventoryManager.Instance.PowerupItemsDictionary[doubleWeightLoss].Amount);

		Tap(noCoinsView.WatchVideoButton);

		Assert.False(noCoins.activeInHierarchy);
		Assert.True(shop.IsShown);
		// The watch-video button leaves the shop open, showing the container at index 3 and hiding
		// the one at index 1.
		Assert.True(shop.PopupShopView.ShopContainerList[3].gameObject.activeInHierarchy);
		Assert.False(shop.PopupShopView.ShopContainerList[1].gameObject.activeInHierarchy);
		CoinsDataModel smallCoins = CoinsItemsManager.Instance.GetCoinsByAmount(100);
		Assert.NotNull(ShopView(shop, smallCoins.AwardDisplayName));

		// Shown again, closed and shown once more: its skip buys the item once.
		GUIManager.Instance.ActivePopupShop(true, EShopState.Powerups);
		// The balance is now below 80, so this tap opens the no-coins popup again; Exit and a
		// second tap reuse the same popup view.
		Tap(view.ItemCoinsButton);
		Tap(noCoinsView.ExitButton);
		Tap(view.ItemCoinsButton);
		// Adds coins so that the skip can pay; the callback is ignored and the wait lets the call
		// finish.
		PlayFabManager.Instance.AddCoins(200, (success, error) => { });
		Wait(1f);
		var checkouts = new System.Collections.Generic.List<GameEvents.ShopCartPurchase>();
		// Listened to only now, so only the purchase made by the skip is counted.
		GameEngine.Instance.EventManager.AddListener<GameEvents.ShopCartPurchase>(checkouts.Add);
		Tap(noCoinsView.SkipVideoButton);
		Wait(3f);
		// One checkout at 80 coins: the popup shown twice still buys once.
		Assert.Equal(80d, Assert.Single(checkouts).Price);
	}

	[Fact]
	public void ALevelLockedFoodIsUnlockedWithCoins()
	{
		PopupShopViewController shop = OpenShop(EShopState.Food);
		FoodItemDataModel smoothie = FoodItemsManager.Instance.GetFoodDetails("food_smoothie");
		ShopItemViewPresenter view = ShopView(shop, smoothie.LocalizedDisplayName);
		uint coins = InventoryManager.Instance.Coins;
		Assert.True(view.IsLocked);
		Assert.Equal("3", view.LockLevelLabel.text);

		Tap(view.ItemCoinsButton);
		GameObject upgrade = GameObject.Find("PopupUpgradeFoodView");
		Assert.NotNull(upgrade);
		PopupUpgradePropViewPresenter upgradeView = upgrade.GetComponent<PopupUpgradePropViewPresenter>();
		// The popup shows the unlock price from GetFoodCoins, not the buying price held in Coins.
		Assert.Equal(smoothie.GetFoodCoins().ToString(), upgradeView.CoinsLabel.text);
		Assert.Equal("3", upgradeView.LevelLabel.text);
		// Opened twice, the popup unlocks it once.
		Tap(upgradeView.ExitButton);
		// Reopening shows the same popup object, so upgradeView still refers to it.
		Tap(view.ItemCoinsButton);

		Tap(upgradeView.UnlockNowButton);
		Assert.False(upgrade.activeInHierarchy);
		Wait(2f);

		Assert.True(smoothie.Unlocked());
		Assert.False(view.IsLocked);
		Assert.Equal(coins - smoothie.GetFoodCoins(), InventoryManager.Instance.Coins);
		Assert.Equal((coins - smoothie.GetFoodCoins()).ToString(), shop.PopupShopView.CoinsLabel.text);
		// Unlocking takes only the unlock price and adds nothing to the inventory.
		Assert.False(InventoryManager.Instance.FoodItemsDictionary.ContainsKey(smoothie));

		// Unlocked, a tap buys it once.
		Tap(view.ItemCoinsButton);
		Wait(3f);
		Assert.Equal(1, InventoryManager.Instance.FoodItemsDictionary[smoothie].Amount);
		// Coins fall by both prices: the unlock, then one purchase.
		Assert.Equal(coins - smoothie.GetFoodCoins() - smoothie.Coins, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void ABoughtOutfitIsEquipped()
	{
		PopupShopViewController shop = OpenShop(EShopState.Wardrobe);
		WardrobeDataModel outfit = WardrobeItemsManager.Instance.GetWardrobeDetails("com.fitthefat2.wearable1");
		WardrobeDataModel before = WardrobeItemsManager.Instance.CurrentWardrobe;
		ShopItemViewPresenter view = ShopView(shop, outfit.DisplayName);
		Assert.True(view.IsLocked);

		// Makes store purchases succeed here; the finally clears it so other tests are unaffected.
		OpenIAB.TestPurchasesPaid = true;
		try
		{
			Tap(view.ItemCoinsButton);
			Wait(3f);
		}
		finally
		{
			OpenIAB.TestPurchasesPaid = false;
		}
		Assert.True(outfit.Purchased());
		// Buying does not equip: the earlier outfit stays current.
		Assert.Same(before, WardrobeItemsManager.Instance.CurrentWardrobe);

		Tap(view.ItemCoinsButton);

		Assert.Same(outfit, WardrobeItemsManager.Instance.CurrentWardrobe);
		// The equipped outfit's button uses the yellow sprite, and the outfit it replaced goes
		// back to orange.
		Assert.Equal("ic-button_yellow", view.ItemCoinsButton.Button.normalSprite);
		Assert.Equal("ic-button_orange", ShopView(shop, before.DisplayName).ItemCoinsButton.Button.normalSprite);
	}

	[Fact]
	public void TappingAFoodInTheInventoryEatsIt()
	{
		PopupShopViewController shop = OpenShop(EShopState.Food);
		FoodItemDataModel burger = FoodItemsManager.Instance.GetFoodDetails("food_burger");
		BuyWithCoins(shop, EShopState.Food, burger);
		BuyWithCoins(shop, EShopState.Food, burger);
		// The game switches to the kitchen before the shop closes, which is what makes the close
		// open the food inventory.
		GameStateManager.Instance.ChangeGameState(new GameStateKitchen());
		GUIManager.Instance.ActivePopupShop(false, EShopState.None);
		Wait(0.5f);
		// Food starts at 40 so that eating can be measured against the 65 threshold.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 40f);

		// Closing the shop in the kitchen opens the food inventory.
		PopupInventoryViewController inventory = GUIManager.Instance.PopupInventoryViewController;
		Assert.True(GUIManager.Instance.IsInventoryShown());
		ShopItemViewPresenter view = InventoryView(inventory, burger.ItemId);
		// In the inventory, this label holds the owned amount, not a price.
		Assert.Equal("2", view.CoinsLabel.text);

		Tap(view.ItemCoinsButton);

		Assert.Equal("1", view.CoinsLabel.text);
		// The inventory hides right after the tap and is active again after the wait.
		Assert.False(inventory.InventoryActive);
		Wait(3f);
		Assert.True(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FOOD) > 65f);
		Assert.Equal(1, InventoryManager.Instance.FoodItemsDictionary[burger].Amount);
		Assert.True(inventory.InventoryActive);
		// No food object is left under the FoodPlacer once eating has finished.
		Assert.Empty(GameObject.FindWithTag("FoodPlacer").transform.Cast<Transform>());
	}

	[Fact]
	public void AStaminaPowerupFromTheInventoryRefillsStamina()
	{
		PopupShopViewController shop = OpenShop(EShopState.Powerups);
		PowerupDataModel stamina = PowerupItemsManager.Instance.GetPowerupDetails("powerup_stamina");
		BuyWithCoins(shop, EShopState.Powerups, stamina);
		GUIManager.Instance.ActivePopupShop(false, EShopState.None);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 30f);

		// In the bedroom the inventory opens on its powerups, and the pet drinks the refill there.
		PopupInventoryViewController inventory = OpenInventory(EInventoryState.Powerups);
		ShopItemViewPresenter view = InventoryView(inventory, stamina.ItemId);
		Tap(view.ItemCoinsButton);
		Wait(3f);

		Assert.True(StatsManager.Instance.GetPercentResource(StatDataModel.EnumStatsType.STAMINA) > 0.9f);
		// The entry is removed once its amount reaches zero, and its view goes with it.
		Assert.False(InventoryManager.Instance.PowerupItemsDictionary.ContainsKey(stamina));
		Assert.Null(InventoryView(inventory, stamina.ItemId));
	}

	[Fact]
	public void APowerupTappedOrDraggedAsleepIsUsedOnceThePetWakes()
	{
		PopupShopViewController shop = OpenShop(EShopState.Powerups);
		PowerupDataModel hunger = PowerupItemsManager.Instance.GetPowerupDetails("powerup_hunger");
		// Three units are bought so that one is used in each pass, the tap and then the drag.
		for (int i = 0; i < 3; i++) BuyWithCoins(shop, EShopState.Powerups, hunger);
		GUIManager.Instance.ActivePopupShop(false, EShopState.None);
		foreach (bool drag in new[] { false, true })
		{
			StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 40f);
			StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 50f);
			Assert.True(UICamera.Tap(GameObject.Find("BedButton")));
			Wait(1f);
			Assert.True(GameStateManager.Instance.IsInState<GameStateSleep>());
			GameObject item = InventoryView(OpenInventory(EInventoryState.Powerups), hunger.ItemId).ItemCoinsButton.gameObject;
			// The second pass drags the item by (0, 200) instead of tapping it.
			Assert.True(drag ? UICamera.Drag(item, new Vector2(0f, 200f)) : UICamera.Tap(item));
			Wait(10f);
			Assert.True(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FOOD) > 60f);
			// One unit is used in each pass: 3 → 2 after the tap, 2 → 1 after the drag.
			Assert.Equal(drag ? 1 : 2, InventoryManager.Instance.PowerupItemsDictionary[hunger].Amount);
		}
	}

	[Fact]
	public void TheInventoryHidesItselfAfterItsTimeWithoutInput()
	{
		BootAndEndTheTutorials();
		PopupInventoryViewController inventory = OpenInventory(EInventoryState.Powerups);
		// The hide delay is read from the game's settings, and the waits below assume it is over 1
		// s.
		float hideTime = SettingsGlobalsManager.Instance.GetSettings("InventoryHideTime").GetProperty<float>("Time");

		Wait(hideTime - 1f);
		Assert.True(GUIManager.Instance.IsInventoryShown());
		// Resetting the HUD times restarts the countdown, so another hideTime − 1 still leaves the
		// inventory shown.
		GameEngine.Instance.EventManager.Raise(new GameEvents.ResetHUDTimes());
		Wait(hideTime - 1f);
		Assert.True(GUIManager.Instance.IsInventoryShown());
		// 1.5 s more is half a second past the delay counted from the reset: with a delay of 5, 4
		// + 1.5 = 5.5 s.
		Wait(1.5f);

		Assert.False(GUIManager.Instance.IsInventoryShown());
		Assert.False(inventory.PopupInventoryView.gameObject.activeInHierarchy);
	}
}
