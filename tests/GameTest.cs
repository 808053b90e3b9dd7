using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots a fresh game on the engine stand-in with a fresh data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		PlayerLoop.Reset();
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
	}

	protected static void Boot()
	{
		new GameObject("GameEngine").AddComponent<GameEngine>();
		PlayerLoop.Step(1f / 30f);
	}

	/// <summary>
	/// Boots and ends the first-session tutorials as a player does: Next on the welcome (its 20 coins), then
	/// Skip on the next one, which ends them all.
	/// </summary>
	protected static void BootAndEndTheTutorials()
	{
		Boot();
		TapTutorial(TutorialManager.TutorialWelcome, true);
		TapTutorial(TutorialManager.TutorialGameState, false);
		Assert.Null(TutorialManager.Instance.CurrentTutorial);
	}

	protected static void TapTutorial(int tutorialId, bool next)
	{
		for (float waited = 0f; waited < 30f; waited += 0.1f)
		{
			UI.Controllers.HUDTutorialViewController tutorial = TutorialManager.Instance.HUDTutorialViewController;
			if (tutorial != null && tutorial._currentTutorialDataModel != null && tutorial._currentTutorialDataModel.TutorialId == tutorialId
				&& tutorial.TutorialView.TutorialShown)
			{
				GameObject button = (next ? tutorial.TutorialView.NextButton : tutorial.TutorialView.SkipButton).gameObject;
				if (button.activeInHierarchy)
				{
					Assert.True(UICamera.Tap(button));
					return;
				}
			}
			Wait(0.1f);
		}
		Assert.Fail("tutorial " + tutorialId + " not shown");
	}

	/// <summary>Quits and boots again on the same data folder.</summary>
	protected static void Restart()
	{
		PlayerLoop.Quit();
		PlayerLoop.Reset();
		Boot();
	}

	protected static void Wait(float seconds)
	{
		PlayerLoop.Run(seconds);
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}
