/*
 * Container that wraps a TextObjectTMP child and sizes itself from the rendered text, with
 * HeightStep as a minimum height for non-empty text. Loading sets alignment, font style, fit width
 * and text on the child before initSize measures it, and layout re-measures through
 * applyAlignment.
 */
using System;
using UnityEngine;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.events;
using ni.utils.str;
using ni.game.based.text;

namespace ni.ui
{
	public class NITextContainer : NIContainer {
		private TextObjectTMP myText;
		private float myHeightStep;
		private NITextAlignmentOptions myAlignment;

		protected override void onCreated() {
			base.onCreated();
		}

		/// <summary>
		/// Reads the field, so the text must already exist, as the Text getter ensures. Alignment
		/// defaults to MiddleLeft, and forceUpdate makes the AABB match the current text.
		/// </summary>
		public void initSize() {
			myText.setAlignment(myAlignment ?? NITextAlignmentOptions.MiddleLeft);
			myText.forceUpdate();

			var bounds = myText.getAABB();
			
			setControlWidth(bounds.max.x - bounds.min.x);
			setControlHeight(bounds.max.y - bounds.min.y);
			addChild(myText, default(Vector3), false);
		}

		/// <summary>
		/// Creates the text object lazily on first access.
		/// </summary>
		public TextObjectTMP Text
		{
			get {
				if (myText == null) 
				{
					myText = BaseObject.createObject<TextObjectTMP>();
				}
				return myText; 
			}
			set {
				if (myText == null) 
				{
					myText = BaseObject.createObject<TextObjectTMP>();
				}
				myText = value;
			}
		}

		public float HeightStep 
		{
			get { return myHeightStep; }
			set { myHeightStep = value; }
		}

		public void applyAlignment()
		{
			myText.forceUpdate();
			var heightShift = myText.getControlHeight();
			// For example, text height 12 with step 20 gives height 20, while height 0 stays 0 so
			// empty text collapses.
			if (heightShift > 0 && heightShift < myHeightStep) {
				heightShift = myHeightStep;
			}

			setControlWidth(myText.getControlWidth());
			setControlHeight(heightShift);
			// Centres the text in the container, slightly offset in z.
			myText.transform.localPosition = new Vector3(getControlWidth() / 2, -getControlHeight() / 2, -0.001f);
		}

		public override void layout() 
		{
			setCalcVars(Parent);
			applyAlignment();
		}

		public override void serialize(JsonSerializer serializer) 
		{
			base.serialize(serializer);
			// Height step and fit width are written only when set; alignment is stored as a string
			// and parsed back by fromString.
			if (!NIMathUtils.equal(HeightStep, 0))
				serializer.add("heightStep", HeightStep);
			serializer.add("alignment", Text.getAlignment().ToString());
			serializer.add("fontStyle", Text.getFontStyle());
			if (Text.myFitToWidth > 0)
				serializer.add("fitToWidth", Text.myFitToWidth);
			serializer.add("text", Text.getText());
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// The base call runs with false so onCreated fires once, after the text is set up and
			// measured.
			base._unSerializeImpl(serializer, false);
			HeightStep = serializer.getFloat("heightStep", 0);
			myAlignment = NITextAlignmentOptions.fromString(serializer.getString("alignment", String.Empty));
			Text.setAlignment(myAlignment);
			Text.setFontStyle(serializer.getStr("fontStyle"));
			Text.myFitToWidth = serializer.getInt("fitToWidth", 0);
			Text.setText(serializer.getString("text", String.Empty), String.Empty);
			initSize();
			
			if (callOnCreate) {
				onCreated();
			}
		}
	}
}
