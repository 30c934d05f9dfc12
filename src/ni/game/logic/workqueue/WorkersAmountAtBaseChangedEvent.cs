/*
 * Carries a role and its number of workers parked at base, fired by UnitWorkQueue after those
 * rosters change or a job is queued.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.logic.workqueue
{
    public class WorkersAmountAtBaseChangedEvent : AbstractEvent
    {
        public Str ROLE;
        public int AMOUNT;

        public WorkersAmountAtBaseChangedEvent(Str role, int amount)
        {
            this.ROLE = role;
            this.AMOUNT = amount;
        }
    }
}
