/*
 * Registers with the game engine on Awake and reports ready once data is set. Entries are then
 * looked up by exact Name in the loaded item list.
 */
using UnityEngine;
using PlayFab.Json;

public class SettingsGlobalsManager :
	DataManagerSingleton<SettingsGlobalsManager, SettingsGlobalsDataModel>, ManagerInterface
{
	private bool ready = false;

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}
    
	public override void SetData(string data)
	{
		base.SetData(data);
        // Ready stays false until the first SetData call, after the base class has taken the data.
        ready = true;
	}

	public void Initialize()
	{
	}

    public void PostInitialize()
    {
    }

	public bool Ready()
	{
		return ready;
	}

	public SettingsGlobalsDataModel GetSettings(string name)
	{
        // Returns the first item whose Name equals the argument exactly; GetCPLByName does the
        // same lookup.
        return itemList.Find(e => e.Name == name);
    }

	public SettingsGlobalsDataModel GetCPLByName(string name)
	{
        return itemList.Find(e => e.Name == name);
    }

	public SettingsGlobalsDataModel GetSecondsForNextGift()
	{
        // Fixed-name lookups for known settings entries.
        return itemList.Find(e => e.Name == "SecondsNextFreeGift");
    }

	public SettingsGlobalsDataModel GetHealthDataDailyLimits()
	{
        return itemList.Find(e => e.Name == "HealthDataDailyLimits");
    }

	public SettingsGlobalsDataModel GetGameSettings()
	{
        return itemList.Find(e => e.Name == "GameSettings");
    }

	public bool IsCostFixed()
	{
		// Always reports costs as not fixed.
		return false;
	}
}
