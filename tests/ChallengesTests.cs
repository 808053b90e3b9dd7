/*
 * Checks how challenges parse and evaluate rule strings, and how events move and complete them.
 * Rules and BaseInProgress goals are first checked alone, with their event handlers called
 * directly. The challenges held by ChallengeManager are then moved by events raised on the
 * engine's event manager. The last tests claim a reward from the challenges popup and restart the
 * game to see which progress is kept. Each test boots and waits two seconds first, so the title
 * data and saved data are loaded before ChallengeManager.Instance.Challenges is read.
 */
using System.Collections.Generic;
using System.Linq;
using UI.Popups.Controllers;
using UnityEngine;
using Xunit;

/// <summary>
/// Challenges and achievements from the title data: rules, progress by the game's events, the claim from
/// the challenges popup, and what a restart keeps.
/// </summary>
public class ChallengesTests : GameTest
{
	/// <summary>
	/// First throws when no challenge has the id, so a missing challenge fails the test right here
	/// instead of later with a null; callers look the challenge up again after a restart.
	/// </summary>
	private static Challenge.InProgress Challenge(string id)
	{
		return ChallengeManager.Instance.Challenges.First(c => c.Id == id);
	}

	/// <summary>
	/// Raising through the engine's own event manager reaches every listener, ChallengeManager
	/// included, just as an event raised by game code would.
	/// </summary>
	private static void Raise<T>(T e)
	{
		GameEngine.Instance.EventManager.Raise(e);
	}

	[Fact]
	public void RulesEvaluateEachOperationRollRangesAndClampWeightAndLevel()
	{
		Boot();
		Wait(2f);

		// "attribute:operation:value", the attribute 16 being ropes skipped.
		Assert.True(new Rule("16:0:5").Evaluate(4) && !new Rule("16:0:5").Evaluate(5));
		// With the value 5, these lines pin down each operation: 0 passes 4 and fails 5 (less
		// than), 1 passes 5 and fails 6 (at most), 2 and 3 both pass 5 and fail 4 (at least), and
		// 4 passes 6 and fails 5 (more than).
		Assert.True(new Rule("16:1:5").Evaluate(5) && !new Rule("16:1:5").Evaluate(6));
		Assert.True(new Rule("16:2:5").Evaluate(5) && !new Rule("16:2:5").Evaluate(4));
		Assert.True(new Rule("16:3:5").Evaluate(5) && !new Rule("16:3:5").Evaluate(4));
		Assert.True(new Rule("16:4:5").Evaluate(6) && !new Rule("16:4:5").Evaluate(5));
		// A rule written without a value never passes, even against 100.
		Assert.False(new Rule("16:3").Evaluate(100));
		Assert.Equal(Rule.EAttribute.ropeSkipped, new Rule("16:3:5").Attribute);

		// "attribute:operation:min:max" rolls a whole target from min up to max, max left out.
		for (int i = 0; i < 20; i++)
		{
			// The roll is random, so it is repeated twenty times; "10:13" may give only 10, 11 or
			// 12, and each is whole.
			float value = new Rule("16:3:10:13").Value;
			Assert.True(value >= 10 && value <= 12 && value == (int)value, "rolled " + value);
		}
		// When min and max are equal, the roll gives that value.
		Assert.Equal(7f, new Rule("16:3:7:7").Value);

		// Pounds to lose stop at the lightest weight; a level goal is never below the player's level.
		float lbsAboveFloor = (FitnessManager.Instance.CurrentWeight - FitnessManager.Instance.AbsoluteMinWeight) * 2.20462f;
		// A target of 100000 is capped at the pounds above the floor: with a current weight of 80
		// kg and a lowest weight of 60 kg, it becomes 20 × 2.20462 = 44.09.
		Assert.Equal(lbsAboveFloor, new Rule("7:3:100000").Value, 3);
		Assert.Equal(5f, new Rule("7:3:5").Value);
		// A level goal of 0 is raised to the player's current level, while a goal three levels
		// above it is kept as written.
		Assert.Equal((float)PlayerManager.Instance.Level, new Rule("5:3:0").Value);
		Assert.Equal(PlayerManager.Instance.Level + 3f, new Rule("5:3:" + (PlayerManager.Instance.Level + 3)).Value);

		// AND of OR blocks: ropes or reps, and punches.
		var goal = new BaseInProgress("[16:3:10|17:3:5]&[10:3:2]");
		// The & splits the string into two blocks; the first block holds both |-joined rules.
		Assert.Equal(2, goal.NumRulesBlocks);
		Assert.Equal(2, goal.GetRulesByIdx(0).Count);
		// Five reps meet "17:3:5" and so the first block, but the punches block is still at 0 and
		// fails until two punches arrive.
		goal.OnDumbbellsRepMadeUpdateEvent(new GameEvents.DumbbelsRepMade { Quantity = 5 });
		Assert.False(goal.Evaluate());
		goal.OnBoxingPunchUpdateEvent(new GameEvents.BoxingPunchUpdate { Quantity = 2 });
		Assert.True(goal.Evaluate());
		// An event changes only the attributes its rules name.
		Assert.True(goal.OnRopesSkippedUpdateEvent(new GameEvents.RopeSkipped { Quantity = 1 }));
		Assert.False(goal.OnSleepTimeUpdateEvent(new GameEvents.SleepTimeUpdate { DeltaTime = 60 }));

		// Weight lost adds up and never drops below nothing; fast food resets the hours of healthy eating.
		var weight = new BaseInProgress("[7:3:4]&[15:3:2]");
		// Starting from 0, a loss of −3 leaves weightLost at 0, not −3; the later 4 then meets
		// "7:3:4".
		weight.OnWeightUpdateEvent(new GameEvents.WeightUpdateEvent { LbsLost = -3 });
		Assert.Equal(0f, weight.AttributeValues[Rule.EAttribute.weightLost]);
		weight.OnWeightUpdateEvent(new GameEvents.WeightUpdateEvent { LbsLost = 4 });
		// 3 × 3600 seconds is enough to meet the healthy-eating target of 2.
		weight.OnUpdateEvent(3 * 3600);
		Assert.True(weight.Evaluate());
		// One burger sets the value back to 0 even when a salad is eaten in the same meal.
		weight.OnFoodEatenEvent(new GameEvents.FoodEaten { FoodItems = new List<GameObject> { new GameObject("Salad"), new GameObject("Burger") } });
		Assert.Equal(0f, weight.AttributeValues[Rule.EAttribute.healthyEating]);
		Assert.False(weight.Evaluate());
	}

	[Fact]
	public void EventsMoveTheChallengesAndAchievementsAndCompleteThem()
	{
		Boot();
		Wait(2f);
		var completed = new List<string>();
		GameEngine.Instance.EventManager.AddListener<GameEvents.ChallengeComplete>(e => completed.Add(e.ChallengeInfo.Id));
		Challenge.InProgress food = Challenge("challenge_food"), rope = Challenge("challenge_rope"), sleep = Challenge("challenge_sleep");
		// This title data gives four challenges; the food target and the reward are rolled within
		// these ranges.
		Assert.Equal(4, ChallengeManager.Instance.Challenges.Count);
		Assert.InRange(food.TargetValue, 3, 5);
		Assert.InRange(food.Reward, 10, 20);
		Assert.Equal(0, ChallengeManager.Instance.TotalPendingClaims);

		// Only food with food data counts.
		Raise(new GameEvents.FoodEaten { FoodItems = new List<GameObject> { new GameObject("Salad"), new GameObject("Burger"), new GameObject("Plate") } });
		Assert.Equal(2f, food.CurrentValue);
		// One skip short of the target leaves the rope challenge open, and the next single skip
		// completes it.
		Raise(new GameEvents.RopeSkipped { Quantity = (int)rope.TargetValue - 1 });
		Assert.False(rope.Completed);
		Raise(new GameEvents.RopeSkipped { Quantity = 1 });
		Raise(new GameEvents.SleepTimeUpdate { DeltaTime = 3600 });

		Assert.True(rope.Completed && sleep.Completed && !food.Completed);
		// Completion events arrive in the order the challenges were completed, and each completion
		// adds one pending claim; food is still at 2 of a target of at least 3.
		Assert.Equal(new List<string> { "challenge_rope", "challenge_sleep" }, completed);
		Assert.Equal(2, ChallengeManager.Instance.TotalPendingClaims);

		// Reaching level 5 completes that achievement, reported once.
		Raise(new GameEvents.ResourcesEvent { ResourceType = Resource.ResourceType.LEVEL, CurrentValue = 5 });
		// Achievements are checked in the saved "AchievementsInfo" string, not by an event.
		Assert.Contains("achievement_level5", UserDataManager.Instance.GetUserData<string>("AchievementsInfo"));
	}

	[Fact]
	public void ClaimFromThePopupGrantsTheRewardClosesItAndStartsTheChallengeAnew()
	{
		Boot();
		Wait(2f);
		Challenge.InProgress rope = Challenge("challenge_rope");
		Raise(new GameEvents.RopeSkipped { Quantity = (int)rope.TargetValue });
		// The coin balance is read before the claim so the reward can be checked as a difference.
		int coins = PlayFabManager.Instance.VirtualCurrency["CO"];
		bool closed = false;
		GameEngine.Instance.EventManager.AddListener<GameEvents.PopupChallengesClosed>(e => closed = true);

		// The popup is created and shown directly, without a change of game state.
		PopupChallengesViewController.Create().ShowView();
		GameObject row = GameObject.Find("challenge_rope");
		// Each row is named by its challenge id; a completed challenge shows its target on both
		// sides of the slash.
		Assert.Equal(rope.TargetValue + "/" + rope.TargetValue, row.transform.Find("ProgressLabel").GetComponent<UILabel>().text);
		Assert.Equal(rope.Reward.ToString(), row.transform.Find("RewardLabel").GetComponent<UILabel>().text);
		// The food challenge is not completed, so its claim button stays hidden.
		Assert.False(GameObject.Find("challenge_food").transform.Find("ClaimButton").gameObject.activeSelf);

		Assert.True(UICamera.Tap(row.transform.Find("ClaimButton").gameObject));
		Wait(1f);

		// One tap claims the reward, closes the popup, hides the row and clears the pending claim;
		// the rope challenge then starts again, not completed, at 0.
		Assert.True(closed);
		Assert.False(row.activeInHierarchy);
		Assert.Equal(coins + rope.Reward, PlayFabManager.Instance.VirtualCurrency["CO"]);
		Assert.Equal(0, ChallengeManager.Instance.TotalPendingClaims);
		Assert.False(Challenge("challenge_rope").Completed);
		Assert.Equal(0f, Challenge("challenge_rope").CurrentValue);
	}

	[Fact]
	public void ProgressRewardsAndCompletionSurviveARestart()
	{
		Boot();
		Wait(2f);
		Challenge.InProgress rope = Challenge("challenge_rope");
		float target = rope.TargetValue;
		int reward = rope.Reward;
		// Seven skips are kept as progress. The single pending claim after the restart, which
		// comes from sleep alone, assumes the rolled rope target is above 7.
		Raise(new GameEvents.RopeSkipped { Quantity = 7 });
		Raise(new GameEvents.SleepTimeUpdate { DeltaTime = 3600 });
		Raise(new GameEvents.ResourcesEvent { ResourceType = Resource.ResourceType.LEVEL, CurrentValue = 5 });

		// Restart boots on the same data folder, so only what was saved carries over. The
		// challenge objects are new afterwards, which is why rope is looked up again.
		Restart();
		Wait(2f);

		rope = Challenge("challenge_rope");
		Assert.Equal(7f, rope.CurrentValue);
		// The target and reward are restored from the saved data, not rolled again.
		Assert.Equal(target, rope.TargetValue);
		Assert.Equal(reward, rope.Reward);
		Assert.True(Challenge("challenge_sleep").Completed);
		Assert.Equal(1, ChallengeManager.Instance.TotalPendingClaims);
		Assert.Contains("achievement_level5", UserDataManager.Instance.GetUserData<string>("AchievementsInfo"));
	}
}
