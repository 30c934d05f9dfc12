/*
 * Tests the event router: listeners registered for an event type get each fired event of that
 * type, in registration order, and stop once their holder unlistens, even from inside their own
 * delivery.
 */
using System.Collections.Generic;
using App.Data;
using ni.events;
using ni.game.gameresources.events;
using ni.utils.str;
using Xunit;

public class EventRouterTests
{
	[Fact]
	public void FiredEventsReachTheListenersOfTheirTypeUntilTheyUnlisten()
	{
		EventRouter router = new EventRouter();
		List<string> received = new List<string>();
		IListenerHolder first = router.registerListener<ResourceSetEvent>(e => received.Add("first " + e.RESOURCE_NAME + "=" + e.AMOUNT));
		router.registerListener<ResourceSetEvent>(e => received.Add("second " + e.RESOURCE_NAME));
		router.registerListener<PauseChangedEvent>(e => received.Add("pause"));

		router.fireEvent(new ResourceSetEvent(Str.create("gold"), 5));
		first.unlisten();
		router.fireEvent(new ResourceSetEvent(Str.create("wood"), 1));

		Assert.Equal(new[] { "first gold=5", "second gold", "second wood" }, received);
	}

	[Fact]
	public void ListenersCanBeRemovedByIdAndWhileAnEventIsDelivered()
	{
		EventRouter router = new EventRouter();
		int calls = 0;
		IListenerHolder self = null;
		// Unlistens itself during the first delivery, so only the first fire reaches it.
		self = router.registerListener<PauseChangedEvent>(e => { calls++; self.unlisten(); });
		router.registerListener<PauseChangedEvent>(e => calls += 10);

		router.fireEvent(new PauseChangedEvent());
		router.fireEvent(new PauseChangedEvent());
		router.unregisterListener<ResourceSetEvent>(1);

		// The first fire adds 1 + 10 and the second adds only 10; the removal call on a type with
		// no listeners changes nothing, so the total is 21.
		Assert.Equal(21, calls);
	}
}
