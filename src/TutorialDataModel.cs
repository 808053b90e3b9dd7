/*
 * Wraps a tutorial record read from JSON through the base model, either a whole tutorial or one of
 * its steps. Steps, offset lists and stats are parsed on first read and cached in private fields.
 * Steps are child models of this same class, sorted by TutorialId. Offset lists become screen
 * vectors, and ApplyStats evaluates the record's stat formulas to grant coins or change
 * StatsManager stats.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.Json;
using Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class TutorialDataModel : BaseDataModel
{
	public enum EnumTutorialType
	{
		NONE,
		[FieldAlias("firstSession")]
		FirstSession,
		[FieldAlias("activity")]
		Activity,
		[FieldAlias("shop")]
		Shop,
		[FieldAlias("tutorialStep")]
		TutorialStep,
		
	};
	
	private List<TutorialDataModel> _steps;
	private List<string> _arrowOffset;
	private List<string> _textOffset;
	private List<string> stats;
	
	private EnumTutorialType _eTutorialType = EnumTutorialType.NONE;

	public bool IsTutorialStepsCompleted = false;

	public TutorialDataModel() : base() { }

	public TutorialDataModel(string data) : base(data) { }

	public TutorialDataModel(JsonObject data) : base(data) { }

	public List<TutorialDataModel> Steps
	{
		get
		{
			// Built once, and later reads return the same list. It stays empty if the Steps array
			// was missing.
			if (_steps == null)
			{
				_steps = new List<TutorialDataModel>();
				JsonArray jsonArray = GetProperty<JsonArray>("Steps");
				if (jsonArray != null)
				{
					foreach (JsonObject prop in jsonArray)
					{
						TutorialDataModel data = new TutorialDataModel(prop);
						_steps.Add(data);
					}
				}

				// Sorted by ascending TutorialId. List.Sort is not stable, so steps that share an
				// id may come out in any order.
				_steps.Sort(delegate(TutorialDataModel t1, TutorialDataModel t2)
					{ return t1.TutorialId.CompareTo(t2.TutorialId); });
			}

			return _steps;
		}
	}

	public int TutorialId
	{
		get { return GetProperty(0, "TutorialId"); }
		private set { SetProperty(value); }
	}

	public string PrefabType
	{
		get { return (GetProperty(string.Empty, "PrefabType")); }
		private set { SetProperty(value); }
	}

	public string TutorialType
	{
		get { return GetProperty(string.Empty, "TutorialType"); }
		private set { SetProperty(value); }
	}

	public string WidgetObject
	{
		get { return (GetProperty(string.Empty, "WidgetObject")); }
		private set { SetProperty(value); }
	}

	public string ButtonType
	{
		get { return (GetProperty(string.Empty, "ButtonType")); }
		private set { SetProperty(value); }
	}

	public string EndEventCondition
	{
		get { return (GetProperty(string.Empty, "EndEventCondition")); }
		private set { SetProperty(value); }
	}

	public string Text
	{
		get { return (GetProperty(string.Empty, "Text")); }
		private set { SetProperty(value); }
	}

	public bool HasArrow
	{
		get { return (GetProperty(false, "HasArrow")); }
		private set { SetProperty(value); }
	}

	public bool HideBackgroundFade
	{
		get { return (GetProperty(false, "HideBackgroundFade")); }
		private set { SetProperty(value); }
	}

	public float ArrowRotation
	{
		get { return (GetProperty(0.0f, "ArrowRotation")); }
		private set { SetProperty(value); }
	}

	public List<string> ArrowOffset
	{
		get
		{
			if (_arrowOffset == null)
			{
				_arrowOffset = new List<string>();
				JsonArray jsonArray = GetProperty<JsonArray>("ArrowOffset");
				if (jsonArray != null)
				{
					// Each element is cast to string, so the array must hold strings.
					foreach (string offset in jsonArray)
					{
						_arrowOffset.Add(offset);
					}
				}
			}

			return (_arrowOffset);
		}
	}

	public List<string> TextOffset
	{
		get
		{
			if (_textOffset == null)
			{
				_textOffset = new List<string>();
				JsonArray jsonArray = GetProperty<JsonArray>("TextOffset");
				if (jsonArray != null)
				{
					foreach (string offset in jsonArray)
					{
						_textOffset.Add(offset);
					}
				}
			}

			return (_textOffset);
		}
	}

	public Vector2 ArrowOffsetPosition
	{
		get
		{
			// Uses elements 1 and 3 as x and y, so a list like [a, 12, b, -5] gives (12, -5). A
			// non-empty list needs at least four entries; an empty one gives the zero vector.
			if (ArrowOffset != null && ArrowOffset.Count > 0)
			{
				float x = System.Convert.ToSingle(ArrowOffset[1].ToString());
				float y = System.Convert.ToSingle(ArrowOffset[3].ToString());
				 
				return new Vector2(x, y);
			}
			
			return Vector2.zero;
		}
	}

	public Vector2 TextOffsetPosition
	{
		get
		{
			if (TextOffset != null && TextOffset.Count > 0)
			{
				float x = System.Convert.ToSingle(TextOffset[1].ToString());
				float y = System.Convert.ToSingle(TextOffset[3].ToString());
				 
				return new Vector2(x, y);
			}
			
			return Vector2.zero;
		}
	}

	public int TooltipYPosition
	{
		// Defaults to 1 when the record omits it, unlike TapContinueYPosition, which defaults to
		// 0.
		get { return (GetProperty(1, "TooltipYPosition")); }
		private set { SetProperty(value); }
	}

	public int TapContinueYPosition
	{
		get { return (GetProperty(0, "TapContinueYPosition")); }
		private set { SetProperty(value); }
	}

	public float StartDelay
	{
		// A record with no StartDelay gets 1.
		get { return GetProperty(1f, "StartDelay"); }
		private set { SetProperty(value); }
	}
	
	public bool NormalCamera
	{
		get { return GetProperty(false, "NormalCamera"); }
		private set { SetProperty(value); }
	}
	
	public List<string> Stats
	{
		get
		{
			if (stats == null)
				stats = GetList<string>("Stats");
			return (stats);
		}
	}

	public EnumTutorialType ETutorialType
	{
		get
		{
			// Cached after the first conversion, but a type that converts to NONE is converted
			// again on each read.
			if (_eTutorialType == EnumTutorialType.NONE)
				_eTutorialType = TutorialType.ToEnum<EnumTutorialType>();
			return _eTutorialType;
		}
	}
	
	public bool IsStep 
	{
		get
		{
			return ETutorialType == EnumTutorialType.TutorialStep;
		}
	}
	
	/// <summary>
	/// Stats holds alternating names and formulas, e.g. [coins, 10, food, 5]. If the formulas
	/// evaluate to 10 and 5, this grants 10 coins and calls Consume(5, multiplier) on the food
	/// stat. The list needs an even count, and each name other than coins must match an initialized
	/// stat.
	/// </summary>
	public void ApplyStats(float multiplier = 1)
	{
		for(int i=0; i<Stats.Count; i+=2){
			string stat = Stats[i].ToString();
			string formula = Stats[i+1].ToString();
			float value = (float) StringToFormula.Eval(formula);
			
			// Coins go to the player as a reward truncated to int and ignore the multiplier. Every
			// other name goes to StatsManager by case-insensitive lookup.
			if(stat.Equals("coins")){
				MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, (int) value);
			}
			else{
				BaseStat s = MonoBehaviourSingleton<StatsManager>.Instance.GetStat(stat);
				s.Consume(value, multiplier);
			}
		}
	}
}
