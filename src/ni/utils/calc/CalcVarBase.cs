/*
 * Base for named numeric variables whose values are converted by subclasses and clamped to an
 * optional range. A change happens in two steps. _setValue converts the value, compares it with
 * the current one, stores it only if it differs and remembers the old value. promoteChange then
 * calls the value listeners with the old and new values and recalculates the rules added through
 * addRule. inc, dec and mul compute in floats and go through setValue. Listener ids come from one
 * counter shared by all variables, so no two variables hand out the same id.
 */
using System;
using System.Collections.Generic;
using ni.utils.math;
using ni.utils.str;

namespace ni.utils.calc
{
	public abstract class CalcVarBase
	{
		public delegate void SetValueListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue);

		/// <summary>
		/// Shared by every instance, and pre-incremented, so the first id is 1.
		/// </summary>
		private static ulong ourLastListenerId;

		private readonly Str myName;
		private readonly float myMin = float.MinValue;
		private readonly float myMax = float.MaxValue;
		private readonly IComparable myDefaultValue;
		private IComparable myValue;
		/// <summary>
		/// The value before the last stored change, read by promoteChange.
		/// </summary>
		private IComparable myOldValue;
		private readonly List<KeyValuePair<ulong, SetValueListener>> myValueListeners = new List<KeyValuePair<ulong, SetValueListener>>();
		private readonly List<CalcRule> myRules = new List<CalcRule>();
		/// <summary>
		/// Rules that target this variable; unlike myRules, they are not recalculated when this
		/// variable changes.
		/// </summary>
		private readonly List<CalcRule> myTargetRules = new List<CalcRule>();

		// range is "min..max", "min,max" or "min;max"; an empty bound is open
		protected CalcVarBase(Str name, IComparable value, IComparable defaultValue, string range)
		{
			myName = name;
			if (!string.IsNullOrEmpty(range))
			{
				// For "[0..10]" the brackets are trimmed and the split gives "0" and "10"; "..5"
				// sets only the max, and "3" alone sets only the min.
				string[] bounds = range.Trim('[', ']', '(', ')', ' ').Split(new string[] { "..", ",", ";" }, StringSplitOptions.None);
				if (bounds[0].Trim().Length > 0)
				{
					myMin = NIMathUtils.ParseToFloat(bounds[0].Trim());
				}
				if (bounds.Length > 1 && bounds[1].Trim().Length > 0)
				{
					myMax = NIMathUtils.ParseToFloat(bounds[1].Trim());
				}
			}
			// Both values pass through the subclass convert, so they are clamped to the range
			// parsed above.
			myValue = convert(value);
			myDefaultValue = convert(defaultValue);
		}

		protected abstract IComparable convert(IComparable value);

		protected float clampToRange(float value)
		{
			return Math.Min(Math.Max(value, myMin), myMax);
		}

		public static CalcVarBase createFromStringValue(Str name, string value)
		{
			// Null text is parsed as empty; the result becomes both the value and the default of
			// an unbounded float variable.
			float parsed = NIMathUtils.ParseToFloat(value == null ? string.Empty : value.Trim());
			return new CalcVarFloat(name, parsed, parsed, string.Empty);
		}

		public Str getName()
		{
			return myName;
		}

		public virtual IComparable getValue()
		{
			return myValue;
		}

		protected virtual void storeValue(IComparable value)
		{
			myValue = value;
		}

		public IComparable getDefaultValue()
		{
			return myDefaultValue;
		}

		public void setDefaultValue()
		{
			setValue(myDefaultValue);
		}

		public void setValue(IComparable value)
		{
			if (_setValue(value))
			{
				promoteChange();
			}
		}

		public void inc(IComparable delta)
		{
			// Works in floats whatever the subclass; setValue's convert then maps the result back
			// to the subclass type and range.
			setValue(TypeConvert.asFloat(getValue()) + TypeConvert.asFloat(delta));
		}

		public void dec(IComparable delta)
		{
			setValue(TypeConvert.asFloat(getValue()) - TypeConvert.asFloat(delta));
		}

		public void mul(IComparable factor)
		{
			setValue(TypeConvert.asFloat(getValue()) * TypeConvert.asFloat(factor));
		}

		// stores the value without notifying anybody; true when it changed
		public bool _setValue(IComparable value)
		{
			// The old value is converted too, so a value that clamps to the current one counts as
			// no change: with max 10 and a value of 10, setting 15 returns false.
			IComparable newValue = convert(value);
			IComparable oldValue = convert(getValue());
			if (newValue.CompareTo(oldValue) == 0)
			{
				return false;
			}
			myOldValue = oldValue;
			storeValue(newValue);
			return true;
		}

		public void promoteChange()
		{
			IComparable oldValue = myOldValue;
			IComparable newValue = getValue();
			// Snapshots are iterated, so listeners and rules may add or remove entries during
			// notification without breaking the loop.
			KeyValuePair<ulong, SetValueListener>[] listeners = myValueListeners.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				listeners[i].Value(this, oldValue, newValue);
			}
			CalcRule[] rules = myRules.ToArray();
			for (int i = 0; i < rules.Length; i++)
			{
				rules[i].calculate();
			}
		}

		public ulong addValueListener(SetValueListener listener)
		{
			ulong id = ++ourLastListenerId;
			myValueListeners.Add(new KeyValuePair<ulong, SetValueListener>(id, listener));
			return id;
		}

		public void removeValueListener(ulong id)
		{
			// Removes only the first matching entry; an unknown id is ignored.
			for (int i = 0; i < myValueListeners.Count; i++)
			{
				if (myValueListeners[i].Key == id)
				{
					myValueListeners.RemoveAt(i);
					return;
				}
			}
		}

		public void addRule(CalcRule rule)
		{
			myRules.Add(rule);
		}

		public void addRuleAsTarget(CalcRule rule)
		{
			myTargetRules.Add(rule);
		}

		public void removeRule(CalcRule rule)
		{
			// Removes the rule from both lists, since it may have been added in either role.
			myRules.Remove(rule);
			myTargetRules.Remove(rule);
		}
	}
}
