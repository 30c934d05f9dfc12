using ni.serialization;
using System.Collections.Generic;
using ni.utils.calc;
using AppGlobals;

namespace ni.game.logic
{
	/// <summary>
	/// Links a loaded condition to an action name. Each change reported by the condition fires a
	/// TriggerEvent, and once the whole condition holds the trigger is queued. syncCheckTriggers
	/// then confirms the condition and fires TriggerCompletedEvent. The pending queue is static, so
	/// triggers from every LogicManager share it.
	/// </summary>
	public class Trigger: ISerializable
	{
		private static List<Trigger> triggersToCheck = new List<Trigger>();
	
		private LogicManager myLogicManager;
		private ICalcCondition  myCondition;
		private string myAction;
		private bool myUnlistenAfterCompleted;
		private string myOp;
		private object myParameter;
		
		public Trigger(LogicManager logicManager)
		{
			myLogicManager = logicManager;
		}
		
		public void startListen()
		{
			// On every callback a TriggerEvent is fired. The trigger is queued only if the full
			// condition passes, and only once, because of the IndexOf check.
			myCondition.startListen((condition) =>
			{
				Globals.Events.fireEvent(new TriggerEvent(myAction, condition, myCondition));
				if (myCondition.check() && triggersToCheck.IndexOf(this) == -1)
				{
					triggersToCheck.Add(this);
				}
			});
		}

		/// <summary>
		/// Rechecks each queued trigger, because its condition may have changed since it was
		/// queued. A trigger that still fails stays queued for the next call. The list is walked
		/// from the end so that RemoveAt does not skip entries.
		/// </summary>
		public static void syncCheckTriggers()
		{
			if (triggersToCheck.Count == 0) return;

			for (int i = triggersToCheck.Count - 1; i >= 0; i--)
			{
				Trigger t = triggersToCheck[i];
				if (t.myCondition.check())
				{
					if (t.myUnlistenAfterCompleted) t.myCondition.stopListen();
					Globals.Events.fireEvent(new TriggerCompletedEvent(t.myAction, t.myParameter));
					triggersToCheck.RemoveAt(i);
					
				}
			}
		}
		
		public void stopListen()
		{
			myCondition.stopListen();
		}
		
		public void serialize(JsonSerializer serializer)
		{
			serializer.add("action", myAction);
			myCondition.serialize(serializer);
			if (myUnlistenAfterCompleted) serializer.add("unlistenAfterCompleted", myUnlistenAfterCompleted);
			if (myParameter != null && myParameter.ToString().Length > 0) serializer.add("parameter", myParameter.ToString());
		}

		public void unSerialize(JsonSerializer serializer)
		{
			// "op" must be read first, because it chooses which condition type CalcConditionFabric
			// builds before that condition reads its own fields.
			myOp = serializer.getString("op", string.Empty);
			myCondition = CalcConditionFabric.create(myLogicManager, myOp);
			myAction = serializer.getString("action", string.Empty);
			myUnlistenAfterCompleted = serializer.getBool("unlistenAfterCompleted", false);

			myParameter = serializer.getString("parameter");
			
			myCondition.unSerialize(serializer);
		}

		public void setParameter(object parameter)
		{
			myParameter = parameter;
		}

		public object getParameter()
		{
			return myParameter;
		}

		public string getAction()
		{
			return myAction;
		}

		public string getOp()
		{
			return myOp;
		}
		
		public ICalcCondition getCondition()
		{
			return myCondition;
		}
	}
}
