using UI.Controllers;
using UnityEngine;

/// <summary>
/// The treadmill: the indicator of its HUD's meter runs back and forth (the prop's MeterSpeed: meter lengths a
/// second) and a tap while it is inside the range (RangePosition, RangeWidth) is a step of StepDistance km;
/// a tap outside is a stumble. The HUD's stop button ends the run. The end raises RunTime, and
/// RunDepleteStaminaWithoutFailing when stamina ran out without a stumble.
/// </summary>
public class GameStateTreadmill : GameStateActivity
{
	private HUDTreadmillViewController _hud;
	private float _indicator;
	private float _startStamina;
	private int _stumbles;

	public GameStateTreadmill(ActivityDataModel activity) : base(activity, TutorialManager.TutorialGymTreadmill)
	{
	}

	public override void Begin()
	{
		base.Begin();
		_startStamina = Stat(StatDataModel.EnumStatsType.STAMINA);
		_hud = HUDTreadmillViewController.Create();
		_hud.Show();
		_hud.HideStopButton();
		_hud.SetRangePosition(_prop.GetProperty<float>("RangePosition"));
		_hud.SetRangeWidth(_prop.GetProperty<float>("RangeWidth"));
		_hud.SetIndicator(_indicator);
	}

	public override void End()
	{
		base.End();
		_hud.Hide();
	}

	protected override void OnRunStarted()
	{
		_hud.ActiveStopButton();
	}

	protected override void UpdateRun()
	{
		_indicator = Mathf.PingPong(RunTime * _prop.GetProperty<float>("MeterSpeed"), 1f);
		_hud.SetIndicator(_indicator);
	}

	protected override bool Repetition()
	{
		float rangeStart = _prop.GetProperty<float>("RangePosition");
		if (_indicator < rangeStart || _indicator > rangeStart + _prop.GetProperty<float>("RangeWidth"))
		{
			_stumbles++;
			return false;
		}
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.DistanceWalked { Quantity = _prop.GetProperty<float>("StepDistance") });
		return true;
	}

	protected override void OnRunEnded(bool noStamina)
	{
		EventManager events = MonoBehaviourSingleton<GameEngine>.Instance.EventManager;
		events.Raise(new GameEvents.RunTime { Quantity = RunTime });
		if (noStamina && _stumbles == 0)
		{
			events.Raise(new GameEvents.RunDepleteStaminaWithoutFailing { stamina = _startStamina });
		}
		// Gone before the reward shows (the stop button's own Hide then does nothing).
		_hud.Hide();
	}
}
