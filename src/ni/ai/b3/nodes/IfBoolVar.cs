/*
 * Succeeds when the named blackboard bool is true and fails otherwise, including when the name was
 * never set.
 */
using ni.utils.str;

namespace ni.ai.b3.nodes {

	public class IfBoolVar : Node {

		private Str myName;

		public IfBoolVar(Str name) : base("IfBoolVar") {
			myName = name;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			if ( blackboard.getBoolVar( myName ) ) {
				return NodeResult.Success;
				}
			return NodeResult.Failure;
			}
		}
	}
