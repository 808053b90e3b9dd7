using UnityEngine;

/// <summary>
/// An outfit of the catalog (item class "Wardrobe"). Its prefab, named by PrefabName, is under Wardrobe/ in
/// Resources; an outfit without a prefab is the player's own look.
/// </summary>
public class WardrobeDataModel : UnlockableShopItemDataModel
{
	private PlayerWardrobe _loadedWardrobeItem;

	public WardrobeDataModel() : base()
	{
	}

	public PlayerWardrobe LoadedWardrobeItem
	{
		get
		{
			if (_loadedWardrobeItem == null)
			{
				_loadedWardrobeItem = Resources.Load<PlayerWardrobe>("Wardrobe/" + PrefabName);
			}
			return _loadedWardrobeItem;
		}
	}

	/// <summary>
	/// Owned when it is in the inventory; an outfit without any price is everyone's.
	/// </summary>
	public bool Purchased()
	{
		return (Price == 0 && Coins == 0) || MonoBehaviourSingleton<InventoryManager>.Instance.WardrobeItemsDictionary.ContainsKey(ItemId);
	}
}
