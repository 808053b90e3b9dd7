using UnityEngine;

/// <summary>
/// The kitchen: its room holds the plate the inventory puts food on.
/// </summary>
public class GameStateKitchen : GameStateEatandDrink
{
	public override void Begin()
	{
		base.Begin();
		GameObject room = MonoBehaviourSingleton<GameStateManager>.Instance.LoadRoom("Kitchen");
		// The inventory finds the plate by these tags.
		room.transform.Find("FoodPlacer").gameObject.tag = "FoodPlacer";
		room.transform.Find("DrinksPlacer").gameObject.tag = "DrinksPlacer";
		MonoBehaviourSingleton<UI.GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Kitchen);
	}
}
