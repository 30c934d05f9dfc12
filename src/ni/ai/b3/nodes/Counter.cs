/*
 * Returns Running on each of the first count calls for one stack frame, raising that frame's myInt
 * each time, then Success; with count 2 the results are Running, Running, Success.
 */
namespace ni.ai.b3.nodes
{
	public class Counter : Node
	{
		private int myCount = 0;

		public Counter(int count) : base("Counter") {
			myCount = count;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();
			if ( stackEntry.myInt < myCount ) {
				stackEntry.myInt++;
				return NodeResult.Running;
				}

			return NodeResult.Success;
			}
		}
	}
