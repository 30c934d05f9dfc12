/*
 * Waits a fixed time, keeping its deadline in the node's stack frame, and succeeds early once an
 * optional node, run directly on each call, returns Success.
 */
using EditorFactories;

namespace ni.ai.b3.nodes {

	public class Delay : Node {

		private float myDelay;
		private Node myNode;

		// Millisecs
		public Delay ( int millisecs, Node tillSuccess = null ) : base ("Delay") {
			// Milliseconds to seconds, so 1500 becomes 1.5.
			myDelay = millisecs/1000f;
			myNode = tillSuccess;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running )
			{
			if ( myNode != null && myNode.doJob ( entity, blackboard, childResult ) == NodeResult.Success ) {
				return NodeResult.Success;
				}

			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();

			// A fresh frame holds 0, so the deadline is set on the first call only.
			if ( stackEntry.myFloat == 0 ) {
				stackEntry.myFloat = GameTime.GetTime ( true ) + myDelay;
				}

			if ( GameTime.GetTime ( true ) < stackEntry.myFloat ) {
				return NodeResult.Running;
				}

			return NodeResult.Success;
			}
		}
	}
