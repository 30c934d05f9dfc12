namespace ni.ai.b3 {

	/// <summary>
	/// Runs its content repeatedly and counts finished runs in its own stack entry. Success and
	/// failure both count as a finished run.
	/// </summary>
	public class Repeater : Node {

		private Node myContent;
		private int myCount;

		// count == -1 means we repeat for ever
		public Repeater (Node content, int count) : base("Repeater") {
			myContent = content;
			myCount = count;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			// Taken before the push so that it refers to the repeater's own entry.
			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();
			blackboard.pushStackEntry ( myContent );
			NodeResult result = myContent.doJob ( entity, blackboard );

			// We are doing work, so return
			if ( myCount == -1 ) {
				// With a count of -1 the node always returns Running. Finished content is popped
				// so the next tick starts it afresh.
				if ( result != NodeResult.Running ) {
					blackboard.popStackEntry ( myContent );
					}
				return NodeResult.Running;
				}

			// At this point we know the node is not running, so it has failed or succeeded
			if ( result != NodeResult.Running ) {
				stackEntry.myInt++;
				blackboard.popStackEntry ( myContent );
				}

			if ( stackEntry.myInt == myCount ) {
				return NodeResult.Success;
				}

			return NodeResult.Running;
			}
		}
	}
