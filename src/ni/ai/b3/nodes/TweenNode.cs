/*
 * Behaviour-tree leaf that feeds a callback a progress value rising to 1 over a fixed duration,
 * and stays Running until that time has passed.
 */
using App.Collections;
using EditorFactories;
using Events;

namespace ni.ai.b3.nodes
{
    public class TweenNode : Node
    {
        private float myDelay;
        private FloatChangedCallback myOperation;

        public TweenNode(int millisecs, FloatChangedCallback operation) : base("TweenNode")
        {
            myDelay = millisecs / 1000.0f;
            myOperation = operation;
        }

        public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();

            // A zero myFloat means no end time has been stored yet, so the first call stores the
            // current time plus the delay. Example: 500 ms started at 10 s gives an end of 10.5;
            // at 10.2 s, 0.3 is left and progress is 1 - 0.3/0.5 = 0.4.
            if (stackEntry.myFloat == 0)
            {
                stackEntry.myFloat = GameTime.GetTime(true) + myDelay;
            }

            float time = stackEntry.myFloat - GameTime.GetTime(true);

            if (time >= 0)
            {
                myOperation(myDelay > 0f ? 1f - time / myDelay : 1f);
                return NodeResult.Running;
            }

            myOperation(1f);
            return NodeResult.Success;
        }
    }
}
