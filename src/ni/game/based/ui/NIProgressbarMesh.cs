/*
 * Shows progress by cropping a four-vertex mesh: instead of scaling, it moves one edge's vertices
 * and UVs so the texture is cut, not stretched. onCreated records the full-size UV edge vectors
 * and the bar size, then crops to the stored value. setValue clamps the value, and cropBar moves
 * the right edge (vertices 2 and 3) when horizontal or the top edge (vertices 1 and 2) when
 * vertical.
 */
using UnityEngine;

using ni.serialization;
using ni.ui;
using ni.utils.str;

namespace ni.game.based.ui
{
/**
 * Progressbar class
 */
[System.Serializable]  
public class NIProgressbarMesh : MeshAnimatorObject {
	/**
	 * Default constructor
	 * Just call a super class, nothing else this method do
	 */
	public NIProgressbarMesh()
	 : base()
	{
	}
	
	protected override void onCreated()
	{
		base.onCreated();

		Vector2[] uv = myMeshAnimator.getMesh().uv;
		if (uv.Length == 0) {
			return;
		}
		
		// UV step along the bar's height (vertex 0 to 1) and along its width (vertex 0 to 3),
		// taken at full size and used as the scale for later crops.
		myUV01 = uv[1]-uv[0];
		myUV03 = uv[3]-uv[0];

		myBarWidth = myMeshAnimator.getMesh().vertices[2].x-myMeshAnimator.getMesh().vertices[1].x;
		myBarHeight = myMeshAnimator.getMesh().vertices[1].y-myMeshAnimator.getMesh().vertices[0].y;

		// Turns the value into a 0..1 fraction of the range before cropping.
		cropBar((myCurrentValue-myMinValue)/(myMaxValue-myMinValue));
	}
	
	public float getValue()
	{
		return myCurrentValue;
	}
	
	public void setValue(float value, bool forceUpdateMesh = false)
	{
		value = Mathf.Clamp(value, myMinValue, myMaxValue);

		// Update mesh if value is changed
		// Force update mesh if forceUpdateMesh = true
		if (myCurrentValue != value) {
			myCurrentValue = value;
		}
		else if (!forceUpdateMesh) {
			return;
		}

		cropBar((myCurrentValue-myMinValue)/(myMaxValue-myMinValue));
	}
	
	public float getMinValue()
	{
		return myMinValue;
	}
	
	public void setMinValue(float value)
	{
		myMinValue = value;
	}
	
	public float getMaxValue()
	{
		return myMaxValue;
	}
	
	public void setMaxValue(float value)
	{
		myMaxValue = value;
	}
	
	public override void serialize(JsonSerializer serializer)
	{
		base.serialize(serializer);

		serializer.add("minValue", myMinValue);
		serializer.add("maxValue", myMaxValue);
		serializer.add("currentValue", myCurrentValue);
		serializer.add("isVertical", isVertical);
	}
	
	protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
	{
		myMinValue = serializer.getFloat("minValue", 0.0f);
		// On load, the maximum defaults to 1 when missing, so a saved bar without a range crops
		// over 0..1.
		myMaxValue = serializer.getFloat("maxValue", 1.0f);
		myCurrentValue = serializer.getFloat("currentValue", 0.0f);
		isVertical = serializer.getBool("isVertical", false);
		
		base._unSerializeImpl(serializer, false);
		
		if (callOnCreate) {
			onCreated();
		}
	}

	private void cropBar(float value)
	{
		// Setup uv
		Vector2[] uv = myMeshAnimator.getMesh().uv;
		if (uv.Length == 0) {
			return;
		}
		
		if (isVertical) {
			uv[1] = new Vector2(uv[0].x + myUV01.x * value, uv[0].y + myUV01.y * value);
			uv[2] = new Vector2(uv[3].x + myUV01.x * value, uv[3].y + myUV01.y * value);
		}
		else {
			// Horizontal crop: vertices 2 and 3 are placed along the width from vertices 1 and 0,
			// and their UVs are moved by the same fraction.
			uv[2] = new Vector2(uv[1].x + myUV03.x * value, uv[1].y + myUV03.y * value);
			uv[3] = new Vector2(uv[0].x + myUV03.x * value, uv[0].y + myUV03.y * value);
		}
		
		myMeshAnimator.getMesh().uv = uv;
		
		
		// Setup vertex
		Vector3[] vertices = myMeshAnimator.getMesh().vertices;
		if (isVertical) {
			vertices[1] = new Vector3(vertices[1].x, vertices[0].y + myBarHeight * value, vertices[1].z);
			vertices[2] = new Vector3(vertices[2].x, vertices[3].y + myBarHeight * value, vertices[2].z);
		}
		else {
			// Example: bar width 4 and value 0.5 put vertex 2 at vertex 1's x + 2, giving half the
			// bar.
			vertices[2] = new Vector3(vertices[1].x + myBarWidth * value, vertices[2].y, vertices[2].z);
			vertices[3] = new Vector3(vertices[0].x + myBarWidth * value, vertices[3].y, vertices[3].z);
		}
		
		myMeshAnimator.getMesh().vertices = vertices;
	}

	private Vector2 myUV01;
	private Vector2 myUV03;

	private float myBarWidth;
	private float myBarHeight;

	[SerializeField] private float myMinValue;
	[SerializeField] private float myMaxValue;
	[SerializeField] private float myCurrentValue;

	[SerializeField] private bool isVertical;
}
}
