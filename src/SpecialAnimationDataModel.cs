/*
 * Describes a special animation entry: its id, trigger type, inactivity window and animation
 * names, all read from stored properties. The type and the name list are parsed on first read and
 * cached. The real-time bounds turn negative limits into no limit. RandomAnimation picks one name
 * at random, avoiding pushups while the player has fat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using PlayFab.Json;

public class SpecialAnimationDataModel : BaseDataModel
{
	/// <summary>
	/// Aliases map stored names to members; the values are explicit and not contiguous.
	/// </summary>
	public enum EnumAnimationString
	{
		NONE = 0,
		[FieldAlias("body_builder")] BODY_BUILDER = 7,
		[FieldAlias("pushups")] PUSHUPS = 10,
		[FieldAlias("stretch")] STRETCH = 11,
		[FieldAlias("funny_faces")] FUNNY_FACES = 12,
		[FieldAlias("hungry")] HUNGRY = 13,
		[FieldAlias("farting")] FARTING = 15,
		[FieldAlias("robot")] ROBOT_DANCING = 16,
		[FieldAlias("scratch_head")] SCRATCH_HEAD = 18,
		[FieldAlias("sit_tired")] SIT_TIRED = 21
	};

	public enum EnumAnimationType
	{
		NONE = 0,
		[FieldAlias("less_one_minute")] LESS_ONE_MINUTE,
		[FieldAlias("more_than_one_hour")] MORE_THAN_ONE_HOUR,
		[FieldAlias("more_than_one_day")] MORE_THAN_ONE_DAY,
		[FieldAlias("hunger")] HUNGER,
		[FieldAlias("activity_perfect")] ACTIVITY_PERFECT,
		[FieldAlias("press_stuff")] PRESS_STUFF,
	}

	private EnumAnimationType _eAnimationType = EnumAnimationType.NONE;
	private List<string> _animations;

	public EnumAnimationType EAnimationType 
	{ 
		get 
		{
            // NONE doubles as the not-yet-parsed marker, so a type string that parses to NONE is
            // parsed again on every read.
            if (_eAnimationType == EnumAnimationType.NONE)
                _eAnimationType = EnumUtils.ToEnum<EnumAnimationType>(this.AnimationType);

            return _eAnimationType;
        } 
	}

	public int AnimationId 
	{ 
		get { return GetProperty<int>(0, "AnimationId"); }
		private set { SetProperty<int>(value, "AnimationId"); } 
	}

	public string AnimationType 
	{ 
		// Reads as an empty string when the property is absent.
		get { return GetProperty<string>(string.Empty, "AnimationType"); }
		private set { SetProperty<string>(value, "AnimationType"); }
	}

	public long MinInactivityTime 
	{ 
		get { return GetProperty<long>(0, "MinInactivityTime"); }
		private set { SetProperty<long>(value, "MinInactivityTime"); }
	}

	public long MaxInactivityTime 
	{ 
		get { return GetProperty<long>(0, "MaxInactivityTime"); }
		private set { SetProperty<long>(value, "MaxInactivityTime"); }
	}

	public List<string> Animations 
	{ 
		get 
		{ 
			// Built once from the stored JSON array, casting each element to string, then cached.
			// Later changes to the stored property are not seen here.
			if (_animations == null)
			{
				_animations = new List<string>();
				JsonArray animationNames = GetProperty<JsonArray>("Animations");

				foreach (string value in animationNames)
				{
					_animations.Add(value);
				}
			}

			return _animations;
		} 
	}
	
	public long MinInactivityRealTime
	{
		get
		{
			// Any value at or below -1 means no limit. For example, -1 becomes long.MaxValue, so
			// no inactivity time exceeds it, while 0 stays 0.
			if (MinInactivityTime <= -1) return long.MaxValue;
			
			return MinInactivityTime;
		}
	}
	
	public long MaxInactivityRealTime
	{
		get
		{
			// Same mapping as the minimum: values at or below -1 become long.MaxValue.
			if (MaxInactivityTime <= -1) return long.MaxValue;
			
			return MaxInactivityTime;
		}
	}

	public string RandomAnimation 
	{ 
		get 
		{
            // With int arguments the upper bound is excluded, so the index runs from 0 to Count
            // minus 1.
            int index = UnityEngine.Random.Range(0, Animations.Count);

			// Pushups are rerolled while the player has fat, unless the list holds nothing else.
			while (Animations[index].Equals("pushups") && MonoBehaviourSingleton<Player>.Instance.Fat > 0
				&& Animations.Exists(a => !a.Equals("pushups")))
			{
                index = UnityEngine.Random.Range(0, Animations.Count);
            }

            return Animations[index];
        } 
	}
}
