/*
 * Behaviour-tree composite that runs its children in order until one of them fails. Its progress
 * lives in the blackboard's current stack entry: myNodes caches the child list and myInt is the
 * index of the child in progress, so a Running child is resumed from the same place on the next
 * call.
 */
using System.Collections.Generic;
using Events;

namespace ni.ai.b3
{
    public class Sequence : NodeCollection
    {
        public Sequence(string name) : base(name)
        {
        }

        public Sequence(string name, params Node[] nodes) : base(name, nodes)
        {
        }

        public Sequence(string name, List<Node> nodes) : base(name, nodes)
        {
        }

        public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();

            if (stackEntry.myNodes == null)
            {
                stackEntry.myNodes = this.getNodes();
                stackEntry.myInt = 0;
            }

            // A resumed child's Failure fails the whole sequence, and its Success advances to the
            // next child. Running resumes at the stored index.
            if (childResult == NodeResult.Failure)
            {
                return NodeResult.Failure;
            }
            else if (childResult == NodeResult.Success)
            {
                stackEntry.myInt = stackEntry.myInt + 1;
            }

            List<Node> nodes = stackEntry.myNodes;

            int size = nodes.Count;

            for (int i = stackEntry.myInt; i < size; i++)
            {
                stackEntry.myInt = i;
                Node node = nodes[i];

                blackboard.pushStackEntry(node);

                NodeResult result = node.doJob(entity, blackboard, NodeResult.Running);

                // The child's stack entry stays pushed while it runs, and is popped only once it
                // finishes.
                if (result == NodeResult.Running)
                {
                    return NodeResult.Running;
                }
                else if (result == NodeResult.Failure)
                {
                    blackboard.popStackEntry(node);
                    return NodeResult.Failure;
                }
                else
                {
                    blackboard.popStackEntry(node);
                }
            }

            // Every child succeeded; an empty child list also succeeds.
            return NodeResult.Success;
        }
    }
}
