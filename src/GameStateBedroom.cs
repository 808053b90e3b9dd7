/// <summary>
/// The bedroom, where the pet goes to sleep.
/// </summary>
public class GameStateBedroom : GameStateDrinkPowerup
{
	public override void Begin()
	{
		base.Begin();
		MonoBehaviourSingleton<GameStateManager>.Instance.LoadRoom("Bedroom");
		// Awake in the bedroom, also when the game was left asleep.
		MonoBehaviourSingleton<PlayerManager>.Instance.IsSleeping = false;
		MonoBehaviourSingleton<UI.GUIManager>.Instance.ActiveHUDGameStates(true, UI.Controllers.EGameState.Bedroom);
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
