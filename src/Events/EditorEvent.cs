/*
 * Empty base class for editor events, built on AbstractEvent.
 */
using ni.events;

namespace Events {
    public class EditorEvent : AbstractEvent {
    }
}
