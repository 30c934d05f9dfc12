/*
 * Strip of 120 clickable frame cells, each a button 8 units wide. It holds a current frame, a set
 * of key frames and a last frame. Every setter repaints all cells through updateCells and then
 * optionally fires its delegate. Clicking a cell sets the current frame with notification.
 */
using System.Collections.Generic;
using AppGlobals;
using UnityEngine;

namespace ni.ui.std.timeline {
public class TimelineGrid : PanelStd {
	/// <summary>
	/// 120 frames at 8 units give a strip 960 wide.
	/// </summary>
	public const int FRAMES_COUNT = 120;
	public const int CELL_WIDTH = 8;
	public const int CELL_HEIGHT = 20;

	private static readonly Color ourOutsideColor = new Color(0.2f, 0.2f, 0.2f, 1);
	private static readonly Color ourFrameColor = new Color(0.45f, 0.45f, 0.45f, 1);
	private static readonly Color ourKeyFrameColor = new Color(0.9f, 0.7f, 0.1f, 1);
	private static readonly Color ourCurrentFrameColor = new Color(0.2f, 0.8f, 0.2f, 1);

	private readonly List<ButtonStd> myCells = new List<ButtonStd>();
	private readonly HashSet<int> myKeyFrames = new HashSet<int>();
	private int myCurrentFrame;
	private int myLastFrame;

	private IndexAction myCurrentFrameDelegate;
	private IndexAction myKeyFrameAddedDelegate;
	private IndexAction myKeyFrameRemovedDelegate;
	private IndexAction myLastFrameDelegate;

	public static TimelineGrid create() {
		TimelineGrid grid = new TimelineGrid();
		grid._init("TimelineGrid", ourOutsideColor);
		grid.setRectTransform(new Vector2(0, 0), new Vector2(FRAMES_COUNT * CELL_WIDTH, CELL_HEIGHT));

		for (int i = 0; i < FRAMES_COUNT; ++i) {
			// The for variable i is a single variable shared by every lambda; without this copy
			// each cell would report 120.
			int frame = i;
			ButtonStd cell = UIHelper.createSimpleButton("Frame" + i, ourFrameColor);
			cell.setAlignment(AlignmentStd.TopLeft);
			// Cells one unit narrower than their pitch leave a gap showing the grid background.
			cell.setRectTransform(new Vector2(i * CELL_WIDTH, 0), new Vector2(CELL_WIDTH - 1, CELL_HEIGHT));
			// User clicks notify, so the current-frame delegate fires.
			cell.onClick.AddListener(() => grid.setCurrentFrame(frame, true));
			grid.addChild(cell);
			grid.myCells.Add(cell);
		}

		grid.updateCells();
		return grid;
	}

	public void reset() {
		myKeyFrames.Clear();
		myCurrentFrame = 0;
		myLastFrame = 0;
		updateCells();
	}

	public int getCurrentFrame() {
		return myCurrentFrame;
	}

	public void setCurrentFrame(int frame, bool notify) {
		// No range check: a frame outside 0..119 highlights no cell.
		myCurrentFrame = frame;
		updateCells();
		if (notify && myCurrentFrameDelegate != null) {
			myCurrentFrameDelegate(frame);
		}
	}

	public bool isKeyFrame(int frame) {
		return myKeyFrames.Contains(frame);
	}

	public void setKeyFrame(int frame, bool isKeyFrame, bool notify) {
		// HashSet Add and Remove report whether the set changed, so adding an existing key or
		// removing an absent one repaints but does not notify.
		bool changed = isKeyFrame ? myKeyFrames.Add(frame) : myKeyFrames.Remove(frame);
		updateCells();
		if (!changed || !notify) {
			return;
		}

		IndexAction keyFrameDelegate = isKeyFrame ? myKeyFrameAddedDelegate : myKeyFrameRemovedDelegate;
		if (keyFrameDelegate != null) {
			keyFrameDelegate(frame);
		}
	}

	public void setLastFrame(int frame, bool notify) {
		myLastFrame = frame;
		updateCells();
		if (notify && myLastFrameDelegate != null) {
			myLastFrameDelegate(frame);
		}
	}

	public void setCurrentFrameDelegate(IndexAction currentFrameDelegate) {
		myCurrentFrameDelegate = currentFrameDelegate;
	}

	public void setKeyFrameDelegate(IndexAction addedDelegate, IndexAction removedDelegate) {
		myKeyFrameAddedDelegate = addedDelegate;
		myKeyFrameRemovedDelegate = removedDelegate;
	}

	public void setLastFrameDelegate(IndexAction lastFrameDelegate) {
		myLastFrameDelegate = lastFrameDelegate;
	}

	private void updateCells() {
		for (int i = 0; i < myCells.Count; ++i) {
			// Priority is current, then key, then up to last, then outside. Example: last 10, key
			// 5, current 3 gives cell 3 the current color, cell 5 the key color, other cells 0..10
			// the frame color, and 11 onward the outside color.
			Color color = ourOutsideColor;
			if (i == myCurrentFrame) {
				color = ourCurrentFrameColor;
			} else if (myKeyFrames.Contains(i)) {
				color = ourKeyFrameColor;
			} else if (i <= myLastFrame) {
				color = ourFrameColor;
			}
			// targetGraphic is the ImageStd that createSimpleButton set as background.
			myCells[i].targetGraphic.color = color;
		}
	}
}}
