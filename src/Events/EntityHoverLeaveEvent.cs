/*
 * Event object that carries the entity the pointer left.
 */
namespace Events
{
    using ni.events;

    public class EntityHoverLeaveEvent : AbstractEvent
    {
        public Entity entity;

        public EntityHoverLeaveEvent(Entity entity)
        {
            this.entity = entity;
        }
    }
}
