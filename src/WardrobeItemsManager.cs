using System.Collections.Generic;

/// <summary>
/// The catalog's outfits and the one the player wears, kept in the user data.
/// </summary>
public class WardrobeItemsManager : DataManagerSingleton<WardrobeItemsManager, WardrobeDataModel>, ManagerInterface
{
	private const string CurrentWardrobeKey = "CurrentWardrobe";

	private WardrobeDataModel _currentWardrobe;

	/// <summary>
	/// The outfit worn: the one saved, or else the outfit without a price (the player's own look).
	/// </summary>
	public WardrobeDataModel CurrentWardrobe
	{
		get
		{
			if (_currentWardrobe == null)
			{
				_currentWardrobe = GetWardrobeDetails(MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<string>(CurrentWardrobeKey))
					?? itemList.Find(w => w.Price == 0 && w.Coins == 0);
			}
			return _currentWardrobe;
		}
		set
		{
			_currentWardrobe = value;
			MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(CurrentWardrobeKey, value == null ? string.Empty : value.ItemId);
		}
	}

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

	public List<WardrobeDataModel> GetWardrobeItems()
	{
		return new List<WardrobeDataModel>(itemList);
	}

	public WardrobeDataModel GetWardrobeDetails(string itemId)
	{
		return itemList.Find(w => w.ItemId == itemId);
	}
}
