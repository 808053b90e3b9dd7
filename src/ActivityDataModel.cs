using System;

/// <summary>
/// A gym activity (or the bed) of the catalog (item class "Activity"), bought once; its levels are its props.
/// Custom data: GameStateClass, the name of the game state class that plays it.
/// </summary>
public class ActivityDataModel : UnlockableShopItemDataModel
{
	public ActivityDataModel() : base()
	{
	}

	public bool Purchased()
	{
		return MonoBehaviourSingleton<InventoryManager>.Instance.HasItem(ItemId);
	}

	/// <summary>
	/// The prop of this activity at the given level; null past the last one.
	/// </summary>
	public PropDataModel GetPropData(uint level)
	{
		return MonoBehaviourSingleton<ActivityManager>.Instance.GetProps(ItemId).Find(p => p.Level == level);
	}

	/// <summary>
	/// Its game state class, created with this model as the argument; null while no such class exists.
	/// </summary>
	public Type GameStateClassType
	{
		get
		{
			string className = GetProperty<string>("GameStateClass");
			return string.IsNullOrEmpty(className) ? null : Type.GetType(className);
		}
	}
}
