/*
 * Event object that carries the entity the pointer entered.
 */
namespace Events
{
    using ni.events;

    public class EntityHoverEnterEvent : AbstractEvent
    {
        public Entity entity;

        public EntityHoverEnterEvent(Entity entity)
        {
            this.entity = entity;
        }
    }
}
