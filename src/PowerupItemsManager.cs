using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalog's powerups, and the timed effects running: no weight gain and double weight loss. Times are
/// in seconds: a remaining time of 0 is no effect, -1 an effect for ever. While an effect runs its modifiers
/// are on the stats; its end time is kept with the player's data when the game is left.
/// </summary>
public class PowerupItemsManager : DataManagerSingleton<PowerupItemsManager, PowerupDataModel>, ManagerInterface
{
	private static readonly Dictionary<string, List<BaseStat.Modifier>> NoWeightGainModifiers = new Dictionary<string, List<BaseStat.Modifier>> {
		{ "fat", new List<BaseStat.Modifier> { new BaseStat.Modifier { id = "NoWeightGain", property = "Gain", value = 0f } } },
		{ "food", new List<BaseStat.Modifier> { new BaseStat.Modifier { id = "NoWeightGain", property = "Loss", value = 0f } } }
	};
	private static readonly Dictionary<string, List<BaseStat.Modifier>> DoubleWeightLossModifiers = new Dictionary<string, List<BaseStat.Modifier>> {
		{ "fat", new List<BaseStat.Modifier> { new BaseStat.Modifier { id = "DoubleWeightLoss", property = "Loss", value = 2f } } }
	};

	private float _remainingNoWeightGain = 0f;
	private float _remainingDoubleWeightLoss = 0f;

	public long TimeNoWeightGain { get; private set; }
	public long TimeDoubleWeightLoss { get; private set; }

	public long RemainingTimeNoWeightGain { get { return Remaining(_remainingNoWeightGain); } }
	public long RemainingTimeDoubleWeightLoss { get { return Remaining(_remainingDoubleWeightLoss); } }

	/// <summary>
	/// While no weight gain runs the pet needs no food (the effects HUD calls it infinite food).
	/// </summary>
	public bool HasInfiniteFood { get { return RemainingTimeNoWeightGain != 0; } }

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	/// <summary>
	/// After the stats' Initialize, before their time away is applied: the effects running when the game was
	/// left go on.
	/// </summary>
	public void Initialize()
	{
		foreach (PowerupDataModel.EnumPowerupType type in new[] { PowerupDataModel.EnumPowerupType.NoWeightGain, PowerupDataModel.EnumPowerupType.DoubleWeightLoss })
		{
			double end = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData("PowerupEnd_" + type, 0.0);
			double remaining = end - Now;
			if (end == -1.0 || remaining >= 1.0)
			{
				StartEffect(type, end == -1.0 ? -1 : (int)Math.Round(remaining));
			}
		}
	}

	public void PostInitialize()
	{
	}

	public bool Ready()
	{
		return itemList.Count > 0;
	}

	public List<PowerupDataModel> GetPowerupsByType(PowerupDataModel.EnumPowerupType type)
	{
		return itemList.FindAll(p => p.EPowerupType == type);
	}

	public PowerupDataModel GetPowerupDetails(string itemId)
	{
		return itemList.Find(p => p.ItemId == itemId);
	}

	/// <summary>
	/// A powerup of the type named (any case): one the player owns if there is one.
	/// </summary>
	public PowerupDataModel GetPowerupByType(string type)
	{
		PowerupDataModel.EnumPowerupType powerupType = (PowerupDataModel.EnumPowerupType)Enum.Parse(typeof(PowerupDataModel.EnumPowerupType), type, true);
		return MonoBehaviourSingleton<InventoryManager>.Instance.GetPowerupItem(powerupType) ?? itemList.Find(p => p.EPowerupType == powerupType);
	}

	/// <summary>
	/// Starts (or starts again) a timed effect for the given seconds, -1 for ever.
	/// </summary>
	public void StartEffect(PowerupDataModel.EnumPowerupType type, int seconds)
	{
		if (type == PowerupDataModel.EnumPowerupType.NoWeightGain)
		{
			TimeNoWeightGain = seconds;
			_remainingNoWeightGain = seconds;
			MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(NoWeightGainModifiers);
		}
		else if (type == PowerupDataModel.EnumPowerupType.DoubleWeightLoss)
		{
			TimeDoubleWeightLoss = seconds;
			_remainingDoubleWeightLoss = seconds;
			MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(DoubleWeightLossModifiers);
		}
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.PowerupTemporaryConsumed());
	}

	private void Update()
	{
		_remainingNoWeightGain = CountDown(_remainingNoWeightGain, NoWeightGainModifiers);
		_remainingDoubleWeightLoss = CountDown(_remainingDoubleWeightLoss, DoubleWeightLossModifiers);
	}

	/// <summary>Counts an effect down; at its end its modifiers come off the stats.</summary>
	private static float CountDown(float remaining, Dictionary<string, List<BaseStat.Modifier>> modifiers)
	{
		if (remaining > 0f && remaining <= Time.deltaTime)
		{
			MonoBehaviourSingleton<StatsManager>.Instance.RemoveModifiers(modifiers);
		}
		return remaining > 0f ? Mathf.Max(0f, remaining - Time.deltaTime) : remaining;
	}

	public override void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			SaveEndTimes();
		}
	}

	public override void OnApplicationQuit()
	{
		SaveEndTimes();
	}

	/// <summary>Each effect's end time in seconds since 1970 (-1 for ever, 0 none), saved with the player's data.</summary>
	private void SaveEndTimes()
	{
		UserDataManager saved = MonoBehaviourSingleton<UserDataManager>.Instance;
		saved.SetUserData("PowerupEnd_" + PowerupDataModel.EnumPowerupType.NoWeightGain, EndTime(_remainingNoWeightGain));
		saved.SetUserData("PowerupEnd_" + PowerupDataModel.EnumPowerupType.DoubleWeightLoss, EndTime(_remainingDoubleWeightLoss));
		saved.Save();
	}

	private static double EndTime(float remaining)
	{
		return remaining <= 0f ? remaining : Now + remaining;
	}

	private static double Now
	{
		get { return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds; }
	}

	private static long Remaining(float remaining)
	{
		return remaining < 0f ? -1 : (long)Math.Ceiling(remaining);
	}
}
