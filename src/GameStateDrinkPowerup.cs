using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Base of the rooms where the pet drinks a powerup from the inventory (bedroom and gym): the drink is
/// held at the pet's mouth and consumed after DrinkTime, then the inventory takes the next item.
/// </summary>
public class GameStateDrinkPowerup : GameStateManager.GameState
{
	private const float DrinkTime = 2f;

	private GameObject _powerup;
	private Transform _mouth;
	private float _drinkTimeLeft;

	public void SetPowerup(GameObject powerup)
	{
		if (!MonoBehaviourSingleton<Player>.Instance.TryGetBone(HumanBodyBones.Head, out _mouth))
		{
			_mouth = MonoBehaviourSingleton<Player>.Instance.transform;
		}
		powerup.transform.parent = _mouth;
		powerup.transform.ResetLocal();
		_powerup = powerup;
		_drinkTimeLeft = DrinkTime;
	}

	public override void Update()
	{
		if (_powerup == null)
		{
			return;
		}
		_drinkTimeLeft -= Time.deltaTime;
		if (_drinkTimeLeft <= 0f)
		{
			Drink();
		}
	}

	public override void End()
	{
		// A drink under way when the room changes is finished at once, so the powerup is not lost.
		if (_powerup != null)
		{
			Drink();
		}
	}

	private void Drink()
	{
		GameObject powerup = _powerup;
		_powerup = null;
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.PowerupConsumed {
			MouthTransform = _mouth,
			PowerupItems = new List<GameObject> { powerup }
		});
		MonoBehaviourSingleton<UI.GUIManager>.Instance.PopupInventoryViewController.ActivateNextStepInventory();
	}
}
