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

		// Its steps: the gym button, then the jump rope, which a new player owns; the jump rope's own tutorial
		// comes before the run.
		HUDTutorialViewPresenter gym = Shown(TutorialManager.TutorialStepGymGameState);
		Assert.Equal(TutorialManager.TutorialGameState, Tutorials.CurrentTutorial.TutorialId);
		Assert.True(UICamera.Tap(gym.HighlightedElement));
		HUDTutorialViewPresenter jumpRope = Shown(TutorialManager.TutorialStepJumpRopeGameState);
		Assert.Equal(TutorialManager.TutorialStepJumpRopeGameState, Tutorials.CurrentTutorialStep.TutorialId);
		Assert.True(jumpRope.Arrow.gameObject.activeInHierarchy);
		Assert.True(UICamera.Tap(jumpRope.HighlightedElement));
		Assert.True(Saved(TutorialManager.TutorialGameState));
		Assert.True(Tutorials.IsMainTutorialFinished());
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialGymJumpRope).NextButton.gameObject));

		// Back in the gym after the run, Good Luck; its end starts the shop tutorial, whose steps each point at
		// their button (the food to eat is in the inventory), and the shop tutorial's end the sleep tutorial.
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialGoodLuck).NextButton.gameObject));
		Assert.True(Saved(TutorialManager.TutorialGoodLuck));
		foreach (int step in new[] { TutorialManager.TutorialShop, TutorialManager.TutorialStepShopButton, TutorialManager.TutorialStepShopInfoFoodButton,
			TutorialManager.TutorialStepShopBuyFoodButton, TutorialManager.TutorialStepShopExitButton, TutorialManager.TutorialStepKitchenGameState })
		{
			Assert.True(UICamera.Tap(Shown(step).HighlightedElement));
		}
		Assert.True(UICamera.Tap(GameObject.Find("InventoryButton")));
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialStepInventoryFoodButton).HighlightedElement));
		Assert.True(Saved(TutorialManager.TutorialShop));
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialSleep).NextButton.gameObject));
		Shown(TutorialManager.TutorialStepSleepGameState);
	}

	[Fact]
	public void AGymTutorialShowsOnTheFirstPlayOnlyAndTheNoStaminaOneWhenStaminaRunsOut()
	{
		BootAndEndTheTutorials();
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		Wait(0.1f);
		Assert.True(UICamera.Tap(GameObject.Find("JumpRopeButtonUnlocked")));
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialGymJumpRope).NextButton.gameObject));
		Wait(3.5f);
		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 1f);
		UICamera.Tap(Player.Instance.gameObject);
		HUDTutorialViewPresenter noStamina = Shown(TutorialManager.TutorialNoStaminaInActivity);
		Wait(5f);
		Assert.True(GameStateManager.Instance.IsInState<GameStateGym>());
		Assert.True(UICamera.Tap(noStamina.NextButton.gameObject));
		// Closed after the run, it is followed by Good Luck, then the shop tutorial.
		Assert.True(UICamera.Tap(Shown(TutorialManager.TutorialGoodLuck).NextButton.gameObject));
		Shown(TutorialManager.TutorialShop);
		Tutorials.SkipTutorial();
		GameStateManager.Instance.ChangeGameState(new GameStateGym());
		Wait(0.1f);

		StatsManager.Instance.SetResource(StatDataModel.EnumStatsType.STAMINA, 100f);
		Assert.True(UICamera.Tap(GameObject.Find("JumpRopeButtonUnlocked")));
		Wait(0.1f);
		Assert.NotNull(GameObject.Find("PopupCountdownView"));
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
		// Good Luck is not first-session: it waits for the first gym run.
		Assert.False(Saved(TutorialManager.TutorialGoodLuck));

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
