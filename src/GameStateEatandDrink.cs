using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the kitchen: the food and drinks the inventory puts on the plate (FoodPlacer, DrinksPlacer)
/// are eaten after EatTime; food raises FoodEaten, a powerup PowerupConsumed, then the inventory takes the
/// next item.
/// </summary>
public class GameStateEatandDrink : GameStateManager.GameState
{
	private const float EatTime = 2f;

	private float _eatTimeLeft = -1f;

	public override void Begin()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.InventoryFoodButtonEvent>(OnFoodOnPlate);
	}

	public override void Update()
	{
		if (_eatTimeLeft < 0f)
		{
			return;
		}
		_eatTimeLeft -= Time.deltaTime;
		if (_eatTimeLeft < 0f)
		{
			Eat();
		}
	}

	public override void End()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.InventoryFoodButtonEvent>(OnFoodOnPlate);
		// What is on the plate when the room changes is eaten at once, so it is not lost.
		if (_eatTimeLeft >= 0f)
		{
			_eatTimeLeft = -1f;
			Eat();
		}
	}

	private void OnFoodOnPlate(GameEvents.InventoryFoodButtonEvent e)
	{
		_eatTimeLeft = EatTime;
	}

	private void Eat()
	{
		Transform mouth;
		if (!MonoBehaviourSingleton<Player>.Instance.TryGetBone(HumanBodyBones.Head, out mouth))
		{
			mouth = MonoBehaviourSingleton<Player>.Instance.transform;
		}
		int powerupLayer = LayerMask.NameToLayer("PowerupItems");
		List<GameObject> food = new List<GameObject>();
		List<GameObject> powerups = new List<GameObject>();
		foreach (string placer in new[] { "FoodPlacer", "DrinksPlacer" })
		{
			GameObject plate = GameObject.FindWithTag(placer);
			if (plate == null)
			{
				continue;
			}
			foreach (Transform item in plate.transform)
			{
				(item.gameObject.layer == powerupLayer ? powerups : food).Add(item.gameObject);
			}
		}

		EventManager events = MonoBehaviourSingleton<GameEngine>.Instance.EventManager;
		if (food.Count > 0)
		{
			events.Raise(new GameEvents.FoodEaten { MouthTransform = mouth, FoodItems = food });
		}
		if (powerups.Count > 0)
		{
			events.Raise(new GameEvents.PowerupConsumed { MouthTransform = mouth, PowerupItems = powerups });
		}
		MonoBehaviourSingleton<UI.GUIManager>.Instance.PopupInventoryViewController.ActivateNextStepInventory();
	}
}
