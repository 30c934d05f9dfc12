/*
 * Provides float comparisons with a fixed 0.0001 tolerance, rounding helpers, random values from
 * the shared generator, a wrap-around range test and invariant-culture parsing.
 */
using System;
using System.Globalization;

namespace ni.utils.math
{
	public static class NIMathUtils
	{
		public const float Epsilon = 0.0001f;

		public static bool equal(this float a, float b)
		{
			return Math.Abs(a - b) < Epsilon;
		}

		public static bool notEqual(float a, float b)
		{
			return !equal(a, b);
		}

		public static bool zero(float value)
		{
			return Math.Abs(value) < Epsilon;
		}

		public static bool notZero(float value)
		{
			return !zero(value);
		}

		public static float roundXdigits(this float value, int digits)
		{
			return (float)Math.Round(value, digits, MidpointRounding.AwayFromZero);
		}

		public static float truncate2digits(float value)
		{
			// Rounds to three places before truncating so float error does not lose a cent: 0.29f
			// times 100 is about 28.99999917, which rounds to 29, truncates to 29 and gives 0.29.
			return (float)(Math.Truncate(Math.Round(value * 100.0, 3)) / 100.0);
		}

		public static int randomNormal(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			// Next excludes max, so the result lies in [min, max); an empty or inverted range
			// returns min.
			return Random.Shared.Next(min, max);
		}

		public static float randomBinomial()
		{
			// The difference of two uniform values in [0,1) lies in (-1, 1) and clusters around
			// zero.
			return rndFloat() - rndFloat();
		}

		public static int rndInt()
		{
			return Random.Shared.Next();
		}

		public static float rndFloat()
		{
			return Random.Shared.NextSingle();
		}

		public static bool insideCircularSegment(int start, int finish, int value)
		{
			if (start <= finish)
			{
				return value >= start && value <= finish;
			}
			// A start above finish wraps around: with start 10 and finish 2, 11 and 1 pass but 5
			// does not.
			return value >= start || value <= finish;
		}

		public static bool TryParse(string text, out int value)
		{
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool TryParse(string text, out long value)
		{
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		}

		public static bool TryParse(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		public static bool TryParse(string text, out bool value)
		{
			return bool.TryParse(text, out value);
		}

		public static int ParseToInt(string text)
		{
			int value;
			// A failed parse leaves the out value at 0, so bad text gives 0.
			TryParse(text, out value);
			return value;
		}

		public static float ParseToFloat(string text)
		{
			float value;
			TryParse(text, out value);
			return value;
		}
	}
}
