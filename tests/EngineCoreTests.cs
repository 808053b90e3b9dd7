/*
 * Tests the engine core. Boot begins GameStateInit, which waits until every manager reports Ready
 * and then opens the bedroom. ChangeGameState ends the old state, begins the new one and then
 * raises ChangeNewState. EventManager delivers each event by its payload type. RecordingState
 * writes its Begin and End calls into a list shared with an event listener, so the test can assert
 * the order of calls and events in a single sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineCoreTests : GameTest
{
	private class RecordingState : GameStateManager.GameState
	{
		private readonly string _name;
		private readonly List<string> _log;

		public RecordingState(string name, List<string> log)
		{
			_name = name;
			_log = log;
		}

		public override void Begin() { _log.Add(_name + ".Begin"); }
		public override void End() { _log.Add(_name + ".End"); }
		public override string ToString() { return _name; }
	}

	[Fact]
	public void BootBeginsGameStateInitWhichWaitsForEveryManagerThenOpensTheBedroom()
	{
		Boot();

		Assert.True(GameStateManager.Instance.IsInState<GameStateInit>());
		List<string> managers = GameEngine.Instance.AllManagers.Select(m => m.GetType().Name).ToList();
		Assert.Contains("PlayFabManager", managers);
		Assert.Contains("UserDataManager", managers);
		Assert.Contains("StatsManager", managers);
		Assert.Contains("TutorialManager", managers);
		// Right after boot at least one manager is not ready, so it is the three-second wait that
		// makes them all ready.
		Assert.Contains(GameEngine.Instance.AllManagers, m => !m.Ready());

		Wait(3f);

		Assert.True(GameStateManager.Instance.IsInState<GameStateBedroom>());
		Assert.All(GameEngine.Instance.AllManagers, m => Assert.True(m.Ready(), m.GetType().Name));
		Assert.NotNull(Player.Instance);
	}

	[Fact]
	public void ChangingStateEndsTheOldOneBeginsTheNewOneThenRaisesChangeNewState()
	{
		Boot();
		Wait(3f);
		var log = new List<string>();
		// The listener also records currentGameState, which shows that the new state is already
		// current when ChangeNewState fires.
		GameEngine.Instance.EventManager.AddListener<GameEvents.ChangeNewState>(e => log.Add("ChangeNewState " + e.newState + " current " + GameStateManager.Instance.currentGameState));

		GameStateManager.Instance.ChangeGameState(new RecordingState("A", log));
		GameStateManager.Instance.ChangeGameState(new RecordingState("B", log));

		// The bedroom's End is not logged because it is not a RecordingState; the new state's
		// Begin always comes before the event, and B begins only after A ends.
		Assert.Equal(new[] {
			"A.Begin", "ChangeNewState A current A",
			"A.End", "B.Begin", "ChangeNewState B current B" }, log);
		Assert.False(GameStateManager.Instance.IsInState<GameStateBedroom>());
	}

	[Fact]
	public void EventManagerDeliversToListenersOfThePayloadTypeUntilRemoved()
	{
		// A standalone EventManager needs no boot; after RemoveListener, the second ShopShown is
		// not heard, while the ShopClosed listener is left in place.
		var events = new EventManager();
		var heard = new List<string>();
		System.Action<GameEvents.ShopShown> onShown = e => heard.Add("shown");
		System.Action<GameEvents.ShopClosed> onShop = e => heard.Add("shop");
		events.AddListener(onShown);
		events.AddListener(onShop);

		events.Raise(new GameEvents.ShopShown());
		events.RemoveListener(onShown);
		events.Raise(new GameEvents.ShopShown());
		events.Raise(new GameEvents.ShopClosed());

		Assert.Equal(new[] { "shown", "shop" }, heard);
	}
}
