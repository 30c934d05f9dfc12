using ni.events;

namespace ni.game.logic
{
	/// <summary>
	/// Event fired when a queued trigger's condition is confirmed, carrying the trigger's action
	/// name and optional parameter.
	/// </summary>
	public class TriggerCompletedEvent : AbstractEvent
	{
		public string TRIGGER_ACTION;
		public object myParameter;

		public TriggerCompletedEvent(string triggerAction, object parameter = null)
		{
			TRIGGER_ACTION = triggerAction;
			myParameter = parameter;
		}
	}
}
