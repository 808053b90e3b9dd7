/*
 * Tests the stat system against the running game. Most tests call Boot and Wait(2f) before using
 * StatsManager.Instance, then change stats and check values, raised events, saved data and HUD
 * labels. StringToFormula is called before Boot, so evaluating formulas does not need the game
 * running. Restart and the PlayerPrefs suspend time are used to check what survives a new session.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;
using UnityEngine;
using Utils;
using Xunit;

public class StatsTests : GameTest
{
	private static StatsManager Stats
	{
		get { return StatsManager.Instance; }
	}

	/// <summary>
	/// Adds the list's Add as a listener, so the list collects every event of type T from then on.
	/// Events raised before the call are not in it, so tests call this just before the action they
	/// check.
	/// </summary>
	private static List<T> Listen<T>()
	{
		List<T> raised = new List<T>();
		GameEngine.Instance.EventManager.AddListener<T>(raised.Add);
		return raised;
	}

	[Fact]
	public void StatsTickByTheirFormulasAndAreConsumed()
	{
		Boot();
		Wait(2f);
		BaseStat stamina = Stats.GetStat(StatDataModel.EnumStatsType.STAMINA);
		BaseStat food = Stats.GetStat("Food");
		BaseStat fat = Stats.GetStat(StatDataModel.EnumStatsType.FAT);
		// A new pet's fat is at its max; below it, it ticks.
		fat.Value = 60f;
		// Taken after fat is lowered to 60, so the expected changes are measured from values that
		// can tick.
		float staminaBefore = stamina.Value, foodBefore = food.Value, fatBefore = fat.Value;
		List<GameEvents.ResourcesEvent> resources = Listen<GameEvents.ResourcesEvent>();

		// A minute: stamina -0.05/s, food -0.03/s, fat (food - 50) * 0.0002/s.
		Wait(60f);
		Assert.Equal(staminaBefore - 3f, stamina.Value, 1);
		Assert.Equal(foodBefore - 1.8f, food.Value, 1);
		// Food falls during the minute, so the fat rate uses food's average, foodBefore minus half
		// of 1.8. With foodBefore 100: (100 - 0.9 - 50) * 0.0002 * 60 = 0.5892.
		Assert.Equal(fatBefore + (foodBefore - 0.9f - 50f) * 0.0002f * 60f, fat.Value, 2);
		Assert.Contains(resources, e => e.ResourceType == Resource.ResourceType.STAMINA && !e.HasAnimation);

		// What the game consumes adds (or takes away with a negative amount), within Min and Max.
		resources.Clear();
		// Food is set below Max first, so Consume(10) is not cut off by the limit.
		food.Value = 40f;
		food.Consume(10f);
		Assert.Equal(50f, food.Value);
		// The value goes from 50 to 40, so the third argument multiplies the amount: -5 * 2 = -10.
		Stats.AddResource(StatDataModel.EnumStatsType.FOOD, -5f, 2f);
		Assert.Equal(40f, food.Value);
		// 500 is cut to Max (100) and -500 to Min (0); the events show the cut values.
		Stats.AddResource(StatDataModel.EnumStatsType.FOOD, 500f);
		Assert.True(Stats.IsFullResource(StatDataModel.EnumStatsType.FOOD));
		Stats.AddResource(StatDataModel.EnumStatsType.FOOD, -500f);
		Assert.Equal(0f, Stats.GetPercentResource(StatDataModel.EnumStatsType.FOOD));
		// There is one event per change, and each carries the value after the change.
		Assert.Equal(new uint[] { 50, 40, 100, 0 }, resources.ConvertAll(e => e.CurrentValue).ToArray());
		Assert.All(resources, e => Assert.Equal(Resource.ResourceType.FOOD, e.ResourceType));
	}

	[Fact]
	public void StatsAreSavedAndRestoredByTheTimeAway()
	{
		Boot();
		Wait(2f);
		Stats.SetResource(StatDataModel.EnumStatsType.STAMINA, 20f);
		Stats.SetResource(StatDataModel.EnumStatsType.FOOD, 50f);
		Stats.SetResource(StatDataModel.EnumStatsType.FAT, 70f);

		// An hour away: stamina 0.02 * time, food -0.005 * time, fat "0".
		PlayerLoop.Quit();
		PlayerLoop.Reset();
		// On the next Boot, the time since this string counts as time away: 3600 s gives stamina
		// +72 (0.02 each) and food -18 (0.005 each).
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.AddHours(-1).ToString());
		PlayerPrefs.Save();
		Boot();
		Wait(2f);
		Assert.Equal(20f + 72f, Stats.GetCurrentResource(StatDataModel.EnumStatsType.STAMINA), 0);
		Assert.Equal(50f - 18f, Stats.GetCurrentResource(StatDataModel.EnumStatsType.FOOD), 0);
		Assert.Equal(70f, Stats.GetCurrentResource(StatDataModel.EnumStatsType.FAT), 0);
		// The time away counts once.
		Assert.False(PlayerPrefs.HasKey("SuspendTime"));
		// Saved through UserDataManager, so the server has them too.
		Assert.True(PlayFabManager.Instance.UserData.ContainsKey("Stat_stamina"));

		// A pause and a resume restore in the same way.
		Stats.SetResource(StatDataModel.EnumStatsType.FOOD, 50f);
		PlayerLoop.Pause(true);
		PlayerPrefs.SetString("SuspendTime", DateTime.UtcNow.AddMinutes(-10).ToString());
		PlayerLoop.Pause(false);
		// Ten minutes is 600 s, and 600 * 0.005 = 3 food.
		Assert.Equal(50f - 3f, Stats.GetCurrentResource(StatDataModel.EnumStatsType.FOOD), 0);
	}

	[Fact]
	public void WeightFollowsFatThinAndMuscleInTheChosenUnits()
	{
		Boot();
		Wait(2f);
		FitnessManager fitness = FitnessManager.Instance;
		List<GameEvents.WeightUpdateEvent> weights = Listen<GameEvents.WeightUpdateEvent>();
		List<GameEvents.MetricSystemChanged> unitChanges = Listen<GameEvents.MetricSystemChanged>();
		Assert.Equal(0f, fitness.WeightLost, 1);

		// UnitConversion: fat 0.5, thin 0.3, muscle 0.2 kg a point, from 70 kg.
		Stats.SetResource(StatDataModel.EnumStatsType.FAT, 60f);
		Stats.SetResource(StatDataModel.EnumStatsType.THIN, 10f);
		Stats.SetResource(StatDataModel.EnumStatsType.MUSCLE, 20f);
		// 70 + 60 * 0.5 fat - 10 * 0.3 thin + 20 * 0.2 muscle = 101 kg.
		Assert.Equal(70f + 30f - 3f + 4f, fitness.CurrentWeight, 3);
		// 120 = 70 + 100 * 0.5, the weight with fat at its max of 100, which is where a new pet
		// starts.
		Assert.Equal(120f, fitness.StartingWeight, 3);
		Assert.Equal(101f, fitness.UnitAdaptedWeight, 3);
		Assert.Equal(weights[weights.Count - 1].Weight, fitness.UnitAdaptedWeight, 3);

		// Ten points of fat less is 5 kg, told in pounds.
		Stats.SetResource(StatDataModel.EnumStatsType.FAT, 50f);
		// Fat drops from 60 to 50, so 5 kg is lost and the weight becomes 96 kg; LbsLost reports
		// the loss in pounds.
		Assert.Equal(5f * 2.20462f, weights[weights.Count - 1].LbsLost, 3);

		Assert.True(PlayerManager.Instance.IsMetricSystem);
		PlayerManager.Instance.SaveMetricSystem(false);
		Assert.Single(unitChanges);
		Assert.False(PlayerManager.Instance.IsMetricSystem);
		// After the switch to imperial, the same 96 kg is reported in pounds.
		Assert.Equal(96f * 2.20462f, fitness.UnitAdaptedWeight, 3);
		Assert.Equal(fitness.UnitAdaptedStartingWeight - fitness.UnitAdaptedWeight, fitness.WeightLost, 3);
		Restart();
		Wait(2f);
		Assert.False(PlayerManager.Instance.IsMetricSystem);
	}

	[Fact]
	public void XpPastALevelsThresholdRaisesTheLevel()
	{
		Boot();
		Wait(2f);
		PlayerManager player = PlayerManager.Instance;
		List<GameEvents.LevelUpEvent> levelUps = Listen<GameEvents.LevelUpEvent>();
		List<GameEvents.XPUpdateEvent> xpUpdates = Listen<GameEvents.XPUpdateEvent>();
		Assert.Equal(1u, player.Level);
		Assert.Equal(100f, Stats.GetMaxResourceStorage(StatDataModel.EnumStatsType.STAMINA));

		// PlayerLevels: level 2 at 100 XP, level 3 at 300; their Max modifiers replace each other.
		Stats.AddResource(StatDataModel.EnumStatsType.XP, 60f);
		Assert.Empty(levelUps);
		// 60 of the 100 needed for level 2.
		Assert.Equal(0.6f, player.XpPercent, 3);
		Stats.GetStat("xp").Consume(90f);
		Assert.Equal(2u, player.Level);
		// Total XP is 150. Progress is (150 - 100) / (300 - 100) = 0.25, counted from level 2's
		// threshold.
		Assert.Equal(0.25f, player.XpPercent, 3);
		Assert.Equal(2u, Assert.Single(levelUps).Level);
		Assert.Equal(50u, levelUps[0].LevelInfo.CoinsReward);
		Assert.Equal(50u, player.GetCoinsReward(2));
		// One XP update is raised for each of the two additions.
		Assert.Equal(2, xpUpdates.Count);
		// Level 2 adds 5 to Max. At level 3 the Max is 110, not 115, because level 3's modifier
		// replaces level 2's.
		Assert.Equal(105f, Stats.GetMaxResourceStorage(StatDataModel.EnumStatsType.STAMINA));
		Assert.EndsWith("/105", GameObject.Find("HUDStatsBarsView/StaminaLabel").GetComponent<UILabel>().text);
		Assert.EndsWith("/105", GameObject.Find("HUDStatsBarsView/FoodLabel").GetComponent<UILabel>().text);
		Stats.AddResource(StatDataModel.EnumStatsType.XP, 200f);
		Assert.Equal(3u, player.Level);
		Assert.Equal(110f, Stats.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));

		// The level's coins go to the server.
		player.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, 50);
		// The listener is added after AddReward, so the single COINS event is raised during the
		// Wait.
		List<GameEvents.ResourcesEvent> coins = Listen<GameEvents.ResourcesEvent>();
		Wait(1f);
		Assert.Equal(150, PlayFabManager.Instance.VirtualCurrency["CO"]);
		Assert.Equal(150u, Assert.Single(coins, e => e.ResourceType == Resource.ResourceType.COINS).CurrentValue);

		Restart();
		Wait(2f);
		Assert.Equal(3u, PlayerManager.Instance.Level);
		Assert.Equal(110f, Stats.GetMaxResourceStorage(StatDataModel.EnumStatsType.STAMINA));
	}

	[Fact]
	public void FormulaAndLookupErrors()
	{
		Assert.Equal(14.0, StringToFormula.Eval("2 * (3 + 4)"));
		Assert.Equal(-2.0, StringToFormula.Eval("-0.5*4"));
		Assert.Throws<FormatException>(() => StringToFormula.Eval(""));
		Assert.Throws<FormatException>(() => StringToFormula.Eval("2 +"));
		Assert.Throws<FormatException>(() => StringToFormula.Eval("(1 + 2"));
		// Eval does not resolve names, so a stat name in the text is a format error.
		Assert.Throws<FormatException>(() => StringToFormula.Eval("food * 2"));
		Assert.Throws<DivideByZeroException>(() => StringToFormula.Eval("1 / (2 - 2)"));

		Boot();
		Wait(2f);
		Assert.Null(Stats.GetStat("hunger"));
		Assert.Null(Stats.GetStat(StatDataModel.EnumStatsType.NONE));
		Assert.Equal(0f, Stats.GetCurrentResource(StatDataModel.EnumStatsType.NONE));
		Assert.Null(new StatDataModel { StatType = "NoSuchStat" }.StatClassType);

		// A formula naming no stat is reported once and changes nothing.
		List<string> errors = new List<string>();
		// Only Error entries are collected; warnings and logs are ignored.
		Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
		Application.logMessageReceived += onLog;
		StatDataModel model = new StatDataModel();
		// The rate formula names hunger, which is not a stat.
		model.SetData(JsonWrapper.DeserializeObject<JsonObject>("{\"Name\":\"mood\",\"Max\":100,\"InitialValue\":50,\"RateFormula\":\"hunger * 2\",\"StatType\":\"BaseStat\"}"));
		BaseStat stat = new BaseStat(model);
		stat.Initialize();
		float value = stat.Value;
		Wait(1f);
		// Two updates log only one error, and neither changes the value.
		stat.Update();
		stat.Update();
		Assert.Equal(value, stat.Value);
		Application.logMessageReceived -= onLog;
		Assert.Single(errors, e => e.Contains("hunger * 2"));

		// Modifiers for a stat that does not exist, or naming none, are left out.
		PlayerLevelDataModel level = new PlayerLevelDataModel();
		level.SetData(JsonWrapper.DeserializeObject<JsonObject>("{\"Level\":9,\"Modifiers\":[{\"Stat\":\"hunger\",\"Id\":\"a\",\"Property\":\"Max\",\"Value\":5},{\"Id\":\"b\"}]}"));
		// The modifier without a Stat is dropped. The hunger modifier stays in the model, but
		// AddModifiers ignores it, so stamina's Max stays at 100.
		Assert.Equal(new[] { "hunger" }, level.Modifiers.Keys);
		Stats.AddModifiers(level.Modifiers);
		Assert.Equal(100f, Stats.GetMaxResourceStorage(StatDataModel.EnumStatsType.STAMINA));
	}
}
