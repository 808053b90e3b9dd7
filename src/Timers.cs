/*
 * Measures elapsed wall-clock time for suspend, feeding, resting, being alone and play sessions.
 * The suspend, food and rest timers keep a UTC timestamp string in PlayerPrefs and report the
 * seconds since it, or 0 when the key is absent. The alone and session timers live only in static
 * fields seeded when the class loads, so they restart with the process.
 */
using System;
using UnityEngine;

public static class Timers
{
	#region SuspendTimer

	public static double ElapsedSuspendTime
	{
		get
		{
			if (PlayerPrefs.HasKey("SuspendTime"))
			{
				var currentTime = DateTime.UtcNow;
				var savedTime = PlayerPrefs.GetString("SuspendTime");
				// The stored text comes from DateTime.ToString with no format. Parse therefore
				// runs against that same default text, and sub-second precision is lost.
				var suspendTime = DateTime.Parse(savedTime);
				return currentTime.Subtract(suspendTime).TotalSeconds;
			}
			return 0;
		}
	}

	public static void SaveSuspendTime()
	{
		Debug.LogFormat("[Timers] Saving SuspendTime: {0}", DateTime.UtcNow);
		
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void ResetElapsedSuspendTime()
	{
		// Deleting the key, unlike the food and rest resets, makes ElapsedSuspendTime return 0
		// until a new stamp is saved.
		PlayerPrefs.DeleteKey("SuspendTime");
	}

	#endregion
	
	#region HungerTimer

	public static double ElapsedFoodTime
	{
		get
		{
			if (PlayerPrefs.HasKey("LastFoodTime"))
			{
				var currentTime = DateTime.UtcNow;
				var savedTime = PlayerPrefs.GetString("LastFoodTime");
				var lastFoodTime = DateTime.Parse(savedTime);
				return currentTime.Subtract(lastFoodTime).TotalSeconds;
			}
			return 0;
		}
	}

	public static void SaveFoodTime()
	{
		Debug.LogFormat("[Timers] Saving LastFoodTime: {0}", DateTime.UtcNow);
		
		PlayerPrefs.SetString("LastFoodTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void ResetFoodTime()
	{
		// Same write as SaveFoodTime without the log, so elapsed food time restarts near 0.
		PlayerPrefs.SetString("LastFoodTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	#endregion
	
	#region AloneTime

	public static DateTime _lastAloneDate = DateTime.Now;
	
	public static double ElapsedAloneTime => (DateTime.Now - _lastAloneDate).TotalSeconds;

	public static void ResetAloneTime()
	{
		_lastAloneDate = DateTime.Now;
	}

	#endregion

	#region RestTimer

	public static double ElapsedRestTime
	{
		get
		{
			if (PlayerPrefs.HasKey("LastRestTime"))
			{
				var currentTime = DateTime.UtcNow;
				var savedTime = PlayerPrefs.GetString("LastRestTime");
				var lastRestTime = DateTime.Parse(savedTime);
				return currentTime.Subtract(lastRestTime).TotalSeconds;
			}
			return 0;
		}
	}

	public static void SaveRestTime()
	{
		Debug.LogFormat("[Timers] Saving LastRestTime: {0}", DateTime.UtcNow);
		
		PlayerPrefs.SetString("LastRestTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	public static void ResetRestTime()
	{
		PlayerPrefs.SetString("LastRestTime", DateTime.UtcNow.ToString());
		PlayerPrefs.Save();
	}

	#endregion
	
	#region SessionTime

	public static DateTime _lastStartTime = DateTime.Now;
	
	public static void StartSession()
	{
		_lastStartTime = DateTime.Now;
		
		Debug.Log("[Timers] Starting Session");
	}

	public static void StopSession()
	{
		// Truncated to whole seconds: a session of 150.7 s adds 150 to TimePlayed.
		int seconds = (int)(DateTime.Now - _lastStartTime).TotalSeconds;
		MonoBehaviourSingleton<UserDataManager>.Instance.SetStatistic("TimePlayed", TimePlayed + seconds);
		// Restarting the clock stops a later StopSession from counting the same span twice.
		_lastStartTime = DateTime.Now;

		Debug.LogFormat("[Timers] Stopping Session - Session Length {0}s", seconds);
	}
	
	public static int TimePlayed => MonoBehaviourSingleton<UserDataManager>.Instance.GetStatistic("TimePlayed");

	#endregion

	#region DeltaTime

	public static float DeltaTime => Time.deltaTime;

	#endregion
}
