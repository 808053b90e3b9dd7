using UnityEngine;

/// <summary>
/// The bedroom, where the pet goes to sleep in the bed the player owns.
/// </summary>
public class GameStateBedroom : GameStateDrinkPowerup
{
	private Transform _room;

	public override void Begin()
	{
		base.Begin();
		_room = MonoBehaviourSingleton<GameStateManager>.Instance.LoadRoom("Bedroom").transform;
		RefreshBed(null);
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.BedBought>(RefreshBed);
		// Awake in the bedroom, also when the game was left asleep.
		MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping = false;
		MonoBehaviourSingleton<UI.GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
	}

	public override void End()
	{
		base.End();
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.BedBought>(RefreshBed);
	}

	/// <summary>
	/// Puts the owned bed (its prop's prefab under Shop/Activities/) in the room in place of another one.
	/// </summary>
	private void RefreshBed(GameEvents.BedBought e)
	{
		PropDataModel bed = GameStateSleep.Bed;
		foreach (PropDataModel prop in MonoBehaviourSingleton<ActivityManager>.Instance.GetProps(bed.ActivityId))
		{
			Transform shown = _room.Find(prop.PrefabName);
			if (shown != null && prop != bed)
			{
				Object.Destroy(shown.gameObject);
			}
		}
		if (_room.Find(bed.PrefabName) == null)
		{
			Object.Instantiate(Resources.Load<GameObject>("Shop/Activities/" + bed.PrefabName), _room).name = bed.PrefabName;
		}
	}

	public void PlayFullOfStamina()
	{
		MonoBehaviourSingleton<Player>.Instance.SetTriggerAnimation(AnimationConstants.Triggers.IsStaminaFull);
	}

	public void StartSleepActivity()
	{
		MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(new GameStateSleep());
	}
}
