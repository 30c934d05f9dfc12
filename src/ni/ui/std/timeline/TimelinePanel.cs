/*
 * Two-row timeline panel: a top row of Play, Pause, Key and Last buttons, each 60 wide, above a
 * TimelineGrid. Play and Pause call delegates supplied through setDelegates. Key toggles a key
 * frame at the grid's current frame, and Last makes the current frame the last one, both notifying
 * the grid's listeners.
 */
using App.Collections;
using Events;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.std.timeline {
public class TimelinePanel : PanelStd {
	private const int BUTTON_WIDTH = 60;

	private TimelineGrid myGrid;
	private VoidCallback myPlayDelegate;
	private VoidCallback myPauseDelegate;

	public static TimelinePanel create() {
		TimelinePanel panel = new TimelinePanel();
		panel._init("TimelinePanel", new Color(0.2f, 0.2f, 0.2f, 1));
		// As wide as the grid and two cells tall, one row for buttons and one for frames.
		panel.setRectTransform(new Vector2(0, 0), new Vector2(TimelineGrid.FRAMES_COUNT * TimelineGrid.CELL_WIDTH, 2 * TimelineGrid.CELL_HEIGHT));

		ButtonStd play = panel.createButton(0, "Play");
		// Delegates are read at click time, so setDelegates may be called after create.
		play.onClick.AddListener(() => {
			if (panel.myPlayDelegate != null) {
				panel.myPlayDelegate();
			}
		});

		ButtonStd pause = panel.createButton(1, "Pause");
		pause.onClick.AddListener(() => {
			if (panel.myPauseDelegate != null) {
				panel.myPauseDelegate();
			}
		});

		ButtonStd key = panel.createButton(2, "Key");
		key.onClick.AddListener(() => {
			int frame = panel.myGrid.getCurrentFrame();
			// Toggles with notification, so the grid's added or removed delegate fires.
			panel.myGrid.setKeyFrame(frame, !panel.myGrid.isKeyFrame(frame), true);
		});

		ButtonStd last = panel.createButton(3, "Last");
		last.onClick.AddListener(() => panel.myGrid.setLastFrame(panel.myGrid.getCurrentFrame(), true));

		panel.myGrid = TimelineGrid.create();
		panel.myGrid.setAlignment(AlignmentStd.TopLeft);
		// Anchored top-left and offset down by one cell height (Unity Y grows upward), which puts
		// the grid under the button row.
		panel.myGrid.setRectTransform(new Vector2(0, -TimelineGrid.CELL_HEIGHT), new Vector2(TimelineGrid.FRAMES_COUNT * TimelineGrid.CELL_WIDTH, TimelineGrid.CELL_HEIGHT));
		panel.addChild(panel.myGrid);
		return panel;
	}

	public TimelineGrid getTimelineGrid() {
		return myGrid;
	}

	public void setDelegates(VoidCallback onPlay, VoidCallback onPause) {
		myPlayDelegate = onPlay;
		myPauseDelegate = onPause;
	}

	public void reset() {
		myGrid.reset();
	}

	/// <summary>
	/// The caption also becomes the button's object name.
	/// </summary>
	private ButtonStd createButton(int index, string caption) {
		ButtonStd button = UIHelper.createSimpleButton(caption, new Color(0.5f, 0.5f, 0.5f, 1));
		button.setAlignment(AlignmentStd.TopLeft);
		// Buttons sit 60 apart and are 58 wide, leaving a 2-unit gap.
		button.setRectTransform(new Vector2(index * BUTTON_WIDTH, 0), new Vector2(BUTTON_WIDTH - 2, TimelineGrid.CELL_HEIGHT));
		addChild(button);

		TextStd text = UIHelper.createText("Caption");
		text.setAlignment(AlignmentStd.StretchStretch);
		// Stretch anchors with zero offsets make the caption fill the button.
		text.setRectTransformOffsets(new Vector2(0, 0), new Vector2(0, 0));
		text.color = Color.black;
		text.font = FontSettings.LoadFont(Str.create("Arial"));
		text.alignment = TextAnchor.MiddleCenter;
		text.text = caption;
		button.addChild(text);
		return button;
	}
}}
