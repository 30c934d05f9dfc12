/*
 * Base for every tree node: doJob returns a NodeResult, where Running means call again later, and
 * childResult carries a finished child's result when Blackboard._think resumes the node.
 */
namespace ni.ai.b3 {
	public abstract class Node {

		private string myName;

		// Returns NodeResult
		public abstract NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running );

		public Node( string name )
			{
			myName = name;
			}

		public string getName () {
			return myName;
			}
		}
	}
