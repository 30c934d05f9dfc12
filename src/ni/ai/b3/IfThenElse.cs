/*
 * Runs a condition node, then one of two branch nodes, each in its own stack frame, and reports
 * Success once the chosen branch finishes, whatever that branch returned. A frame left Running is
 * resumed later by Blackboard._think.
 */
namespace ni.ai.b3 {

	public class IfThenElse : NodeCollection {

		private Node myCondition;	
		private Node myThen;
		private Node myElse;

		public IfThenElse ( Node aCondition, Node aThen, Node anElse, Node result )
			: base ( "IfThenElse" )
			{
			myCondition = aCondition;
			myThen = aThen;
			myElse = anElse;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();
			// A finished result arriving when this frame has not recorded the condition returns
			// Success at once.
			if ( childResult != NodeResult.Running && stackEntry.myNode != myCondition ) {
				return NodeResult.Success;
				}

			// First call
			if ( stackEntry.myNode == null )
				{
				blackboard.pushStackEntry ( myCondition );

				childResult = myCondition.doJob ( entity, blackboard );
				// Marks the condition as started; if it keeps running, _think later calls back
				// with its result and the branch is picked then.
				stackEntry.myNode = myCondition;
				if ( childResult == NodeResult.Running ) {
					return NodeResult.Running;
					}
				blackboard.popStackEntry ( myCondition );
				}

			// If we have condition, then we can check if-then-else
			if ( stackEntry.myNode != null ) {
				// Only Success picks the then branch; Failure or any other result picks else.
				if ( childResult == NodeResult.Success ) {
					blackboard.pushStackEntry ( myThen );
					childResult = myThen.doJob ( entity, blackboard );
					if (childResult == NodeResult.Running) {
						return NodeResult.Running;
						}
					blackboard.popStackEntry( myThen );
					}
				else {
					blackboard.pushStackEntry ( myElse );
					childResult = myElse.doJob ( entity, blackboard );
					if ( childResult == NodeResult.Running ) {
						return NodeResult.Running;
						}
					blackboard.popStackEntry ( myElse );
					}
				}

			return NodeResult.Success;
			}
		}
	}
