/*
 * Carries the cost list that UnitWorkQueue fires after it refunds a cancelled job's cost.
 */
using System.Collections.Generic;
using ni.events;
using ni.utils.calc;

namespace ni.game.logic.workqueue
{
    public class RefundCostEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;

        /// <summary>
        /// Stores the list reference as given.
        /// </summary>
        public RefundCostEvent(List<CalcVarBase> resources)
        {
            RESOURCES = resources;
        }
    }
}
