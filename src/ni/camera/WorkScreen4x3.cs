/*
 * Draws a thin rectangular frame of the work area as a closed five-point line, 10.8 units tall and
 * HALF_HEIGHT times CameraUtils.ASPECT_4_BY_3 wide on each side. The corners are recomputed every
 * frame so the frame follows the level object.
 */
using ni.game.based;
using ni.utils.draw;
using UnityEngine;

namespace ni.camera
{
	public class WorkScreen4x3 : MonoBehaviour
	{
		private const float HALF_HEIGHT = 5.4f;

		private const float FRAME_WIDTH = 0.03f;

		private LineRenderer myFrame;

		private void Awake()
		{
			myFrame = DrawUtils.createLine(Vector3.zero, Vector3.zero, FRAME_WIDTH, FRAME_WIDTH);
			myFrame.transform.SetParent(transform, true);
			myFrame.positionCount = 5;
		}

		private void Update()
		{
			float halfWidth = HALF_HEIGHT * CameraUtils.ASPECT_4_BY_3;
			// The fifth point repeats the first to close the rectangle, which is why positionCount
			// is 5.
			Vector3[] corners = new Vector3[]
			{
				new Vector3(-halfWidth, -HALF_HEIGHT, 0f),
				new Vector3(halfWidth, -HALF_HEIGHT, 0f),
				new Vector3(halfWidth, HALF_HEIGHT, 0f),
				new Vector3(-halfWidth, HALF_HEIGHT, 0f),
				new Vector3(-halfWidth, -HALF_HEIGHT, 0f)
			};
			LevelObject levelObject = LevelObject.getLevelObject();
			for (int i = 0; i < corners.Length; i++)
			{
				// Corners are converted through the level object's transform when one exists, and
				// used as they are otherwise.
				myFrame.SetPosition(i, levelObject != null ? levelObject.transform.TransformPoint(corners[i]) : corners[i]);
			}
		}
	}
}
