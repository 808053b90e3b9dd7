using System.Collections.Generic;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// Level-ups and free gifts: XP past a level opens the level-up popup, whose Claim grants the coins and
/// unlocks through the server and offers a gift; every SecondsNextFreeGift a free gift waits in the bubble.
/// </summary>
public class LevelUpTests : GameTest
{
	// Level 3 (300 XP) rewards 100 coins and unlocks the smoothie; its gift is a 50 coins video.
	private const float Level3Xp = 300f;
	private const uint Level3Coins = 100;
	private const string Level3Food = "food_smoothie";
	private const uint LevelUpGiftCoins = 50;
	// Under this seed the free gift is a video for 25 coins.
	private const int CoinsVideoSeed = 22;
	private const uint GiftVideoCoins = 25;

	private static GameObject Child(GameObject view, string name)
	{
		return view.transform.Find(name).gameObject;
	}

	private static bool Tap(string view, string button)
	{
		return UICamera.Tap(Child(GameObject.Find(view), button));
	}

	private static uint Coins
	{
		get { return InventoryManager.Instance.Coins; }
	}

	private static bool Unlocked(string itemId)
	{
		return PlayFabManager.Instance.HasReadOnlyData("Unlocked_" + itemId);
	}

	/// <summary>Boots and reaches level 3, which opens the level-up popup.</summary>
	private static GameObject LevelUpTo3()
	{
		Boot();
		Wait(2f);
		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.XP, Level3Xp);
		Wait(0.2f);
		GameObject view = GameObject.Find("PopupLevelUpView");
		Assert.NotNull(view);
		return view;
	}

	/// <summary>Drops or restores the session with the server, as a lost connection would.</summary>
	private static void SetConnected(bool connected)
	{
		object http = typeof(PlayFabClientAPI).Assembly.GetType("PlayFab.PlayFabHttp")
			.GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		FieldInfo session = http.GetType().GetField("PlayFabId", BindingFlags.NonPublic | BindingFlags.Instance);
		session.SetValue(http, connected ? PlayFabManager.Instance.PlayFabID : null);
	}

	[Fact]
	public void ClaimingALevelUpGrantsItsCoinsAndUnlocksThenItsGiftVideoGrantsMore()
	{
		GameObject view = LevelUpTo3();
		uint coins = Coins;
		var unlocked = new List<GameEvents.ItemsUnlocked>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.ItemsUnlocked>(unlocked.Add);
		Assert.Equal("3", Child(view, "LevelLabel").GetComponent<UILabel>().text);
		Assert.Equal(Level3Coins.ToString(), Child(view, "CoinsLabel").GetComponent<UILabel>().text);
		Assert.False(Unlocked(Level3Food));
		// In the gym, the jump rope's upgrade is on the bar until the claim grants its last prop.
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		Wait(0.1f);
		Assert.NotNull(GameObject.Find("JumpRopeUpgradeButton"));

		Assert.True(Tap("PopupLevelUpView", "ClaimButton"));
		Wait(3f);
		Assert.Null(GameObject.Find("JumpRopeUpgradeButton"));

		Assert.False(view.activeInHierarchy);
		Assert.Equal(coins + Level3Coins, Coins);
		Assert.True(Unlocked(Level3Food));
		Assert.Contains(Level3Food, Assert.Single(unlocked).ItemIds);

		// The gift that follows: a video for more coins.
		Assert.True(Tap("PopupFreeGiftView", "WatchVideoButton"));
		Wait(3f);
		Assert.Null(GameObject.Find("PopupFreeGiftView"));
		Assert.Equal(coins + Level3Coins + LevelUpGiftCoins, Coins);
	}

	[Fact]
	public void AFailedClaimOffersRetryWhichClaimsAgain()
	{
		LevelUpTo3();
		uint coins = Coins;

		SetConnected(false);
		Assert.True(Tap("PopupLevelUpView", "ClaimButton"));
		Wait(3f);
		Assert.Equal(coins, Coins);
		Assert.False(Unlocked(Level3Food));
		Assert.Null(GameObject.Find("PopupFreeGiftView"));

		SetConnected(true);
		Assert.True(Tap("PopupErrorView", "AcceptButton"));
		Wait(3f);
		Assert.Equal(coins + Level3Coins, Coins);
		Assert.True(Unlocked(Level3Food));
		Assert.NotNull(GameObject.Find("PopupFreeGiftView"));
	}

	[Fact]
	public void AGiftWaitsEverySecondsNextFreeGiftSkipGivesNothingAndItsVideoGivesTheReward()
	{
		// Else the welcome tutorial waits under the popups and their taps end it (its 20 coins).
		BootAndEndTheTutorials();
		IncentivesManager incentives = IncentivesManager.Instance;
		float seconds = SettingsGlobalsManager.Instance.GetSecondsForNextGift().GetProperty<float>("Seconds");
		// What the thinking bubble raises when its gift is tapped (HUDThinkingBubblesViewController).
		var tapGift = new GameEvents.GiftGlowing { IsShow = true };

		// The first gift is timed from the boot.
		PlayerLoop.Run(seconds - 5f - Time.time, 4f);
		Assert.False(incentives.HasFreeGiftOnScreen);
		GameEngine.Instance.EventManager.Raise(tapGift);
		Assert.Null(GameObject.Find("PopupFreeGiftView"));
		PlayerLoop.Run(10f, 4f);
		Assert.True(incentives.HasFreeGiftOnScreen);

		// Skipped: no reward, and the next gift comes SecondsNextFreeGift later.
		uint coins = Coins;
		GameEngine.Instance.EventManager.Raise(tapGift);
		Assert.True(Tap("PopupFreeGiftView", "SkipVideoButton"));
		Wait(3f);
		Assert.Null(GameObject.Find("PopupFreeGiftView"));
		Assert.False(incentives.HasFreeGiftOnScreen);
		Assert.Equal(coins, Coins);

		PlayerLoop.Run(seconds + 5f, 4f);
		Assert.True(incentives.HasFreeGiftOnScreen);
		Random.InitState(CoinsVideoSeed);
		GameEngine.Instance.EventManager.Raise(tapGift);
		Assert.True(Tap("PopupFreeGiftView", "WatchVideoButton"));
		Wait(3f);
		Assert.False(incentives.HasFreeGiftOnScreen);
		Assert.Equal(coins + GiftVideoCoins, Coins);
		// The gift taken, not the one skipped, moves the challenge on gifts.
		Assert.Equal(1f, ChallengeManager.Instance.Challenges.Find(c => c.Id == "challenge_gifts").CurrentValue);
	}
}
