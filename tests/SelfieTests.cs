/*
 * Drives the selfie popup and the stats popup through taps on the HUD. It checks their labels
 * against the managers' values and checks what the share sheet reports back. Events are caught in
 * lists that the game's event manager fills, and popups are reached by their GameObject names.
 * Share results are read only after a wait. The cancel path is forced with the static
 * ShareSheet.TestCancelled flag, which is reset in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using Share;
using UI;
using UI.Popups.Presenters;
using UnityEngine;
using Xunit;

/// <summary>
/// The selfie and the stats screen as the HUD's buttons open them, and their shares through the share sheet.
/// </summary>
public class SelfieTests : GameTest
{
	/// <summary>
	/// Subscribes the new list's Add and returns the list. The subscription is never removed, so
	/// the list keeps collecting for the rest of the test and later checks read it by position, as
	/// shares[1] does for the second share.
	/// </summary>
	private static List<T> Listen<T>()
	{
		var raised = new List<T>();
		GameEngine.Instance.EventManager.AddListener<T>(raised.Add);
		return raised;
	}

	/// <summary>
	/// GameObject.Find only finds active objects, so this throws a NullReferenceException when the
	/// named popup is hidden or absent.
	/// </summary>
	private static T View<T>(string name)
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void SelfieButtonShowsTheWeightTheWeightLostAndTheDaysOverTheRoomsShareCard()
	{
		// The HUD's buttons take no taps while a tutorial runs.
		BootAndEndTheTutorials();

		Assert.True(UICamera.Tap(GameObject.Find("SelfieButton")));

		var popup = View<PopupSelfieViewPresenter>("PopupSelfieView");
		// The cast truncates, so a weight of 181.7 is expected as "181"; the weight lost follows
		// the same rule.
		Assert.Equal(((int)FitnessManager.Instance.UnitAdaptedWeight).ToString(), popup.WeightLabel.text);
		Assert.Equal(((int)FitnessManager.Instance.WeightLost).ToString(), popup.PoundsLostLabel.text);
		string days = PlayerManager.Instance.DaysPlayed.ToString();
		// The days label is the localized template with the day count put into its {0}
		// placeholder.
		Assert.Equal(string.Format(LocalizationManager.Instance.GetLocalizedEntry("$selfiemenu.days.text"), days), popup.DaysLabel.text);
		var card = View<PopupSelfieShareViewPresenter>("PopupSelfieShareView");
		Assert.Equal(popup.WeightLabel.text, card.WeightLabel.text);
		Assert.Equal("Background_Bedroom", card.BackgroundEnvironment.mainTexture.name);

		// Exit closes both, once.
		var closed = Listen<GameEvents.SelfieClosed>();
		Assert.True(UICamera.Tap(popup.ExitButton.gameObject));
		// Exactly one SelfieClosed event is raised, although two views close.
		Assert.Single(closed);
		Assert.False(popup.gameObject.activeInHierarchy);
		Assert.False(card.gameObject.activeInHierarchy);
	}

	[Fact]
	public void ASelfieForAGiftIsWrittenAndSharedAndGrantsTheRewardOnlyWhenShared()
	{
		BootAndEndTheTutorials();
		uint coins = InventoryManager.Instance.Coins;
		var shares = Listen<GameEvents.ShareMedia>();
		string file = Path.Combine(DataDir, "Selfie.png");

		// The player cancels the share sheet: no reward.
		ShareSheet.TestCancelled = true;
		// The finally resets the static flag even if the tap fails, so later shares are not
		// cancelled.
		try
		{
			GUIManager.Instance.TakeSelfie(IncentivesDataModel.EnumIncentiveType.COINS, 50);
			Assert.True(UICamera.Tap(View<PopupSelfieViewPresenter>("PopupSelfieView").ShareButton.gameObject));
			// The wait gives the share sheet time to report back before shares is read.
			Wait(1f);
		}
		finally
		{
			ShareSheet.TestCancelled = false;
		}
		// Assert.Single also proves that the cancel raised only one event.
		Assert.False(Assert.Single(shares).Success);
		Assert.Equal(coins, InventoryManager.Instance.Coins);

		// Shared: the card is written as a PNG in the data folder, the popup closes and the gift is granted.
		GUIManager.Instance.TakeSelfie(IncentivesDataModel.EnumIncentiveType.COINS, 50);
		Assert.True(UICamera.Tap(View<PopupSelfieViewPresenter>("PopupSelfieView").ShareButton.gameObject));
		// The bytes are read with no wait after the tap, so the file must already exist when the
		// tap returns; ReadAllBytes throws if it is missing.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file)[..4]);
		Assert.Null(GameObject.Find("PopupSelfieView"));
		Assert.Null(GameObject.Find("PopupSelfieShareView"));
		Wait(1f);
		Assert.True(shares[1].Success);
		Assert.Equal("Selfie.png", shares[1].ContentName);
		// The reward equals the amount passed to TakeSelfie, 50, granted once.
		Assert.Equal(coins + 50, InventoryManager.Instance.Coins);

		// A selfie from the HUD's button offers no gift.
		Assert.True(UICamera.Tap(GameObject.Find("SelfieButton")));
		Assert.True(UICamera.Tap(View<PopupSelfieViewPresenter>("PopupSelfieView").ShareButton.gameObject));
		Wait(1f);
		// Index 2 is this share: the list holds the cancelled share, the gift share and this one.
		Assert.True(shares[2].Success);
		Assert.Equal(coins + 50, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void XpBarOpensTheStatsWithTheManagersValuesAndShareWritesAndSharesTheStatsCard()
	{
		Boot();
		Wait(2f);
		// These events feed the counters that the stats popup shows, so their quantities must
		// reappear in its labels.
		GameEngine.Instance.EventManager.Raise(new GameEvents.DumbbelsRepMade { Quantity = 12 });
		GameEngine.Instance.EventManager.Raise(new GameEvents.RopeSkipped { Quantity = 30 });
		GameEngine.Instance.EventManager.Raise(new GameEvents.BoxingPunchUpdate { Quantity = 7 });
		GameEngine.Instance.EventManager.Raise(new GameEvents.DistanceWalked { Quantity = 1.5f });

		Assert.True(UICamera.Tap(GameObject.Find("XPBar")));

		var stats = View<PopupStatsViewPresenter>("PopupStatsView");
		Assert.Equal(PlayerManager.Instance.Level.ToString(), stats.LevelLabel.text);
		Assert.Equal(PlayerManager.Instance.XpPercent, stats.XpRadialProgressBar.FillSprite.fillAmount);
		Assert.Equal(((int)StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT)).ToString(), stats.FatLabel.text);
		Assert.Equal(((int)StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN)).ToString(), stats.ThinLabel.text);
		Assert.Equal(((int)StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE)).ToString(), stats.MuscleLabel.text);
		Assert.Equal(FitnessManager.Instance.WeightLost.ToString("0.0"), stats.WeightLostLabel.text);
		// 1.5f is formatted with "0.0" in the current culture, the same way the label is expected
		// to be.
		Assert.Equal(new[] { "12", "30", "7", 1.5f.ToString("0.0") },
			new[] { stats.RepsLabel.text, stats.SkipsLabel.text, stats.PunchesLabel.text, stats.DistanceLabel.text });
		Assert.Equal("00:00", stats.TimePlayedLabel.text);

		// Share shows the card on the selfie camera, writes it at the end of the frame, shares it and closes.
		var shares = Listen<GameEvents.ShareMedia>();
		string file = Path.Combine(DataDir, "Stats.png");
		Assert.True(UICamera.Tap(stats.ShareButton.gameObject));
		var card = View<PopupStatsShareViewPresenter>("PopupStatsShareView");
		Assert.Equal(stats.FatLabel.text, card.FatLabel.text);
		Assert.False(File.Exists(file));
		// One frame at 30 frames a second: the file appears only after the end of the frame in
		// which Share was tapped.
		Wait(1f / 30f);
		Assert.True(File.Exists(file));
		// The popups are deactivated, not destroyed, so the same stats reference can be tapped
		// again below.
		Assert.False(stats.gameObject.activeInHierarchy);
		Assert.False(card.gameObject.activeInHierarchy);
		Wait(1f);
		Assert.Equal("Stats.png", Assert.Single(shares).ContentName);
		Assert.True(shares[0].Success);

		// A second share is written and shared once.
		Assert.True(UICamera.Tap(GameObject.Find("XPBar")));
		Assert.True(UICamera.Tap(stats.ShareButton.gameObject));
		Wait(1f);
		// Two events in all: the second share adds one and the first is not raised again.
		Assert.Equal(2, shares.Count);
	}
}
