/*
 * Event type that pairs a LevelObject with an active flag, both given to the constructor and kept
 * in public fields.
 */
namespace ni.game.based
{
    using ni.events;

    public class LevelSetActiveEvent : AbstractEvent
    {
        public LevelObject levelObject;
        public bool isActive;

        public LevelSetActiveEvent(LevelObject levelObject, bool isActive)
        {
            this.levelObject = levelObject;
            this.isActive = isActive;
        }
    }
}
