/*
 * A timer built on a linear FloatTween that moves a value from its start to 1 over a given time.
 * It reports each value to an external delegate and runs checkpoint callbacks as the value passes
 * their keys. Checkpoints are kept in a sorted dictionary; each one that fires is moved to a
 * backup dictionary, and on completion the backup becomes the active set, so a repeatable timer
 * fires them again on the next cycle. setCoeffForRemainingTime rebuilds the tween from the current
 * value so the rest of the cycle runs faster or slower. Construction does not start the timer;
 * start and stop add and remove the tween with TweenManager.
 */
using App.Collections;
using EditorFactories;
using Events;
using System.Collections.Generic;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.logic.features
{
    public class TimerTween
    {
        public delegate void ExternalDelegate(float value);

        private FloatTween myTween;
        private float myCurrentValue = 0;
        private System.Collections.Generic.SortedDictionary<float, VoidCallback> myCheckPointActions;
        private System.Collections.Generic.SortedDictionary<float, VoidCallback> myCheckPointActionsBackup = new System.Collections.Generic.SortedDictionary<float, VoidCallback>();
        private List<float> myItemsToRemove = new List<float>();
        /// <summary>
        /// Lowest checkpoint key still pending. Updates below it skip the dictionary scan entirely.
        /// </summary>
        private float myNextCheckpointValue = 0f;
        private bool isRunning = false;
        private float myTime;
        private float myCycleTime;
        private ExternalDelegate myTweenExternalDelegate;

        private VoidCallback myTweenCompletedDelegate;

        private bool myTimerRepeatable;

        public TimerTween(float time, ExternalDelegate externalActionDelegate, VoidCallback tweenCompletedDelegate, bool isTimerRepeatable, SortedDictionary<float, VoidCallback> checkPointActions = null)
        {
            // The input time is divided by 1000; for example, 2500 becomes 2.5. myCycleTime keeps
            // the full-cycle length used when the timer repeats.
            myTime = time / 1000f;
            myCycleTime = myTime;
            myTweenExternalDelegate = externalActionDelegate;
            myTweenCompletedDelegate = tweenCompletedDelegate;
            myTimerRepeatable = isTimerRepeatable;

            // The caller's dictionary is used directly rather than copied, so entries that fire
            // are removed from it.
            myCheckPointActions = checkPointActions;

            initTween();
        }

        public void setExternalDelegate(ExternalDelegate externalDelegate)
        {
            myTweenExternalDelegate = externalDelegate;
        }

        private void initTween(float initialValue = 0)
        {
            // The tween runs from initialValue to 1. Checkpoints are checked only once the value
            // reaches myNextCheckpointValue, which starts at 0, so the first update always scans.
            myTween = new FloatTween(myTime, initialValue, 1, EasingFunctions.Linear, (value) =>
            {
                myCurrentValue = (float)value;
                if ((float)value >= myNextCheckpointValue)
                {
                    executeCheckpoints((float)value);
                }
                if (myTweenExternalDelegate != null)
                {
                    myTweenExternalDelegate((float)value);
                }
            }, true);
            myTween.SetCompletedCallback(() =>
            {
                onTweenCompleted();
            });
        }

        private void onTweenCompleted()
        {
            // The completion delegate runs before checkpoints are restored or the next cycle
            // begins.
            myTweenCompletedDelegate();

            myNextCheckpointValue = 0f;

            // Only checkpoints that fired during this cycle carry over into the next one.
            myCheckPointActions = new SortedDictionary<float, VoidCallback>(myCheckPointActionsBackup);
            myCheckPointActionsBackup.Clear();

            if (myTimerRepeatable)
            {
                // The timer restarts with the full cycle length, which setCoeffForRemainingTime
                // may have scaled.
                myTime = myCycleTime;
                initTween();
                start();
            }
        }

        /// <summary>
        /// Example: keys 0.25, 0.5 and 0.75, value 0.6, next 0. The 0.25 and 0.5 checkpoints fire,
        /// then 0.75 exceeds 0.6, so next becomes 0.75 and the scan stops. Fired keys are moved
        /// afterwards because the dictionary cannot change while it is being enumerated.
        /// </summary>
        private void executeCheckpoints(float value)
        {
            if (myCheckPointActions == null)
            {
                myNextCheckpointValue = 1f;
                return;
            }

            var enumerator = myCheckPointActions.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                // A key added below the current lower bound is skipped for the rest of this cycle.
                if(item.Key < myNextCheckpointValue)
                {
                    continue;
                }

                if (item.Key > value)
                {
                    myNextCheckpointValue = item.Key;
                    break;
                }

                item.Value();
                myItemsToRemove.Add(item.Key);
            }

            for (int i = 0; i < myItemsToRemove.Count; ++i)
            {
                myCheckPointActionsBackup.Add(myItemsToRemove[i], myCheckPointActions[myItemsToRemove[i]]);
                myCheckPointActions.Remove(myItemsToRemove[i]);
            }

            if (myCheckPointActions.Count == 0)
            {
                // With nothing left, the bound moves to 1, so the remaining updates skip scanning.
                myNextCheckpointValue = 1f;
            }
            myItemsToRemove.Clear();
        }

        /// <summary>
        /// percentage is in the tween's 0..1 value space; for example, 0.5 fires halfway through.
        /// SortedDictionary.Add throws on a duplicate key.
        /// </summary>
        public void addCheckpoint(float percentage, VoidCallback voidDelegate)
        {
            if (myCheckPointActions == null)
            {
                myCheckPointActions = new SortedDictionary<float, VoidCallback>();
            }
            myCheckPointActions.Add(percentage, voidDelegate);
        }

        /// <summary>
        /// Example: with myTime 10 and progress 0.4, 6 seconds remain; coeff 2 gives myTime 3 and
        /// scales the cycle from 10 to 5. The new tween resumes from the current value. If the
        /// timer is stopped, the tween is rebuilt but not added.
        /// </summary>
        public void setCoeffForRemainingTime(float coeff)
        {
            float remainingTimeInSeconds = myTime * (1f - myTween.GetProgress());

            TweenManager.RemoveTween(myTween);
            myTime = remainingTimeInSeconds / coeff;
            myCycleTime /= coeff;
            initTween(myCurrentValue);

            if (isRunning)
            {
                TweenManager.AddTween(myTween);
            }
        }

        public void start()
        {
            TweenManager.AddTween(myTween);

            isRunning = true;
        }

        public void stop()
        {
            TweenManager.RemoveTween(myTween);

            isRunning = false;
        }
    }
}
