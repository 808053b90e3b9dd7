/*
 * Works out the player's level from the XP stat and the PlayerLevels entries, keeps the current
 * level's stat modifiers on StatsManager, and swaps them and raises level events when XP crosses a
 * threshold. Incentive rewards either add coins on the server or put a fat modifier on the stats
 * for a number of seconds. Preferences and totals are read and written through UserDataManager,
 * and the workout listeners add each event's quantity to the saved totals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's level (from the xp stat and the PlayerLevels title data), rewards, preferences and
/// activity totals. What it keeps goes through UserDataManager, so it is saved and synced.
/// </summary>
public class PlayerManager : DataManagerSingleton<PlayerManager, PlayerLevelDataModel>, ManagerInterface
{
	private const float MilesPerKilometre = 0.621371f;

	private bool _ready = false;
	private bool _initialized = false;
	/// <summary>
	/// The level whose modifiers are on the stats; OnResourcesEvent compares the level computed
	/// from XP against it.
	/// </summary>
	private uint _level = 0;

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();

		EventManager events = GameEngine.Instance.EventManager;
		events.AddListener<GameEvents.ResourcesEvent>(OnResourcesEvent);
		events.AddListener<GameEvents.DumbbelsRepMade>(OnDumbbelsRepMade);
		events.AddListener<GameEvents.RopeSkipped>(OnRopeSkipped);
		events.AddListener<GameEvents.BoxingPunchUpdate>(OnBoxingPunch);
		events.AddListener<GameEvents.DistanceWalked>(OnDistanceWalked);
	}

	public override void SetData(string data)
	{
		base.SetData(data);
		// Sorted by Level. CurrentLevelInfo takes the last entry whose XP is reached and XpPercent
		// treats the next entry as the next level, so both rely on the thresholds rising with
		// Level.
		itemList.Sort((a, b) => a.Level.CompareTo(b.Level));
		_ready = true;
	}

	public void Initialize()
	{
	}

	/// <summary>Once the stats are initialized: the current level's modifiers go on the stats.</summary>
	public void PostInitialize()
	{
		_level = Level;
		PlayerLevelDataModel levelInfo = GetLevelInfo(_level);
		if (levelInfo != null)
		{
			MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(levelInfo.Modifiers);
		}
		if (!Saved.HasUserData("FirstPlayDate"))
		{
			// Written once only, as a round-trip UTC string that DaysPlayed parses back.
			Saved.SetUserData("FirstPlayDate", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
		}
		_initialized = true;
	}

	public bool Ready()
	{
		return _ready;
	}

	private static UserDataManager Saved
	{
		get { return MonoBehaviourSingleton<UserDataManager>.Instance; }
	}

	#region Level

	private float Xp
	{
		get { return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(StatDataModel.EnumStatsType.XP); }
	}

	/// <summary>The highest level whose XP the player has reached.</summary>
	public uint Level
	{
		get
		{
			PlayerLevelDataModel levelInfo = CurrentLevelInfo;
			// 0 when XP is below every level's threshold.
			return levelInfo == null ? 0 : levelInfo.Level;
		}
	}

	/// <summary>The share of the way from the current level's XP to the next one's; 1 at the last level.</summary>
	public float XpPercent
	{
		get
		{
			PlayerLevelDataModel current = CurrentLevelInfo;
			if (current == null)
			{
				return 0f;
			}
			int index = itemList.IndexOf(current);
			if (index + 1 >= itemList.Count)
			{
				return 1f;
			}
			PlayerLevelDataModel next = itemList[index + 1];
			// Example: a current threshold of 100, a next of 250 and 175 XP give 75 / 150 = 0.5.
			return Mathf.Clamp01((Xp - current.XP) / (next.XP - current.XP));
		}
	}

	private PlayerLevelDataModel CurrentLevelInfo
	{
		get
		{
			float xp = Xp;
			// With thresholds 0, 100 and 250 and 180 XP, this returns the entry at 100.
			return itemList.FindLast(l => l.XP <= xp);
		}
	}

	public PlayerLevelDataModel GetLevelInfo(uint level)
	{
		return itemList.Find(l => l.Level == level);
	}

	public uint GetCoinsReward(uint level)
	{
		PlayerLevelDataModel levelInfo = GetLevelInfo(level);
		return levelInfo == null ? 0 : levelInfo.CoinsReward;
	}

	private void OnResourcesEvent(GameEvents.ResourcesEvent e)
	{
		if (!_initialized || e.ResourceType != Resource.ResourceType.XP)
		{
			return;
		}
		uint level = Level;
		// Only a rise counts; a lower computed level leaves _level and the modifiers as they are.
		// A jump of several levels removes the old level's modifiers and adds only the new
		// level's.
		if (level > _level)
		{
			// A level's modifiers replace those of the level before.
			StatsManager stats = MonoBehaviourSingleton<StatsManager>.Instance;
			PlayerLevelDataModel previous = GetLevelInfo(_level);
			if (previous != null)
			{
				stats.RemoveModifiers(previous.Modifiers);
			}
			PlayerLevelDataModel levelInfo = GetLevelInfo(level);
			stats.AddModifiers(levelInfo.Modifiers);
			uint oldLevel = _level;
			_level = level;
			Debug.LogFormat("[PlayerManager] Level up: {0}", level);

			EventManager events = GameEngine.Instance.EventManager;
			// Amount is the number of levels gained, for example 2 when going from level 3 to
			// level 5.
			events.Raise(new GameEvents.ResourcesEvent { ResourceType = Resource.ResourceType.LEVEL, CurrentValue = level, Amount = level - oldLevel, Source = "XP" });
			events.Raise(new GameEvents.LevelUpEvent { Level = level, LevelInfo = levelInfo });
		}
		// Raised on every XP event after initialization, with or without a level-up.
		GameEngine.Instance.EventManager.Raise(new GameEvents.XPUpdateEvent { Delay = 0f });
	}

	#endregion

	#region Rewards

	/// <summary>
	/// Coins are added on the server; NO_WEIGHT_GAIN and DOUBLE_WEIGHT_LOSS last amount seconds.
	/// </summary>
	public void AddReward(IncentivesDataModel.EnumIncentiveType type, int amount, bool hasAnimation = true)
	{
		Debug.LogFormat("[PlayerManager] Reward {0} {1}", type, amount);
		switch (type)
		{
			case IncentivesDataModel.EnumIncentiveType.COINS:
				// The inventory's refresh after the server's answer raises the coins' ResourcesEvent.
				MonoBehaviourSingleton<PlayFabManager>.Instance.AddCoins(amount, (success, errorMessage) => {
					if (!success)
					{
						Debug.LogErrorFormat("[PlayerManager] {0} coins not added: {1}", amount, errorMessage);
					}
				});
				break;
			case IncentivesDataModel.EnumIncentiveType.NO_WEIGHT_GAIN:
				// Here amount is a number of seconds: this puts 0 on the fat stat's Gain property,
				// and the case below puts 2 on Loss.
				AddTimedFatModifier(type, "Gain", 0f, amount);
				break;
			case IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS:
				AddTimedFatModifier(type, "Loss", 2f, amount);
				break;
			default:
				Debug.LogWarningFormat("[PlayerManager] No reward of type {0}", type);
				break;
		}
	}

	private void AddTimedFatModifier(IncentivesDataModel.EnumIncentiveType type, string property, float value, int seconds)
	{
		// The id is the reward type's name, and the timer uses the same id.
		BaseStat.Modifier modifier = new BaseStat.Modifier { id = type.ToString(), property = property, value = value };
		Dictionary<string, List<BaseStat.Modifier>> modifiers = new Dictionary<string, List<BaseStat.Modifier>> {
			{ "fat", new List<BaseStat.Modifier> { modifier } }
		};
		// The removal at the end of the timer is given this same dictionary, so it takes off what
		// this call added.
		MonoBehaviourSingleton<StatsManager>.Instance.AddModifiers(modifiers);
		// Another reward of the same type restarts the time.
		GameEngine.Instance.StartTimer(modifier.id, seconds, () => MonoBehaviourSingleton<StatsManager>.Instance.RemoveModifiers(modifiers));
	}

	#endregion

	#region Preferences

	public string Language
	{
		get { return Saved.GetUserData("language", "enGB"); }
		set { Saved.SetUserData("language", value); }
	}

	public bool AudioEnabled
	{
		get { return Saved.GetUserData("AudioEnabled", true); }
	}

	public bool MusicEnabled
	{
		get { return Saved.GetUserData("MusicEnabled", true); }
	}

	public void ActiveAudio(bool active)
	{
		// Saved before the event is raised, so listeners that read AudioEnabled get the new value.
		Saved.SetUserData("AudioEnabled", active);
		GameEngine.Instance.EventManager.Raise(new GameEvents.AudioState { Enabled = active });
	}

	public void ActiveMusic(bool active)
	{
		Saved.SetUserData("MusicEnabled", active);
		GameEngine.Instance.EventManager.Raise(new GameEvents.MusicState { Enabled = active });
	}

	public bool IsMetricSystem
	{
		get { return Saved.GetUserData("MetricSystem", true); }
	}

	public void SaveMetricSystem(bool metric)
	{
		Saved.SetUserData("MetricSystem", metric);
		GameEngine.Instance.EventManager.Raise(new GameEvents.MetricSystemChanged());
	}

	public bool IsSleeping
	{
		get { return Saved.GetUserData("IsSleeping", false); }
		set { Saved.SetUserData("IsSleeping", value); }
	}

	#endregion

	#region Totals

	/// <summary>Days since the first game, counting that day.</summary>
	public long DaysPlayed
	{
		get
		{
			string first = Saved.GetUserData<string>("FirstPlayDate");
			if (string.IsNullOrEmpty(first))
			{
				return 1;
			}
			DateTime firstDate = DateTime.Parse(first, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			// Counted in UTC calendar days: a first game earlier today gives 1, and a first game
			// yesterday gives 2.
			return (long)(DateTime.UtcNow.Date - firstDate.Date).TotalDays + 1;
		}
	}

	public int CurrentDumbbelsRepMade
	{
		get { return Saved.GetStatistic("DumbbelsRepMade"); }
	}

	public int CurrentRopeSkipped
	{
		get { return Saved.GetStatistic("RopeSkipped"); }
	}

	public int CurrentPunchesThrown
	{
		get { return Saved.GetStatistic("PunchesThrown"); }
	}

	/// <summary>The distance walked in kilometres, or in miles when not metric.</summary>
	public float AdaptedCurrentDistanceWalked
	{
		get
		{
			float distance = Saved.GetUserData("DistanceWalked", 0f);
			// Example: 10 saved reads as 6.21371 when not metric.
			return IsMetricSystem ? distance : distance * MilesPerKilometre;
		}
	}

	private void OnDumbbelsRepMade(GameEvents.DumbbelsRepMade e)
	{
		// Each workout event adds its Quantity to the saved total, reading the current total and
		// writing back the sum.
		Saved.SetStatistic("DumbbelsRepMade", CurrentDumbbelsRepMade + e.Quantity);
	}

	private void OnRopeSkipped(GameEvents.RopeSkipped e)
	{
		Saved.SetStatistic("RopeSkipped", CurrentRopeSkipped + e.Quantity);
	}

	private void OnBoxingPunch(GameEvents.BoxingPunchUpdate e)
	{
		Saved.SetStatistic("PunchesThrown", CurrentPunchesThrown + e.Quantity);
	}

	private void OnDistanceWalked(GameEvents.DistanceWalked e)
	{
		// The distance is a float kept in user data, unlike the integer statistics above.
		Saved.SetUserData("DistanceWalked", Saved.GetUserData("DistanceWalked", 0f) + e.Quantity);
	}

	#endregion
}
