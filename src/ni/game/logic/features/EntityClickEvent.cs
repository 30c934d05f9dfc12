/*
 * Event carrying one Entity, which the constructor sets into a readonly field.
 */
using ni.events;
using Events;
using ni.utils.calc;

namespace ni.game.logic.features
{
    public class EntityClickEvent : AbstractEvent
    {
        public readonly Entity myEntity;

        public EntityClickEvent(Entity entity) : base()
        {
            myEntity = entity;
        }
    }
}
