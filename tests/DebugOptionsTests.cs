/*
 * Checks that debug options set through SROptions.Current reach the game: the fat and stamina
 * values reach StatsManager and the on-screen labels, and the camera options change the
 * SmoothFollowCamera's settings and its position.
 */
using UnityEngine;
using Xunit;

public class DebugOptionsTests : GameTest
{
	private static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	[Fact]
	public void StatOptionsReachStatsManagerAndTheStatBars()
	{
		BootAndEndTheTutorials();
		string weight = Label("WeightLabel");

		SROptions.Current.Fat = 40f;
		SROptions.Current.Stamina = 30f;
		Wait(0.1f);

		Assert.Equal(40f, StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.FAT).Value, 1);
		float stamina = StatsManager.Instance.GetStat(StatDataModel.EnumStatsType.STAMINA).Value;
		// The stamina check allows a whole point of drift over the wait, and the label shows the
		// truncated value over 100.
		Assert.Equal(30f, stamina, 0);
		Assert.NotEqual(weight, Label("WeightLabel"));
		Assert.Equal((int)stamina + "/100", Label("StaminaLabel"));

		// Fat ticks about 0.17 points in 30 s: the weight shown moves by its first decimal.
		Wait(30f);
		// After 30 s of fat ticks, the label must still match FitnessManager's weight rounded to
		// one decimal.
		Assert.Equal(FitnessManager.Instance.UnitAdaptedWeight.ToString("0.0") + " kg", Label("WeightLabel"));
	}

	[Fact]
	public void ACameraOptionChangesTheFollowCamerasSettings()
	{
		BootAndEndTheTutorials();
		SmoothFollowCamera camera = Camera.main.GetComponentInChildren<SmoothFollowCamera>();
		Vector3 before = camera.transform.position;

		SROptions.Current.Height = SROptions.Current.Height + 3f;
		SROptions.Current.XOffset = 1.5f;
		Wait(2f);

		Assert.Equal(1.5f, camera.currentSettings.TargetOffset.x);
		// The camera smooths its move, so after two seconds it only has to have risen by more than
		// 2 of the 3 units added.
		Assert.True(camera.transform.position.y > before.y + 2f, camera.transform.position.ToString());

		// Following the pet's body adds an empty offset point to it, not a second pet.
		camera.SetSettings(Player.Instance.transform, camera.defaultSettings);
		Wait(0.1f);
		// Exactly one Player must exist after following the pet's own transform.
		Assert.Single(Object.FindObjectsOfType<Player>());
	}
}
