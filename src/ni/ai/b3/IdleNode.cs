/*
 * Returns Success at once on every call, doing nothing else.
 */
namespace ni.ai.b3 {

	public class IdleNode : Node {

		public IdleNode () : base ("IdleNode") {	
			
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			return NodeResult.Success;
			}
		}
	}
