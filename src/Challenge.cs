/*
 * Builds challenges on top of BaseInProgress from a ChallengeDataModel template, adding an id, a
 * reward, a completion flag and text and progress views. A new InProgress rolls its reward from
 * the template's range. The restoring constructor instead takes the reward, the completion flag,
 * the rule values and the attribute values from a SavedInfo, which holds those same fields as
 * plain data.
 */
using System.Collections.Generic;
using UnityEngine;

public class Challenge
{
	public Challenge() {}

	#region SavedInfo Class
	
	public class SavedInfo
	{
		public SavedInfo(string id, int reward, bool completed)
		{
			Id = id;
			Reward = reward;
			Completed = completed;
		}

		public string Id { get; set; }
		public int Reward { get; set; }
		public bool Completed { get; set; }
		/// <summary>
		/// Holds rule values in flattened block order, which is the order the restoring InProgress
		/// constructor reads them.
		/// </summary>
		public List<float> RulesValues { get; set; }
		public Dictionary<Rule.EAttribute, float> AttributesValues { get; set; }
	}
	#endregion

	#region InProgress Class
	
	public class InProgress : BaseInProgress
	{
		public InProgress(ChallengeDataModel template) : base(template.Rules)
		{
			Id = template.Id;
			// The int overload of Random.Range excludes its max, so the +1 makes RewardMax
			// reachable.
			Reward = Random.Range(template.RewardMin, template.RewardMax + 1);
			Completed = false;
			Template = template;
		}

		public InProgress(ChallengeDataModel template, Challenge.SavedInfo savedInfo) : base(template.Rules)
		{
			Id = template.Id;
			Reward = savedInfo.Reward;
			Completed = savedInfo.Completed;
			Template = template;

			// Rules are visited block by block, so RulesValues must list one value per rule in
			// that order and have at least that many entries.
			int idx = 0;
			for (int i = 0; i < NumRulesBlocks; ++i)
			{
				List<Rule> rules = GetRulesByIdx(i);

				foreach (Rule rule in rules)
				{
					rule.Value = savedInfo.RulesValues[idx++];
				}
			}

			// Saved attribute values overwrite the parsed defaults, including the player-level
			// seed for XPLevel.
			foreach (Rule.EAttribute attribute in savedInfo.AttributesValues.Keys)
			{
				values[attribute] = savedInfo.AttributesValues[attribute];
			}
		}

		public string Id { get; private set; }
		public int Reward { get; private set; }
		public bool Completed { get; set; }
		public ChallengeDataModel Template { get; private set; }

		public string Description
		{
			get 
			{
				int idx = 0;
				string toReplace = "{0}";
				// Placeholders {0}, {1} and so on are replaced in sequence with rule values by
				// flat index; the loop stops at the first missing number, so "{0} {2}" leaves {2}
				// untouched.
				string description = MonoBehaviourSingleton<UI.LocalizationManager>.Instance.GetLocalizedEntry("$" + Template.Description);

				int rIdx = description.IndexOf(toReplace);

				while (rIdx != -1)
				{
					Rule rule = GetRuleByIdx(idx);
					description = description.Replace(toReplace, rule.Value.ToString());
					++idx;
					toReplace = "{" + idx + "}";
					rIdx = description.IndexOf(toReplace);
				}

				return description;
			}
		}

		public float CurrentValue
		{
			get 
			{
				// Progress is reported only for the first rule of the first non-empty block, and
				// is 0 when there is no such rule or its attribute is untracked.
				Rule rule = GetRuleByIdx(0);

				if (rule != null)
				{
					Rule.EAttribute attr = rule.Attribute;

                    if (values.ContainsKey(attr))
                    {
                        float dv = 1;
                        switch (attr)
                        {
                            case Rule.EAttribute.sleepTime:
                                break;
                            case Rule.EAttribute.healthyEating:
                                break;
                        }

                        return values[attr] / dv;
                    }
				}

				return 0;
			}
		}

		public float TargetValue
		{
			get 
			{
				Rule rule = GetRuleByIdx(0);

				if (rule != null)
				{
					return rule.Value;
                }

                return 0;
            }

        }

		private Rule GetRuleByIdx(int idx)
		{
			// Maps a flat index onto the blocks, e.g. index 3 with block sizes 2 and 2 skips the
			// first block and returns the second rule of the second block.
			for (int i = 0; i < rulesBlocks.Count; ++i)
			{
				if (idx < rulesBlocks[i].Count)
					return rulesBlocks[i][idx];
				else
					idx -= rulesBlocks[i].Count;
			}

			return null;
		}
	}
	#endregion
}
