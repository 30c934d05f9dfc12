/*
 * Declares three marker event classes with no members, each deriving from AbstractEvent.
 */
using ni.events;

namespace Events {
	public class AssetLoadedEvent : AbstractEvent {
	}
	
	public class AssetUnloadedEvent : AbstractEvent {
	}
	
	public class AssetFailedEvent : AbstractEvent {
	}
}
