/*
 * Carries resources spent and the position of the target entity. It is fired when a job is queued
 * and its cost is paid.
 */
using System.Collections.Generic;
using UnityEngine;
using ni.events;
using ni.utils.calc;

namespace ni.game.logic.workqueue
{
    public class ResourcesRemovedEvent : AbstractEvent
    {
        public List<CalcVarBase> RESOURCES;
        public Vector3 POSITION;

        public ResourcesRemovedEvent(List<CalcVarBase> resources, Vector3 position)
        {
            RESOURCES = resources;
            POSITION = position;
        }
    }
}
