/*
 * Turns the entity's camera sector one step at a time with a pause between steps, until the
 * animator reports camera index 6, then succeeds. The deadline for each step lives in the node's
 * stack frame.
 */
using App.Data;
using EditorFactories;

namespace ni.ai.b3.nodes {

	public class LookAtUserNode : Node {

		private float myDelay;

		public LookAtUserNode ( int millisecs ) : base ("LookAtUserNode") {
			myDelay = millisecs/1000f;
			}

		public override NodeResult
		doJob ( Events.Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running ) {

			Blackboard.StackEntry stackEntry = blackboard.getCurrentNode();

			// Init
			if ( stackEntry.myFloat == 0 ) {
				stackEntry.myFloat = GameTime.GetTime ( true ) + myDelay;
				}

			//Check time
			float dif = stackEntry.myFloat - GameTime.GetTime ( true );
			if ( dif >= 0 ) {
				return NodeResult.Running;
				}

			MeshAnimation mover = entity.GetComponentById < MeshAnimation > ( MeshAnimation.TypeId );
			int currentCamIndex = mover.Animator.getCameraIndex ();
			if ( currentCamIndex == 6 ) {
				return NodeResult.Success;
				}

			//Turn cam to next
			switch ( currentCamIndex ) {
				case 0:
					currentCamIndex = 7;
					break;
				case 1:
					currentCamIndex = 0;
					break;
				case 7:
					currentCamIndex = 6;
					break;
				default:
					currentCamIndex++;
					break;
				}

			DirectionSector cameraAnimator = entity.GetComponentById < DirectionSector > ( DirectionSector.TypeId );
			cameraAnimator.SetSector ( currentCamIndex );

			// Restarts the wait, so steps are myDelay seconds apart.
			stackEntry.myFloat = GameTime.GetTime ( true ) + myDelay;

			return NodeResult.Running;
			}
		}
	}
