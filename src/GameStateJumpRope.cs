/// <summary>
/// The jump rope: each tap is a skip.
/// </summary>
public class GameStateJumpRope : GameStateActivity
{
	public GameStateJumpRope(ActivityDataModel activity) : base(activity, TutorialManager.TutorialGymJumpRope)
	{
	}

	protected override bool Repetition()
	{
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.RopeSkipped { Quantity = 1 });
		return true;
	}
}
