/*
 * Scrollbar built in code: _init adds a background Image, a "Sliding Area" holder and a gray
 * "Handle" image inside it, then sets the handle as both handleRect and targetGraphic. The default
 * direction is BottomToTop; ScrollViewStd switches its horizontal bar to LeftToRight after
 * creation.
 */
using App.Math;
using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std {
public class ScrollbarStd : Scrollbar, IControlStd {
	private RectTransform myRectTransform;

	public void _init() {
		setPivot(new Vector2(0,1));
		gameObject.AddComponent<Image>();

		EmptyStd slidingArea = UIHelper.createEmpty("Sliding Area");
		addChild(slidingArea);
		slidingArea.setPivot(new Vector2(.5f, .5f));
		slidingArea.setAlignment(AlignmentStd.StretchStretch);
		slidingArea.setRectTransformOffsets(new Vector2(10, 10), new Vector2(10, 10));

		ImageStd handle = UIHelper.createImage("Handle");
		slidingArea.addChild(handle);
		handle.setPivot(new Vector2(.5f, .5f));
		handle.setAlignment(AlignmentStd.StretchStretch);
		handle.setRectTransformOffsets(new Vector2(-10, -10), new Vector2(-10, -10));
		handle.color = Color.gray;
		// Scrollbar moves and resizes handleRect within its parent, which is why the handle sits
		// inside the sliding area rather than directly under the scrollbar.
		handleRect = handle.getRectTransform();
		targetGraphic = handle;
		direction = Direction.BottomToTop;
	}

	#region IControlStd implementation
	/// <summary>
	/// GetComponent runs only on the first call; the result is cached.
	/// </summary>
	public RectTransform getRectTransform() {
		if (myRectTransform == null) {
			myRectTransform = GetComponent<RectTransform>();
		}
		return myRectTransform;
	}
	
	public void setRectTransform(Vector2 position, Vector2 size) {
		UIHelper.setRectTransform(getRectTransform(), position, size);
	}
	public void setRectTransformOffsets(Vector2 offsetMin, Vector2 offsetMax) {
		UIHelper.setRectTransformOffsets(getRectTransform(), offsetMin, offsetMax);
	}
	public void setAlignment(AlignmentStd alignment) {
		UIHelper.setAlignment(getRectTransform(), alignment);
	}
	public void setPivot(Vector2 pivot) {
		UIHelper.setPivot(getRectTransform(), pivot);
	}
	public void addChild(IControlStd control) {
		TransformUtils.AttachChild(gameObject, control.getGameObject(), false);
	}
	public GameObject getGameObject() {
		return gameObject;
	}
	#endregion
}}
