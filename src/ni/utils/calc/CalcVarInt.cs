/*
 * Integer calc variable whose values are turned to int and then clamped through the float-based
 * range check.
 */
using System;
using ni.utils.math;
using ni.utils.str;

namespace ni.utils.calc
{
	public class CalcVarInt : CalcVarBase
	{
		public CalcVarInt(Str name, int value, int defaultValue, string range) : base(name, value, defaultValue, range)
		{
		}

		protected override IComparable convert(IComparable value)
		{
			int intValue = TypeConvert.asInt(value);
			float clamped = clampToRange(intValue);
			// When clamping changed nothing, the original int is returned; otherwise the clamped
			// bound is converted back to int.
			return clamped == intValue ? intValue : TypeConvert.asInt(clamped);
		}
	}
}
