/*
 * Numeric spin box built from optional children found by name: an input field, an up button and a
 * down button. Typing, the buttons and the mouse wheel all go through changeValue. It refuses
 * changes while read-only and restores the text, clamps to the range, lets an optional update
 * delegate adjust the value, then calls setValue with notification. setValue clamps again and
 * rewrites the text. Step and range come from serialized data, and onCreated runs after they are
 * read.
 */
using System;
using System.Globalization;
using App.Collections;
using UnityEngine;

using ni.serialization;

namespace ni.game.based.ui
{
	public class NISpinControl : DisplayObject
	{
		public NISpinControl()
			: base()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();

			myInputField = getChildByName<InputFieldObject>("SpinInputField");
			if (myInputField != null)
			{
				myInputField.setOnEndEditDelegate(delegate
				{
					float parsed;
					// Invariant culture means a dot is the decimal mark whatever the locale. Text
					// that does not parse is replaced by the current value.
					if (float.TryParse(myInputField.getText(), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
					{
						changeValue(parsed);
					}
					else
					{
						updateText();
					}
				});
			}

			myUpButton = getChildByName<NIButton>("SpinUpButton");
			if (myUpButton != null)
			{
				myUpButton.addListener(delegate(NIButtonBase btn)
				{
					// Read-only is not checked here; changeValue rejects the change.
					changeValue(myValue + myStep);
				});
			}

			myDownButton = getChildByName<NIButton>("SpinDownButton");
			if (myDownButton != null)
			{
				myDownButton.addListener(delegate(NIButtonBase btn)
				{
					changeValue(myValue - myStep);
				});
			}

			setOnMouseWheelDelegate(delegate(float wheel)
			{
				if (!myIsReadOnly && wheel != 0)
				{
					// Only the sign of the wheel counts: each event moves exactly one step.
					changeValue(myValue + (wheel > 0 ? myStep : -myStep));
				}
			});

			updateText();
		}

		public float getValue()
		{
			return myValue;
		}

		public void setValue(float value, bool notify = false)
		{
			// Example: range 0..10 with setValue(12) stores 10.
			myValue = Mathf.Clamp(value, myMinValue, myMaxValue);
			updateText();

			// notify defaults to false, so values set from code fire no callback unless asked.
			if (notify && myOnValueChangeDelegate != null)
			{
				myOnValueChangeDelegate(myValue);
			}
		}

		public void setMaxValue(float value)
		{
			myMaxValue = value;
			// Only lowers the value when it now exceeds the maximum, and without notification.
			if (myValue > myMaxValue)
			{
				setValue(myMaxValue, false);
			}
		}

		public void setReadOnly(bool value)
		{
			myIsReadOnly = value;
			if (myInputField != null)
			{
				// Read-only makes the field non-interactive and hides both buttons.
				myInputField.Interactable = !value;
			}
			if (myUpButton != null)
			{
				myUpButton.setActive(!value);
			}
			if (myDownButton != null)
			{
				myDownButton.setActive(!value);
			}
		}

		public void setOnValueChangeDelegate(FloatChangedCallback onValueChangeDelegate)
		{
			myOnValueChangeDelegate = onValueChangeDelegate;
		}

		public void setOnValueUpdateDelegate(Func<float, float> onValueUpdateDelegate)
		{
			myOnValueUpdateDelegate = onValueUpdateDelegate;
		}

		private void changeValue(float value)
		{
			if (myIsReadOnly)
			{
				updateText();
				return;
			}

			value = Mathf.Clamp(value, myMinValue, myMaxValue);
			if (myOnValueUpdateDelegate != null)
			{
				// The delegate sees an already clamped value, and setValue clamps its result
				// again, so the delegate cannot leave the range.
				value = myOnValueUpdateDelegate(value);
			}
			setValue(value, true);
		}

		private void updateText()
		{
			if (myInputField != null)
			{
				// Up to three decimals with no trailing zeros: 3 shows "3", 2.5 shows "2.5",
				// 1.23456 shows "1.235".
				myInputField.setText(myValue.ToString("0.###", CultureInfo.InvariantCulture));
			}
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			// The current value is not written; only step and range are.
			serializer.add("step", myStep);
			serializer.add("minValue", myMinValue);
			serializer.add("maxValue", myMaxValue);
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// The base is told not to run onCreated, so it runs once, after step and range are
			// known.
			base._unSerializeImpl(serializer, false);

			myStep = serializer.getFloat("step", 1f);
			myMinValue = serializer.getFloat("minValue", float.MinValue);
			// Missing keys give a step of 1 and an unbounded range.
			myMaxValue = serializer.getFloat("maxValue", float.MaxValue);

			if (callOnCreate) {
				onCreated();
			}
		}

		private InputFieldObject myInputField;
		private NIButton myUpButton;
		private NIButton myDownButton;

		private float myValue = 0;
		private float myStep = 1f;
		private float myMinValue = float.MinValue;
		private float myMaxValue = float.MaxValue;
		private bool myIsReadOnly = false;

		private FloatChangedCallback myOnValueChangeDelegate = null;
		private Func<float, float> myOnValueUpdateDelegate = null;
	}
}
