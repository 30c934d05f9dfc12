/*
 * Event type derived from AbstractEvent, with no fields of its own.
 */
namespace ni.game.based
{
    using ni.events;

    public class LevelUnLoadedEvent : AbstractEvent
    {
    }
}
