/*
 * Tracks a player's progress toward a set of rules. The constructor parses an encoded rule string
 * into blocks of Rule objects and registers one float value for each attribute those rules test.
 * Game event handlers then add to or overwrite those values, and most return true only when the
 * attribute they update is tracked here. Evaluate checks the values against the rules: every block
 * needs at least one passing rule, so blocks are ANDed and the rules inside a block are ORed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseInProgress
{
	/// <summary>
	/// The outer list holds the ANDed blocks and each inner list the ORed alternatives, in the
	/// order they appear in the encoded string; Challenge.InProgress relies on that order for flat
	/// rule indexes.
	/// </summary>
	protected List<List<Rule>> rulesBlocks = new List<List<Rule>>();
	/// <summary>
	/// Holds one entry per attribute named by any rule; handlers ignore attributes with no entry,
	/// so this key set decides which events count.
	/// </summary>
	protected Dictionary<Rule.EAttribute, float> values = new Dictionary<Rule.EAttribute, float>();
	
	public BaseInProgress(string rulesEncoded)
	{
		// Brackets are dropped, then '&' separates blocks and '|' separates rules within a block,
		// e.g. "[a]|[b]&[c]" gives blocks {a, b} and {c}.
		rulesEncoded = rulesEncoded.Replace("[", string.Empty);
		rulesEncoded = rulesEncoded.Replace("]", string.Empty);

		string[] rulesBlocksEncoded = rulesEncoded.Split('&');

		if (rulesBlocksEncoded.Length > 0)
		{
			foreach (string ruleBlockEncoded in rulesBlocksEncoded)
			{
				List<Rule> block = new List<Rule>();

				string[] rulesEncodedArray = ruleBlockEncoded.Split('|');

				foreach (string ruleEncoded in rulesEncodedArray)
				{
					Rule newRule = new Rule(ruleEncoded);
					block.Add(newRule);


					// Each attribute is registered only once, even if several rules share it.
					AddAttribute(newRule);
				}

				rulesBlocks.Add(block);
			}
		}
		else
		{
			List<Rule> block = new List<Rule>();
			block.Add(new Rule(rulesEncoded));

			rulesBlocks.Add(block);
		}
	}

	public bool OnResourceEvent(GameEvents.ResourcesEvent ev)
	{
		switch (ev.ResourceType)
		{
            case Resource.ResourceType.COINS:
                // Only positive coin gains that were not purchases count.
                if (ev.Amount > 0 && !ev.Bought)
                    return IncValue(Rule.EAttribute.coins, ev.Amount);
                break;
			case Resource.ResourceType.LEVEL:
				// The level is stored as the absolute current value, truncated to an int, not
				// accumulated.
				return SetValue(Rule.EAttribute.XPLevel, (int)ev.CurrentValue);
		}

		return false;
	}

	public bool OnActivityLevelEvent(GameEvents.ActivityLevel ev)
	{
		// The event carries the activity's catalog id; the rules know it by its catalog RuleName.
		ActivityDataModel activity = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity(ev.ItemId);
		// Falls back to the raw item id when no activity is found for it.
		return SetValue(Rule.GetAttributeByName(activity == null ? ev.ItemId : activity.GetProperty<string>("RuleName")), ev.Level);
	}

	public bool OnWeightUpdateEvent(GameEvents.WeightUpdateEvent ev)
	{
		if (values.ContainsKey(Rule.EAttribute.weightLost))
		{
			float weightLosed = values[Rule.EAttribute.weightLost];
			weightLosed += ev.LbsLost;

			// Losses accumulate, but a running total that would go negative is clamped to 0, e.g.
			// 2 followed by -5 leaves 0.
			if (weightLosed > 0)
				return SetValue(Rule.EAttribute.weightLost, weightLosed);
			else
				return SetValue(Rule.EAttribute.weightLost, 0);
		}

		return false;
	}

	public bool OnFoodEatenEvent(GameEvents.FoodEaten ev)
	{
		if (values.ContainsKey(Rule.EAttribute.healthyEating))
		{
			foreach (GameObject foodItem in ev.FoodItems)
			{
				FoodItemDataModel data =
					MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetailsByPrefab(foodItem.name);

				if (data == null)
					continue;

				// Any fast-food item resets the healthy-eating timer that OnUpdateEvent advances;
				// this reset does not affect the return value.
				if (data.EFoodType == FoodItemDataModel.EnumFoodType.FAST)
				{
					values[Rule.EAttribute.healthyEating] = 0;
					break;
				}
			}
		}

		int foodQuantity = 0;

		// count food items eaten
		foreach (GameObject foodItem in ev.FoodItems)
		{
			FoodItemDataModel data =
				MonoBehaviourSingleton<FoodItemsManager>.Instance.GetFoodDetailsByPrefab(foodItem.name);

			// Only items with known food data count toward foodEaten.
			if (data != null)
				++foodQuantity;
		}

		return IncValue(Rule.EAttribute.foodEaten, foodQuantity);
	}

    public bool OnSleepTimeUpdateEvent(GameEvents.SleepTimeUpdate ev)
    {
        // DeltaTime is divided by 3600, so 5400 adds 1.5.
        return IncValue(Rule.EAttribute.sleepTime, ev.DeltaTime / 3600f);
    }

	public bool OnRopesSkippedUpdateEvent(GameEvents.RopeSkipped ev)
	{
		return IncValue(Rule.EAttribute.ropeSkipped, ev.Quantity);
	}

	public bool OnDumbbellsRepMadeUpdateEvent(GameEvents.DumbbelsRepMade ev)
	{
		return IncValue(Rule.EAttribute.dumbbellReps, ev.Quantity);
	}

	public bool OnBoxingPunchUpdateEvent (GameEvents.BoxingPunchUpdate ev)
	{
		return IncValue(Rule.EAttribute.boxingPunches, ev.Quantity);
	}

	public bool OnBoxingStreakUpdateEvent (GameEvents.BoxingStreakUpdate ev)
	{
		return IncValue(Rule.EAttribute.boxingStreaks, ev.Quantity);
	}

	public bool OnIncentiveGiftUpdateEvent (GameEvents.IncentiveGiftUpdate ev)
	{
		return IncValue(Rule.EAttribute.incentiveGifts, ev.Quantity);
	}

	public bool OnDistanceWalkedEvent (GameEvents.DistanceWalked ev)
	{
		return IncValue(Rule.EAttribute.runDistance, ev.Quantity);
	}
	
	public bool OnRunDepleteStaminaWithoutFailingEvent (GameEvents.RunDepleteStaminaWithoutFailing ev)
	{
		return IncValue(Rule.EAttribute.runDepleteStaminaWithouFailing, ev.stamina);
	}
	
	public bool OnUpdateEvent(float deltaTime)
	{
		if (values.ContainsKey(Rule.EAttribute.healthyEating))
		{
			// Grows by deltaTime/3600 on each update and is zeroed by fast food in
			// OnFoodEatenEvent, so it measures time since the last fast-food meal on the same
			// scale as sleepTime.
			IncValue(Rule.EAttribute.healthyEating, deltaTime / 3600f);
			return true;
		}

		return false;
	}

	public int NumRulesBlocks
	{
		get { return rulesBlocks.Count; }
	}

	public List<Rule> GetRulesByIdx(int idx)
	{
		return rulesBlocks[idx];
	}
	
	public Dictionary<Rule.EAttribute, float> AttributeValues
	{
		// Returns the live dictionary, so changes made by a caller affect later Evaluate results.
		get { return values; }
	}
		
	public virtual bool Evaluate()
	{
		foreach (List<Rule> block in rulesBlocks)
		{
			bool blockCompleted = false;

			foreach (Rule rule in block)
			{
				// A rule whose attribute has no entry is logged and treated as failing.
				if (!values.ContainsKey(rule.Attribute))
					Debug.Log("Error: rule cant find inprogress attribute");
				else if(rule.Evaluate(values[rule.Attribute]))
				{
					blockCompleted = true;
					break;
				}
			}

			// A block with no passing rule makes the whole evaluation fail at once.
			if (!blockCompleted)
				return false;
		}

		return true;
	}

	private void AddAttribute(Rule rule)
	{
		if (values.ContainsKey(rule.Attribute))
			return;
		
		if (rule.Attribute == Rule.EAttribute.XPLevel)
			values.Add(rule.Attribute, MonoBehaviourSingleton<PlayerManager>.Instance.Level);
		else
			values.Add(rule.Attribute, 0);
	}

	private bool SetValue(Rule.EAttribute attr, float val)
	{
		if (values.ContainsKey(attr))
		{
			values[attr] = val;
			return true;
		}
		
		return false;
	}

	private bool IncValue(Rule.EAttribute attr, float val)
	{
		if (values.ContainsKey(attr))
		{
			values[attr] += val;
			return true;
		}
		
		return false;
	}
}
