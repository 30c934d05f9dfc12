/*
 * Static helpers that move between floats and integers counted in hundredths. The Round methods
 * scale by 100 and round with Mathf.RoundToInt, and the ToFloat methods divide by 100. The
 * unscaled pair only rounds or widens.
 */
using UnityEngine;

namespace App.Caching
{
	public static class NumericConversions
	{
		public static int RoundToInt(float value)
		{
			return Mathf.RoundToInt(value);
		}

		public static int RoundPercentToInt(float value)
		{
			// 0.125f becomes 12.5, which rounds to 12 because Mathf.RoundToInt rounds halves to
			// even.
			return Mathf.RoundToInt(value * 100f);
		}

		public static int RoundHundredthsToInt(float value)
		{
			return Mathf.RoundToInt(value * 100f);
		}

		public static int RoundCentsToInt(float value)
		{
			return Mathf.RoundToInt(value * 100f);
		}

		public static float IntToFloat(int value)
		{
			return value;
		}

		public static float PercentToFloat(int value)
		{
			return value / 100f;
		}

		public static float HundredthsToFloat(int value)
		{
			return value / 100f;
		}

		public static float CentsToFloat(int value)
		{
			return value / 100f;
		}
	}
}
