/*
 * Replaces the blackboard's root tree with the one registered under the name; setRootTask stops
 * the current tick's resume loop, and think then clears the stack so the new tree starts on the
 * next tick.
 */
using ni.utils.debug;
using ni.utils.str;

namespace ni.ai.b3.nodes {

	public class SetB3 : Node {

		private ILookupTable myTable;
		private Str myB3Name;

		public SetB3( ILookupTable table, Str b3Name ) : base("SetB3") {
			myTable = table;
			myB3Name = b3Name;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			
			Node node = myTable.get ( myB3Name );
			Guard.NullLocalVariable ( node, "Cannot find B3: " + myB3Name );

			blackboard.setRootTask ( node );
			return NodeResult.Success;
			}
		}
	}
