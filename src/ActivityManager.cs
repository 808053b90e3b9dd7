using System.Collections.Generic;
using PlayFab.ClientModels;

/// <summary>
/// The catalog's activities and their props. An activity's level is the highest level among the props the
/// player owns, and at least 1 once the activity is bought; 0 means not owned.
/// </summary>
public class ActivityManager : DataManagerSingleton<ActivityManager, ActivityDataModel>, ManagerInterface
{
	private readonly List<PropDataModel> _props = new List<PropDataModel>();

	/// <summary>The activity being played, set when it starts.</summary>
	public ActivityDataModel CurrentActivity { get; set; }

	/// <summary>The highest prop level of any activity.</summary>
	public uint MaxActivityLevel
	{
		get
		{
			uint max = 0;
			foreach (PropDataModel prop in _props)
			{
				max = System.Math.Max(max, prop.Level);
			}
			return max;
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

	public void AddPropCatalogItem(CatalogItem item)
	{
		PropDataModel prop = new PropDataModel();
		prop.SetCatalogItem(item);
		_props.Add(prop);
	}

	public ActivityDataModel GetActivity(string itemId)
	{
		return itemList.Find(a => a.ItemId == itemId);
	}

	public List<PropDataModel> GetProps(string activityId)
	{
		return _props.FindAll(p => p.ActivityId == activityId);
	}

	public uint GetActivityLevel(string itemId)
	{
		ActivityDataModel activity = GetActivity(itemId);
		uint level = activity != null && activity.Purchased() ? 1u : 0u;
		foreach (PropDataModel prop in GetProps(itemId))
		{
			if (prop.Level > level && prop.Purchased())
			{
				level = prop.Level;
			}
		}
		return level;
	}

	/// <summary>
	/// The coins that buy the prop for the activity: the prop's catalog price when costs are fixed, else the
	/// activity's CPL record (settings named after the activity) times the prop's level.
	/// </summary>
	public uint GetCoinsActivityCPL(string activityId, PropDataModel prop)
	{
		SettingsGlobalsManager settings = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance;
		return settings.IsCostFixed() ? prop.Coins : settings.GetCPLByName(activityId).GetProperty<uint>("CoinsPerLevel") * prop.Level;
	}

	/// <summary>
	/// For each activity the player has, its next prop when the given player level allows it: the props a
	/// level-up grants.
	/// </summary>
	public Dictionary<ActivityDataModel, PropDataModel> GetPropsByPlayerLevelAndLocked(uint playerLevel)
	{
		Dictionary<ActivityDataModel, PropDataModel> props = new Dictionary<ActivityDataModel, PropDataModel>();
		foreach (ActivityDataModel activity in itemList)
		{
			uint level = GetActivityLevel(activity.ItemId);
			PropDataModel next = level > 0 ? activity.GetPropData(level + 1) : null;
			if (next != null && next.PlayerLevel <= playerLevel)
			{
				props.Add(activity, next);
			}
		}
		return props;
	}
}
