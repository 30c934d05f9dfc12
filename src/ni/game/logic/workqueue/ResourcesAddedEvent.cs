/*
 * Carries resources gained and the world position where they show up. It is fired when a worker
 * delivers a bag at its base and when a cancelled job is refunded.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.events;
using ni.utils.calc;

namespace ni.game.logic.workqueue
{
    public class ResourcesAddedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        public Vector3 POSITION;

        public ResourcesAddedEvent(List<CalcVarBase> resources, Vector3 position)
        {
            RESOURCES = resources;
            POSITION = position;
        }
    }
}
