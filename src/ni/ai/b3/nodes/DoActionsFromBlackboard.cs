/*
 * Invokes the callback stored under the tag in the entity's WorkBlackboard component, not in the
 * Blackboard passed in, and always returns Success, including when the component or the callback
 * is missing.
 */
using App.Collections;
using App.Data;
using ni.utils.str;

namespace ni.ai.b3.nodes {

	public class DoActionsFromBlackboard : Node {

		private Str myTag;

		/// <summary>
		/// DoActionsFromBlackboard node runs blackboard.actions[myTag] actions
		/// </summary>
		/// <param name="tag">tag to run</param>
		public DoActionsFromBlackboard ( Str tag )
			: base ( "DoActionsFromBlackboard" )
			{
			myTag = tag;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {

			WorkBlackboard levelActions = entity.GetComponentById < WorkBlackboard > ( WorkBlackboard.BlackboardTypeId );

			if ( levelActions != null ) {
				// The stored value is cast to VoidCallback; a null value skips the call.
				VoidCallback runActions = ((VoidCallback)levelActions.values.GetValue ( myTag ));
				if ( runActions != null ) {
					runActions ( );
					}
				}

			return NodeResult.Success;
			}
		}
	}
