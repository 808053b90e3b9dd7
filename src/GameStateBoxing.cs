/// <summary>
/// The punching bag: each tap is a punch. Punches each within the prop's StreakTime seconds of the one
/// before make a streak once StreakPunches of them are thrown.
/// </summary>
public class GameStateBoxing : GameStateActivity
{
	private float _lastPunchTime = float.NegativeInfinity;
	private int _streak;

	public GameStateBoxing(ActivityDataModel activity) : base(activity, TutorialManager.TutorialGymBoxing)
	{
	}

	protected override bool Repetition()
	{
		EventManager events = MonoBehaviourSingleton<GameEngine>.Instance.EventManager;
		events.Raise(new GameEvents.BoxingPunchUpdate { Quantity = 1 });
		_streak = RunTime - _lastPunchTime <= _prop.GetProperty<float>("StreakTime") ? _streak + 1 : 1;
		_lastPunchTime = RunTime;
		if (_streak >= _prop.GetProperty<int>("StreakPunches"))
		{
			events.Raise(new GameEvents.BoxingStreakUpdate { Quantity = 1 });
			_streak = 0;
		}
		return true;
	}
}
