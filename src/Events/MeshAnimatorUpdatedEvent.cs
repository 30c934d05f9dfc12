/*
 * Carries a MeshAnimator; ObjectInfoWindow rebuilds its panels when one arrives.
 */
using ni.animation.mesh;
using ni.events;

namespace Events {
	public class MeshAnimatorUpdatedEvent : AbstractEvent {
		public MeshAnimator Animator;

		public MeshAnimatorUpdatedEvent(MeshAnimator animator) {
			Animator = animator;
		}
	}
}
