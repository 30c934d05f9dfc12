/*
 * Sets the entity's animation sequence and always succeeds; when no usable name is found, the
 * animator's default sequence is set instead.
 */
using App.Data;
using ni.utils.str;

namespace ni.ai.b3.nodes {

	public class SetAnimation : Node {

		private Str myAnimation;
		private bool myKeyForBlackboard;

		public SetAnimation ( Str animation, bool keyForBlackboard = false ) : base ("SetAnimation") {
			myAnimation = animation;
			myKeyForBlackboard = keyForBlackboard;
			}

		public override
		NodeResult doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {
			MeshAnimation mover = entity.GetComponentById < MeshAnimation > ( MeshAnimation.TypeId );
			if ( myAnimation != null ) {
				// With keyForBlackboard, myAnimation names a blackboard string variable that holds
				// the sequence name; an unset variable falls back to the default sequence.
				if ( myKeyForBlackboard ) {
					string animation = blackboard.getStringVar ( myAnimation );
					if ( animation != null ) {
						mover.Animator.setSequence ( ni.utils.str.Str.create ( animation ), false );
						return NodeResult.Success;
						}
					}
				else {
					mover.Animator.setSequence ( myAnimation, false );
					return NodeResult.Success;
					}
				}

			mover.Animator.setSequence ( mover.Animator.getDefaultSequence (), false );
			return NodeResult.Success;
			}
		}
	}
