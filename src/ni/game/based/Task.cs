/*
 * Tracks whether one named level task is complete by listening for trigger events aimed at it and
 * re-checking their condition. init takes the starting state from the trigger's condition, starts
 * listening, and registers a destroy handler that stops listening. Callers learn about state
 * changes, and about every matching event, through two delegates.
 */
using ni.events;
using ni.game.logic;
using ni.utils.calc;

namespace ni.game.based
{
    public class Task : BaseObject
    {
        private string myName;
        private bool myIsComplete;

        private Trigger myTrigger;

        private IListenerHolder myTriggerEventListenerHolder;

        public delegate void OnChangeStateDelegate(bool isTaskComplete);

        public delegate void TriggerEventDelegate(TriggerEvent evt);

        private OnChangeStateDelegate myOnChangeStateDelegate;

        public TriggerEventDelegate myTriggerEventDelegate;

        public Task()
        {
        }

        public void init(string taskName, Trigger trigger)
        {
            myName = taskName;
            myIsComplete = trigger.getCondition().check();
            myTrigger = trigger;

            startListening();

            addDestroyHandler((HookHandler) (() => { stopListening(); }));
        }

        public void startListening()
        {
            myTriggerEventListenerHolder = listenEvents<TriggerEvent>((EventCallback<TriggerEvent>) (evt =>
            {
                // Matches only events whose action is "levelTask." plus the task name, for example
                // "levelTask.findKey" for a task named findKey. The event's condition, not the
                // stored trigger's, decides the new state.
                if (evt.TRIGGER_ACTION == ("levelTask." + getName()))
                {
                    bool newState = evt.TRIGGER_CONDITION.check();
                    if (newState != myIsComplete)
                    {
                        myIsComplete = newState;

                        // Fires only on an actual change, while myTriggerEventDelegate below fires
                        // for every matching event.
                        if (myOnChangeStateDelegate != null)
                        {
                            myOnChangeStateDelegate(myIsComplete);
                        }
                    }

                    if (myTriggerEventDelegate != null)
                    {
                        myTriggerEventDelegate(evt);
                    }
                }
            }));
        }

        public void addOnChangeStateDelegate(OnChangeStateDelegate changeStateDelegate)
        {
            // Same effect as +=, so several handlers are chained and called in the order added.
            if (myOnChangeStateDelegate != null)
            {
                myOnChangeStateDelegate += changeStateDelegate;
            }
            else
            {
                myOnChangeStateDelegate = changeStateDelegate;
            }
        }

        public void stopListening()
        {
            if (myTriggerEventListenerHolder != null)
            {
                myTriggerEventListenerHolder.unlisten();
                myTriggerEventListenerHolder = null;
            }
        }

        public bool isComplete()
        {
            return myIsComplete;
        }

        public string getName()
        {
            return myName;
        }

        public ICalcCondition getSubCondition(int index)
        {
            // Works only when the trigger's condition is an AndCondition. Otherwise the result is
            // null.
            AndCondition andCondition = myTrigger.getCondition() as AndCondition;
            if (andCondition != null)
            {
                return andCondition.getConditions()[index];
            }

            return null;
        }

        public string getLocalizedName()
        {
            // Wraps the name in percent signs, so "findKey" becomes "%findKey%".
            return "%" + getName() + "%";
        }
    }
}
