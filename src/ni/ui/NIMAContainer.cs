/*
 * Container sized to a single mesh animator child: its size is the animator's bounds times its
 * local scale, and alignment centres the animator inside.
 */
using UnityEngine;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.events;
using ni.utils.str;
using ni.animation.mesh;

namespace ni.ui
{
	public class NIMAContainer : NIContainer {
		private MeshAnimator myMeshAnimator;

		public void initSize(MeshAnimator meshAnimator) {
			myMeshAnimator = meshAnimator;

			var scale = myMeshAnimator.transform.localScale;
			var bounds = myMeshAnimator.recalculateBounds();

			setControlWidth((bounds.max.x - bounds.min.x) * scale.x);
			setControlHeight((bounds.max.y - bounds.min.y) * scale.y);

			// The animator is added at the origin; applyAlignment moves it later.
			addChild(myMeshAnimator, default(Vector3), false);
		}

		public MeshAnimator MeshAnimator
		{
			get { return myMeshAnimator; }
			set { myMeshAnimator = value; }
		}

		public void applyAlignment()
		{
			if (myMeshAnimator != null) {
				var scale = myMeshAnimator.transform.localScale;
				var bounds = myMeshAnimator.recalculateBounds();

				setControlWidth((bounds.max.x - bounds.min.x) * scale.x);
				setControlHeight((bounds.max.y - bounds.min.y) * scale.y);
				// For example, bounds width 2 at scale 0.5 gives width 1, so the animator sits at
				// x 0.5. Positions are rounded to 2 digits and set at z -0.001, apart from the
				// container plane.
				myMeshAnimator.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(getControlWidth() / 2, 2), NIMathUtils.roundXdigits(-getControlHeight() / 2, 2), -0.001f);
			}
			else
			{
				// Without an animator the container collapses to zero size with an empty AABB.
				myAABB = default(Bounds);
				setControlWidth(0);
				setControlHeight(0);
			}
		}

		public override void layout() 
		{
			// Calc vars are set from the parent before alignment reads the sizes.
			setCalcVars(Parent);
			applyAlignment();
		}
	}
}
