/*
 * Runs a slider whose knob is a child NIButton found by BUTTON_NAME. The knob moves between
 * -TOP_OR_LEFT and +BOTTOM_OR_RIGHT on x when horizontal, or between +TOP_OR_LEFT and
 * -BOTTOM_OR_RIGHT on y when vertical. Its position maps to myPercent in 0..1: 0 is left or bottom
 * and 1 is right or top. setPercentage, dragging and the mouse wheel all update myPercent and call
 * the change delegate, and the completed delegate fires when a drag stops. A ControlBinder
 * re-finds the knob in each update and before it is positioned, and routes its window events to
 * this scroll.
 */
using App.Collections;
using App.Math;
using AppGlobals;
using UnityEngine;

using ni.ui;
using ni.serialization;

namespace ni.game.based.ui
{
/**
 * Scroll class
 */
[ExecuteInEditMode]  
public class NIScroll : SpriteObject, IScroll { 
	/**
	 * Default constructor
	 * Just call a super class, nothing else this method do
	 */
	public NIScroll()
	 : base()
	{
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1,0,0,0.5f);

		if (SCROLL_HORIZONTAL) {
			// Draws the two travel limits as short red lines in the editor, across the axis of
			// movement.
			Gizmos.DrawLine(new Vector3(transform.position.x-TOP_OR_LEFT, transform.position.y+0.5f, 0),
				new Vector3(transform.position.x-TOP_OR_LEFT, transform.position.y-0.5f, 0));
			Gizmos.DrawLine(new Vector3(transform.position.x+BOTTOM_OR_RIGHT, transform.position.y+0.5f, 0),
				new Vector3(transform.position.x+BOTTOM_OR_RIGHT, transform.position.y-0.5f, 0));
		}
		else {
			Gizmos.DrawLine(new Vector3(transform.position.x-0.5f, transform.position.y+TOP_OR_LEFT, 0),
				new Vector3(transform.position.x+0.5f, transform.position.y+TOP_OR_LEFT, 0));
			Gizmos.DrawLine(new Vector3(transform.position.x-0.5f, transform.position.y-BOTTOM_OR_RIGHT, 0),
				new Vector3(transform.position.x+0.5f, transform.position.y-BOTTOM_OR_RIGHT, 0));
		}
	}
	
	protected override void onCreated()
	{
		base.onCreated();

		registerForUpdates();

		// The binder looks the knob up by name and sends its window events to this scroll, so
		// dragging the knob reaches onDrag here.
		myBinder = new ControlBinder(this,
			delegate(BaseObject parent)
			{
				return parent.getChildByName<NIButton>(BUTTON_NAME);
			},
			
			delegate(BaseObject ctrl)
			{
				NIButton btn = ctrl as NIButton;
				btn.setWindowEventsHandler(this);
			}
			);
			
		MeshAnimatorObject future = getChildByName<MeshAnimatorObject>("ScrollBack");
		// The ScrollBack mesh also routes its events here, so its input reaches this scroll's drag
		// and wheel handlers.
		if (future != null) {
			future.setWindowEventsHandler(this);
		}
	}
	
	public void showControlButton(bool isEnabled)
	{
		NIButton btn = getChildByName<NIButton>(BUTTON_NAME);
		if (btn != null) {
			btn.setActive(isEnabled);
		}
	}
	
	public float getPercentage()
	{
		return myPercent;
	}
	
	private float getScrollDistance()
	{
		if (SCROLL_HORIZONTAL)
		{
			float scrollPosFirst = -TOP_OR_LEFT;
			float scrollPosSecond = BOTTOM_OR_RIGHT;
			// Both branches return TOP_OR_LEFT + BOTTOM_OR_RIGHT; with both at 1 the distance is
			// 2.
			return scrollPosSecond - scrollPosFirst;
		}
		else
		{
			float scrollPosFirst = TOP_OR_LEFT;
			float scrollPosSecond = -BOTTOM_OR_RIGHT;
			return scrollPosFirst - scrollPosSecond;
		}
	}
	
	public void setWheelEnabled(bool isEnabled)
	{
		myIsWheelEnabled = isEnabled;
	}
	
	public bool getWheelEnabled()
	{
		return myIsWheelEnabled;
	}
	
	public void setPercentage(float percentage)
	{
		if (percentage < 0) {
			percentage = 0;
		}
		else if (percentage > 1) {
			percentage = 1;
		}
		myPercent = percentage;

		// Binding runs first so the knob is present before it is positioned.
		myBinder.bindControls();

		NIButton myControl = myBinder.getControl() as NIButton;
		Vector3 myPos = myControl.transform.localPosition;
	
		if (SCROLL_HORIZONTAL)
		{
			float scrollPosFirst = -TOP_OR_LEFT;
			float scrollPosSecond = BOTTOM_OR_RIGHT;
			// Example: TOP_OR_LEFT 1, BOTTOM_OR_RIGHT 2 and 0.5 give -1 + 3 * 0.5 = 0.5 as the
			// local x.
			float scrollPos = scrollPosFirst + (scrollPosSecond - scrollPosFirst) * myPercent;
			myControl.transform.localPosition = new Vector3(scrollPos, myPos.y, myPos.z);

			// Notify myChangeScrollDelegate object about change
			if (myChangeScrollDelegate != null) {
				myChangeScrollDelegate();
			}
		}
		else
		{
			float scrollPosFirst = TOP_OR_LEFT;
			float scrollPosSecond = -BOTTOM_OR_RIGHT;
			// Vertical: 0 maps to -BOTTOM_OR_RIGHT at the bottom and 1 to +TOP_OR_LEFT at the top.
			float scrollPos = scrollPosSecond + (scrollPosFirst - scrollPosSecond) * myPercent;
			myControl.transform.localPosition = new Vector3(myPos.x, scrollPos, myPos.z);

			// Notify myChangeScrollDelegate object about change
			if (myChangeScrollDelegate != null) {
				myChangeScrollDelegate();
			}
		}
	}
	
	public void setChangeScrollDelegate(VoidCallback changeScrollDelegate)
	{
		myChangeScrollDelegate = changeScrollDelegate;
	}

	public void setChangeCompletedScrollDelegate(VoidCallback changeCompletedScrollDelegate)
	{
		myChangeCompletedScrollDelegate = changeCompletedScrollDelegate;
	}
	

	/// <summary>
	/// Works in world space around this object's position, unlike setPercentage, which sets the
	/// knob's local position.
	/// </summary>
	protected override void onDrag(Vector3 delta, Vector3 mouse) {
		if (!myIsEnabled) {
			return;
		}

		NIButton myControl = myBinder.getControl() as NIButton;

		// Converts the mouse's screen point to world space so it can be compared with the limits.
		Vector3 wp = Globals.MainCamera().ScreenToWorldPoint(mouse);
		Vector3 pos = myControl.transform.position;
		
		if (SCROLL_HORIZONTAL) {
			float midPos = transform.position.x;
			
			float scrollPosFirst = midPos - TOP_OR_LEFT;
			float scrollPosSecond = midPos + BOTTOM_OR_RIGHT;
			
			float scrollPos = wp.x;
			
			if (scrollPosFirst > scrollPos)
				scrollPos = scrollPosFirst;
			else if (scrollPos > scrollPosSecond)
				scrollPos = scrollPosSecond;
				
			// The percentage and the delegate change only when the clamped pointer differs from
			// the knob's position.
			if (scrollPos != pos.x) {
				myPercent = (scrollPos-scrollPosFirst)/(scrollPosSecond-scrollPosFirst);
				
				myControl.transform.position = new Vector3(scrollPos, pos.y, pos.z);
				
				// Notify myChangeScrollDelegate object about change
				if (myChangeScrollDelegate != null) {
					myChangeScrollDelegate();
				}
			}
		}
		else
		{
			float midPos = transform.position.y;
			
			float scrollPosFirst = midPos + TOP_OR_LEFT;
			float scrollPosSecond = midPos - BOTTOM_OR_RIGHT;
			
			float scrollPos = wp.y;
			
			if (scrollPosFirst < scrollPos)
				scrollPos = scrollPosFirst;
			else if (scrollPos < scrollPosSecond)
				scrollPos = scrollPosSecond;
				
			if (scrollPos != pos.y) {
				// Example: centre 0, both limits 1 and pointer y 0.5 give (0.5 + 1) / 2 = 0.75.
				myPercent = (scrollPos-scrollPosSecond)/(scrollPosFirst-scrollPosSecond);
				myControl.transform.position = new Vector3(pos.x, scrollPos, pos.z);
				
				// Notify myChangeScrollDelegate object about change
				if (myChangeScrollDelegate != null) {
					myChangeScrollDelegate();
				}
			}
		}
	}

	public bool isDragged()
	{
		return myIsDragged;
	}

	protected override void onStartDrag()
	{
		// A disabled scroll never enters the dragged state; onDrag also does nothing while
		// disabled.
		if (myIsEnabled) {
			myIsDragged = true;
		}
	}
	
	protected override void onStopDrag()
	{
		// Always clears the dragged state and reports completion, whether or not a drag moved the
		// knob.
		myIsDragged = false;

		// Notify myChangeCompletedScrollDelegate object about change
		if (myChangeCompletedScrollDelegate != null) {
			myChangeCompletedScrollDelegate();
		}
	}
	
	protected override void onMouseWheel(float wheel)
	{
		if (myIsWheelEnabled && wheel != 0) {
			// The raw wheel value is added to the percentage and then clamped by setPercentage.
			setPercentage(getPercentage()+wheel);
		}
	}
	
	protected override void onUpdateEvent()
	{
		myBinder.bindControls();
		
		base.onUpdateEvent();
	}
	
	public override void serialize(JsonSerializer serializer)
	{
		base.serialize(serializer);

		serializer.add("scrollButton", BUTTON_NAME);
		serializer.add("scrollHorizontal", SCROLL_HORIZONTAL);
		serializer.add("scrollTopLeft", TOP_OR_LEFT);
		serializer.add("scrollBottomRight", BOTTOM_OR_RIGHT);
		serializer.add("wheelEnabled", myIsWheelEnabled);
	}
	
	protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
	{
		base._unSerializeImpl(serializer, false);

		BUTTON_NAME = serializer.getString("scrollButton", null);
		SCROLL_HORIZONTAL = serializer.getBool("scrollHorizontal", true);
		TOP_OR_LEFT = serializer.getFloat("scrollTopLeft", 1f);
		BOTTOM_OR_RIGHT = serializer.getFloat("scrollBottomRight", 1f);
		// A missing entry loads as false, although a new instance starts with the wheel enabled.
		myIsWheelEnabled = serializer.getBool("wheelEnabled", false);
		apply();
		
		if (callOnCreate) {
			onCreated();
		}
	}
	
	/// <summary>
	/// Gates only dragging; setPercentage and the wheel still move the knob.
	/// </summary>
	public void setEnabled(bool isEnabled)
	{
		myIsEnabled = isEnabled;
	}
	
	[EditorButton]
	public void apply()
	{
	}
	
	public string BUTTON_NAME = string.Empty;
	public bool SCROLL_HORIZONTAL = true;
	public float TOP_OR_LEFT = 1f;
	public float BOTTOM_OR_RIGHT = 1f;

	private bool myIsDragged = false;

	private ControlBinder myBinder;
	private VoidCallback myChangeScrollDelegate;
	private VoidCallback myChangeCompletedScrollDelegate;
	
	private bool myIsWheelEnabled = true;
	private bool myIsEnabled = true;
	
	private float myPercent = 0;
}
}
