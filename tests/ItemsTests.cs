/*
 * Drives the item flow through the game's singleton managers after Boot. Purchases and unlocks go
 * out with callbacks, and each test then waits a second of game time before checking the answers,
 * the coins in InventoryManager and the events raised. Using an item takes two steps, removing it
 * from the inventory and then applying its effects. Timed powerups are checked by running the
 * player loop for set spans, and one test runs across a Restart to see that the remaining time is
 * kept.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The catalog's items as PlayFabManager hands them to the item managers, and the player's coins and items
/// as InventoryManager reads them from the server.
/// </summary>
public class ItemsTests : GameTest
{
	/// <summary>
	/// Subscribes a list to every event of type T raised from now on, so a test reads them in the
	/// order they came. The listener stays for the rest of the test.
	/// </summary>
	private static List<T> Listen<T>()
	{
		var raised = new List<T>();
		GameEngine.Instance.EventManager.AddListener<T>(raised.Add);
		return raised;
	}

	[Fact]
	public void BuyingWithCoinsTakesThePriceAndAddsTheItemOrIsRefused()
	{
		Boot();
		Wait(2f);
		Assert.Equal(100u, InventoryManager.Instance.Coins);
		var coinEvents = Listen<GameEvents.ResourcesEvent>();
		var answers = new List<bool>();

		FoodItemDataModel burger = FoodItemsManager.Instance.GetFoodDetails("food_burger");
		// The burger costs 10 coins, so the 100 held drop to 90, and one ResourcesEvent with
		// Amount -10 follows.
		burger.Purchase((success, error) => answers.Add(success));
		Wait(1f);
		ActivityDataModel dumbbells = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
		// The dumbbells cost more than the 90 coins left, so this answers false and no coins move.
		dumbbells.Purchase((success, error) => answers.Add(success));
		Wait(1f);

		Assert.Equal(new List<bool> { true, false }, answers);
		Assert.Equal(90u, InventoryManager.Instance.Coins);
		Assert.Equal(1, InventoryManager.Instance.FoodItemsDictionary[burger].Amount);
		Assert.False(dumbbells.Purchased());
		GameEvents.ResourcesEvent spent = Assert.Single(coinEvents);
		Assert.Equal(-10f, spent.Amount);
		Assert.Equal(90u, spent.CurrentValue);
		Assert.False(spent.Bought);

		// Coins that come in a pack are counted as bought.
		PlayFabManager.Instance.PurchaseDiscountedItems(new[] { "com.fitthefat2.smallcoin" }, 0, "Restore", (success, error) => answers.Add(success));
		// The small pack adds 100 coins, taking 90 to 190. Its event is the second one in
		// coinEvents.
		Wait(1f);
		Assert.Equal(190u, InventoryManager.Instance.Coins);
		Assert.True(coinEvents[1].Bought);
		Assert.Equal(100f, coinEvents[1].Amount);

		// A free activity is bought at level 1; its next prop, bought for its CPL price, raises the level.
		ActivityDataModel treadmill = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_treadmill");
		treadmill.Purchase((success, error) => answers.Add(success));
		// The free activity costs nothing, and a level of 1 shows the purchase went through.
		Wait(1f);
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(treadmill.ItemId));
		PropDataModel next = treadmill.GetPropData(2);
		// GetCoinsActivityCPL gives the discounted price of this prop, which is 80 here since the
		// coins go from 190 to 110. The level reached equals MaxActivityLevel, so prop 2 is the
		// treadmill's last.
		next.PurchaseDiscounted(ActivityManager.Instance.GetCoinsActivityCPL(treadmill.ItemId, next), "CPL Discount Purchase", (success, error) => answers.Add(success));
		Wait(1f);
		// One answer per call, in order: burger, dumbbells, pack, treadmill, prop.
		Assert.Equal(new List<bool> { true, false, true, true, true }, answers);
		Assert.Equal(ActivityManager.Instance.MaxActivityLevel, ActivityManager.Instance.GetActivityLevel(treadmill.ItemId));
		Assert.Equal(110u, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void ItemsUnlockByLevelCoinsOrWeight()
	{
		Boot();
		Wait(2f);
		var answers = new List<bool>();
		FoodItemDataModel burger = FoodItemsManager.Instance.GetFoodDetails("food_burger");
		FoodItemDataModel pasta = FoodItemsManager.Instance.GetFoodDetails("food_pasta");
		FoodItemDataModel smoothie = FoodItemsManager.Instance.GetFoodDetails("food_smoothie");

		// Level: the smoothie needs player level 3, the burger level 1.
		Assert.False(smoothie.CanUnlock(UnlockType.Level));
		// The refused unlock never calls back, so the list below holds only the burger's answer.
		smoothie.Unlock(UnlockType.Level, (success, error) => answers.Add(success));
		burger.Unlock(UnlockType.Level, (success, error) => answers.Add(success));
		Wait(1f);
		Assert.Equal(new List<bool> { true }, answers);
		Assert.True(burger.Unlocked());
		Assert.False(smoothie.Unlocked());

		// Coins: the unlock takes the price; an activity dearer than the coins held is refused.
		Assert.Equal(pasta.Coins, pasta.GetFoodCoins());
		// Unlocking the pasta for coins takes 15, so 100 becomes 85.
		pasta.Unlock(UnlockType.Coins, (success, error) => answers.Add(success));
		Wait(1f);
		Assert.True(pasta.Unlocked());
		Assert.Equal(85u, InventoryManager.Instance.Coins);
		ActivityDataModel dumbbells = ActivityManager.Instance.GetActivity("com.fitthefat2.activity_dumbbells");
		Assert.False(dumbbells.CanUnlock(UnlockType.Coins));
		// Like the refused level unlock, this adds nothing to answers. The list ends with three
		// trues: burger, pasta and smoothie.
		dumbbells.Unlock(UnlockType.Coins, (success, error) => answers.Add(success));
		Wait(1f);
		Assert.False(dumbbells.Unlocked());

		// Weight: the smoothie unlocks at 95 kg or less.
		Assert.False(smoothie.CanUnlock(UnlockType.Weight));
		// Setting FAT to 40 brings the weight within the 95 kg bound, so the weight unlock becomes
		// possible.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, 40f);
		Assert.True(smoothie.CanUnlock(UnlockType.Weight));
		smoothie.Unlock(UnlockType.Weight, (success, error) => answers.Add(success));
		Wait(1f);
		Assert.True(smoothie.Unlocked());
		Assert.Equal(new List<bool> { true, true, true }, answers);
		// Neither the refused dumbbells nor the weight unlock spent coins.
		Assert.Equal(85u, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void EatingUsesTheFoodUpAndChangesFoodAndFat()
	{
		Boot();
		Wait(2f);
		FoodItemDataModel burger = FoodItemsManager.Instance.GetFoodDetails("food_burger");
		burger.Purchase((success, error) => { });
		Wait(1f);
		StatsManager stats = StatsManager.Instance;
		// Below its max, where a new pet's fat starts.
		stats.SetResource(StatDataModel.EnumStatsType.FAT, 60f);
		float food = stats.GetCurrentResource(StatDataModel.EnumStatsType.FOOD);
		float fat = stats.GetCurrentResource(StatDataModel.EnumStatsType.FAT);

		// RemoveItemFromInventory returns what is left, here 0 for the only burger. The dictionary
		// entry is then dropped rather than kept at zero.
		Assert.Equal(0, InventoryManager.Instance.RemoveItemFromInventory(burger, 1));
		// With a factor of 1 the full effect applies: food rises and fat rises by 3, checked to
		// three decimals.
		burger.ApplyEffects(1f);

		Assert.False(InventoryManager.Instance.FoodItemsDictionary.ContainsKey(burger));
		Assert.True(stats.GetCurrentResource(StatDataModel.EnumStatsType.FOOD) > food);
		Assert.Equal(fat + 3f, stats.GetCurrentResource(StatDataModel.EnumStatsType.FAT), 3);
		// The server's inventory loses the burger only after a wait, later than the local
		// dictionary.
		Wait(1f);
		Assert.DoesNotContain(PlayFabManager.Instance.Inventory, i => i.ItemId == "food_burger");
	}

	[Fact]
	public void ATimedPowerupCountsDownAndExpires()
	{
		Boot();
		Wait(2f);
		var started = Listen<GameEvents.PowerupTemporaryConsumed>();
		PowerupDataModel noWeightGain = PowerupItemsManager.Instance.GetPowerupDetails("powerup_noweightgain");
		noWeightGain.Purchase((success, error) => { });
		Wait(1f);
		// The bought powerup, looked up by its type, is the same object the catalog gave.
		Assert.Same(noWeightGain, InventoryManager.Instance.GetPowerupItem(PowerupDataModel.EnumPowerupType.NoWeightGain));
		Assert.Equal(1, InventoryManager.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.NoWeightGain));

		Assert.Equal(0, InventoryManager.Instance.RemoveItemFromInventory(noWeightGain, 1));
		noWeightGain.ApplyEffects(1f);

		// Applying it raises one PowerupTemporaryConsumed event and starts a 3600 second timer.
		Assert.Single(started);
		Assert.Equal(3600L, PowerupItemsManager.Instance.TimeNoWeightGain);
		Assert.Equal(3600L, PowerupItemsManager.Instance.RemainingTimeNoWeightGain);
		Assert.True(PowerupItemsManager.Instance.HasInfiniteFood);
		// Meanwhile the food does not fall, so the fat (rising at this food) stays.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, 60f);
		float fat = Stat(StatDataModel.EnumStatsType.FAT), food = Stat(StatDataModel.EnumStatsType.FOOD);
		// Halfway through, about 1800 seconds remain and food and fat hold still.
		PlayerLoop.Run(1800f, 1f);
		Assert.InRange(PowerupItemsManager.Instance.RemainingTimeNoWeightGain, 1799L, 1801L);
		Assert.Equal(fat, Stat(StatDataModel.EnumStatsType.FAT));
		Assert.Equal(food, Stat(StatDataModel.EnumStatsType.FOOD));
		// 1800 plus 1810 seconds passes the 3600, so the timer reads 0, infinite food ends and the
		// powerup leaves the inventory. Food then falls and fat rises.
		PlayerLoop.Run(1810f, 1f);
		Assert.Equal(0L, PowerupItemsManager.Instance.RemainingTimeNoWeightGain);
		Assert.False(PowerupItemsManager.Instance.HasInfiniteFood);
		Assert.Equal(0, InventoryManager.Instance.GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.NoWeightGain));
		Assert.True(Stat(StatDataModel.EnumStatsType.FAT) > fat);
		Assert.True(Stat(StatDataModel.EnumStatsType.FOOD) < food);
	}

	[Fact]
	public void DoubleWeightLossDoublesTheFatLostUntilItEndsThoughTheGameRestarts()
	{
		Boot();
		Wait(2f);
		// With no food, fat falls every second. Its fall over 100 seconds is the baseline the
		// powerup must double.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FOOD, 0f);
		float fat = Stat(StatDataModel.EnumStatsType.FAT);
		PlayerLoop.Run(100f, 1f);
		float normalLoss = fat - Stat(StatDataModel.EnumStatsType.FAT);
		Assert.True(normalLoss > 0f);

		// Applied straight from the catalog, without buying it.
		PowerupItemsManager.Instance.GetPowerupDetails("powerup_doubleweightloss").ApplyEffects(1f);
		PlayerLoop.Run(100f, 1f);
		// After 100 of its 3600 seconds about 3500 are left. The check after the restart accepts
		// 3480 to 3500, so the time left is kept across it.
		Restart();
		Wait(2f);
		Assert.InRange(PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss, 3480L, 3500L);
		fat = Stat(StatDataModel.EnumStatsType.FAT);
		PlayerLoop.Run(100f, 1f);
		// The loss is doubled, checked to two decimals.
		Assert.Equal(2f * normalLoss, fat - Stat(StatDataModel.EnumStatsType.FAT), 2);

		// The 3400 seconds use up what is left of the effect.
		PlayerLoop.Run(3400f, 1f);
		Assert.Equal(0L, PowerupItemsManager.Instance.RemainingTimeDoubleWeightLoss);
		// Fat goes back to the same start, so the loss compares with the baseline.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, fat);
		PlayerLoop.Run(100f, 1f);
		Assert.Equal(normalLoss, fat - Stat(StatDataModel.EnumStatsType.FAT), 2);

		// Left with less than a second of it, the effect does not start again.
		typeof(PowerupItemsManager).GetField("_remainingDoubleWeightLoss", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PowerupItemsManager.Instance, 0.3f);
		Restart();
		Wait(2f);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.FAT, fat);
		PlayerLoop.Run(100f, 1f);
		Assert.Equal(normalLoss, fat - Stat(StatDataModel.EnumStatsType.FAT), 2);
	}

	/// <summary>
	/// Reads the current value of a stat.
	/// </summary>
	private static float Stat(StatDataModel.EnumStatsType type)
	{
		return StatsManager.Instance.GetCurrentResource(type);
	}
}
