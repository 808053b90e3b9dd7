using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Utils;

/// <summary>
/// One of the pet's stats, made by StatsManager from its StatDataModel. Its formulas may name the stats
/// (their current values) and, in RestoreFormula, "time", the seconds spent away. RateFormula is the
/// change per second while playing, RestoreFormula the change over the time away.
/// </summary>
public class BaseStat
{
	/// <summary>
	/// A change to a stat's property: "Max" adds its value to Max; "Gain" and "Loss" multiply the
	/// stat's rises and falls (0 blocks them, 2 doubles them).
	/// </summary>
	public class Modifier
	{
		public string id;
		public string property;
		public float value;
	}

	private static readonly Regex Names = new Regex("[A-Za-z_][A-Za-z_0-9]*");

	private readonly StatDataModel _data;
	private readonly List<Modifier> _modifiers = new List<Modifier>();
	private readonly Resource.ResourceType _resourceType;
	private int _lastRaisedValue;
	private bool _formulaErrorLogged;

	public BaseStat(StatDataModel data)
	{
		_data = data;
		_resourceType = _data.Name.ToEnum<Resource.ResourceType>();
	}

	public string Name
	{
		get { return _data.Name; }
	}

	public StatDataModel.EnumStatsType StatType
	{
		get { return _data.EStatsType; }
	}

	public bool Initialized { get; private set; }

	/// <summary>The raw value; changes that the game makes go through Consume.</summary>
	public float Value { get; set; }

	public float Min
	{
		get { return _data.Min; }
	}

	public float Max
	{
		get
		{
			float max = _data.Max;
			foreach (Modifier modifier in _modifiers)
			{
				if (modifier.property == "Max")
				{
					max += modifier.value;
				}
			}
			return max;
		}
	}

	private string SaveKey
	{
		get { return "Stat_" + Name; }
	}

	/// <summary>The saved value, or the data's initial one on a new game.</summary>
	public virtual void Initialize()
	{
		Value = MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData(SaveKey, (float)_data.InitialValue);
		_lastRaisedValue = (int)Value;
		Initialized = true;
	}

	public virtual void Update()
	{
		if (!string.IsNullOrEmpty(_data.RateFormula))
		{
			Change(Evaluate(_data.RateFormula, 0f) * Time.deltaTime, false);
		}
	}

	public virtual void Save()
	{
		MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(SaveKey, Value);
	}

	/// <summary>Applies the time away (since the app was suspended or quit) through RestoreFormula.</summary>
	public virtual void Restore()
	{
		float seconds = (float)Timers.ElapsedSuspendTime;
		if (seconds > 0f && !string.IsNullOrEmpty(_data.RestoreFormula))
		{
			Change(Evaluate(_data.RestoreFormula, seconds), false);
			Debug.LogFormat("[BaseStat] {0} restored after {1:0}s away: {2}", Name, seconds, Value);
		}
	}

	/// <summary>Adds amount × multiplier (a negative amount takes away), within Min and Max.</summary>
	public void Consume(float amount, float multiplier = 1f)
	{
		Change(amount * multiplier, true);
	}

	public void AddModifier(Modifier modifier)
	{
		RemoveModifier(modifier.id);
		_modifiers.Add(modifier);
	}

	public void RemoveModifier(string id)
	{
		_modifiers.RemoveAll(m => m.id == id);
	}

	private void Change(float delta, bool byGame)
	{
		foreach (Modifier modifier in _modifiers)
		{
			if ((modifier.property == "Gain" && delta > 0f) || (modifier.property == "Loss" && delta < 0f))
			{
				delta *= modifier.value;
			}
		}
		float old = Value;
		bool fitness = StatType == StatDataModel.EnumStatsType.FAT || StatType == StatDataModel.EnumStatsType.THIN || StatType == StatDataModel.EnumStatsType.MUSCLE;
		string oldWeight = fitness ? ShownWeight() : null;
		Value = Mathf.Clamp(Value + delta, Min, Max);
		// A tick is told only when what is shown changes: the whole value, or for fat, thin and muscle the
		// weight to one decimal; a change the game makes always is.
		if (Value == old || (!byGame && (fitness ? ShownWeight() == oldWeight : (int)Value == _lastRaisedValue)))
		{
			return;
		}
		_lastRaisedValue = (int)Value;
		EventManager events = MonoBehaviourSingleton<GameEngine>.Instance.EventManager;
		if (_resourceType != Resource.ResourceType.NONE)
		{
			events.Raise(new GameEvents.ResourcesEvent {
				ResourceType = _resourceType,
				CurrentValue = (uint)Mathf.Max(0f, Value),
				Amount = Value - old,
				HasAnimation = byGame,
				Source = Name
			});
		}
		if (fitness)
		{
			events.Raise(new GameEvents.FitnessStatChanged { Name = Name, Type = StatType });
		}
	}

	// The weight as the stat bars show it.
	private static string ShownWeight()
	{
		return MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight.ToString("0.0");
	}

	/// <summary>
	/// The formula's value with each stat name replaced by that stat's value and "time" by the seconds
	/// given. A formula that does not evaluate is reported once and changes nothing.
	/// </summary>
	private float Evaluate(string formula, float seconds)
	{
		try
		{
			string expression = Names.Replace(formula, name => {
				if (name.Value == "time")
				{
					return seconds.ToString("R", CultureInfo.InvariantCulture);
				}
				BaseStat stat = name.Value.ToLowerInvariant() == Name.ToLowerInvariant() ? this : MonoBehaviourSingleton<StatsManager>.Instance.GetStat(name.Value);
				return stat == null ? name.Value : "(" + stat.Value.ToString("R", CultureInfo.InvariantCulture) + ")";
			});
			return (float)StringToFormula.Eval(expression);
		}
		catch (Exception e) when (e is FormatException || e is ArithmeticException)
		{
			if (!_formulaErrorLogged)
			{
				_formulaErrorLogged = true;
				Debug.LogErrorFormat("[BaseStat] {0}: formula \"{1}\" fails: {2}", Name, formula, e.Message);
			}
			return 0f;
		}
	}
}
