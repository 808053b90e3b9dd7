/// <summary>
/// The gym, where the activities start from.
/// </summary>
public class GameStateGym : GameStateDrinkPowerup
{
	public override void Begin()
	{
		base.Begin();
		MonoBehaviourSingleton<GameStateManager>.Instance.LoadRoom("Gym");
		MonoBehaviourSingleton<UI.GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Gym);
	}
}
