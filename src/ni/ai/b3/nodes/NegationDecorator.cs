/*
 * Runs its child directly in the caller's stack frame, turning Success into Failure and Failure
 * into Success; Running or any other result passes through.
 */
namespace ni.ai.b3.nodes {

	public class NegationDecorator : Node {

		private Node myNode;

		public NegationDecorator ( Node node ) : base ("NegationDecorator") {
			myNode = node;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			NodeResult result = myNode.doJob ( entity, blackboard );
			if ( result == NodeResult.Success ) {
				return NodeResult.Failure;
				}

			if ( result == NodeResult.Failure ) {
				return NodeResult.Success;
				}

			return result;
			}
		}
	}
