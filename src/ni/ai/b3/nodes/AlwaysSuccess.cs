/*
 * Runs an optional child in its own stack frame and returns Running while that child runs;
 * otherwise returns Success, whatever the child returned or when there is no child.
 */
namespace ni.ai.b3.nodes {

	public class AlwaysSuccess : Node {

		private Node myContent;

		public AlwaysSuccess ( Node node = null ) : base ( "AlwaysSuccess" ) {
			myContent = node;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			if ( myContent != null ) {
				blackboard.pushStackEntry ( myContent );
				childResult = myContent.doJob ( entity, blackboard );
				if ( childResult == NodeResult.Running ) {
					return NodeResult.Running;
					}
				blackboard.popStackEntry ( myContent );
				}
			return NodeResult.Success;
			}
		}
	}
