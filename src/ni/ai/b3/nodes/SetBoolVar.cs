/*
 * Behaviour-tree leaf that writes a fixed boolean under a fixed name into the blackboard and
 * reports Success on the same call, so it is never Running.
 */
using ni.utils.str;
using Events;

namespace ni.ai.b3.nodes
{
    public class SetBoolVar : Node
    {
        private Str myName;
        private bool myValue;

        public SetBoolVar(Str name, bool value) : base("SetBoolVar")
        {
            this.myName = name;
            this.myValue = value;
        }

        public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            blackboard.setBoolVar(myName, myValue);

            return NodeResult.Success;
        }
    }
}
