/*
 * Parses a colon-separated condition into an attribute, a comparison and a target value, then
 * tests progress numbers against it. The target is fixed or rolled once from a min-max range, then
 * adjusted from the live managers for weight-loss and XP rules.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rule
{
	/// <summary>
	/// Parsed by numeric position, so reordering members changes what stored rules mean; e.g. 6 is
	/// coins.
	/// </summary>
	public enum EAttribute
	{
		treadmillLevel,
		jumpRopeLevel,
		dumbbellsLevel,
		boxingLevel,
		bedLevel,
		XPLevel,
		coins,
		weightLost,
		foodEaten,
		sleepTime,
		boxingPunches,
		boxingStreaks,
		incentiveGifts,
		runDistance,
		runDepleteStaminaWithouFailing,
		healthyEating,
		ropeSkipped,
		dumbbellReps,
		Invalid
	}

	private static Dictionary<string, EAttribute> attributesByName = new Dictionary<string, EAttribute>
 {
	  { "Sleep", EAttribute.bedLevel },
	  { "Boxing", EAttribute.boxingLevel },
	  { "Dumbbells", EAttribute.dumbbellsLevel },
	  { "Jump Rope", EAttribute.jumpRopeLevel },
	  { "Treadmill", EAttribute.treadmillLevel }
 };

	public enum Operation
	{
		less,
		lessEqual,
		equal,
		greaterEqual,
		greater
	}


	Operation operation;
	float minValue;
	float maxValue;
	/// <summary>
	/// Stays false when the token count is wrong, so Evaluate then returns false.
	/// </summary>
	bool valid;

	public Rule(string ruleEncoded)
	{
		// Accepts "attr:op:value" or "attr:op:min:max"; e.g. "6:3:100" means coins greaterEqual
		// 100.
		string[] tokens = ruleEncoded.Split(':');

		if (tokens.Length != 3 && tokens.Length != 4)
		{
			Debug.LogErrorFormat("[Rule] Error: bad encoding {0}", ruleEncoded);
			return;
		}

		Attribute = (EAttribute)(int.Parse(tokens[0]));
		operation = (Operation)(int.Parse(tokens[1]));

		if (tokens.Length == 4)
		{
			minValue = float.Parse(tokens[2]);
			maxValue = float.Parse(tokens[3]);
			Value = CalculateValue();
		}
		else
		{
			Value = float.Parse(tokens[2]);
		}

		if (Attribute == EAttribute.weightLost)
		{
			float currentWeight = MonoBehaviourSingleton<FitnessManager>.Instance.CurrentWeight * 2.20462f; // kg to lbs

			float boundariesMinWeight = MonoBehaviourSingleton<FitnessManager>.Instance.AbsoluteMinWeight * 2.20462f; // kg to lbs

			// Caps the target so the weight reached stays at or above the minimum; e.g. 80 kg and
			// 70 kg give 176.37 and 154.32 lbs, so a target of 30 drops to about 22.05.
			if (currentWeight - Value < boundariesMinWeight)
			{
				Value = (currentWeight - boundariesMinWeight);
			}
		}
		else if (Attribute == EAttribute.XPLevel)
		{
			// override random value
			Value = Value > MonoBehaviourSingleton<PlayerManager>.Instance.Level ? Value : MonoBehaviourSingleton<PlayerManager>.Instance.Level;
		}

		valid = true;
	}

	public EAttribute Attribute { get; private set; }
	public float Value { get; set; }

	public float CalculateValue()
	{
		// Truncates the roll, e.g. 7.6 becomes 7; on a three-token rule both bounds are zero,
		// giving 0.
		return (int)(minValue == maxValue ? minValue : Random.Range(minValue, maxValue));
	}

	public bool Evaluate(float inProgressValue)
	{
		if (!valid)
			return false;

		switch (operation)
		{
			case Operation.less:
				return inProgressValue < Value;
			case Operation.lessEqual:
				return inProgressValue <= Value;
			case Operation.equal:
				return inProgressValue == Value;
			case Operation.greaterEqual:
				return inProgressValue >= Value;
			case Operation.greater:
				return inProgressValue > Value;
			default:
				Debug.LogErrorFormat("[Rule] Error: operation {0} not found", operation);
				break;
		}

		return false;
	}

	public static Rule.EAttribute GetAttributeByName(string name)
	{
		if (attributesByName.ContainsKey(name))
		{
			return attributesByName[name];
		}

		return EAttribute.Invalid;
	}

	public static string GetNameByAttribute(EAttribute attr)
	{
		foreach (string name in attributesByName.Keys)
		{
			if (attributesByName[name] == attr)
			{
				return name;
			}
		}

		// Only the five level attributes in the table have names.
		return null;
	}
}
