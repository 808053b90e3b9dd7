/*
 * Runs in-app purchases through the OpenIAB billing plugin against the Google Play store and
 * checks receipts with PlayFab. Start maps every SKU in _skuList and initializes billing; when
 * billing is reported supported, the inventory is queried and prices and currency codes are cached
 * for GetMarketPrice. A Buy method stores its callback, view and item, then starts a purchase;
 * consumable SKUs are consumed before validation, others are validated directly, and a validated
 * purchase invokes the stored callback with true. Failures clear the pending state, and restored
 * transactions grant wearables or special packages at zero cost.
 */
using PlayFab;
using PlayFab.ClientModels;
using UI;
using UnityEngine;
using OnePF;

using System.Collections.Generic;

public class PaymentManager : MonoBehaviourSingleton<PaymentManager>, ManagerInterface
{
	/// <summary>
	/// Each SKU string is both the id passed to purchaseProduct and the store SKU, because MapSku
	/// maps every id onto itself.
	/// </summary>
	public const string SKU_WEARABLE1 = "com.fitthefat2.wearable1";
	public const string SKU_WEARABLE2 = "com.fitthefat2.wearable2";
	public const string SKU_WEARABLE3 = "com.fitthefat2.wearable3";
	public const string SKU_WEARABLE4 = "com.fitthefat2.wearable4";
	public const string SKU_WEARABLE5 = "com.fitthefat2.wearable5";
	public const string SKU_WEARABLE6 = "com.fitthefat2.wearable6";
	public const string SKU_WEARABLE7 = "com.fitthefat2.wearable7";
	public const string SKU_WEARABLE8 = "com.fitthefat2.wearable8";
	public const string SKU_WEARABLE9 = "com.fitthefat2.wearable9";
	public const string SKU_WEARABLE10 = "com.fitthefat2.wearable10";
	public const string SKU_REMOVE_ADS = "com.fitthefat2.removeads";
	public const string SKU_COIN_SMALL = "com.fitthefat2.smallcoin";
	public const string SKU_COIN_MEDIUM = "com.fitthefat2.mediumcoin";
	public const string SKU_COIN_LARGE = "com.fitthefat2.largecoin";
	public const string SKU_COIN_XLARGE = "com.fitthefat2.xlargecoin";
	public const string SKU_COIN_HUGE = "com.fitthefat2.hugecoin";
	/// <summary>
	/// Coin, hunger, stamina, fat-loss and weight SKUs are consumed after purchase in
	/// OnPurchaseSucceededEvent, so they can be bought again; the rest are validated without
	/// consuming.
	/// </summary>
	public const string SKU_HUNGER1 = "com.fitthefat2.hunger1";
	public const string SKU_HUNGER2 = "com.fitthefat2.hunger2";
	public const string SKU_STAMINA1 = "com.fitthefat2.stamina1";
	public const string SKU_STAMINA3 = "com.fitthefat2.stamina3";
	public const string SKU_FATLOSS1 = "com.fitthefat2.fatloss1";
	public const string SKU_FATLOSS2 = "com.fitthefat2.fatloss2";
	public const string SKU_FATLOSS3 = "com.fitthefat2.fatloss3";
	public const string SKU_WEIGHT1 = "com.fitthefat2.weight1";
	public const string SKU_WEIGHT2 = "com.fitthefat2.weight2";
	public const string SKU_WEIGHT3 = "com.fitthefat2.weight3";
	//special package 
	public const string SKU_BEGINNERPACKAGE = "com.fitthefat2.beginnerpackage";
	public const string SKU_INTERMEDIATEPACKAGE = "com.fitthefat2.intermediatepackage";
	public const string SKU_EXPERTPACKAGE = "com.fitthefat2.expertpackage";

	/// <summary>
	/// The view and item handed back are the ones stored by the Buy call, so the caller can update
	/// the right shop entry.
	/// </summary>
	public delegate void CoinPurchasedCallback(bool success, ShopItemViewPresenter itemView, CoinsDataModel shopItem);
	/// <summary>
	/// Non-null while a coin purchase is pending; every outcome handler below resets it to null.
	/// </summary>
	private CoinPurchasedCallback OnCoinsPurchased;
    private CoinsDataModel _coinsShopItem;
	
    public delegate void PowerupPurchasedCallback(bool success, ShopItemViewPresenter itemView, PowerupDataModel shopItem);
	private PowerupPurchasedCallback OnPowerupPurchased;
    private PowerupDataModel _powerupShopItem;

    public delegate void WardrobePurchasedCallback(bool success, ShopItemViewPresenter itemView, WardrobeDataModel shopItem);
	private WardrobePurchasedCallback OnWardrobePurchased;
    private WardrobeDataModel _wardrobeShopItem;
	
    public delegate void SpecialPackPurchasedCallback(bool success, ShopItemViewPresenter itemView, SpecialPackDataModel shopItem);
	private SpecialPackPurchasedCallback OnSpecialPackPurchased;
    private SpecialPackDataModel _specialPackShopItem;
	
	/// <summary>
	/// Shared by all four purchase kinds, so a later Buy call of any kind replaces the view of an
	/// earlier pending one.
	/// </summary>
	private ShopItemViewPresenter _presenterItemView;
	/// <summary>
	/// Only SKUs listed here are mapped in Start and queried for prices, so a new SKU constant must
	/// also be added here.
	/// </summary>
	private string[] _skuList = new string[]
	{
		SKU_WEARABLE1, SKU_WEARABLE2, SKU_WEARABLE3, SKU_WEARABLE4, SKU_WEARABLE5,	SKU_WEARABLE6,
		SKU_WEARABLE7, SKU_WEARABLE8, SKU_WEARABLE9, SKU_WEARABLE10, SKU_REMOVE_ADS, SKU_COIN_SMALL,
		SKU_COIN_MEDIUM, SKU_COIN_LARGE, SKU_COIN_XLARGE, SKU_COIN_HUGE, SKU_HUNGER1, SKU_HUNGER2,
		SKU_STAMINA1, SKU_STAMINA3, SKU_FATLOSS1, SKU_FATLOSS2, SKU_FATLOSS3, SKU_WEIGHT1, SKU_WEIGHT2,
		SKU_WEIGHT3, SKU_BEGINNERPACKAGE, SKU_INTERMEDIATEPACKAGE, SKU_EXPERTPACKAGE
	};
	/// <summary>
	/// Keyed by SKU and filled by OnQueryInventorySucceededEvent: _storePrices holds the store's
	/// formatted price text, _skuPrices the parsed number.
	/// </summary>
	private Dictionary<string, string> _storePrices;
	private Dictionary<string, string> _skuCurrencyCodes;
	private Dictionary<string, float> _skuPrices;
	
	private static ItemPurchaseCallback _usingCurrencyCallback;
	private static ItemPurchaseCallback _directlyPurchasableCallback;
	private static Dictionary<string, int> _usingCurrencyData;
	private static Dictionary<string, int> _directlyPurchasableData;
	
	private void Awake()
	{
		// Created here rather than on inventory arrival, so GetMarketPrice can be called early and
		// simply reports false.
		_storePrices = new Dictionary<string, string>();
		_skuCurrencyCodes = new Dictionary<string, string>();
		_skuPrices = new Dictionary<string, float>();
		GameEngine.Instance.AddManager(this);
	}
	
	private void Start()
	{
		// The plugin's events need a receiver object in the scene; one is created only when none
		// exists yet.
		if (OpenIAB.EventManager == null)
		{
			new GameObject().AddComponent<OpenIABEventManager>();
		}
		// SKUs are mapped before OpenIAB.init so the store knows them when billing starts.
		MapSKUs();
		Options options = new Options();
		// Inventory is not checked during init and local signature checking is skipped; receipts
		// are checked later through PlayFab.
		options.checkInventory = false;
		options.prefferedStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };
		options.verifyMode = OptionsVerifyMode.VERIFY_SKIP;
		options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY");
		OpenIAB.init(options);
	}

    /// <summary>
    /// Registered with GameEngine in Awake; these hooks do nothing and Ready always returns true,
    /// so the engine never waits on this manager.
    /// </summary>
    public void Initialize() { }

    public void PostInitialize() { }

    public bool Ready() { return true; }

	/// <summary>
	/// Unity runs OnEnable before Start, so these handlers are attached before OpenIAB.init can
	/// raise any billing event.
	/// </summary>
	public void OnEnable()
	{
		OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += OnTransactionRestoredEvent;
	}

	private void MapSKUs()
	{
		for (var i = 0; i < _skuList.Length; i++)
		{
			MapSku(_skuList[i]);
		}
	}

	private void MapSku(string sku)
	{
		OpenIAB.mapSku(sku, OpenIAB_Android.STORE_GOOGLE, sku);
	}
	
	/// <summary>
	/// The result arrives asynchronously through the plugin events; a second BuyCoins before then
	/// replaces the stored callback and item.
	/// </summary>
	public void BuyCoins(CoinPurchasedCallback callback, ShopItemViewPresenter itemView, CoinsDataModel shopItem)
	{
		OnCoinsPurchased = callback;
		_presenterItemView = itemView;
        _coinsShopItem = shopItem;
		BuyItem(shopItem.ItemId);
	}

	public void BuyPowerup(PowerupPurchasedCallback callback, ShopItemViewPresenter itemView, PowerupDataModel shopItem)
	{
		OnPowerupPurchased = callback;
		_presenterItemView = itemView;
        _powerupShopItem = shopItem;
        BuyItem(shopItem.ItemId);
	}

	public void BuyWardrobe(WardrobePurchasedCallback callback, ShopItemViewPresenter itemView, WardrobeDataModel shopItem)
	{
		OnWardrobePurchased = callback;
		_presenterItemView = itemView;
        _wardrobeShopItem = shopItem;
        BuyItem(shopItem.ItemId);
	}

	public void BuySpecialPack(SpecialPackPurchasedCallback callback, ShopItemViewPresenter itemView, SpecialPackDataModel shopItem)
	{
		OnSpecialPackPurchased = callback;
		_presenterItemView = itemView;
        _specialPackShopItem = shopItem;
        BuyItem(shopItem.ItemId);
	}
	
	private void BuyItem(string itemId)
	{
		// Starts the store purchase with an empty developer payload.
		OpenIAB.purchaseProduct(itemId, string.Empty);
	}

	public void RestorePurchases()
	{
		GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.AwardItems);
		// Nothing restores on this platform: answer at once as a failed restore, which hides the window.
		OnRestoreFailedEvent("Restore not available in this platform!");
	}

	/// <summary>
	/// Returns true only when a price for itemId was cached by the last successful inventory query;
	/// before that, or for a SKU the store did not return, it logs a warning and returns false.
	/// </summary>
	public bool GetMarketPrice(string itemId, out string marketPrice, out string currencyCode)
	{
		marketPrice = string.Empty;
		currencyCode = "$";
		bool result = _storePrices.TryGetValue(itemId, out marketPrice);
		if (!result)
		{
			Debug.LogWarningFormat("[PaymentManager] can't get market price for {0}", itemId);
		}
		if (!_skuCurrencyCodes.TryGetValue(itemId, out currencyCode))
		{
			Debug.LogWarningFormat("[PaymentManager] can't get currencyCode for {0}", itemId);
		}

		return result;
	}

	/// <summary>
	/// Restored wearables are looked up by SKU and granted through PurchaseDiscounted at price 0;
	/// the progress window is hidden in the callback whatever its result. Unknown or already owned
	/// wearables are only logged.
	/// </summary>
	private void UnlockWardrobeItem(string wardrobeId)
	{
		var wearable = WardrobeItemsManager.Instance.GetWardrobeDetails(wardrobeId);
		if (wearable != null && !wearable.Purchased())
		{
			GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.Purchase);
			wearable.PurchaseDiscounted(0, "Restore", (result, errorMessage) =>
			{
				GUIManager.Instance.HideProgressWindow ();
			});
		}
		else
		{
			Debug.LogFormat("[PaymentManager] Wearable {0} null or unlocked: {1}", wardrobeId, wearable == null ? "null" : wearable.Purchased().ToString());
		}
	}

	/// <summary>
	/// Same as UnlockWardrobeItem but for special packages, which include the remove-ads SKU as
	/// routed in OnTransactionRestoredEvent.
	/// </summary>
	private void RecoveredSpecialPackage(string packageId)
	{
		var package = SpecialPackItemsManager.Instance.GetSpecialPackDetails(packageId);
 		if (package != null && !package.Purchased())
 		{
			GUIManager.Instance.ShowProgressWindow(GUIManager.ProgressType.AwardItems);
			package.PurchaseDiscounted(0, "Restore", (result, errorMessage) =>  {
				GUIManager.Instance.HideProgressWindow ();
			});
		}
		else
		{
			Debug.LogFormat("[PaymentManager] Wearable {0} null or unlocked: {1}", packageId, package == null ? "null" : package.Purchased().ToString());
		}
	}

	void OnBillingSupportedEvent() 
	{
		Debug.Log("[PaymentManager] Billing supported. Querying inventory.");
		// Queries every listed SKU so the price caches get filled.
		OpenIAB.queryInventory(_skuList);
	}
	
	void OnBillingNotSupportedEvent(string error) 
	{
		Debug.LogFormat("[PaymentManager] Billing not supported: {0}", error);
	}
	
	private void OnQueryInventorySucceededEvent(Inventory inventory) 
	{
		// Clearing first lets a repeated query replace the caches; within one result,
		// Dictionary.Add throws ArgumentException if a SKU appears twice.
		_skuPrices.Clear();
		_skuCurrencyCodes.Clear();
		_storePrices.Clear();
		List<SkuDetails> skus = inventory.GetAllAvailableSkus();
		for (var i = 0; i < skus.Count; i++)
		{
			var sku = skus[i];
			_skuCurrencyCodes.Add(sku.Sku, sku.CurrencyCode);
			float skuPrice;
			// float.TryParse uses the current culture; for example "0.99" gives 0.99f where '.' is
			// the decimal separator. A value that does not parse is left out of _skuPrices, while
			// the price text is still stored.
			if (float.TryParse(sku.PriceValue, out skuPrice))
			{
				_skuPrices.Add(sku.Sku, skuPrice);
			}
			_storePrices.Add(sku.Sku, sku.Price);
			
			Debug.LogFormat("[PaymentManager] sku details {0}", sku);
		}
	}

	private void OnQueryInventoryFailedEvent(string error) 
	{
		var message = string.Format("[PaymentManager] Query inventory failed: {0}", error);
		Fabric.Crashlytics.Crashlytics.Log(message);
		Debug.LogError(message);
	}
	
	private void OnPurchaseSucceededEvent(Purchase purchase)
	{
		Debug.LogFormat("[PaymentManager] Shop purchase finished: {0}", purchase.Sku);

		// Consumables go through consumeProduct, and their validation happens in
		// OnConsumeSucceededEvent; every other SKU is validated right away.
		switch (purchase.Sku)
		{
			case SKU_COIN_SMALL:
			case SKU_COIN_MEDIUM:
			case SKU_COIN_LARGE:
			case SKU_COIN_XLARGE:
			case SKU_COIN_HUGE:
			case SKU_HUNGER1:
			case SKU_HUNGER2:
			case SKU_STAMINA1:
			case SKU_STAMINA3:
			case SKU_FATLOSS1:
			case SKU_FATLOSS2: 
			case SKU_FATLOSS3:
			case SKU_WEIGHT1:
			case SKU_WEIGHT2: 
			case SKU_WEIGHT3:
				OpenIAB.consumeProduct(purchase);
				break;
			default:
				ValidatePurchase(purchase);
				break;
		}
	}

	/// <summary>
	/// Every pending callback of any kind is called with false and cleared; a pending coin purchase
	/// also triggers an interstitial ad before its callback.
	/// </summary>
	private void OnPurchaseFailedEvent(int code, string error)
	{
		if (OnCoinsPurchased != null)
		{
			var adsManager = MonoBehaviourSingleton<AdsManager>.Instance;
			adsManager.ShowInterstitial("CoinPurchaseCancelled");
			OnCoinsPurchased(false, _presenterItemView, _coinsShopItem); 
			OnCoinsPurchased = null;
            _coinsShopItem = null;
		}

		if (OnPowerupPurchased != null)
		{
			OnPowerupPurchased(false, _presenterItemView, _powerupShopItem);
			OnPowerupPurchased = null;
            _powerupShopItem = null;
		}

		if (OnSpecialPackPurchased != null)
		{
			OnSpecialPackPurchased(false, _presenterItemView, _specialPackShopItem);
			OnSpecialPackPurchased = null;
            _specialPackShopItem = null;
		}

		if (OnWardrobePurchased != null)
		{
			OnWardrobePurchased(false, _presenterItemView, _wardrobeShopItem);
			OnWardrobePurchased = null;
            _wardrobeShopItem = null;
		}

		_presenterItemView = null;
		
		var message = string.Format("[PaymentManager] Purchase failed: {0} - {1}", code, error);
		Fabric.Crashlytics.Crashlytics.Log(message);
		Debug.LogError(message);
	}
	
	private void ValidatePurchase(Purchase purchase)
	{
		// The store's receipt JSON and signature go to PlayFab; success leads to
		// ValidateSuccessful, an error to OnPlayFabError.
		var request = new ValidateGooglePlayPurchaseRequest
		{
			ReceiptJson = purchase.OriginalJson,
			Signature = purchase.Signature,
		};
		PlayFabClientAPI.ValidateGooglePlayPurchase(request,
			result =>
			{
				ValidateSuccessful();
			}, OnPlayFabError);
	}

	/// <summary>
	/// Runs only for consumed SKUs, so their receipt is validated after consumption rather than in
	/// ValidatePurchase.
	/// </summary>
	private void OnConsumeSucceededEvent(Purchase purchase)
	{
		Debug.LogFormat("[PaymentManager] consumed {0}, validating receipt", purchase.Sku);
		var request = new ValidateGooglePlayPurchaseRequest
		{
			ReceiptJson = purchase.OriginalJson,
			Signature = purchase.Signature,
		};
		PlayFabClientAPI.ValidateGooglePlayPurchase(request,
			result =>
			{
				ValidateSuccessful();
			}, OnPlayFabError);
	}
	
	/// <summary>
	/// Checks pending callbacks in the order coins, powerup, wardrobe, special pack and calls the
	/// first non-null one with true, then clears all pending state so the next purchase starts
	/// empty.
	/// </summary>
	private void ValidateSuccessful()
	{
		if (OnCoinsPurchased != null) 
		{
			OnCoinsPurchased(true, _presenterItemView, _coinsShopItem); 
		}
		else if (OnPowerupPurchased != null)
		{
			OnPowerupPurchased(true, _presenterItemView, _powerupShopItem);
		}
		else if (OnWardrobePurchased != null)
		{
			OnWardrobePurchased(true, _presenterItemView, _wardrobeShopItem);
		}
		else if (OnSpecialPackPurchased != null)
		{
			OnSpecialPackPurchased(true, _presenterItemView, _specialPackShopItem);
		}
		
		_presenterItemView = null;
		OnCoinsPurchased = null;
        _coinsShopItem = null;
		OnPowerupPurchased = null;
        _powerupShopItem = null;
		OnWardrobePurchased = null;
        _wardrobeShopItem = null;
		OnSpecialPackPurchased = null;
        _specialPackShopItem = null;
	}

	/// <summary>
	/// Clears all pending state without calling any callback.
	/// </summary>
	private void OnConsumeFailedEvent(string error)
	{
		Debug.LogFormat("[PaymentManager] Consume failed: {0}", error);
		
		_presenterItemView = null;
		OnCoinsPurchased = null;
        _coinsShopItem = null;
		OnPowerupPurchased = null;
        _powerupShopItem = null;
		OnWardrobePurchased = null;
        _wardrobeShopItem = null;
		OnSpecialPackPurchased = null;
        _specialPackShopItem = null;
	}
	
	/// <summary>
	/// Pending state is cleared before the error is passed on to PlayFabManager.
	/// </summary>
	private void OnPlayFabError(PlayFabError error)
	{
		_presenterItemView = null;
		OnCoinsPurchased = null;
        _coinsShopItem = null;
		OnPowerupPurchased = null;
        _powerupShopItem = null;
		OnWardrobePurchased = null;
        _wardrobeShopItem = null;
		OnSpecialPackPurchased = null;
        _specialPackShopItem = null;
	    PlayFabManager.Instance.OnCallbackError(error);
	}
	
	/// <summary>
	/// Hides the progress window shown by RestorePurchases and shows the localized success alert.
	/// </summary>
	private void OnRestoreSucceededEvent()
	{
		GUIManager.Instance.HideProgressWindow();
		GUIManager.Instance.ShowAlert(false, LocalizationManager.Instance.GetLocalizedEntry("$restorepurchases.successful.text"), null, null);
		Debug.Log("[PaymentManager] Restore Purchases succeeded!");
	}
	
	/// <summary>
	/// Also reached directly from RestorePurchases, so the progress window shown there is always
	/// hidden here.
	/// </summary>
	private void OnRestoreFailedEvent(string error)
	{
		GUIManager.Instance.HideProgressWindow();
		GUIManager.Instance.ShowAlert(false, LocalizationManager.Instance.GetLocalizedEntry("$restorepurchases.failed.text"), null, null);

		var message = string.Format("[PaymentManager] Restore purchases failed: {0}", error);
		Fabric.Crashlytics.Crashlytics.Log(message);
		Debug.LogError(message);
	}
	
	private void OnTransactionRestoredEvent(string sku)
	{
		Debug.LogFormat("[PaymentManager] Transaction restored: {0}", sku);

		// Restored transactions that arrive before these item managers exist are logged and
		// skipped.
		if (PowerupItemsManager.Instance == null || WardrobeItemsManager.Instance == null)
		{
			Debug.Log("[PaymentManager] Managers not initialized");
			return;
		}

		// Package SKUs and remove-ads go to the special package path; any other SKU is treated as
		// a wardrobe id.
		switch (sku)
		{
			case SKU_BEGINNERPACKAGE:
			case SKU_INTERMEDIATEPACKAGE:
			case SKU_EXPERTPACKAGE:
			case SKU_REMOVE_ADS:
				RecoveredSpecialPackage(sku);
				break;
			default:
				UnlockWardrobeItem (sku);
				break;
		}
	}
}
