/*
 * Owns the game's live stat objects and drives their lifecycle. SetData parses the stat records,
 * builds one BaseStat per record through StatClassType and marks the manager ready. Initialize
 * then moves each stat that is not yet initialized from readyData into initializedData. Update
 * ticks only initializedData, and only that list is saved, restored and searched. Stats are saved
 * on pause and quit and restored on resume and in PostInitialize. Lookups by name or enum feed the
 * resource and modifier helpers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class StatsManager : DataManagerSingleton<StatsManager, StatDataModel>, ManagerInterface
{
	private bool ready = false;
	private bool autoUpdate = true;
	
	/// <summary>
	/// Holds stats built from data but not yet initialized; Initialize removes each stat it moves.
	/// </summary>
	private List<BaseStat> readyData = new List<BaseStat>();
	private List<BaseStat> initializedData = new List<BaseStat>();
	private Queue<string> autoUpdateReason = new Queue<string>();

	/// <summary>
	/// Becomes true the first frame Update ticks at least one stat with auto-update on. Nothing
	/// here resets it.
	/// </summary>
	private bool isReadyCurrentStats = false;
	
	public override void Awake()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.AddManager(this);

		base.Awake();
	}

	private void PrepareStats(List<StatDataModel> statList)
	{
		for (int i = 0; i < statList.Count; i++)
		{
			StatDataModel stat = statList[i];
			// The stat class needs a constructor that takes the StatDataModel; the record is
			// passed as its single argument.
			readyData.Add(Activator.CreateInstance(stat.StatClassType, new object[]{stat}) as BaseStat);
			
			Debug.LogFormat("[StatManager]: Created {0} for {1}", statList[i].StatType, statList[i].Name);
		}
	}

	#region Stat Updates
	
	public void Update()
	{
		if(autoUpdate)
		{
			for (int i = 0; i < initializedData.Count; i++)
			{
				isReadyCurrentStats = true;
				BaseStat stat = initializedData[i];
				stat.Update();
			}
		}
	}

	#endregion

	#region Data

	public override void SetData(string data)
	{
		base.SetData(data);
		PrepareStats(itemList);
		// ready only gates SaveStats. Stats are not ticked or found by GetStat until Initialize
		// runs.
		ready = true;
	}
	
	public void SaveStats()
	{
		if (ready)
		{
			for (int i = 0; i < initializedData.Count; i++)
			{
				BaseStat stat = initializedData[i];
				stat.Save();
			}
			// Written to disk with the list of keys to sync, whether UserDataManager saved before or not.
			MonoBehaviourSingleton<UserDataManager>.Instance.Save();
			Debug.LogFormat("[StatsManager] Saved Stats {0}", DateTime.Now);
		}
		else
		{
			Debug.Log("[StatsManager] not ready to save Stats, no data set!");
		}
	}
	
	public void RestoreStats()
	{
		if (initializedData.Count == 0)
		{
			Debug.Log("[StatsManager] The stats data hasn't been initialized.");
			return;
		}
		
		for (int i = 0; i < initializedData.Count; i++)
		{
			BaseStat stat = initializedData[i];
			stat.Restore();
		}

		// Cleared after every stat has restored. ElapsedSuspendTime then reads 0 until
		// SaveSuspendTime runs again, so the same time away is not applied twice.
		Timers.ResetElapsedSuspendTime();

		Debug.LogFormat("[StatsManager] Restored Stats {0}", DateTime.Now);
	}

	#endregion

	#region Stats
	
	public BaseStat GetStat(string name)
	{
		foreach (BaseStat stat in initializedData)
		{
			// Case-insensitive match. The first stat with that name wins, and null means no
			// initialized stat has it.
			if (stat.Name.ToLowerInvariant().Equals(name.ToLowerInvariant()))
				return stat;
		}
		return null;
	}

	public BaseStat GetStat(StatDataModel.EnumStatsType name)
	{
		foreach (BaseStat stat in initializedData)
		{
			if (stat.StatType == name)
				return stat;
		}
		return null;
	}

	public void SetAutoUpdate(bool update, string reason = null)
	{
		autoUpdate = update;
	}

	public void AddModifiers(Dictionary<string, List<BaseStat.Modifier>> modifiers)
	{
		if(modifiers == null)
			return;
		
		// Keys with no matching initialized stat are skipped without a log.
		foreach(string stat in modifiers.Keys)
		{
			BaseStat userStat = GetStat(stat);
			
			if(userStat != null)
			{
				for(int i = 0; i < modifiers[stat].Count; i++)
				{
					BaseStat.Modifier modifier = modifiers[stat][i];
					
					userStat.AddModifier(modifier);

					Debug.LogFormat("[StatsManager] Added {0} modifier {1} for property {2} = {3}",
						userStat.Name, modifier.id, modifier.property, modifier.value);
				}
			}
		}
	}
	
	public void RemoveModifiers(Dictionary<string, List<BaseStat.Modifier>> modifiers)
	{
		if(modifiers == null)
			return;
		
		foreach(string stat in modifiers.Keys)
		{
			BaseStat userStat = GetStat(stat);
			
			if(userStat != null)
			{
				for(int i = 0; i < modifiers[stat].Count; i++)
				{
					BaseStat.Modifier modifier = modifiers[stat][i];
					
					// Removal is by modifier id only; the passed property and value serve just the
					// log line.
					userStat.RemoveModifier(modifier.id);

					Debug.LogFormat("[StatsManager] Removed {0} modifier {1} for property {2} = {3}",
						userStat.Name, modifier.id, modifier.property, modifier.value);
				}
			}
		}
	}

	#endregion

	#region Resources
	
	public bool IsFullResource(StatDataModel.EnumStatsType statType)
	{
		BaseStat stat = GetStat(statType);
		if (stat != null)
			return stat.Value >= stat.Max;
		return false;
	}
	
	public void AddResource(StatDataModel.EnumStatsType statType, float amount, float multiplier = 1.0f)
	{
		BaseStat stat = GetStat(statType);
		
		if (stat != null)
			stat.Consume(amount, multiplier);
	}

	public float GetPercentResource(StatDataModel.EnumStatsType statType)
	{
		BaseStat stat = GetStat(statType);
		
		// Ratio of the current value to Max, e.g. 30 of 120 gives 0.25. A missing stat gives 0.
		if (stat != null)
			return stat.Value / stat.Max;
		return 0f;
	}

	public float GetCurrentResource(StatDataModel.EnumStatsType statType)
	{
		BaseStat stat = GetStat(statType);
		
		if (stat != null)
			return stat.Value;
		return 0f;
	}

	public float GetMaxResourceStorage(StatDataModel.EnumStatsType statType)
	{
		BaseStat stat = GetStat(statType);
		
		if (stat != null)
			return (stat.Max);
		return 0f;
	}

	public void SetResource(StatDataModel.EnumStatsType statType, float amount)
	{
		BaseStat stat = GetStat(statType);

		if (stat != null)
		{
			// Zeroing first makes the result depend only on the amount passed through Consume with
			// a neutral multiplier, not on the previous value.
			stat.Value = 0f;
			stat.Consume(amount, 1.0f);
		}
	}
	
	#endregion
	
	#region Initialization
	
	public void Initialize()
	{
		//Initialize ready data
		for (int i = 0; i < readyData.Count; i++)
		{
			BaseStat stat = readyData[i];
			
			// Only stats not already initialized are moved, so calling Initialize again adds
			// nothing for those.
			if(!stat.Initialized)
			{
				initializedData.Add(stat);
				stat.Initialize();
			}
		}
		
		//Remove Initialized Stats from readyData
		for (int i = 0; i < initializedData.Count; i++)
		{
			BaseStat stat = initializedData[i];
			if (readyData.Contains(stat))
			{
				readyData.Remove(stat);
			}
		}
	}
	
	public void PostInitialize()
	{
		// The time away since the last quit, as on a resume.
		RestoreStats();
	}

	public bool Ready()
	{
		return ready;
	}
	
	public bool ReadyCurrentStats()
	{
		return (isReadyCurrentStats);
	}
	
	#endregion

	#region AppPause

	public override void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveStats();
		}
		else
		{
			// Resuming applies the time away and clears the suspend stamp through RestoreStats.
			// RestoreStats returns early if Initialize has not moved any stats yet.
			RestoreStats();
		}

		base.OnApplicationPause(paused);
	}

	public override void OnApplicationQuit()
	{
		SaveStats();

		base.OnApplicationQuit();
	}

	#endregion
}
