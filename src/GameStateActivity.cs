using System.Collections.Generic;
using Lean;
using UI;
using UI.Controllers;
using UI.Popups.Controllers;
using UnityEngine;
using Utils;

/// <summary>
/// A gym activity, played with the prop of the level the player has. The prop's custom data holds its
/// numbers: Length (seconds), Stats (the stat changes of one repetition, as stat name and formula pairs),
/// TargetReps (the repetitions of a perfect run) and RewardCoins (the coins of a perfect run).
/// The activity's own tutorial shows the first time it is played, then the countdown; then each tap is a
/// repetition, until stamina runs out, the length is over or the player stops. The end shows the reward
/// popup, whose end grants the coins and brings the gym back.
/// </summary>
public abstract class GameStateActivity : GameStateManager.GameState
{
	protected readonly ActivityDataModel _activity;
	protected readonly PropDataModel _prop;
	private readonly int _tutorialId;

	private PopupCountdownViewController _countdown;
	private PopupRewardActivityViewController _reward;
	private uint _startLevel;
	private int _reps;
	// From the countdown's end to the activity's end.
	private bool _running;

	protected GameStateActivity(ActivityDataModel activity, int tutorialId) : base()
	{
		_activity = activity;
		_tutorialId = tutorialId;
		_prop = activity.GetPropData(MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activity.ItemId));
	}

	/// <summary>Seconds since the countdown ended.</summary>
	protected float RunTime { get; private set; }

	public override void Begin()
	{
		MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDActivities(false);
		MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDGameStates(false, EGameState.Gym);
		_startLevel = MonoBehaviourSingleton<PlayerManager>.Instance.Level;
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivityBegins {
			ItemId = _activity.ItemId, Stamina = Stat(StatDataModel.EnumStatsType.STAMINA), Fat = Stat(StatDataModel.EnumStatsType.FAT),
			Muscle = Stat(StatDataModel.EnumStatsType.MUSCLE), Thin = Stat(StatDataModel.EnumStatsType.THIN), XP = Stat(StatDataModel.EnumStatsType.XP),
			PlayerLevel = (int)_startLevel, ActivityLevel = (int)_prop.Level
		});
	}

	public override void Update()
	{
		if (_countdown == null)
		{
			// From the first frame, once the tutorial step that started the activity has ended: the countdown
			// waits for the activity's own tutorial.
			TutorialDataModel tutorial = MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial;
			if (!StartTutorial(_tutorialId) && (tutorial == null || tutorial.TutorialId != _tutorialId))
			{
				_countdown = PopupCountdownViewController.Create();
				_countdown.OnCountdownFinishedEvent += OnCountdownFinished;
				_countdown.ShowView();
			}
		}
		if (!_running)
		{
			return;
		}
		RunTime += Time.deltaTime;
		UpdateRun();
		if (Stat(StatDataModel.EnumStatsType.STAMINA) <= 0f)
		{
			StopActivity(true);
			StartTutorial(TutorialManager.TutorialNoStaminaInActivity);
		}
		else if (RunTime >= _prop.GetProperty<float>("Length"))
		{
			StopActivity(false);
		}
	}

	public override void End()
	{
		LeanTouch.OnFingerDown -= OnFingerDown;
		_running = false;
		// Each run loads its own popups: they go with it.
		foreach (PopupViewController popup in new PopupViewController[] { _countdown, _reward })
		{
			if (popup != null && popup.PopupViewPresenter != null)
			{
				Object.Destroy(popup.PopupViewPresenter.gameObject);
			}
		}
	}

	/// <summary>
	/// Ends the run (noStamina when stamina ran out): raises ActivityEnds and shows the reward, rated by the
	/// repetitions made against TargetReps.
	/// </summary>
	public void StopActivity(bool noStamina)
	{
		if (!_running)
		{
			return;
		}
		_running = false;
		LeanTouch.OnFingerDown -= OnFingerDown;
		OnRunEnded(noStamina);

		float rating = Mathf.Clamp01(_reps / _prop.GetProperty<float>("TargetReps"));
		int coins = Mathf.RoundToInt(rating * _prop.GetProperty<int>("RewardCoins"));
		uint level = MonoBehaviourSingleton<PlayerManager>.Instance.Level;
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ActivityEnds {
			ItemId = _activity.ItemId, Stamina = Stat(StatDataModel.EnumStatsType.STAMINA), Fat = Stat(StatDataModel.EnumStatsType.FAT),
			Muscle = Stat(StatDataModel.EnumStatsType.MUSCLE), Thin = Stat(StatDataModel.EnumStatsType.THIN), XP = Stat(StatDataModel.EnumStatsType.XP),
			PlayerLevel = (int)level, Score = _reps, Perfect = rating >= 1f
		});

		_reward = PopupRewardActivityViewController.Create();
		_reward.SetTexts(noStamina, level > _startLevel, rating, coins);
		_reward.OnAnimationFinishedEvent = OnRewardAnimationFinished;
		_reward.ShowView();
	}

	/// <summary>Each frame of the run.</summary>
	protected virtual void UpdateRun()
	{
	}

	/// <summary>A tap while running: whether it made a repetition. It raises the activity's own events.</summary>
	protected abstract bool Repetition();

	protected virtual void OnRunStarted()
	{
	}

	protected virtual void OnRunEnded(bool noStamina)
	{
	}

	protected static float Stat(StatDataModel.EnumStatsType type)
	{
		return MonoBehaviourSingleton<StatsManager>.Instance.GetCurrentResource(type);
	}

	private void OnCountdownFinished(object sender, System.EventArgs e)
	{
		_countdown.OnCountdownFinishedEvent -= OnCountdownFinished;
		_running = true;
		LeanTouch.OnFingerDown += OnFingerDown;
		OnRunStarted();
	}

	private void OnFingerDown(LeanFinger finger)
	{
		if (!_running || !Repetition())
		{
			return;
		}
		_reps++;
		List<string> stats = _prop.GetList<string>("Stats");
		for (int i = 0; i + 1 < stats.Count; i += 2)
		{
			MonoBehaviourSingleton<StatsManager>.Instance.GetStat(stats[i]).Consume((float)StringToFormula.Eval(stats[i + 1]));
		}
	}

	private void OnRewardAnimationFinished(bool noStamina, bool nextLevelReached, float efficiencyRating, int coinAmount)
	{
		if (coinAmount > 0)
		{
			MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(IncentivesDataModel.EnumIncentiveType.COINS, coinAmount);
		}
		MonoBehaviourSingleton<GUIManager>.Instance.ActiveHUDAfterGymActivity();
		// Good Luck follows the run that the activity's tutorial taught; its end starts the shop tutorial.
		if (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialCompleted(_tutorialId))
		{
			StartTutorial(TutorialManager.TutorialGoodLuck);
		}
	}

	/// <summary>Starts the tutorial unless it is completed or another one runs.</summary>
	private static bool StartTutorial(int tutorialId)
	{
		TutorialManager tutorials = MonoBehaviourSingleton<TutorialManager>.Instance;
		if (tutorials.CurrentTutorial != null || tutorials.IsTutorialCompleted(tutorialId))
		{
			return false;
		}
		tutorials.StartTutorial(tutorialId);
		return true;
	}
}
