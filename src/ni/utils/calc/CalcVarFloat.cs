/*
 * Float calc variable whose value can be redirected to outside storage: when RealValueGetter is
 * set it supplies the value in place of the stored field, and RealValueSetter is called after each
 * stored change.
 */
using System;
using ni.utils.math;
using ni.utils.str;

namespace ni.utils.calc
{
	public class CalcVarFloat : CalcVarBase
	{
		public Func<IComparable> RealValueGetter;
		public Action<IComparable> RealValueSetter;

		public CalcVarFloat(Str name, float value = 0f, float defaultValue = 0f, string range = "") : base(name, value, defaultValue, range)
		{
		}

		protected override IComparable convert(IComparable value)
		{
			// Clamping happens here, on every set and in the base constructor.
			return clampToRange(TypeConvert.asFloat(value));
		}

		public override IComparable getValue()
		{
			if (RealValueGetter != null)
			{
				return RealValueGetter();
			}
			return base.getValue();
		}

		protected override void storeValue(IComparable value)
		{
			base.storeValue(value);
			if (RealValueSetter != null)
			{
				RealValueSetter(value);
			}
		}

		public float asFloat()
		{
			return TypeConvert.asFloat(getValue());
		}
	}
}
