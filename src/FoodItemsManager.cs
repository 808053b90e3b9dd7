using System.Collections.Generic;

/// <summary>
/// The catalog's foods and drinks.
/// </summary>
public class FoodItemsManager : DataManagerSingleton<FoodItemsManager, FoodItemDataModel>, ManagerInterface
{
	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	public void Initialize()
	{
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		return itemList.Count > 0;
	}

	public List<FoodItemDataModel> GetFoodsByType(FoodItemDataModel.EnumFoodType type)
	{
		return itemList.FindAll(f => f.EFoodType == type);
	}

	public FoodItemDataModel GetFoodDetails(string itemId)
	{
		return itemList.Find(f => f.ItemId == itemId);
	}

	/// <summary>
	/// The food whose prefab has this name (a food on the plate is named after its prefab); null if none.
	/// </summary>
	public FoodItemDataModel GetFoodDetailsByPrefab(string prefabName)
	{
		return itemList.Find(f => f.PrefabName == prefabName || f.ShopPrefabName == prefabName);
	}

	/// <summary>
	/// The foods that the given player level brings and that are not unlocked yet.
	/// </summary>
	public List<FoodItemDataModel> GetFoodByPlayerLevelAndLocked(uint playerLevel)
	{
		return itemList.FindAll(f => f.PlayerLevel == playerLevel && !f.Unlocked());
	}
}
