/*
 * Event holding the queued work request a worker is headed for.
 */
using ni.events;

namespace ni.game.logic.workqueue
{
    public class WorkerRunningToEntity : AbstractEvent
    {
        public AddEntityToQueueEvent myAddEntityToQueueEvent;

        public WorkerRunningToEntity(AddEntityToQueueEvent evt)
        {
            myAddEntityToQueueEvent = evt;
        }
    }
}
