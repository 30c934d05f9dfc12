/*
 * Converts loosely typed values to numbers: null gives 0, bools give 1 or 0, other convertibles go
 * through Convert, and strings are parsed with the invariant culture.
 */
using System;
using System.Globalization;

namespace ni.utils.math
{
	public static class TypeConvert
	{
		public static float asFloat(object value)
		{
			if (value == null)
			{
				return 0f;
			}
			if (value is bool)
			{
				return (bool)value ? 1f : 0f;
			}
			if (value is IConvertible && !(value is string))
			{
				return Convert.ToSingle(value, CultureInfo.InvariantCulture);
			}
			return NIMathUtils.ParseToFloat(value.ToString());
		}

		public static int asInt(object value)
		{
			if (value is int)
			{
				return (int)value;
			}
			int result;
			if (value is string && NIMathUtils.TryParse((string)value, out result))
			{
				return result;
			}
			// Non-integer strings parse as floats and round half away from zero, so "2.5" gives 3.
			return (int)Math.Round(asFloat(value), MidpointRounding.AwayFromZero);
		}
	}
}
