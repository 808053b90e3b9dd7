using UI.Controllers;
using UI.Presenters.Tutorials;
using UnityEngine;
using Xunit;

public class TutorialsTests : GameTest
{
	private static TutorialManager Tutorials
	{
		get { return TutorialManager.Instance; }
	}

	/// <summary>
	/// Waits until the step is on screen and takes taps, and has found the element it points at.
	/// </summary>
	private static HUDTutorialViewPresenter Shown(int tutorialId)
	{
		for (float waited = 0f; waited < 60f; waited += 0.1f)
		{
			HUDTutorialViewController controller = Tutorials.HUDTutorialViewController;
			TutorialDataModel step = controller != null ? controller._currentTutorialDataModel : null;
			if (step != null && step.TutorialId == tutorialId && controller.TutorialView.TutorialShown
				&& (step.WidgetObject == "" || controller.TutorialView.HighlightedElement != null))
			{
				return controller.TutorialView;
			}
			Wait(0.1f);
		}
		Assert.Fail("tutorial " + tutorialId + " not shown");
		return null;
	}

	private static bool Saved(int tutorialId)
	{
		return UserDataManager.Instance.TutorialCompleted("Tutorial_" + tutorialId);
	}

	[Fact]
	public void FirstSessionTutorialsRunInTurnEndedByATapNextOrTheButtonTheyPointAt()
	{
		Boot();
		HUDTutorialViewPresenter welcome = Shown(TutorialManager.TutorialWelcome);
		Assert.NotEqual("", welcome.TextLabel.text);
		Assert.True(welcome.NextButton.gameObject.activeInHierarchy);
		uint coins = InventoryManager.Instance.Coins;

		// A tap anywhere ends a step without an end event, and its stats are applied (20 coins).
		Assert.True(UICamera.Tap(welcome.TextLabel.gameObject));
		Assert.False(welcome.gameObject.activeInHierarchy);
		Assert.True(Saved(TutorialManager.TutorialWelcome));

		// The game-states tutorial points at the show/hide button and waits for it; a tap elsewhere does nothing.
		HUDTutorialViewPresenter gameStates = Shown(TutorialManager.TutorialGameState);
		Assert.Equal(coins + 20, InventoryManager.Instance.Coins);
		Assert.False(gameStates.NextButton.gameObject.activeInHierarchy);
		Assert.True(gameStates.Arrow.gameObject.activeInHierarchy);
		UICamera.Tap(gameStates.TextLabel.gameObject);
		Wait(0.5f);
		Assert.True(gameStates.gameObject.activeInHierarchy);
		Assert.True(UICamera.Tap(gameStates.HighlightedElement));

		// Its steps: the gym button, then the jump rope, which a new player first unlocks with coins; the step
		// waits until the jump rope is started.
		HUDTutorialViewPresenter gym = Shown(TutorialManager.TutorialStepGymGameState);
		Assert.Equal(TutorialManager.TutorialGameState, Tutorials.CurrentTutorial.TutorialId);
		Assert.True(UICamera.Tap(gym.HighlightedElement));
		Shown(TutorialManager.TutorialStepJumpRopeGameState);
		Assert.Equal(TutorialManager.TutorialStepJumpRopeGameState, Tutorials.CurrentTutorialStep.TutorialId);
		Assert.True(UICamera.Tap(GameObject.Find("JumpRopeButtonLocked")));
		Assert.True(UICamera.Tap(GameObject.Find("BuyButton")));
		Wait(1f);
		Assert.False(Saved(TutorialManager.TutorialGameState));
		Assert.True(UICamera.Tap(GameObject.Find("JumpRopeButtonUnlocked")));
		Assert.True(Saved(TutorialManager.TutorialGameState));

		// The last one ends by Next; then no tutorial holds the way for later ones.
		HUDTutorialViewPresenter goodLuck = Shown(TutorialManager.TutorialGoodLuck);
		Assert.True(UICamera.Tap(goodLuck.NextButton.gameObject));
		Assert.True(Saved(TutorialManager.TutorialGoodLuck));
		Assert.True(Tutorials.IsMainTutorialFinished());
		Assert.Null(Tutorials.CurrentTutorial);
		Wait(5f);
		Assert.Null(Tutorials.CurrentTutorial);
	}

	[Fact]
	public void FinishedTutorialsStayFinishedAfterARestartAndSkipEndsTheFirstSession()
	{
		Boot();
		UICamera.Tap(Shown(TutorialManager.TutorialWelcome).NextButton.gameObject);

		// The sequence goes on where it stopped.
		Restart();
		HUDTutorialViewPresenter gameStates = Shown(TutorialManager.TutorialGameState);
		Assert.True(Tutorials.IsTutorialCompleted(TutorialManager.TutorialWelcome));

		Assert.True(UICamera.Tap(gameStates.SkipButton.gameObject));
		Assert.False(gameStates.gameObject.activeInHierarchy);
		Assert.Null(Tutorials.CurrentTutorial);
		Assert.True(Saved(TutorialManager.TutorialGoodLuck));

		Restart();
		Wait(10f);
		Assert.Null(Tutorials.CurrentTutorial);
		Assert.Null(Tutorials.HUDTutorialViewController);
		Assert.True(Tutorials.IsMainTutorialFinished());
	}

	[Fact]
	public void LowHungerStartsTheShopTutorialPointingAtTheShowHideButton()
	{
		Boot();
		UICamera.Tap(Shown(TutorialManager.TutorialWelcome).NextButton.gameObject);
		UICamera.Tap(Shown(TutorialManager.TutorialGameState).SkipButton.gameObject);
		Wait(1f);
		Assert.Null(Tutorials.CurrentTutorial);

		StatsManager.Instance.AddResource(StatDataModel.EnumStatsType.FOOD, -1000f);

		HUDTutorialViewPresenter shop = Shown(TutorialManager.TutorialShop);
		Assert.Equal(TutorialManager.TutorialShop, Tutorials.CurrentTutorial.TutorialId);
		Assert.True(UICamera.Tap(shop.HighlightedElement));
		Shown(TutorialManager.TutorialStepShopButton);
	}
}
