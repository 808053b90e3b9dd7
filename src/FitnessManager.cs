/*
 * Derives the player's body weight from the fat, muscle and thin resources held by StatsManager,
 * using per-point kilogram rates from the UnitConversion settings, and shows it in kilograms or
 * pounds by the player's unit choice. PostInitialize fixes the starting, maximum and minimum
 * reference weights and stores the current weight. After that, each FitnessStatChanged event
 * raises a WeightUpdateEvent with the new display weight and the change since the previous event.
 */
using System;

using UnityEngine;

public class FitnessManager : MonoBehaviourSingleton<FitnessManager>, ManagerInterface {
	public float AbsoluteMaxWeight { get; private set; }
	public float AbsoluteMinWeight { get; private set; }
	public float StartingWeight { get; private set; }

	private float _lastWeight;

	/// <summary>
	/// The three rates are read from the settings on every access and are not cached, so each
	/// weight computation uses the current settings values.
	/// </summary>
	public static float FatKiloPerPoint {
		get {
            return SettingsGlobalsManager.Instance.GetSettings("UnitConversion").GetProperty<float>("FatKiloPerPoint");
		}
	}

	public static float ThinKiloPerPoint {
		get {
			return SettingsGlobalsManager.Instance.GetSettings("UnitConversion").GetProperty<float>("ThinKiloPerPoint");
		}
	}

	public static float MuscleKiloPerPoint {
		get {
			return SettingsGlobalsManager.Instance.GetSettings("UnitConversion").GetProperty<float>("MuscleKiloPerPoint");
		}
	}

	/// <summary>
	/// A 70 kg base, plus fat and muscle, minus thin. With fat at 100 and the other two at 0, this
	/// equals StartingWeight.
	/// </summary>
	public float CurrentWeight {
		get {
			float fat = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.FAT);
			float muscle = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.MUSCLE);
			float thin = StatsManager.Instance.GetCurrentResource(StatDataModel.EnumStatsType.THIN);

			// See the email of 20141216 with title "BodyBuilder Summary:"
			return 70f + (fat * FatKiloPerPoint + muscle * MuscleKiloPerPoint - thin * ThinKiloPerPoint);
		}
	}

	/// <summary>
	/// Uses the same conversion as UnitAdaptedWeight, so WeightLost compares two values in the same
	/// unit.
	/// </summary>
	public float UnitAdaptedStartingWeight {
		get {
			float tempWeight = StartingWeight;

			if(!PlayerManager.Instance.IsMetricSystem) {
				tempWeight *= 2.20462f;
			}

			return tempWeight;
		}
	}

	public float UnitAdaptedWeight {
		get {
			float tempWeight = CurrentWeight;

			// Convert weight to imperial system for display purposes only
			if(!PlayerManager.Instance.IsMetricSystem) {
				tempWeight *= 2.20462f;
			}

			return tempWeight;
		}
	}

	public float WeightPercent {
		get {
			float weight = UnitAdaptedWeight;
			// One minus the fractional part of the display weight: 72.3 gives 0.7, and a whole
			// 72.0 gives 1.0.
			float weightPercent = 1f - (weight - Mathf.FloorToInt(weight));

			return weightPercent;
		}
	}

	public float WeightLost {
		get {
			// Positive when the player is lighter than at the start, measured in the display unit.
			return UnitAdaptedStartingWeight - UnitAdaptedWeight;
		}
	}

	public void Awake () 
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize()
	{
		
	}

	public void PostInitialize()
	{
		// Compute the key weight values
		StartingWeight = 70f + 100f * FatKiloPerPoint;
		// Under the CurrentWeight formula, these bounds match fat 100 plus muscle 20, and thin 100
		// with no fat or muscle.
		AbsoluteMaxWeight = StartingWeight + 20f * MuscleKiloPerPoint;
		AbsoluteMinWeight = 70f - 100f * ThinKiloPerPoint;

		// Stored before the listener is added, so the first event's change is measured from this
		// weight.
		_lastWeight = CurrentWeight;
		GameEngine.Instance.EventManager.AddListener<GameEvents.FitnessStatChanged>(OnFitnessStatChanged);
	}

	// Fat, thin and muscle make the weight; the loss is told in pounds.
	private void OnFitnessStatChanged(GameEvents.FitnessStatChanged e)
	{
		float weight = CurrentWeight;
		// The kilogram difference is converted to pounds whatever the display unit: going from 80
		// to 79 kg gives a LbsLost of 2.20462.
		GameEngine.Instance.EventManager.Raise(new GameEvents.WeightUpdateEvent { Weight = UnitAdaptedWeight, LbsLost = (_lastWeight - weight) * 2.20462f, Delay = 0f });
		_lastWeight = weight;
	}

	public bool Ready()
	{
		return true;
	}
}
