using System;
using System.Globalization;
using HealthData;
using UnityEngine;
using Utils;

/// <summary>
/// Reads today's steps and workout minutes from the device's health data once the player has
/// authorized it, and applies the weight-loss bonus they earn, once a day.
/// </summary>
public class HealthDataManager : MonoBehaviourSingleton<HealthDataManager>, ManagerInterface
{
	private const string AuthorizedKey = "HealthDataAuthorized";
	private const string BonusDayKey = "HealthBonusDay";

	void Awake()
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize() { }

	public void PostInitialize() { }

	public bool Ready() { return true; }

	public bool IsHealthKitAvailable
	{
		get { return HealthStore.IsAvailable; }
	}

	/// <summary>
	/// Kept in the user data, so the settings' save keeps the connection.
	/// </summary>
	public bool IsAppAuthorized
	{
		get { return MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<bool>(AuthorizedKey, false); }
	}

	public int NumberOfSteps
	{
		get { return IsAppAuthorized ? HealthStore.StepsToday : 0; }
	}

	public int WorkoutMinutes
	{
		get { return IsAppAuthorized ? HealthStore.WorkoutMinutesToday : 0; }
	}

	public void Authenticate(Action<bool> callback = null)
	{
		HealthStore.RequestAuthorization(authorized =>
		{
			if (authorized)
			{
				MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(AuthorizedKey, true);
			}
			if (callback != null)
			{
				callback(authorized);
			}
		});
	}

	/// <summary>
	/// Takes the weight loss (kilograms) off the fat stat, at most once a day.
	/// </summary>
	public void ApplyHealthBonuses(float weightLoss)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		UserDataManager userData = MonoBehaviourSingleton<UserDataManager>.Instance;
		if (userData.GetUserData<string>(BonusDayKey, string.Empty) == today)
		{
			return;
		}
		userData.SetUserData(BonusDayKey, today);
		MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.FAT, -weightLoss / FitnessManager.FatKiloPerPoint);
		Debug.LogFormat("[HealthDataManager] Health bonus applied: {0} kg", weightLoss);
	}

	/// <summary>
	/// The time left until the next day's bonus.
	/// </summary>
	public string TimeStringForBonus()
	{
		return TimeUtils.FormatTime((float)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds);
	}
}
