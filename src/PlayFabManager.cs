/*
 * Signs in with the device's Android id and keeps calls made before the answer in a queue, which
 * runs just after sign-in succeeds. On sign-in it requests the title data and four sets of player
 * data. Ready turns true once those have arrived and the catalog has come back from
 * FetchItemCatalog. Catalog items and title-data entries go to the manager of each class or key.
 * Each inventory fetch replaces Inventory and VirtualCurrency and has InventoryManager re-read
 * them before the caller's callback runs, so purchases and server functions report only after the
 * new state is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The game's side of the server: signs in for the device, fetches the catalog, the title data and the
/// player's data, hands them on to the managers that read them, and sends the player's changes.
/// Calls made before sign-in answers wait for it.
/// </summary>
public class PlayFabManager : MonoBehaviourSingleton<PlayFabManager>, ManagerInterface
{
	/// <summary>
	/// The currency code of the coin balance, on the server and in VirtualCurrency;
	/// InventoryManager reads the same code.
	/// </summary>
	private const string CoinsCurrency = "CO";

	private bool _signedIn = false;
	private bool _catalogLoaded = false;
	private bool _titleDataLoaded = false;
	private bool _playerDataLoaded = false;
	/// <summary>
	/// Player-data answers still awaited: set to 4 by FetchPlayerData and counted down by
	/// OnPlayerDataCallDone.
	/// </summary>
	private int _playerDataCalls = 0;
	/// <summary>
	/// Calls made before sign-in, run in the order they were queued by OnLoginSuccess, then
	/// cleared.
	/// </summary>
	private readonly List<Action> _afterSignIn = new List<Action>();

	/// <summary>
	/// Local copies of the server's values, replaced by each fetch and patched after each
	/// successful save.
	/// </summary>
	private Dictionary<string, string> _userData = new Dictionary<string, string>();
	private Dictionary<string, string> _readOnlyData = new Dictionary<string, string>();
	private Dictionary<string, int> _userStatisticsData = new Dictionary<string, int>();
	private List<GameCenterPlayFabIdPair> _linkedGameCenterIDs = new List<GameCenterPlayFabIdPair>();
	private List<GooglePlayFabIdPair> _linkedPlayGamesIDs = new List<GooglePlayFabIdPair>();

	public string PlayFabID { get; private set; }

	public Dictionary<string, string> UserData
	{
		get { return _userData; }
	}

	public Dictionary<string, int> UserStatisticsData
	{
		get { return _userStatisticsData; }
	}

	/// <summary>The player's items, as last fetched.</summary>
	public List<ItemInstance> Inventory { get; private set; }

	/// <summary>The player's balances by currency, as last fetched.</summary>
	public Dictionary<string, int> VirtualCurrency { get; private set; }

	/// <summary>
	/// Inventory and VirtualCurrency start empty, so InventoryManager.Refresh has collections to
	/// read before the first inventory fetch.
	/// </summary>
	public void Awake()
	{
		Inventory = new List<ItemInstance>();
		VirtualCurrency = new Dictionary<string, int>();
		GameEngine.Instance.AddManager(this);
	}

	public void Start()
	{
		Login();
	}

	public void Initialize()
	{
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		// The catalog flag is set only by OnCatalogLoaded, so Ready stays false until
		// FetchItemCatalog has been called and answered.
		return _catalogLoaded && _titleDataLoaded && _playerDataLoaded;
	}

	#region Sign-in

	private void Login()
	{
		Debug.Log("[PlayFabManager] Signing in");
		UI.GUIManager.Instance.HUDSplashScreenViewController.ShowStartConnection();
		// With CreateAccount set, a device the server does not know signs in with a new account
		// instead of failing; NewlyCreated in the result tells which happened.
		LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest {
			AndroidDeviceId = PlayFabSettings.DeviceUniqueIdentifier,
			CreateAccount = true
		};
		PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginError);
	}

	private void OnLoginError(PlayFabError error)
	{
		OnCallbackError(error);
		// No answer from the server is a connection error; an answer refusing the sign-in is a login error.
		if (error.HttpCode == 0)
		{
			UI.GUIManager.Instance.HUDSplashScreenViewController.ShowConnectionErrorPopup();
		}
		else
		{
			UI.GUIManager.Instance.HUDSplashScreenViewController.ShowLoginErrorPopup();
		}
	}

	private void OnLoginSuccess(LoginResult result)
	{
		PlayFabID = result.PlayFabId;
		// _signedIn is set before the queued calls run, so a WhenSignedIn inside one of them runs
		// at once instead of adding to the list while it is being walked.
		_signedIn = true;
		Debug.LogFormat("[PlayFabManager] Signed in as {0}{1}", result.PlayFabId, result.NewlyCreated ? " (new account)" : string.Empty);
		UI.GUIManager.Instance.HUDSplashScreenViewController.NotifySuccessfulLogin();

		// Calls that waited go first, so the fetches below see what they sent.
		foreach (Action call in _afterSignIn)
		{
			call();
		}
		_afterSignIn.Clear();

		// Title data and player data are requested together; neither waits for the other, and each
		// sets its own flag for Ready.
		PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), OnTitleDataLoaded, OnCallbackError);
		FetchPlayerData();
	}

	private void WhenSignedIn(Action call)
	{
		if (_signedIn)
		{
			call();
		}
		else
		{
			// The call stays queued, with the request it was built with, until OnLoginSuccess runs
			// the list; it is not sent while sign-in has not succeeded.
			_afterSignIn.Add(call);
		}
	}

	#endregion

	#region Catalog and title data

	public void FetchItemCatalog()
	{
		WhenSignedIn(() => PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), OnCatalogLoaded, OnCallbackError));
	}

	private void OnCatalogLoaded(GetCatalogItemsResult result)
	{
		Debug.LogFormat("[PlayFabManager] Catalog loaded: {0} items", result.Catalog.Count);
		// Item classes that no manager takes, gathered as a set so that the warning names each
		// class once, however many items share it.
		HashSet<string> notTaken = new HashSet<string>();
		foreach (CatalogItem item in result.Catalog)
		{
			// Each item manager takes the items of its class: one case per manager.
			switch (item.ItemClass)
			{
				case "Food": MonoBehaviourSingleton<FoodItemsManager>.Instance.AddCatalogItem(item); break;
				case "Powerup": MonoBehaviourSingleton<PowerupItemsManager>.Instance.AddCatalogItem(item); break;
				case "Wardrobe": MonoBehaviourSingleton<WardrobeItemsManager>.Instance.AddCatalogItem(item); break;
				case "Coins": MonoBehaviourSingleton<CoinsItemsManager>.Instance.AddCatalogItem(item); break;
				case "SpecialPack": MonoBehaviourSingleton<SpecialPackItemsManager>.Instance.AddCatalogItem(item); break;
				// Activity and Prop items both go to ActivityManager, through different methods.
				case "Activity": MonoBehaviourSingleton<ActivityManager>.Instance.AddCatalogItem(item); break;
				case "Prop": MonoBehaviourSingleton<ActivityManager>.Instance.AddPropCatalogItem(item); break;
				default:
					notTaken.Add(item.ItemClass);
					break;
			}
		}
		if (notTaken.Count > 0)
		{
			Debug.LogWarningFormat("[PlayFabManager] No manager takes the {0} items", string.Join(", ", notTaken.ToArray()));
		}
		// Set even when some classes were not taken, so unknown classes do not hold back Ready.
		_catalogLoaded = true;
	}

	private void OnTitleDataLoaded(GetTitleDataResult result)
	{
		Debug.LogFormat("[PlayFabManager] Title data loaded: {0}", string.Join(", ", result.Data.Keys.ToArray()));
		// Each title-data entry goes to the one that reads it: one line per manager.
		HandOn(result.Data, "SettingsGlobals", MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.SetData);
		HandOn(result.Data, "Incentives", MonoBehaviourSingleton<IncentivesManager>.Instance.SetData);
		// The camera settings have no manager: a new model is built from the entry and stored on
		// GameEngine.
		HandOn(result.Data, "DefaultCameraSettings", data => GameEngine.Instance.DefaultCameraSettings = new CameraSettingsDataModel(data));
		HandOn(result.Data, "Stats", MonoBehaviourSingleton<StatsManager>.Instance.SetData);
		HandOn(result.Data, "PlayerLevels", MonoBehaviourSingleton<PlayerManager>.Instance.SetData);
		HandOn(result.Data, "Challenges", MonoBehaviourSingleton<ChallengeManager>.Instance.SetData);
		HandOn(result.Data, "Achievements", MonoBehaviourSingleton<ChallengeManager>.Instance.SetAchievementsData);
		HandOn(result.Data, "Tutorials", MonoBehaviourSingleton<TutorialManager>.Instance.SetData);
		// Set even when HandOn found an entry missing; a missing key is only logged as an error.
		_titleDataLoaded = true;
	}

	/// <summary>
	/// Calls setData with the entry under key; when the title data has no such key, it logs an
	/// error and setData is not called.
	/// </summary>
	private static void HandOn(Dictionary<string, string> titleData, string key, Action<string> setData)
	{
		string data;
		if (titleData.TryGetValue(key, out data))
		{
			setData(data);
			Debug.LogFormat("[PlayFabManager] {0} handed on", key);
		}
		else
		{
			Debug.LogErrorFormat("[PlayFabManager] Title data has no {0}", key);
		}
	}

	#endregion

	#region Player data

	private void FetchPlayerData()
	{
		// One count for each of the four requests below. A request that fails never counts down,
		// so _playerDataLoaded and Ready stay false.
		_playerDataCalls = 4;
		PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result => {
			// Each record keeps only its string value; the record's other fields are dropped.
			_userData = result.Data.ToDictionary(p => p.Key, p => p.Value.Value);
			OnPlayerDataCallDone();
		}, OnPlayerDataError);
		PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest(), result => {
			_readOnlyData = result.Data.ToDictionary(p => p.Key, p => p.Value.Value);
			OnPlayerDataCallDone();
		}, OnPlayerDataError);
		PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), result => {
			_userStatisticsData = result.Statistics.ToDictionary(s => s.StatisticName, s => s.Value);
			OnPlayerDataCallDone();
		}, OnPlayerDataError);
		// FetchUserInventory replaces Inventory and VirtualCurrency and has InventoryManager
		// re-read them before this callback counts down; only a success counts.
		FetchUserInventory((success, errorMessage) => {
			if (success)
			{
				OnPlayerDataCallDone();
			}
		});
	}

	private void OnPlayerDataCallDone()
	{
		// The answers can arrive in any order. The one that takes the count from 1 to 0, the
		// fourth success, marks the player data loaded.
		if (--_playerDataCalls == 0)
		{
			_playerDataLoaded = true;
			Debug.LogFormat("[PlayFabManager] Player data loaded: {0} user data keys, {1} statistics, {2} read-only keys, {3} items, {4} coins",
				_userData.Count, _userStatisticsData.Count, _readOnlyData.Count, Inventory.Count, Coins);
		}
	}

	private void OnPlayerDataError(PlayFabError error)
	{
		OnCallbackError(error);
	}

	private int Coins
	{
		get
		{
			int coins;
			// TryGetValue leaves 0 when the balances hold no coin entry.
			VirtualCurrency.TryGetValue(CoinsCurrency, out coins);
			return coins;
		}
	}

	public bool HasReadOnlyData(string key)
	{
		return _readOnlyData.ContainsKey(key);
	}

	public void SaveUserData(Dictionary<string, string> data)
	{
		// The local copy is patched key by key, only after the server accepts the save, so keys
		// not in data keep their values.
		WhenSignedIn(() => PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result => {
			foreach (KeyValuePair<string, string> pair in data)
			{
				_userData[pair.Key] = pair.Value;
			}
			Debug.LogFormat("[PlayFabManager] Saved {0} user data keys", data.Count);
		}, OnCallbackError));
	}

	public void SaveStatistics(Dictionary<string, int> statistics)
	{
		// The update list is built at call time, so a call that waits for sign-in still sends the
		// values given now.
		List<StatisticUpdate> updates = statistics.Select(p => new StatisticUpdate { StatisticName = p.Key, Value = p.Value }).ToList();
		WhenSignedIn(() => PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = updates }, result => {
			foreach (KeyValuePair<string, int> pair in statistics)
			{
				_userStatisticsData[pair.Key] = pair.Value;
			}
			Debug.LogFormat("[PlayFabManager] Saved {0} statistics", statistics.Count);
		}, OnCallbackError));
	}

	public void FetchUserInventory(Action<bool, string> callback)
	{
		WhenSignedIn(() => PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result => {
			// Both collections are replaced, not merged, before InventoryManager.Refresh reads
			// them, and the callback runs after that refresh.
			Inventory = result.Inventory;
			VirtualCurrency = result.VirtualCurrency;
			MonoBehaviourSingleton<InventoryManager>.Instance.Refresh();
			callback(true, null);
		}, error => {
			OnCallbackError(error);
			callback(false, error.ErrorMessage);
		}));
	}

	/// <summary>
	/// Uses up uses of an item instance, then fetches the inventory.
	/// </summary>
	public void ConsumeItem(string itemInstanceId, int count, Action<bool, string> callback)
	{
		ConsumeItemRequest request = new ConsumeItemRequest { ItemInstanceId = itemInstanceId, ConsumeCount = count };
		// The callback is handed on to FetchUserInventory, so on success it runs only once the
		// inventory after the consumption has been read.
		WhenSignedIn(() => PlayFabClientAPI.ConsumeItem(request, result => FetchUserInventory(callback), error => {
			OnCallbackError(error);
			callback(false, error.ErrorMessage);
		}));
	}

	#endregion

	#region Purchases and unlocks

	/// <summary>
	/// Buys one item for its price in coins, then fetches the inventory.
	/// </summary>
	public void PurchaseItem(string itemId, int price, Action<bool, string> callback)
	{
		PurchaseItemRequest request = new PurchaseItemRequest { ItemId = itemId, VirtualCurrency = CoinsCurrency, Price = price };
		PlayFabClientAPI.PurchaseItem(request, result => FetchUserInventory(callback), error => {
			OnCallbackError(error);
			callback(false, error.ErrorMessage);
		});
	}

	/// <summary>
	/// Buys the cart in one order paid with coins, then fetches the inventory.
	/// </summary>
	public void StartPurchase(List<ItemPurchaseRequest> items, Action<bool, string> callback)
	{
		Action<PlayFabError> onError = error => {
			OnCallbackError(error);
			callback(false, error.ErrorMessage);
		};
		// A chain of three steps: open the order, pay it with coins through the title itself,
		// confirm it, then fetch the inventory. An error at any step goes to onError, which
		// reports failure once, and the later steps are not sent.
		PlayFabClientAPI.StartPurchase(new StartPurchaseRequest { Items = items }, order =>
			PlayFabClientAPI.PayForPurchase(new PayForPurchaseRequest { OrderId = order.OrderId, ProviderName = "Title", Currency = CoinsCurrency }, paid =>
				PlayFabClientAPI.ConfirmPurchase(new ConfirmPurchaseRequest { OrderId = order.OrderId }, confirmed => FetchUserInventory(callback), onError),
			onError),
		onError);
	}

	/// <summary>
	/// Grants the items for the given price in coins (0 for a gift or a restored purchase).
	/// </summary>
	public void PurchaseDiscountedItems(string[] itemIds, uint price, string reason, Action<bool, string> callback)
	{
		Debug.LogFormat("[PlayFabManager] Discounted purchase of {0} for {1}: {2}", string.Join(", ", itemIds), price, reason);
		RunCloudScript("purchaseDiscountedItems", new { ItemIds = itemIds, Price = price, Reason = reason }, callback);
	}

	/// <summary>
	/// Unlocks the items (read-only data "Unlocked_&lt;ItemId&gt;"), taking their price in coins when charged.
	/// </summary>
	public void UnlockItems(string[] itemIds, uint coins, bool charge, Action<bool, string> callback)
	{
		RunCloudScript("unlockItems", new { ItemIds = itemIds, Coins = coins, Charge = charge }, callback);
	}

	/// <summary>
	/// The level-up reward: unlocks some items, grants others and adds the coins.
	/// </summary>
	public void LevelUp(string[] itemsToUnlock, string[] itemsToGrant, uint coins, Action<bool, string> callback)
	{
		RunCloudScript("levelUp", new { ItemsToUnlock = itemsToUnlock, ItemsToGrant = itemsToGrant, Coins = coins }, callback);
	}

	/// <summary>
	/// Adds coins earned in the game (rewards, gifts) to the player's balance.
	/// </summary>
	public void AddCoins(int coins, Action<bool, string> callback)
	{
		RunCloudScript("addCoins", new { Coins = coins }, callback);
	}

	/// <summary>
	/// Runs a server function, then fetches the read-only data and the inventory it may have changed.
	/// </summary>
	private void RunCloudScript(string functionName, object parameter, Action<bool, string> callback)
	{
		Action<PlayFabError> onError = error => {
			OnCallbackError(error);
			callback(false, error.ErrorMessage);
		};
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest { FunctionName = functionName, FunctionParameter = parameter };
		PlayFabClientAPI.ExecuteCloudScript(request, result => {
			// The request went through but the server function failed: the callback reports the
			// function's message, and no data is fetched.
			if (result.Error != null)
			{
				Debug.LogErrorFormat("[PlayFabManager] {0} failed: {1} {2}", functionName, result.Error.Error, result.Error.Message);
				callback(false, result.Error.Message);
				return;
			}
			// Read-only data is fetched before the inventory, so the callback, run by
			// FetchUserInventory, sees both changed.
			PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest(), readOnly => {
				_readOnlyData = readOnly.Data.ToDictionary(p => p.Key, p => p.Value.Value);
				FetchUserInventory(callback);
			}, onError);
		}, onError);
	}

	#endregion

	#region Linked accounts

	/// <summary>The Play Games ids linked to accounts; none while no Play Games user signs in.</summary>
	public List<GooglePlayFabIdPair> LinkedPlayGamesIDs()
	{
		return _linkedPlayGamesIDs;
	}

	public List<GameCenterPlayFabIdPair> LinkedGameCenterIDs()
	{
		return _linkedGameCenterIDs;
	}

	public void GetLinkedGameCenterIDs(string gameCenterId)
	{
		GetPlayFabIDsFromGameCenterIDsRequest request = new GetPlayFabIDsFromGameCenterIDsRequest { GameCenterIDs = new List<string> { gameCenterId } };
		WhenSignedIn(() => PlayFabClientAPI.GetPlayFabIDsFromGameCenterIDs(request, result => {
			// The list is replaced by the answer for the one Game Center id asked about.
			_linkedGameCenterIDs = result.Data;
		}, OnCallbackError));
	}

	#endregion

	public void OnCallbackError(PlayFabError error)
	{
		// Only logs the report; the callers that must report a failure call their callback
		// themselves.
		Debug.LogErrorFormat("[PlayFabManager] {0}", error.GenerateErrorReport());
	}
}
