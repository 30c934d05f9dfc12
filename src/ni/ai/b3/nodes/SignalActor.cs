/*
 * Behaviour-tree leaf that fires a fixed signal string through the blackboard and succeeds at
 * once, without waiting for any reaction.
 */
using ni.utils.str;
using Events;

namespace ni.ai.b3.nodes
{
    public class SignalActor : Node
    {
        private string mySignal;

        public SignalActor(string signal) : base("SignalActor")
        {
            this.mySignal = signal;
        }

        public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            blackboard.fireSignal(mySignal);

            return NodeResult.Success;
        }
    }
}
