/*
 * Resolves a tree by key on every call and runs it directly, with no frame of its own, so that
 * tree reads this node's stack frame; an unknown key gives Failure.
 */
using ni.utils.str;

namespace ni.ai.b3 {

	public class LookupNode : Node {

		private ILookupTable myLookupTable;
		private Str myKey;

		public LookupNode ( ILookupTable lookupTable, Str key ) : base ("LookupNode") {
			myLookupTable = lookupTable;
			myKey = key;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {

			Node node = myLookupTable.get ( myKey );
			if ( node != null ) {
				return node.doJob ( entity, blackboard, NodeResult.Running );
				}

			return NodeResult.Failure;
			}
		}
	}
