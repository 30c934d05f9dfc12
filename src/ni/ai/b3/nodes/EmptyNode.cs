/*
 * Always succeeds at once, ignoring the entity, the blackboard and the child result.
 */
namespace ni.ai.b3.nodes {

	public class EmptyNode : Node {

		public EmptyNode () : base ("EmptyNode") {

			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			return NodeResult.Success;
			}
		}
	}
