/*
 * The challenge and achievement templates come from title data through SetData and
 * SetAchievementsData, which must run before PostInitialize, since that is where saved progress is
 * merged into them. Initialize must also come first, because the first pass in PostInitialize may
 * already report achievements to the social platform. After that, each subscribed game event, and
 * a one-second tick from Update, flows through Evaluate. Evaluate applies the event to the goals,
 * marks completions, raises events and saves both lists as JSON user data. Leaderboard totals are
 * sent a frame after any event that feeds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayFab.Json;

/// <summary>
/// Keeps one challenge in progress per "Challenges" entry of the title data and tracks the "Achievements"
/// by the game's events. A completed challenge waits for its claim, which grants the reward and starts
/// the challenge anew; a completed achievement is reported to the social platform once.
/// </summary>
public class ChallengeManager : DataManagerSingleton<ChallengeManager, ChallengeDataModel>, ManagerInterface
{
	/// <summary>
	/// User data keys holding the JSON of each challenge's progress and of the completed
	/// achievements' ids.
	/// </summary>
	private const string ChallengesKey = "ChallengesInfo";
	private const string AchievementsKey = "AchievementsInfo";

	// The leaderboards share the store ids' prefix.
	private static readonly string LeaderboardPrefix = PaymentManager.SKU_REMOVE_ADS.Substring(0, PaymentManager.SKU_REMOVE_ADS.LastIndexOf('.') + 1);

	/// <summary>
	/// Only SetData sets this, so Ready waits for the challenges' title data, not for the
	/// achievements'.
	/// </summary>
	private bool _ready = false;
	/// <summary>
	/// Filled by SetAchievementsData; each call appends to what is already here.
	/// </summary>
	private List<AchievementDataModel> _achievementTemplates = new List<AchievementDataModel>();
	private List<Challenge.InProgress> _challenges = new List<Challenge.InProgress>();
	/// <summary>
	/// An achievement sits here until it completes, then only its id lives on in
	/// _completedAchievements.
	/// </summary>
	private List<Achievement.InProgress> _achievements = new List<Achievement.InProgress>();
	private List<Achievement.SavedInfo> _completedAchievements = new List<Achievement.SavedInfo>();
	private ISocialPlatform _socialPlatform;
	/// <summary>
	/// Frame time gathered until it reaches one second.
	/// </summary>
	private float _timeSinceUpdate = 0f;
	/// <summary>
	/// Set by the listeners whose events feed leaderboards; cleared by Update when it reports.
	/// </summary>
	private bool _leaderboardsChanged = false;

	public List<Challenge.InProgress> Challenges
	{
		get { return _challenges; }
	}

	public int TotalPendingClaims
	{
		// A completed challenge stays in the list until ClaimReward replaces it, so each one
		// counts here until claimed.
		get { return _challenges.Count(c => c.Completed); }
	}

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	public override void SetData(string data)
	{
		base.SetData(data);
		_ready = true;
	}

	public void SetAchievementsData(string data)
	{
		JsonArray entries = JsonWrapper.DeserializeObject<JsonArray>(data);
		if (entries == null)
		{
			Debug.LogErrorFormat("[ChallengeManager] error decoding achievements {0}", data);
			return;
		}
		foreach (JsonObject entry in entries)
		{
			AchievementDataModel achievement = new AchievementDataModel();
			achievement.SetData(entry);
			_achievementTemplates.Add(achievement);
		}
	}

	public bool Ready()
	{
		return _ready;
	}

	public void Initialize()
	{
		// Update does nothing while this is null, that is, until Initialize has run.
		_socialPlatform = Application.platform == RuntimePlatform.IPhonePlayer ? new iOSPlatform() : new NullPlatform();
		_socialPlatform.Initialize();
	}

	/// <summary>
	/// The rules read the player's level and weight, so the goals are built once the other managers are set up.
	/// </summary>
	public void PostInitialize()
	{
		// When the saved text gives null, every challenge starts fresh.
		List<Challenge.SavedInfo> savedChallenges = JsonWrapper.DeserializeObject<List<Challenge.SavedInfo>>(
			MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<string>(ChallengesKey)) ?? new List<Challenge.SavedInfo>();
		foreach (ChallengeDataModel template in itemList)
		{
			// Matched by Id; a saved entry with no template is dropped, since Save writes only
			// _challenges.
			Challenge.SavedInfo saved = savedChallenges.Find(s => s.Id == template.Id);
			_challenges.Add(saved != null ? new Challenge.InProgress(template, saved) : new Challenge.InProgress(template));
		}

		_completedAchievements = JsonWrapper.DeserializeObject<List<Achievement.SavedInfo>>(
			MonoBehaviourSingleton<UserDataManager>.Instance.GetUserData<string>(AchievementsKey)) ?? new List<Achievement.SavedInfo>();
		foreach (AchievementDataModel template in _achievementTemplates)
		{
			// Completed achievements are never rebuilt, so each is reported to the platform only
			// once.
			if (!_completedAchievements.Exists(s => s.Id == template.Id))
			{
				_achievements.Add(new Achievement.InProgress(template));
			}
		}

		// Each handler returns whether the event changed that goal; the true flag marks events
		// that feed the leaderboards.
		Listen<GameEvents.ResourcesEvent>((progress, e) => progress.OnResourceEvent(e));
		Listen<GameEvents.ActivityLevel>((progress, e) => progress.OnActivityLevelEvent(e));
		Listen<GameEvents.WeightUpdateEvent>((progress, e) => progress.OnWeightUpdateEvent(e), true);
		Listen<GameEvents.FoodEaten>((progress, e) => progress.OnFoodEatenEvent(e));
		Listen<GameEvents.SleepTimeUpdate>((progress, e) => progress.OnSleepTimeUpdateEvent(e));
		Listen<GameEvents.RopeSkipped>((progress, e) => progress.OnRopesSkippedUpdateEvent(e), true);
		Listen<GameEvents.DumbbelsRepMade>((progress, e) => progress.OnDumbbellsRepMadeUpdateEvent(e), true);
		Listen<GameEvents.BoxingPunchUpdate>((progress, e) => progress.OnBoxingPunchUpdateEvent(e), true);
		Listen<GameEvents.BoxingStreakUpdate>((progress, e) => progress.OnBoxingStreakUpdateEvent(e));
		Listen<GameEvents.IncentiveGiftUpdate>((progress, e) => progress.OnIncentiveGiftUpdateEvent(e));
		Listen<GameEvents.DistanceWalked>((progress, e) => progress.OnDistanceWalkedEvent(e), true);
		Listen<GameEvents.RunDepleteStaminaWithoutFailing>((progress, e) => progress.OnRunDepleteStaminaWithoutFailingEvent(e));

		// Goals met already (a level reached) complete now; the first pass also saves the rolled targets.
		Evaluate(progress => true);
	}

	void Update()
	{
		if (_socialPlatform == null)
		{
			return;
		}
		_socialPlatform.Update();

		// The time goals (hours without fast food) move once a second.
		_timeSinceUpdate += Time.deltaTime;
		if (_timeSinceUpdate >= 1f)
		{
			// The whole gathered time is handed on (for example 1.02 seconds), so no time is lost
			// between ticks.
			float elapsed = _timeSinceUpdate;
			_timeSinceUpdate = 0f;
			Evaluate(progress => progress.OnUpdateEvent(elapsed));
		}

		// Reported a frame after the event, once PlayerManager has counted it in its totals.
		if (_leaderboardsChanged)
		{
			_leaderboardsChanged = false;
			ReportLeaderboards();
		}
	}

	/// <summary>
	/// Grants a completed challenge's reward and starts that challenge anew.
	/// </summary>
	public void ClaimReward(Challenge.InProgress challenge)
	{
		// A stale reference that a claim has already replaced is not found, so claiming twice
		// grants only once.
		int idx = _challenges.IndexOf(challenge);
		if (idx < 0 || !challenge.Completed)
		{
			return;
		}
		MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, challenge.Reward, true);
		// Fresh progress from the same template, which takes the old one's slot.
		_challenges[idx] = new Challenge.InProgress(challenge.Template);
		Save();
		MonoBehaviourSingleton<GameEngine>.Instance.SaveSettings();
	}

	private void Listen<T>(Func<BaseInProgress, T, bool> handler, bool feedsLeaderboards = false)
	{
		GameEngine.Instance.EventManager.AddListener<T>(e => {
			// Set before the goals are checked, even if none changes; it stays true until Update
			// reports.
			_leaderboardsChanged |= feedsLeaderboards;
			Evaluate(progress => handler(progress, e));
		});
	}

	/// <summary>
	/// Applies an event to the goals not completed yet and evaluates those it changed.
	/// </summary>
	private void Evaluate(Func<BaseInProgress, bool> apply)
	{
		bool changed = false;
		foreach (Challenge.InProgress challenge in _challenges)
		{
			// Completed challenges are skipped, so apply is not called on them while their claim
			// is pending.
			if (!challenge.Completed && apply(challenge))
			{
				changed = true;
				if (challenge.Evaluate())
				{
					challenge.Completed = true;
					GameEngine.Instance.EventManager.Raise(new GameEvents.ChallengeComplete { ChallengeInfo = challenge });
				}
			}
		}
		// Iterates over a copy, because completed achievements are removed from the list inside
		// the loop.
		foreach (Achievement.InProgress achievement in _achievements.ToArray())
		{
			// For achievements, only a completion counts as a change; partial progress is not
			// saved.
			if (apply(achievement) && achievement.Evaluate())
			{
				changed = true;
				_achievements.Remove(achievement);
				_completedAchievements.Add(new Achievement.SavedInfo(achievement.Id));
				_socialPlatform.ReportAchievementProgress(achievement.Id);
			}
		}
		// Saved and announced once per event, however many goals it changed.
		if (changed)
		{
			Save();
			GameEngine.Instance.EventManager.Raise(new GameEvents.ChallengesEvaluated());
		}
	}

	private void Save()
	{
		// The rule values are flattened block by block, then rule by rule, into one list.
		List<Challenge.SavedInfo> challenges = _challenges.Select(c => new Challenge.SavedInfo(c.Id, c.Reward, c.Completed) {
			RulesValues = Enumerable.Range(0, c.NumRulesBlocks).SelectMany(i => c.GetRulesByIdx(i)).Select(r => r.Value).ToList(),
			AttributesValues = new Dictionary<Rule.EAttribute, float>(c.AttributeValues)
		}).ToList();
		MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(ChallengesKey, JsonWrapper.SerializeObject(challenges));
		MonoBehaviourSingleton<UserDataManager>.Instance.SetUserData(AchievementsKey, JsonWrapper.SerializeObject(_completedAchievements));
	}

	private void ReportLeaderboards()
	{
		PlayerManager player = MonoBehaviourSingleton<PlayerManager>.Instance;
		// The cast truncates the weight, so 72.9 is reported as 72.
		_socialPlatform.ReportLeaderboardProgress(LeaderboardPrefix + "currentweight", (long)MonoBehaviourSingleton<FitnessManager>.Instance.UnitAdaptedWeight);
		_socialPlatform.ReportLeaderboardProgress(LeaderboardPrefix + "ropesskipped", player.CurrentRopeSkipped);
		_socialPlatform.ReportLeaderboardProgress(LeaderboardPrefix + "dumbbellreps", player.CurrentDumbbelsRepMade);
		_socialPlatform.ReportLeaderboardProgress(LeaderboardPrefix + "punchesthrown", player.CurrentPunchesThrown);
		_socialPlatform.ReportLeaderboardProgress(LeaderboardPrefix + "randistance", (long)player.AdaptedCurrentDistanceWalked);
	}
}
