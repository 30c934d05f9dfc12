/*
 * Static helpers for Unity UI. They set RectTransform position, size, offsets, anchors and pivot,
 * and find or create a screen-overlay canvas by name. They also create GameObjects that carry a
 * RectTransform from the start and add the Std components to them, calling _init on most of these.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std {
public static class UIHelper {
	private const string CANVAS_NAME = "Canvas";

	/// <summary>
	/// X anchors per column: equal minimum and maximum pin a point, and 0 to 1 stretches across the
	/// full width.
	/// </summary>
	private static readonly float[] ourAnchorMinX = { 0, .5f, 1, 0 };
	private static readonly float[] ourAnchorMaxX = { 0, .5f, 1, 1 };
	/// <summary>
	/// Y anchors run from 1 at the top row to 0 at the bottom, since Unity anchor Y grows upward.
	/// </summary>
	private static readonly float[] ourAnchorMinY = { 1, .5f, 0, 0 };
	private static readonly float[] ourAnchorMaxY = { 1, .5f, 0, 1 };

	public static void setRectTransform(RectTransform rectTransform, Vector2 position, Vector2 size) {
		rectTransform.anchoredPosition = position;
		// sizeDelta equals the size only when anchorMin equals anchorMax; under stretch anchors it
		// is added to the anchored span.
		rectTransform.sizeDelta = size;
	}

	// offsetMax comes as insets from the right and top edges, as the inspector shows them.
	public static void setRectTransformOffsets(RectTransform rectTransform, Vector2 offsetMin, Vector2 offsetMax) {
		rectTransform.offsetMin = offsetMin;
		// Example: insets (10, 5) become offsetMax (-10, -5), 10 in from the right and 5 down from
		// the top.
		rectTransform.offsetMax = new Vector2(-offsetMax.x, -offsetMax.y);
	}

	// AlignmentStd counts rows (top, middle, bottom, stretch) of four columns (left, center, right, stretch).
	public static void setAlignment(RectTransform rectTransform, AlignmentStd alignment) {
		// Example: value 5 gives row 1 and column 1, anchoring both corners at (0.5, 0.5). Values
		// must stay in 0..15 to index the tables.
		int row = (int)alignment / 4;
		int column = (int)alignment % 4;
		rectTransform.anchorMin = new Vector2(ourAnchorMinX[column], ourAnchorMinY[row]);
		rectTransform.anchorMax = new Vector2(ourAnchorMaxX[column], ourAnchorMaxY[row]);
	}

	public static void setPivot(RectTransform rectTransform, Vector2 pivot) {
		rectTransform.pivot = pivot;
	}

	public static GameObject getOrCreateCanvas() {
		// GameObject.Find sees only active objects, so an inactive canvas with this name leads to
		// a new one.
		GameObject canvasObject = GameObject.Find(CANVAS_NAME);
		if (canvasObject == null) {
			canvasObject = new GameObject(CANVAS_NAME, typeof(RectTransform));
			Canvas canvas = canvasObject.AddComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvasObject.AddComponent<CanvasScaler>();
			canvasObject.AddComponent<GraphicRaycaster>();
		}
		return canvasObject;
	}

	public static EmptyStd createEmpty(string name) {
		// EmptyStd is built with its constructor and named through _init rather than added as a
		// component here.
		EmptyStd empty = new EmptyStd();
		empty._init(name);
		return empty;
	}

	public static ImageStd createImage(string name) {
		ImageStd image = createUIObject(name).AddComponent<ImageStd>();
		image._init();
		return image;
	}

	public static TextStd createText(string name) {
		// Unlike the other creators, no _init is called.
		return createUIObject(name).AddComponent<TextStd>();
	}

	public static ScrollbarStd createScrollbar(string name) {
		ScrollbarStd scrollbar = createUIObject(name).AddComponent<ScrollbarStd>();
		scrollbar._init();
		return scrollbar;
	}

	public static ScrollRectStd createScrollRect(string name) {
		ScrollRectStd scrollRect = createUIObject(name).AddComponent<ScrollRectStd>();
		scrollRect._init();
		return scrollRect;
	}

	public static ToggleStd createToggle(string name) {
		ToggleStd toggle = createUIObject(name).AddComponent<ToggleStd>();
		toggle._init();
		return toggle;
	}

	public static ButtonStd createSimpleButton(string name, Color color) {
		GameObject buttonObject = createUIObject(name);
		ImageStd background = buttonObject.AddComponent<ImageStd>();
		background.color = color;
		ButtonStd button = buttonObject.AddComponent<ButtonStd>();
		// The background becomes the target graphic, so callers can recolor the button through
		// targetGraphic.
		button.targetGraphic = background;
		button._init();
		return button;
	}

	private static GameObject createUIObject(string name) {
		return new GameObject(name, typeof(RectTransform));
	}
}}
