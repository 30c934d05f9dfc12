/*
 * Reads the role from the descriptor of the entity's FeatureCallbackRegistry component and
 * compares it with the configured role using ==, returning Success on a match and Failure
 * otherwise.
 */
using App.Data;
using ni.utils.str;

namespace ni.ai.b3.nodes {

	public class CheckRole : Node {

		private Str myRole;

		/// <summary>
		/// CheckRole node checks our role
		/// </summary>
		/// <param name="role">our role</param>
		public CheckRole ( Str role )
			: base ( "CheckRole" )
			{
			myRole = role;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {

			FeatureCallbackRegistry registry = entity.GetComponentById < FeatureCallbackRegistry > ( FeatureCallbackRegistry.TypeId );
			Str role = registry.descriptor.getRole ();

			if ( role == myRole ) {
				return NodeResult.Success;
				}
			return NodeResult.Failure;
			}
		}
	}
