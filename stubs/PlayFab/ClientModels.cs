// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the requests, results and records the game's calls use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public class LoginWithAndroidDeviceIDRequest
	{
		public string AndroidDeviceId;
		public bool? CreateAccount;
	}

	public class LoginResult
	{
		public string PlayFabId;
		public string SessionTicket;
		public bool NewlyCreated;
	}

	/// <summary>
	/// Unlike the SDK's request, this one has no CatalogVersion, so no catalog version can be
	/// named.
	/// </summary>
	public class GetCatalogItemsRequest
	{
	}

	public class GetCatalogItemsResult
	{
		public List<CatalogItem> Catalog;
	}

	public class CatalogItem
	{
		public string ItemId;
		public string ItemClass;
		public string CatalogVersion;
		public string DisplayName;
		public string Description;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		/// <summary>The item's own fields, as JSON text.</summary>
		public string CustomData;
		public CatalogItemConsumableInfo Consumable;
		public CatalogItemBundleInfo Bundle;
	}

	public class CatalogItemConsumableInfo
	{
		public uint? UsageCount;
	}

	public class CatalogItemBundleInfo
	{
		public List<string> BundledItems;
		public Dictionary<string, uint> BundledVirtualCurrencies;
	}

	public class GetTitleDataRequest
	{
		public List<string> Keys;
	}

	public class GetTitleDataResult
	{
		public Dictionary<string, string> Data;
	}

	public class GetUserDataRequest
	{
		public List<string> Keys;
	}

	public class GetUserDataResult
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UserDataRecord
	{
		public string Value;
		public DateTime LastUpdated;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
	}

	public class UpdateUserDataResult
	{
	}

	public class GetPlayerStatisticsRequest
	{
		public List<string> StatisticNames;
	}

	public class GetPlayerStatisticsResult
	{
		public List<StatisticValue> Statistics;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsRequest
	{
		public List<StatisticUpdate> Statistics;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class UpdatePlayerStatisticsResult
	{
	}

	public class GetUserInventoryRequest
	{
	}

	public class GetUserInventoryResult
	{
		public List<ItemInstance> Inventory;
		public Dictionary<string, int> VirtualCurrency;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public string ItemClass;
		public string DisplayName;
		public string CatalogVersion;
		public DateTime? PurchaseDate;
		/// <summary>Uses left of a consumable item; null for a durable one.</summary>
		public int? RemainingUses;
	}

	public class ConsumeItemRequest
	{
		public string ItemInstanceId;
		public int ConsumeCount;
	}

	public class ConsumeItemResult
	{
		public string ItemInstanceId;
		public int RemainingUses;
	}

	public class PurchaseItemRequest
	{
		public string ItemId;
		public string VirtualCurrency;
		public int Price;
	}

	public class PurchaseItemResult
	{
		public List<ItemInstance> Items;
	}

	public class ItemPurchaseRequest
	{
		public string ItemId;
		public uint Quantity;
	}

	public class StartPurchaseRequest
	{
		public List<ItemPurchaseRequest> Items;
	}

	public class StartPurchaseResult
	{
		public string OrderId;
	}

	public class PayForPurchaseRequest
	{
		public string OrderId;
		public string ProviderName;
		public string Currency;
	}

	public class PayForPurchaseResult
	{
		public string OrderId;
	}

	public class ConfirmPurchaseRequest
	{
		public string OrderId;
	}

	public class ConfirmPurchaseResult
	{
		public string OrderId;
		public List<ItemInstance> Items;
	}

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
	}

	/// <summary>
	/// Unlike the SDK's result, this one has no FunctionResult, so a function's return value never
	/// reaches the caller; only FunctionName and Error come back.
	/// </summary>
	public class ExecuteCloudScriptResult
	{
		public string FunctionName;
		/// <summary>Set when the function failed.</summary>
		public ScriptExecutionError Error;
	}

	public class ScriptExecutionError
	{
		public string Error;
		public string Message;
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string ReceiptJson;
		public string Signature;
	}

	public class ValidateGooglePlayPurchaseResult
	{
	}

	public class GetPlayFabIDsFromGameCenterIDsRequest
	{
		public List<string> GameCenterIDs;
	}

	public class GetPlayFabIDsFromGameCenterIDsResult
	{
		public List<GameCenterPlayFabIdPair> Data;
	}

	/// <summary>
	/// Unlike the SDK's pair, this one has no GameCenterId, so a returned PlayFabId cannot be
	/// matched to the Game Center ID it was looked up by.
	/// </summary>
	public class GameCenterPlayFabIdPair
	{
		public string PlayFabId;
	}

	public class GooglePlayFabIdPair
	{
		public string GoogleId;
		public string PlayFabId;
	}
}
