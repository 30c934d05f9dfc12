/*
 * A completed trigger whose action is "levelCompleted" makes clearQueue empty the work queue.
 */
namespace ni.game.logic.workqueue
{
    public static partial class UnitWorkQueue
    {
        private static void onTriggerCompleted(TriggerCompletedEvent evt)
        {
            if (evt.TRIGGER_ACTION == "levelCompleted")
            {
                clearQueue();
            }
        }
    }
}
