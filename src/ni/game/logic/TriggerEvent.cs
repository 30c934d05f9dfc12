using ni.events;
using ni.utils.calc;

namespace ni.game.logic
{
	/// <summary>
	/// Event fired on each change a trigger's condition reports, carrying the action name, the
	/// condition part that reported the change, and the trigger's whole condition.
	/// </summary>
	public class TriggerEvent : AbstractEvent
	{
		public string TRIGGER_ACTION;
		public ICalcCondition TRIGGER_SUB_CONDITION;
		public ICalcCondition TRIGGER_CONDITION;
		
		public TriggerEvent(string triggerAction, ICalcCondition subCondition, ICalcCondition condition)
		{
			TRIGGER_ACTION = triggerAction;
			TRIGGER_SUB_CONDITION = subCondition;
			TRIGGER_CONDITION = condition;
		}
	}
}
