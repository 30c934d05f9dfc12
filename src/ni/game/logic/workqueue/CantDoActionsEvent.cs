/*
 * Event with no data, fired when a work request is refused because its path is impassable or its
 * cost cannot be paid.
 */
using ni.events;

namespace ni.game.logic.workqueue
{
    public class CantDoActionsEvent : AbstractEvent
    {
        public CantDoActionsEvent()
        {
        }
    }
}
