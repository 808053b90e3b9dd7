using System;
using UnityEngine;

/// <summary>
/// The pet asleep in the bedroom: stamina restores by the bed's StaminaPerSecond and the time slept is told by
/// SleepTimeUpdate. Waking up takes WakeUpTime, then the pet is back in the bedroom.
/// </summary>
public class GameStateSleep : GameStateManager.GameState
{
	/// <summary>The bed the player owns (the sleep activity's level), the first one before any is bought.</summary>
	public static PropDataModel Bed
	{
		get
		{
			ActivityDataModel sleep = MonoBehaviourSingleton<ActivityManager>.Instance.GetActivity("com.fitthefat2.activity_sleep");
			return sleep.GetPropData(Math.Max(1u, MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(sleep.ItemId)));
		}
	}

	public static float StaminaPerSecond { get { return Bed.GetProperty<float>("StaminaPerSecond"); } }
	private const float WakeUpTime = 1f;

	private float _wakeUpTimeLeft = -1f;
	private Action _onWokeUp;

	public override void Begin()
	{
		MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping = true;
		MonoBehaviourSingleton<Player>.Instance.SetWardrobeColor(true);
		MonoBehaviourSingleton<UI.GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
	}

	public override void Update()
	{
		if (_wakeUpTimeLeft >= 0f)
		{
			_wakeUpTimeLeft -= Time.deltaTime;
			if (_wakeUpTimeLeft < 0f)
			{
				MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateBedroom());
				if (_onWokeUp != null)
				{
					_onWokeUp();
				}
			}
			return;
		}
		MonoBehaviourSingleton<StatsManager>.Instance.AddResource(StatDataModel.EnumStatsType.STAMINA, StaminaPerSecond * Time.deltaTime);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.SleepTimeUpdate { DeltaTime = Time.deltaTime });
	}

	public override void End()
	{
		MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping = false;
		MonoBehaviourSingleton<Player>.Instance.SetWardrobeColor(false);
	}

	/// <summary>
	/// Wakes the pet: once awake it is in the bedroom, then onWokeUp runs. A second call while waking is
	/// ignored.
	/// </summary>
	public void PlayerWakeUp(Action onWokeUp = null)
	{
		if (_wakeUpTimeLeft >= 0f)
		{
			return;
		}
		_wakeUpTimeLeft = WakeUpTime;
		_onWokeUp = onWokeUp;
	}
}
