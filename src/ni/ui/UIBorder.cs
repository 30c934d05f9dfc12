/*
 * Scales a border mesh so its bounding box matches the size of its parent window.
 */
using ni.game.based;
using UnityEngine;

namespace ni.ui
{
	public class UIBorder : UIBorderBase
	{
		public UIBorder()
		{
		}

		protected override void fitBorder(MeshAnimatorObject border)
		{
			UIWindowBaseObject window = getParent() as UIWindowBaseObject;
			if (window == null)
			{
				return;
			}

			Vector2 windowSize = window.getWindowSize();
			Vector3 borderSize = border.getAABBSize();
			// Skipped when there is no window size or border size, which also avoids dividing by
			// zero.
			if (windowSize.x <= 0f || windowSize.y <= 0f || borderSize.x <= 0f || borderSize.y <= 0f)
			{
				return;
			}

			Vector3 scale = border.transform.localScale;
			// Example: window width 200, border width 50 and scale 1 give an X scale of 4.
			border.transform.localScale = new Vector3(scale.x * windowSize.x / borderSize.x, scale.y * windowSize.y / borderSize.y, scale.z);
		}
	}
}
