using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The catalog's powerups, and the timed effects running: no weight gain and double weight loss. Times are
/// in seconds: a remaining time of 0 is no effect, -1 an effect for ever.
/// </summary>
public class PowerupItemsManager : DataManagerSingleton<PowerupItemsManager, PowerupDataModel>, ManagerInterface
{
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
		}
		else if (type == PowerupDataModel.EnumPowerupType.DoubleWeightLoss)
		{
			TimeDoubleWeightLoss = seconds;
			_remainingDoubleWeightLoss = seconds;
		}
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.PowerupTemporaryConsumed());
	}

	private void Update()
	{
		_remainingNoWeightGain = CountDown(_remainingNoWeightGain);
		_remainingDoubleWeightLoss = CountDown(_remainingDoubleWeightLoss);
	}

	private static float CountDown(float remaining)
	{
		return remaining > 0f ? Mathf.Max(0f, remaining - Time.deltaTime) : remaining;
	}

	private static long Remaining(float remaining)
	{
		return remaining < 0f ? -1 : (long)Math.Ceiling(remaining);
	}
}
