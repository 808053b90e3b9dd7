/*
 * Runs store purchases and rewarded and interstitial ads against the test store, where
 * OpenIAB.TestPurchasesPaid decides whether a purchase is paid. Each paid test sets the flag and
 * clears it in a finally block, so later tests see unpaid purchases.
 */
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Store purchases and ads, called as the shop calls them: the progress window first, then PaymentManager,
/// whose answer the shop's callback handles (hide the window on failure; on success fetch the inventory,
/// then hide it).
/// </summary>
public class PaymentsTests : GameTest
{
	[Fact]
	public void AnUnpaidPurchaseGrantsNothingAndAnswersFailed()
	{
		Boot();
		Wait(2f);
		uint coins = InventoryManager.Instance.Coins;
		CoinsDataModel pack = CoinPacks().First(c => c.ItemId == PaymentManager.SKU_COIN_SMALL);

		// With TestPurchasesPaid left false, the store refuses the purchase and the callback
		// answers false.
		List<bool> answers = Buy(pack);
		// Fetching the server's inventory confirms the pack was not granted there either.
		PlayFabManager.Instance.FetchUserInventory((success, error) => { });
		Wait(1f);

		Assert.Equal(new List<bool> { false }, answers);
		Assert.Equal(coins, InventoryManager.Instance.Coins);
		Assert.DoesNotContain(PlayFabManager.Instance.Inventory, i => i.ItemId == pack.ItemId);
	}

	[Fact]
	public void APaidPurchaseIsConsumedValidatedAndGrantedOnce()
	{
		Boot();
		Wait(2f);
		uint coins = InventoryManager.Instance.Coins;
		CoinsDataModel pack = CoinPacks().First(c => c.ItemId == PaymentManager.SKU_COIN_HUGE);
		var consumed = new List<Purchase>();
		// Collects each consumed purchase, and exactly one is expected, for the huge pack.
		OpenIABEventManager.consumePurchaseSucceededEvent += consumed.Add;

		OpenIAB.TestPurchasesPaid = true;
		try
		{
			List<bool> answers = Buy(pack);
			Wait(1f);
			Assert.Equal(new List<bool> { true }, answers);
		}
		finally
		{
			OpenIAB.TestPurchasesPaid = false;
		}
		// The coins grow by the pack's CoinAward, added once.
		Assert.Equal(coins + pack.CoinAward, InventoryManager.Instance.Coins);
		Purchase purchase = Assert.Single(consumed);
		Assert.Equal(PaymentManager.SKU_COIN_HUGE, purchase.Sku);
	}

	[Fact]
	public void AWatchedRewardedVideoGrantsItsCoins()
	{
		Boot();
		Wait(2f);
		uint coins = InventoryManager.Instance.Coins;
		CoinsDataModel freePack = CoinPacks().First(c => c.Price <= 0);

		AdsManager.Instance.ShowRewardedVideo(IncentivesDataModel.EnumIncentiveType.COINS, (int)freePack.CoinAward, false, false);
		// The reward is not granted at once. It lands within the two seconds that follow.
		Assert.Equal(coins, InventoryManager.Instance.Coins);
		Wait(2f);

		Assert.Equal(coins + freePack.CoinAward, InventoryManager.Instance.Coins);
	}

	[Fact]
	public void NoInterstitialShowsOnceRemoveAdsIsBought()
	{
		var shown = new List<string>();
		// Counts the interstitials the ad network logs as shown, going by the text of the log
		// line.
		Application.LogCallback onLog = (text, stackTrace, type) => { if (text.StartsWith("[AdNetwork] interstitial") && text.EndsWith("shown")) shown.Add(text); };
		Application.logMessageReceived += onLog;
		try
		{
			Boot();
			Wait(2f);
			AdsManager.Instance.ShowInterstitial("ExitShop");
			SpecialPackDataModel removeAds = SpecialPackItemsManager.Instance.GetSpecialPackByType(SpecialPackDataModel.EnumSpecialPackType.RemoveAds);

			OpenIAB.TestPurchasesPaid = true;
			Buy(removeAds);
			Wait(1f);
			OpenIAB.TestPurchasesPaid = false;
			Assert.True(removeAds.Purchased());
			// Once Remove Ads is bought, this call and the one after Restart log nothing, so only
			// the first interstitial counts.
			AdsManager.Instance.ShowInterstitial("ExitShop");
			Restart();
			Wait(2f);
			AdsManager.Instance.ShowInterstitial("LevelUp");
		}
		finally
		{
			OpenIAB.TestPurchasesPaid = false;
			Application.logMessageReceived -= onLog;
		}

		Assert.Equal(new List<string> { "[AdNetwork] interstitial ExitShop shown" }, shown);
	}

	/// <summary>The coin tab's two rows, as the shop lists them.</summary>
	private static List<CoinsDataModel> CoinPacks()
	{
		// Two pages of three, from offsets 0 and 3, for six packs in all.
		return CoinsItemsManager.Instance.GetCoinsSubset(3, 0).Concat(CoinsItemsManager.Instance.GetCoinsSubset(3, 3)).ToList();
	}

	private static List<bool> Buy(CoinsDataModel pack)
	{
		var answers = new List<bool>();
		GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
		PaymentManager.Instance.BuyCoins((success, itemView, item) => Answer(success, answers), null, pack);
		return answers;
	}

	private static List<bool> Buy(SpecialPackDataModel pack)
	{
		var answers = new List<bool>();
		GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
		PaymentManager.Instance.BuySpecialPack((success, itemView, item) => Answer(success, answers), null, pack);
		return answers;
	}

	/// <summary>
	/// Mirrors the shop's callback: on success the inventory is refreshed before the progress
	/// window goes, and on failure the window hides at once.
	/// </summary>
	private static void Answer(bool success, List<bool> answers)
	{
		answers.Add(success);
		if (success)
		{
			PlayFabManager.Instance.FetchUserInventory((fetched, error) => GUIManager.Instance.HideProgressWindow());
		}
		else
		{
			GUIManager.Instance.HideProgressWindow();
		}
	}
}
