/*
 * Wraps a bare GameObject carrying only a RectTransform as an IControlStd, used as a layout holder
 * such as a viewport, content area or sliding area. _init creates the object and caches its
 * transform; before it runs both fields are null, so every other method needs _init called first.
 */
using App.Math;
using UnityEngine;

namespace ni.ui.std {
public class EmptyStd : IControlStd {
	public GameObject gameObject;
	private RectTransform myRectTransform;

	public void _init(string name) {
		gameObject = new GameObject(name);
		myRectTransform = gameObject.AddComponent<RectTransform>();
		setPivot(new Vector2(0,1));
	}
	
	
	#region IControlStd implementation
	public RectTransform getRectTransform() {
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
