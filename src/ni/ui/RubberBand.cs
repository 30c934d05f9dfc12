/*
 * Drag-selection rectangle driven from Update. While idle, a left click that hits nothing starts a
 * drag at the mouse point. While the button stays down it draws a closed frame, and on release it
 * hides the frame and fires a RubberBandSelectionEvent with viewport bounds from the start and end
 * points. Disabling the component ends a drag without firing.
 */
using AppGlobals;
using ni.camera;
using ni.utils.draw;
using UnityEngine;

namespace ni.ui
{
	public class RubberBand : MonoBehaviour
	{
		private const float FRAME_WIDTH = 0.02f;

		private bool myDragging;

		private Vector3 myStartPoint;

		private LineRenderer myFrame;

		private void Update()
		{
			if (!myDragging)
			{
				if (Globals.Windows.isLBClicked() && Globals.Windows.isRaycastHitsEmpty())
				{
					myDragging = true;
					myStartPoint = Globals.Windows.getMousePoint();
				}
				// Returning here means a drag draws nothing until the next frame.
				return;
			}
			Vector3 mousePoint = Globals.Windows.getMousePoint();
			if (Globals.Windows.isLBPressed())
			{
				showFrame(myStartPoint, mousePoint);
				return;
			}
			// The frame is hidden before the event fires.
			stopDragging();
			Globals.Events.fireEvent<RubberBandSelectionEvent>(new RubberBandSelectionEvent(CameraUtils.getViewportBounds(Globals.MainCamera(), myStartPoint, mousePoint)));
		}

		private void OnDisable()
		{
			stopDragging();
		}

		private void stopDragging()
		{
			myDragging = false;
			if (myFrame != null)
			{
				myFrame.gameObject.SetActive(false);
			}
		}

		private void showFrame(Vector3 screenPoint1, Vector3 screenPoint2)
		{
			Camera camera = Globals.MainCamera();
			// Both corners are projected at the near clip plane, so the frame sits in front of the
			// scene.
			float z = camera.nearClipPlane;
			Vector3 corner1 = camera.ScreenToWorldPoint(new Vector3(screenPoint1.x, screenPoint1.y, z));
			Vector3 corner2 = camera.ScreenToWorldPoint(new Vector3(screenPoint2.x, screenPoint2.y, z));
			if (myFrame == null)
			{
				myFrame = DrawUtils.createLine(corner1, corner2, FRAME_WIDTH, FRAME_WIDTH);
				// Created once on first use, then reused and only toggled active.
				myFrame.transform.SetParent(transform, true);
				// Five points, the last repeating the first, close the rectangle: start, across,
				// opposite corner, down, and back to start.
				myFrame.positionCount = 5;
			}
			myFrame.gameObject.SetActive(true);
			myFrame.SetPosition(0, corner1);
			myFrame.SetPosition(1, new Vector3(corner2.x, corner1.y, corner1.z));
			myFrame.SetPosition(2, corner2);
			myFrame.SetPosition(3, new Vector3(corner1.x, corner2.y, corner1.z));
			myFrame.SetPosition(4, corner1);
		}
	}
}
