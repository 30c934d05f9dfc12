/*
 * Event object that carries one App.Caching.Entity to its listeners.
 */
namespace Events
{
    using ni.events;

    public class EntityLinkedEvent : AbstractEvent
    {
        public App.Caching.Entity myEntity;

        public EntityLinkedEvent(App.Caching.Entity entity)
        {
            myEntity = entity;
        }
    }
}
