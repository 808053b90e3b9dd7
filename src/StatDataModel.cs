/*
 * Wraps one stat's configuration record: its name, range, formulas, starting value and the name of
 * the class that implements it. Every field is read through the base model's GetProperty, with a
 * typed fallback. StatsManager uses StatClassType to build the live stat object for each record.
 */
using System;
using PlayFab;
using PlayFab.Json;
using Utils;
using Debug = UnityEngine.Debug;

public class StatDataModel : BaseDataModel
{
	public enum EnumStatsType
	{
		NONE,
		[FieldAlias("xp")]
		XP,
		[FieldAlias("thin")]
		THIN,
		[FieldAlias("muscle")]
		MUSCLE,
		[FieldAlias("fat")]
		FAT,
		[FieldAlias("food")]
		FOOD,
		[FieldAlias("stamina")]
		STAMINA,
		[FieldAlias("mood")]
		MOOD
	}

	private EnumStatsType _eStatsType = EnumStatsType.NONE;

	public StatDataModel() : base() { }

	public string Name {
		get { return (GetProperty(string.Empty, "Name")); }
		private set { SetProperty(value); }
	}

	public int Min {
		get { return (GetProperty(0, "Min")); }
		private set { SetProperty(value); }
	}

	public int Max {
		get { return (GetProperty(0, "Max")); }
		private set { SetProperty(value); }
	}

	public string RestoreFormula {
		get { return (GetProperty(string.Empty, "RestoreFormula")); }
		private set { SetProperty(value); }
	}

	public string RateFormula {
		get { return (GetProperty(string.Empty, "RateFormula")); }
		private set { SetProperty(value); }
	}

	public int InitialValue {
		get { return (GetProperty(0, "InitialValue")); }
		private set { SetProperty(value); }
	}

	public string StatType {
		get { return (GetProperty(string.Empty, "StatType")); }
		set { SetProperty(value); }
	}

	public Type StatClassType {
		// Resolved with Type.GetType, so StatType must name a type that can be found that way. An
		// unknown name yields null.
		get { return Type.GetType(StatType); }
	}

	public EnumStatsType EStatsType {
		// Converts Name to the enum once and caches it. A name that converts to NONE is never
		// cached, so it is converted again on every read.
		get {
			if (_eStatsType == StatDataModel.EnumStatsType.NONE)
				_eStatsType = Name.ToEnum<StatDataModel.EnumStatsType>();
			return _eStatsType;
		}
	}

	public override string ToString()
	{
		return string.Format("Stat {0}:({1}, {2})", Name, Min, Max);
	}
}
