using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// The player's coins and items as the server holds them, read again each time PlayFabManager fetches the
/// inventory. Foods and powerups are keyed by the item managers' own models.
/// </summary>
public class InventoryManager : MonoBehaviourSingleton<InventoryManager>, ManagerInterface
{
	private const string CoinsCurrency = "CO";

	private bool _loaded = false;
	private uint _coins = 0;
	private int _boughtCoinItems = 0;
	private readonly HashSet<string> _itemIds = new HashSet<string>();
	private readonly Dictionary<FoodItemDataModel, InventoryEntry> _foodItems = new Dictionary<FoodItemDataModel, InventoryEntry>();
	private readonly Dictionary<PowerupDataModel, InventoryEntry> _powerupItems = new Dictionary<PowerupDataModel, InventoryEntry>();
	private readonly Dictionary<string, WardrobeDataModel> _wardrobeItems = new Dictionary<string, WardrobeDataModel>();

	public uint Coins
	{
		get { return _coins; }
	}

	public Dictionary<FoodItemDataModel, InventoryEntry> FoodItemsDictionary
	{
		get { return _foodItems; }
	}

	public Dictionary<PowerupDataModel, InventoryEntry> PowerupItemsDictionary
	{
		get { return _powerupItems; }
	}

	public Dictionary<string, WardrobeDataModel> WardrobeItemsDictionary
	{
		get { return _wardrobeItems; }
	}

	void Awake()
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize()
	{
		// The catalog is surely handed on by now: the items read before it are placed again.
		Refresh();
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		return _loaded;
	}

	/// <summary>
	/// Reads the inventory last fetched. A change of coins raises a ResourcesEvent, with Bought set when a coin
	/// pack or special pack came in.
	/// </summary>
	public void Refresh()
	{
		PlayFabManager playFab = MonoBehaviourSingleton<PlayFabManager>.Instance;
		_itemIds.Clear();
		_foodItems.Clear();
		_powerupItems.Clear();
		_wardrobeItems.Clear();
		int boughtCoinItems = 0;
		foreach (ItemInstance instance in playFab.Inventory)
		{
			_itemIds.Add(instance.ItemId);
			switch (instance.ItemClass)
			{
				case "Food":
					AddEntry(_foodItems, MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetails(instance.ItemId), instance);
					break;
				case "Powerup":
					AddEntry(_powerupItems, MonoBehaviourSingleton<PowerupItemsManager>.Instance.GetPowerupDetails(instance.ItemId), instance);
					break;
				case "Wardrobe":
					WardrobeDataModel wardrobe = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeDetails(instance.ItemId);
					if (wardrobe != null)
					{
						_wardrobeItems[instance.ItemId] = wardrobe;
					}
					break;
				case "Coins":
				case "SpecialPack":
					boughtCoinItems++;
					break;
			}
		}

		int balance;
		playFab.VirtualCurrency.TryGetValue(CoinsCurrency, out balance);
		uint coins = (uint)Mathf.Max(0, balance);
		// The listeners read Coins, so it holds the new balance before the event.
		uint before = _coins;
		_coins = coins;
		if (_loaded && coins != before)
		{
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ResourcesEvent {
				ResourceType = Resource.ResourceType.COINS,
				CurrentValue = coins,
				Amount = (float)coins - before,
				HasAnimation = true,
				Bought = boughtCoinItems > _boughtCoinItems
			});
		}
		_boughtCoinItems = boughtCoinItems;
		_loaded = true;
	}

	/// <summary>Whether the player holds an item of this id.</summary>
	public bool HasItem(string itemId)
	{
		return _itemIds.Contains(itemId);
	}

	/// <summary>A powerup of the type that the player holds; null if none.</summary>
	public PowerupDataModel GetPowerupItem(PowerupDataModel.EnumPowerupType type)
	{
		foreach (KeyValuePair<PowerupDataModel, InventoryEntry> item in _powerupItems)
		{
			if (item.Key.EPowerupType == type && item.Value.Amount > 0)
			{
				return item.Key;
			}
		}
		return null;
	}

	public int GetPowerupItemAmount(PowerupDataModel.EnumPowerupType type)
	{
		int amount = 0;
		foreach (KeyValuePair<PowerupDataModel, InventoryEntry> item in _powerupItems)
		{
			if (item.Key.EPowerupType == type)
			{
				amount += item.Value.Amount;
			}
		}
		return amount;
	}

	public bool HasBoughtStamina()
	{
		return GetPowerupItemAmount(PowerupDataModel.EnumPowerupType.StaminaRefill) > 0;
	}

	/// <summary>
	/// Takes uses of a food or powerup at once and consumes them on the server; returns the uses left.
	/// </summary>
	public int RemoveItemFromInventory(ShopItemDataModel item, int amount)
	{
		InventoryEntry entry = null;
		FoodItemDataModel food = item as FoodItemDataModel;
		PowerupDataModel powerup = item as PowerupDataModel;
		if ((food == null || !_foodItems.TryGetValue(food, out entry)) && (powerup == null || !_powerupItems.TryGetValue(powerup, out entry)))
		{
			Debug.LogWarningFormat("[InventoryManager] {0} is not in the inventory", item == null ? "null" : item.ItemId);
			return 0;
		}

		int taken = Mathf.Min(amount, entry.Amount);
		entry.Amount -= taken;
		if (entry.Amount <= 0)
		{
			if (food != null) _foodItems.Remove(food);
			if (powerup != null) _powerupItems.Remove(powerup);
		}
		if (taken > 0)
		{
			MonoBehaviourSingleton<PlayFabManager>.Instance.ConsumeItem(entry.ItemInstanceId, taken, (success, errorMessage) => { });
		}
		return entry.Amount;
	}

	private static void AddEntry<T>(Dictionary<T, InventoryEntry> items, T model, ItemInstance instance) where T : ShopItemDataModel
	{
		if (model == null)
		{
			return;
		}
		InventoryEntry entry;
		if (!items.TryGetValue(model, out entry))
		{
			entry = new InventoryEntry { ItemInstanceId = instance.ItemInstanceId };
			items.Add(model, entry);
		}
		entry.Amount += instance.RemainingUses ?? 1;
	}
}
