using System;
using UI;
using UI.Controllers;
using UnityEngine;
using Xunit;

/// <summary>
/// The rooms and the main HUDs, played through the buttons as the host taps them.
/// </summary>
public class RoomsTests : GameTest
{
	private const string SleepActivity = "com.fitthefat2.activity_sleep";

	/// <summary>
	/// Boots to the bedroom and ends the first-session tutorials as a player does: Next on the welcome
	/// (its 20 coins), Skip on the next one; then unfolds the room buttons.
	/// </summary>
	private static void BootToTheBedroom()
	{
		BootAndEndTheTutorials();
		Assert.True(GameStateManager.Instance.IsInState<GameStateBedroom>());
		Wait(0.1f);
		// That tutorial pointed at the show/hide button, which folded the room buttons.
		Assert.Null(GameObject.Find("GymButton"));
		Tap("ShowHideGameStatesButton");
	}

	private static void WaitUntil(Func<bool> condition, float seconds = 30f)
	{
		for (float waited = 0f; !condition(); waited += 0.1f)
		{
			Assert.True(waited < seconds, "timed out");
			Wait(0.1f);
		}
	}

	private static void Tap(string name)
	{
		GameObject button = GameObject.Find(name);
		Assert.NotNull(button);
		Assert.True(UICamera.Tap(button), name + " does not react");
		Wait(0.1f);
	}

	private static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	private static string Sprite(string name)
	{
		return GameObject.Find(name).GetComponent<UISprite>().spriteName;
	}

	[Fact]
	public void BootsToTheBedroomWithTheMainHud()
	{
		BootToTheBedroom();

		// The room's load hides the splash once its bar is full.
		WaitUntil(() => GUIManager.Instance.HUDSplashScreenViewController.SplashScreenView == null, 3f);
		Assert.Equal("1", Label("LevelLabel"));
		Assert.Equal(InventoryManager.Instance.Coins.ToString(), Label("CoinsLabel"));
		Assert.Equal((int)StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA) + "/100", Label("StaminaLabel"));
		Assert.NotNull(GameObject.Find("FoodLabel"));
		Assert.NotNull(GameObject.Find("WeightLabel"));
		Assert.Equal("bt-room_selected", Sprite("BedroomButton"));
		Assert.Equal("bt-room", Sprite("GymButton"));
		Assert.Equal("bt-room", Sprite("KitchenButton"));
		Assert.NotNull(GameObject.Find("ShopButton"));
		Assert.NotNull(GameObject.Find("BedroomUpgradeButton"));
		Assert.NotNull(GameObject.Find("BedButton"));
		Assert.NotNull(GameObject.Find("InventoryButton"));
		Assert.NotNull(GameObject.Find("SelfieButton"));
		Assert.NotNull(GameObject.Find("SettingsButton"));
	}

	[Fact]
	public void RoomButtonsAndTheThinkingBubbleChangeRoom()
	{
		BootToTheBedroom();
		int gymButtonEvents = 0;
		GameEngine.Instance.EventManager.AddListener<GameEvents.GymButtonEvent>(e => gymButtonEvents++);

		Tap("GymButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
		Assert.Equal("bt-room_selected", Sprite("GymButton"));
		Assert.Equal("bt-room", Sprite("BedroomButton"));
		Assert.Null(GameObject.Find("BedButton"));
		Assert.Null(GameObject.Find("BedroomUpgradeButton"));
		Assert.NotNull(GameObject.Find("HUDActivitiesView"));
		Assert.Equal(1, gymButtonEvents);

		Tap("KitchenButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateKitchen>());
		Assert.NotNull(GameObject.FindWithTag("FoodPlacer"));

		Tap("BedroomButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateBedroom>());
		Assert.NotNull(GameObject.Find("BedButton"));

		GUIManager.Instance.ActiveHUDThinkingBubblesForceState(EBubbleType.FOOD);
		Assert.Equal("ic-bubble_hunger", GameObject.Find("BubbleButton").GetComponent<UISprite>().spriteName);
		Tap("BubbleButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateKitchen>());
		Assert.Null(GameObject.Find("BubbleButton"));

		// Tired outside the bedroom: the bed bubble comes up, drawn as its siblings are.
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 10f);
		WaitUntil(() => GameObject.Find("BubbleButton") != null, 60f);
		Assert.Equal("ic-bubble_bedroom", Sprite("BubbleButton"));

		// Hidden without its transition and shown again, the room buttons still answer.
		GUIManager.Instance.HUDGameStatesViewController.HideWithoutTransition();
		GUIManager.Instance.HUDGameStatesViewController.ShowWithoutTransition();
		Tap("GymButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
	}

	[Fact]
	public void SleepRestoresStaminaUntilThePetWakesUp()
	{
		BootToTheBedroom();
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 20f);

		Tap("BedButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateSleep>());
		Assert.True(PlayerManager.Instance.IsSleeping);
		Assert.NotNull(GameObject.Find("StaminaTimeLabel"));
		Wait(10f);
		float stamina = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA);
		Assert.InRange(stamina, 28f, 31f);
		Assert.Equal((int)stamina + "/100", Label("StaminaLabel"));

		Tap("BedButton");
		WaitUntil(() => GameStateManager.Instance.IsInState<GameStateBedroom>(), 3f);
		Assert.False(PlayerManager.Instance.IsSleeping);
		Assert.Null(GameObject.Find("StaminaTimeLabel"));
		Wait(5f);
		Assert.True(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA) < stamina + 1f);
	}

	[Fact]
	public void TheBedUpgradeSpendsCoinsOrOpensTheNoCoinsPopupAndTheBoughtBedSleepsFaster()
	{
		BootToTheBedroom();
		uint coins = InventoryManager.Instance.Coins - 50;
		// The next bed costs 100: what is left after the first one falls short.
		Assert.InRange(coins, 0u, 99u);

		Tap("BedroomUpgradeButton");
		Assert.Equal("50", Label("PopupUpgradePropView/CoinsLabel"));
		Vector3 propScale = GameObject.Find("PopupUpgradePropView/PropDummy").transform.localScale;
		Tap("UnlockNowButton");
		Wait(2f);
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(SleepActivity));
		Assert.Equal(coins, InventoryManager.Instance.Coins);
		Assert.Equal(coins.ToString(), Label("HUDStatsBarsView/CoinsLabel"));
		Assert.Null(GameObject.Find("PopupUpgradePropView"));

		// Too few coins: the purchase is not tried and the no-coins popup offers more coins.
		Tap("BedroomUpgradeButton");
		Assert.Equal(propScale, GameObject.Find("PopupUpgradePropView/PropDummy").transform.localScale);
		Tap("UnlockNowButton");
		Wait(2f);
		Assert.NotNull(GameObject.Find("PopupNoCoinsView"));
		Assert.Equal(1u, ActivityManager.Instance.GetActivityLevel(SleepActivity));
		Assert.Equal(coins, InventoryManager.Instance.Coins);

		// With the coins, the popup's retry buys the big bed: it replaces the bed and sleep restores faster.
		PlayFabManager.Instance.AddCoins(100, (success, error) => { });
		Wait(2f);
		Tap("SkipVideoButton");
		Wait(2f);
		Assert.Equal(2u, ActivityManager.Instance.GetActivityLevel(SleepActivity));
		Assert.Null(GameObject.Find("Sleep1"));
		Assert.NotNull(GameObject.Find("Sleep2"));
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 20f);
		// In the bedroom the room button is the sleep button.
		Tap("BedroomButton");
		Assert.True(GameStateManager.Instance.IsInState<GameStateSleep>());
		Wait(10f);
		Assert.InRange(StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA), 38f, 41f);
	}
}
