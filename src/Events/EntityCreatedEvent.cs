/*
 * Event object that carries one entity to its listeners.
 */
namespace Events
{
    using ni.events;

    public class EntityCreatedEvent : AbstractEvent
    {
        public Entity entity;

        public EntityCreatedEvent(Entity entity)
        {
            this.entity = entity;
        }
    }
}
