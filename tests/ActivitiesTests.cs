using System.Collections.Generic;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// The gym's activities: unlocked and upgraded with coins from the activities bar, started when the pet is
/// rested and fed, played by taps after the countdown, and closed by the reward popup.
/// </summary>
public class ActivitiesTests : GameTest
{
	private const string JumpRope = "com.fitthefat2.activity_jump_rope";
	private const string Boxing = "com.fitthefat2.activity_boxing";
	private const string Treadmill = "com.fitthefat2.activity_treadmill";

	private static List<T> Listen<T>()
	{
		var raised = new List<T>();
		GameEngine.Instance.EventManager.AddListener<T>(raised.Add);
		return raised;
	}

	private static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		Assert.True(go != null, name + " is not on screen");
		return go;
	}

	private static void Tap(string name)
	{
		Assert.True(UICamera.Tap(Find(name)), name + " does not react");
	}

	private static string Label(string view, string name)
	{
		return Find(view).transform.Find(name).GetComponent<UILabel>().text;
	}

	private static void BootToTheGym()
	{
		Boot();
		for (int i = 0; i < 300 && !GameStateManager.Instance.IsInState<GameStateBedroom>(); i++)
		{
			Wait(1f / 30f);
		}
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		Wait(0.1f);
	}

	/// <summary>Taps the locked activity and buys it in the unlock popup.</summary>
	private static void Unlock(string lockedButton)
	{
		Tap(lockedButton);
		Tap("BuyButton");
		Wait(1f);
	}

	[Fact]
	public void ALockedActivityShowsItsPriceAndIsUnlockedWithCoinsOrOpensTheNoCoinsPopup()
	{
		BootToTheGym();
		var levels = Listen<GameEvents.ActivityLevel>();
		var updates = Listen<GameEvents.ActivitiesUpdated>();
		Assert.Equal(100u, InventoryManager.Instance.Coins);
		// A new player owns the jump rope.
		Assert.Null(GameObject.Find("JumpRopeButtonLocked"));
		Assert.Equal("100", Label("BoxingButtonLocked", "ButtonLabel"));
		Assert.Equal("2", Label("BoxingButtonLocked", "LevelLabel"));
		Assert.Null(GameObject.Find("BoxingButtonUnlocked"));

		Tap("BoxingButtonLocked");
		Assert.Equal(LocalizationManager.Instance.GetLocalizedEntry("$activity.boxing.name"), Label("PopupUnlockActivityView", "NameLabel"));
		Assert.Equal("100", Label("PopupUnlockActivityView", "CoinsLabel"));
		Tap("BuyButton");
		Wait(1f);

		Assert.Equal(0u, InventoryManager.Instance.Coins);
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(Boxing));
		Assert.NotNull(GameObject.Find("BoxingButtonUnlocked"));
		Assert.Null(GameObject.Find("PopupUnlockActivityView"));
		GameEvents.ActivityLevel level = Assert.Single(levels);
		Assert.Equal(Boxing, level.ItemId);
		Assert.Equal(1u, level.Level);
		Assert.Single(updates);

		// The dumbbells cost 150: the no-coins popup opens and nothing is spent.
		Unlock("DumbbellsButtonLocked");
		Assert.NotNull(GameObject.Find("PopupNoCoinsView"));
		Assert.Equal(0u, InventoryManager.Instance.Coins);
		Assert.Equal(0u, ActivityManager.Instance.GetActivityLevel("com.fitthefat2.activity_dumbbells"));

		// Closed and opened again, its buttons are back and its exit shows one interstitial.
		Tap("PopupNoCoinsView/ExitButton");
		Unlock("DumbbellsButtonLocked");
		Find("PopupNoCoinsView/WatchVideoButton");
		Find("PopupNoCoinsView/SkipVideoButton");
		var ads = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (text.EndsWith("NoEnoughCoins shown")) ads.Add(text); };
		Application.logMessageReceived += onLog;
		Tap("PopupNoCoinsView/ExitButton");
		Application.logMessageReceived -= onLog;
		Assert.Single(ads);
	}

	[Fact]
	public void AnOwnedActivityIsUpgradedWithCoinsToItsLastLevel()
	{
		BootToTheGym();
		Unlock("TreadmillButtonLocked");
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(Treadmill));
		var levels = Listen<GameEvents.ActivityLevel>();

		// The price is the treadmill's CPL record (40 coins a level), not the catalog's 100.
		Tap("TreadmillUpgradeButton");
		Assert.Equal("80", Label("PopupUpgradePropView", "CoinsLabel"));
		Tap("UnlockNowButton");
		Wait(1f);

		Assert.Equal(2u, ActivityManager.Instance.GetActivityLevel(Treadmill));
		Assert.Equal(20u, InventoryManager.Instance.Coins);
		GameEvents.ActivityLevel level = Assert.Single(levels);
		Assert.Equal(2u, level.Level);
		// The challenges' rules know the activity by name: "treadmill level at least 2" is met.
		BaseInProgress rule = new BaseInProgress("0:3:2");
		Assert.True(rule.OnActivityLevelEvent(level));
		Assert.True(rule.Evaluate());
		// The last level has no upgrade.
		Assert.Null(GameObject.Find("TreadmillUpgradeButton"));
	}

	[Fact]
	public void AnActivityDoesNotStartWhenThePetIsTiredOrHungry()
	{
		BootToTheGym();
		StatsManager stats = StatsManager.Instance;

		stats.SetResource(StatDataModel.EnumStatsType.STAMINA, 5f);
		Tap("JumpRopeButtonUnlocked");
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.SitTired));

		Player.Instance.StopCurrentReaction();
		stats.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		stats.SetResource(StatDataModel.EnumStatsType.FOOD, 5f);
		Tap("JumpRopeButtonUnlocked");
		Assert.True(Player.Instance.IsPlayingReaction(AnimationConstants.Reaction.Hungry));

		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
		Assert.False(GameStateManager.Instance.PlayerIsInGymActivity);
	}

	[Fact]
	public void AJumpRopeRunCountsDownCountsTheTapsAndEndsWithItsReward()
	{
		// Else the welcome tutorial shows during the run and a tap on the pet ends it (its 20 coins).
		BootAndEndTheTutorials();
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		Wait(0.1f);
		uint coins = InventoryManager.Instance.Coins;
		var begins = Listen<GameEvents.ActivityBegins>();
		var ends = Listen<GameEvents.ActivityEnds>();
		StatsManager stats = StatsManager.Instance;
		GameObject pet = Player.Instance.gameObject;

		Tap("JumpRopeButtonUnlocked");
		Assert.True(GameStateManager.Instance.IsInState<GameStateJumpRope>());
		Assert.True(GameStateManager.Instance.PlayerIsInGymActivity);
		Assert.Null(GameObject.Find("HUDActivitiesView"));
		// The first time, the jump rope's tutorial comes before the countdown.
		TapTutorial(TutorialManager.TutorialGymJumpRope, true);
		Wait(0.1f);
		Assert.Equal("3", Label("PopupCountdownView", "CountdownLabel"));
		Assert.Equal(JumpRope, Assert.Single(begins).ItemId);
		// Taps during the countdown do not count.
		UICamera.Tap(pet);
		Wait(3.1f);
		Assert.Null(GameObject.Find("PopupCountdownView"));

		float stamina = stats.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA);
		for (int i = 0; i < 12; i++)
		{
			UICamera.Tap(pet);
			Wait(0.2f);
		}
		Assert.Equal(12, PlayerManager.Instance.CurrentRopeSkipped);
		// Two stamina a skip, and the little that time takes.
		Assert.InRange(stats.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA), stamina - 24.5f, stamina - 24f);
		Assert.Equal(24f, stats.GetCurrentResource(StatDataModel.EnumStatsType.XP), 1);

		// The run lasts 20 seconds: 12 of the 30 skips of a perfect run rate 0.4 and earn 6 of its 15 coins.
		Wait(18f);
		Assert.Equal(12.0, Assert.Single(ends).Score);
		Assert.Equal("WELL_DONE", Find("PopupRewardActivityView").transform.Find("RatingSprite").GetComponent<UISprite>().spriteName);
		Wait(1f);
		Assert.Equal("6", Label("PopupRewardActivityView", "CoinsLabel"));
		Assert.Equal(coins, InventoryManager.Instance.Coins);

		Wait(3f);
		Assert.Null(GameObject.Find("PopupRewardActivityView"));
		Assert.Equal(coins + 6, InventoryManager.Instance.Coins);
		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
		Assert.NotNull(GameObject.Find("JumpRopeButtonUnlocked"));
	}

	[Fact]
	public void TheTreadmillCountsStepsInItsRangeAndStopsOnItsStopButton()
	{
		BootToTheGym();
		Unlock("TreadmillButtonLocked");
		var steps = Listen<GameEvents.DistanceWalked>();
		var runTimes = Listen<GameEvents.RunTime>();
		var ends = Listen<GameEvents.ActivityEnds>();
		GameObject pet = Player.Instance.gameObject;

		Tap("TreadmillButtonUnlocked");
		Assert.NotNull(GameObject.Find("HUDTreadmillView"));
		Assert.Null(GameObject.Find("StopActivityButton"));
		TapTutorial(TutorialManager.TutorialGymTreadmill, true);
		Wait(3.1f);
		Assert.NotNull(GameObject.Find("StopActivityButton"));

		// The indicator crosses the meter at 0.8 a second: inside the range 0.35-0.65 after about 0.6 s, past it after 1 s.
		Wait(0.5f);
		UICamera.Tap(pet);
		Wait(0.5f);
		UICamera.Tap(pet);
		Assert.Equal(0.002f, Assert.Single(steps).Quantity, 4);

		Tap("StopActivityButton");
		Assert.Null(GameObject.Find("HUDTreadmillView"));
		Assert.True(Assert.Single(runTimes).Quantity > 1f);
		Assert.Equal(1.0, Assert.Single(ends).Score);
		Assert.NotNull(GameObject.Find("PopupRewardActivityView"));

		Wait(4f);
		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
		Assert.NotNull(GameObject.Find("TreadmillButtonUnlocked"));
	}
}
