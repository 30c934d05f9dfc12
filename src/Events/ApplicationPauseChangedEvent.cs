/*
 * Event that carries the application's new paused state.
 */
namespace Events
{
    using ni.events;

    public class ApplicationPauseChangedEvent : AbstractEvent
    {
        public bool Paused;

        public ApplicationPauseChangedEvent(bool paused)
        {
            this.Paused = paused;
        }
    }
}
