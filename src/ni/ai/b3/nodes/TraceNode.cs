/*
 * Behaviour-tree leaf that writes a fixed message to the editor logger and succeeds on the same
 * call, which lets a tree log the branches it runs.
 */
using ni.utils.str;
using Events;

namespace ni.ai.b3.nodes
{
    public class TraceNode : Node
    {
        private string myText;

        public TraceNode(string message) : base("TraceNode")
        {
            myText = message;
        }

        public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            EditorFactories.Logger.Log(myText);
            return NodeResult.Success;
        }
    }
}
