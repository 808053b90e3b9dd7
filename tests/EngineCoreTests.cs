using System.Collections.Generic;
using Xunit;

public class EngineCoreTests : GameTest
{
	[Fact]
	public void EventManagerDeliversToListenersOfThePayloadTypeUntilRemoved()
	{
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
