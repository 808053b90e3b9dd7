/// <summary>
/// The dumbbells: each tap is a lift.
/// </summary>
public class GameStateDumbbells : GameStateActivity
{
	public GameStateDumbbells(ActivityDataModel activity) : base(activity, TutorialManager.TutorialGymDumbbells)
	{
	}

	protected override bool Repetition()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.DumbbelsRepMade { Quantity = 1 });
		return true;
	}
}
