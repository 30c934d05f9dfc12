/*
 * Waits a random time per stack frame, kept as a deadline in the frame, and succeeds early when
 * the optional node, run directly on each call, returns Success.
 */
using EditorFactories;
using ni.utils.math;

namespace ni.ai.b3.nodes {

	public class RandomDelay : Node {

		private int myDelay;
		private int myDiff;
		private Node myNode;

		// Millisecs
		public RandomDelay ( int millisecs, int diff, Node tillSuccess = null )
			: base ( "Delay" )
			{
			myDelay = millisecs;
			myDiff = diff;
			myNode = tillSuccess;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			if ( myNode != null && myNode.doJob ( entity, blackboard, childResult ) == NodeResult.Success ) {
				return NodeResult.Success;
				}

			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();

			if ( stackEntry.myFloat == 0 ) {
				// Drawn once per frame with bounds millisecs minus diff and millisecs plus diff,
				// then turned into seconds; with 2000 and 500 the bounds are 1500 and 2500.
				float delay = NIMathUtils.randomNormal ( myDelay - myDiff, myDelay + myDiff ) / 1000f;

				stackEntry.myFloat = GameTime.GetTime ( true ) + delay;
				}

			if ( GameTime.GetTime ( true ) < stackEntry.myFloat ) {
				return NodeResult.Running;
				}

			return NodeResult.Success;
			}
		}
	}
