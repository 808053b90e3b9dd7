// Stand-in only (no SDK class): the title's server the PlayFab stand-in talks to. Title data and catalog come
// from Data/ beside the program; the player's state is kept in PlayFabServer.json in the persistent data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	internal class PlayFabException : Exception
	{
		public readonly PlayFabErrorCode Code;

		public PlayFabException(PlayFabErrorCode code, string message) : base(message)
		{
			Code = code;
		}

		public PlayFabError ToError()
		{
			return new PlayFabError { HttpCode = 400, HttpStatus = "BadRequest", Error = Code, ErrorMessage = Message };
		}
	}

	internal class PlayFabServer
	{
		private const string Coins = "CO";

		private class PlayerState
		{
			public string PlayFabId;
			public Dictionary<string, string> UserData = new Dictionary<string, string>();
			public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
			public Dictionary<string, int> Statistics = new Dictionary<string, int>();
			public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
			public List<ItemInstance> Inventory = new List<ItemInstance>();
			public List<string> RedeemedReceipts = new List<string>();
			public long LastInstanceId;
		}

		private class Order
		{
			public List<ItemPurchaseRequest> Items;
			public bool Paid;
		}

		private readonly Dictionary<string, string> _titleData = new Dictionary<string, string>();
		private readonly string _catalogJson;
		private readonly string _statePath;
		/// <summary>
		/// Orders live only in memory and are never written by Save, so an order not yet confirmed
		/// is gone when the program restarts.
		/// </summary>
		private readonly Dictionary<string, Order> _orders = new Dictionary<string, Order>();
		/// <summary>
		/// Only one player is kept: any device id that logs in reaches this same account, unlike
		/// the real service, where each device id has an account of its own.
		/// </summary>
		private PlayerState _player;

		public PlayFabServer()
		{
			string dataDir = Path.Combine(AppContext.BaseDirectory, "Data");
			// Title-data values are text: arrays and objects are kept as their JSON.
			foreach (JProperty entry in JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "TitleData.json"))).Properties())
			{
				_titleData[entry.Name] = entry.Value.Type == JTokenType.String ? (string)entry.Value : entry.Value.ToString(Formatting.None);
			}
			// Custom data is text too; the file may hold it as an object.
			JArray catalog = (JArray)JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "Catalog.json")))["Catalog"];
			foreach (JObject item in catalog)
			{
				if (item["CustomData"] is JObject custom)
				{
					item["CustomData"] = custom.ToString(Formatting.None);
				}
			}
			_catalogJson = catalog.ToString(Formatting.None);
			_statePath = Path.Combine(Application.persistentDataPath, "PlayFabServer.json");
			if (File.Exists(_statePath))
			{
				_player = JsonConvert.DeserializeObject<PlayerState>(File.ReadAllText(_statePath));
			}
		}

		/// <summary>Drops the changes of a call that failed half way: the state is read back from its file.</summary>
		public void Rollback()
		{
			_player = File.Exists(_statePath) ? JsonConvert.DeserializeObject<PlayerState>(File.ReadAllText(_statePath)) : null;
		}

		private void Save()
		{
			File.WriteAllText(_statePath, JsonConvert.SerializeObject(_player, Formatting.Indented));
		}

		public LoginResult Login(string deviceId, bool createAccount)
		{
			if (string.IsNullOrEmpty(deviceId))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidParams, "No device id");
			}
			bool created = false;
			if (_player == null)
			{
				if (!createAccount)
				{
					throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "No account for this device");
				}
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(deviceId));
				// The PlayFab id is the first 8 bytes of the device id's SHA-1 as 16 uppercase hex
				// digits, not an id the service assigns.
				_player = new PlayerState { PlayFabId = Convert.ToHexString(hash, 0, 8) };
				string startingCoins;
				_titleData.TryGetValue("StartingCoins", out startingCoins);
				_player.VirtualCurrency[Coins] = string.IsNullOrEmpty(startingCoins) ? 0 : int.Parse(startingCoins);
				string startingItems;
				if (_titleData.TryGetValue("StartingItems", out startingItems)) GrantAll(JArray.Parse(startingItems));
				created = true;
				Save();
			}
			// A new random ticket is made on each login; this server keeps no record of it.
			return new LoginResult { PlayFabId = _player.PlayFabId, SessionTicket = Guid.NewGuid().ToString("N"), NewlyCreated = created };
		}

		public List<CatalogItem> GetCatalog()
		{
			// A fresh copy on every call, so the game may change its items.
			return JsonConvert.DeserializeObject<List<CatalogItem>>(_catalogJson);
		}

		public Dictionary<string, string> GetTitleData(List<string> keys)
		{
			return _titleData.Where(p => keys == null || keys.Count == 0 || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
		}

		public Dictionary<string, UserDataRecord> GetUserData(List<string> keys, bool readOnly)
		{
			Dictionary<string, string> data = readOnly ? _player.ReadOnlyData : _player.UserData;
			// LastUpdated is the time of this call, not when the key was last written as the real
			// service reports it.
			return data.Where(p => keys == null || keys.Count == 0 || keys.Contains(p.Key))
				.ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value, LastUpdated = DateTime.UtcNow });
		}

		public void UpdateUserData(Dictionary<string, string> data, List<string> keysToRemove)
		{
			if (data != null)
			{
				foreach (KeyValuePair<string, string> pair in data)
				{
					if (pair.Value == null) _player.UserData.Remove(pair.Key);
					else _player.UserData[pair.Key] = pair.Value;
				}
			}
			if (keysToRemove != null)
			{
				keysToRemove.ForEach(k => _player.UserData.Remove(k));
			}
			Save();
		}

		public List<StatisticValue> GetStatistics(List<string> names)
		{
			return _player.Statistics.Where(p => names == null || names.Count == 0 || names.Contains(p.Key))
				.Select(p => new StatisticValue { StatisticName = p.Key, Value = p.Value }).ToList();
		}

		public void UpdateStatistics(List<StatisticUpdate> statistics)
		{
			foreach (StatisticUpdate update in statistics)
			{
				_player.Statistics[update.StatisticName] = update.Value;
			}
			Save();
		}

		public GetUserInventoryResult GetInventory()
		{
			// Serializing and reading back gives the caller a copy, so changes to the result never
			// reach the stored inventory or balances.
			return JsonConvert.DeserializeObject<GetUserInventoryResult>(JsonConvert.SerializeObject(
				new GetUserInventoryResult { Inventory = _player.Inventory, VirtualCurrency = _player.VirtualCurrency }));
		}

		/// <summary>Takes uses of a consumable instance; one with none left leaves the inventory.</summary>
		public int ConsumeItem(string itemInstanceId, int count)
		{
			ItemInstance instance = _player.Inventory.Find(i => i.ItemInstanceId == itemInstanceId);
			if (instance == null)
			{
				throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "No item instance " + itemInstanceId);
			}
			if (count <= 0 || instance.RemainingUses == null || instance.RemainingUses < count)
			{
				throw new PlayFabException(PlayFabErrorCode.NoRemainingUses, string.Format("{0} has {1} uses, not {2}", instance.ItemId, instance.RemainingUses, count));
			}
			instance.RemainingUses -= count;
			if (instance.RemainingUses == 0)
			{
				_player.Inventory.Remove(instance);
			}
			Save();
			return instance.RemainingUses.Value;
		}

		public List<ItemInstance> PurchaseItem(string itemId, string currency, int price)
		{
			CatalogItem item = FindItem(itemId);
			uint listed;
			if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(currency ?? "", out listed))
			{
				throw new PlayFabException(PlayFabErrorCode.WrongPrice, string.Format("{0} has no price in {1}", itemId, currency));
			}
			if (listed != price)
			{
				throw new PlayFabException(PlayFabErrorCode.WrongPrice, string.Format("{0} costs {1} {2}, not {3}", itemId, listed, currency, price));
			}
			Pay(currency, price);
			var granted = new List<ItemInstance>();
			Grant(item, granted);
			Save();
			return granted;
		}

		public string StartPurchase(List<ItemPurchaseRequest> items)
		{
			if (items == null || items.Count == 0)
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidParams, "The cart is empty");
			}
			items.ForEach(i => FindItem(i.ItemId));
			string orderId = Guid.NewGuid().ToString("N");
			_orders[orderId] = new Order { Items = items };
			return orderId;
		}

		public void PayForPurchase(string orderId, string currency)
		{
			Order order = FindOrder(orderId);
			long total = 0;
			foreach (ItemPurchaseRequest request in order.Items)
			{
				CatalogItem item = FindItem(request.ItemId);
				uint price;
				if (item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(currency ?? "", out price))
				{
					throw new PlayFabException(PlayFabErrorCode.WrongPrice, string.Format("{0} has no price in {1}", item.ItemId, currency));
				}
				// A Quantity of 0 is charged as one, matching ConfirmPurchase, which grants one;
				// for example, price 50 with Quantity 3 adds 150 to the total.
				total += price * Math.Max(request.Quantity, 1u);
			}
			Pay(currency, (int)total);
			order.Paid = true;
			Save();
		}

		public List<ItemInstance> ConfirmPurchase(string orderId)
		{
			Order order = FindOrder(orderId);
			if (!order.Paid)
			{
				throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, "The order is not paid");
			}
			var granted = new List<ItemInstance>();
			foreach (ItemPurchaseRequest request in order.Items)
			{
				for (uint i = 0; i < Math.Max(request.Quantity, 1u); i++)
				{
					Grant(FindItem(request.ItemId), granted);
				}
			}
			_orders.Remove(orderId);
			Save();
			return granted;
		}

		/// <summary>
		/// The receipt is Google's purchase JSON, signed by the store (the OpenIAB stand-in): its productId
		/// names the catalog item to grant, and each purchase token is taken once.
		/// </summary>
		public void ValidateGooglePlayPurchase(string receiptJson, string signature)
		{
			if (!OnePF.StoreReceipt.IsSigned(receiptJson, signature))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "The receipt is not signed by the store");
			}
			// The store signs only the purchase JSON it wrote.
			JObject receipt = JObject.Parse(receiptJson);
			string productId = (string)receipt["productId"];
			string token = (string)receipt["purchaseToken"];
			if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(token))
			{
				throw new PlayFabException(PlayFabErrorCode.InvalidReceipt, "The receipt names no product");
			}
			if (_player.RedeemedReceipts.Contains(token))
			{
				throw new PlayFabException(PlayFabErrorCode.ReceiptAlreadyUsed, "The receipt was redeemed already");
			}
			CatalogItem item = FindItem(productId);
			_player.RedeemedReceipts.Add(token);
			Grant(item, new List<ItemInstance>());
			Save();
		}

		/// <summary>The title's Cloud Script: the server-side changes PlayFabManager asks for.</summary>
		public ExecuteCloudScriptResult ExecuteCloudScript(string functionName, object parameter)
		{
			JObject args = parameter == null ? new JObject() : JObject.FromObject(parameter);
			var result = new ExecuteCloudScriptResult { FunctionName = functionName };
			try
			{
				switch (functionName)
				{
					case "unlockItems":
						// Marks the items unlocked, for their price in coins when charged.
						if ((bool?)args["Charge"] == true) Pay(Coins, (int?)args["Coins"] ?? 0);
						Unlock(args["ItemIds"]);
						break;
					case "purchaseDiscountedItems":
						// Grants the items for the given price instead of the catalog's.
						Pay(Coins, (int?)args["Price"] ?? 0);
						GrantAll(args["ItemIds"]);
						break;
					case "levelUp":
						Unlock(args["ItemsToUnlock"]);
						GrantAll(args["ItemsToGrant"]);
						AddCoins((int?)args["Coins"] ?? 0);
						break;
					case "addCoins":
						// Coins earned in the game; the client may only add.
						if (((int?)args["Coins"] ?? 0) < 0) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "Coins to add must not be negative");
						AddCoins((int?)args["Coins"] ?? 0);
						break;
					default:
						throw new PlayFabException(PlayFabErrorCode.CloudScriptNotFound, "No Cloud Script function " + functionName);
				}
				Save();
			}
			catch (PlayFabException e)
			{
				// A failed function answers with its error in the result, as Cloud Script does, and keeps
				// none of its changes.
				result.Error = new ScriptExecutionError { Error = e.Code.ToString(), Message = e.Message };
				Rollback();
			}
			return result;
		}

		public List<GameCenterPlayFabIdPair> GetPlayFabIDsFromGameCenterIDs(List<string> ids)
		{
			// No Game Center account is ever linked on this server.
			return new List<GameCenterPlayFabIdPair>();
		}

		private void Unlock(JToken itemIds)
		{
			foreach (string id in Ids(itemIds))
			{
				FindItem(id);
				_player.ReadOnlyData["Unlocked_" + id] = "true";
			}
		}

		private void GrantAll(JToken itemIds)
		{
			foreach (string id in Ids(itemIds))
			{
				Grant(FindItem(id), new List<ItemInstance>());
			}
		}

		private static IEnumerable<string> Ids(JToken itemIds)
		{
			return itemIds == null ? Enumerable.Empty<string>() : itemIds.Values<string>();
		}

		private CatalogItem FindItem(string itemId)
		{
			CatalogItem item = GetCatalog().Find(i => i.ItemId == itemId);
			if (item == null)
			{
				throw new PlayFabException(PlayFabErrorCode.ItemNotFound, "No catalog item " + itemId);
			}
			return item;
		}

		private Order FindOrder(string orderId)
		{
			Order order;
			if (orderId == null || !_orders.TryGetValue(orderId, out order))
			{
				throw new PlayFabException(PlayFabErrorCode.PurchaseDoesNotExist, "No order " + orderId);
			}
			return order;
		}

		private void Pay(string currency, int amount)
		{
			int balance;
			_player.VirtualCurrency.TryGetValue(currency, out balance);
			if (balance < amount)
			{
				throw new PlayFabException(PlayFabErrorCode.InsufficientFunds, string.Format("{0} {1} needed, {2} held", amount, currency, balance));
			}
			_player.VirtualCurrency[currency] = balance - amount;
		}

		private void AddCoins(int amount)
		{
			int balance;
			_player.VirtualCurrency.TryGetValue(Coins, out balance);
			_player.VirtualCurrency[Coins] = balance + amount;
		}

		/// <summary>
		/// Adds the item to the inventory (a consumable already held gains its uses), then its bundle:
		/// the bundled items and currencies.
		/// </summary>
		private void Grant(CatalogItem item, List<ItemInstance> granted)
		{
			int? uses = item.Consumable != null && item.Consumable.UsageCount != null ? (int?)item.Consumable.UsageCount : null;
			ItemInstance instance = uses == null ? null : _player.Inventory.Find(i => i.ItemId == item.ItemId);
			if (instance != null)
			{
				// A consumable already held is stacked: its uses grow and it keeps its instance
				// id, so granted can list the same instance more than once.
				instance.RemainingUses += uses;
			}
			else
			{
				// Instance ids count up from 1 per player and are written as 16 uppercase hex
				// digits, so the third instance is 0000000000000003.
				instance = new ItemInstance
				{
					ItemId = item.ItemId,
					ItemInstanceId = (++_player.LastInstanceId).ToString("X16"),
					ItemClass = item.ItemClass,
					DisplayName = item.DisplayName,
					CatalogVersion = item.CatalogVersion,
					PurchaseDate = DateTime.UtcNow,
					RemainingUses = uses
				};
				_player.Inventory.Add(instance);
			}
			granted.Add(instance);
			if (item.Bundle != null)
			{
				if (item.Bundle.BundledItems != null)
				{
					item.Bundle.BundledItems.ForEach(id => Grant(FindItem(id), granted));
				}
				if (item.Bundle.BundledVirtualCurrencies != null)
				{
					foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies)
					{
						int balance;
						_player.VirtualCurrency.TryGetValue(currency.Key, out balance);
						_player.VirtualCurrency[currency.Key] = balance + (int)currency.Value;
					}
				}
			}
		}
	}
}
