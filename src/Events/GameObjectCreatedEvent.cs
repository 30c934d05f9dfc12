/*
 * Event that carries one entity reference, set by its constructor.
 */
namespace Events
{
    using ni.events;

    public class GameObjectCreatedEvent : AbstractEvent
    {
        public Entity entity;

        public GameObjectCreatedEvent(Entity entity)
        {
            this.entity = entity;
        }
    }
}
