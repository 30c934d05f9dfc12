/*
 * Event holding the pause state that GameTime has just switched to.
 */
namespace Events
{
	using ni.events;

	public class PauseChangedEvent : AbstractEvent
	{
		public PauseChangedEvent(bool paused)
		{
			this.Paused = paused;
		}

		public bool Paused;
	}
}
