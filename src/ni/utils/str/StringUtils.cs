/*
 * Formats and parses display strings: integers with optional space digit grouping, zero-padded
 * numbers, m:ss times, words split at capitals, colors to and from RRGGBB or RRGGBBAA hex, and
 * vectors from parenthesized text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using App.Collections;
using AppGlobals;
using ni.game.logic;
using ni.utils.math;
using UnityEngine;

namespace ni.utils.str
{
	public static class StringUtils
	{
		public static string formatInt(int value)
		{
			if (!GameSettings.UseDigitGrouping())
			{
				return value.ToString(CultureInfo.InvariantCulture);
			}
			// The invariant format is cloned because its NumberFormatInfo is read-only; with the
			// change, 1234567 prints as 1 234 567.
			NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			format.NumberGroupSeparator = " ";
			return value.ToString("#,0", format);
		}

		public static string formatAsInt(object value)
		{
			return formatInt(TypeConvert.asInt(value));
		}

		public static string intToStrWithLeadingZeros(int value, int digits)
		{
			return value.ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
		}

		public static string millisecondsToTimeString(int milliseconds)
		{
			// Negative input is clamped to 0; 125000 ms gives 125 s, shown as 2:05.
			int seconds = Math.Max(milliseconds, 0) / 1000;
			return (seconds / 60).ToString(CultureInfo.InvariantCulture) + ":" + (seconds % 60).ToString("00", CultureInfo.InvariantCulture);
		}

		public static int indexOfCapitalLetter(string text, int startIndex)
		{
			for (int i = startIndex; i < text.Length; i++)
			{
				if (char.IsUpper(text[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public static string[] splitByCapitals(string text)
		{
			List<string> parts = new List<string>();
			int start = indexOfCapitalLetter(text, 0);
			while (start != -1)
			{
				int next = indexOfCapitalLetter(text, start + 1);
				// Text before the first capital is dropped, so "myFooBar" gives Foo and Bar.
				parts.Add(next == -1 ? text.Substring(start) : text.Substring(start, next - start));
				start = next;
			}
			return parts.ToArray();
		}

		public static Color fromHex(string hex)
		{
			string digits = hex == null ? string.Empty : hex.Trim().TrimStart('#');
			uint rgba;
			// Any other length, or a non-hex digit, gives opaque white.
			if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
			{
				return new Color(1f, 1f, 1f, 1f);
			}
			if (digits.Length == 6)
			{
				// Six digits get full alpha appended: FF0000 becomes FF0000FF, which is opaque
				// red.
				rgba = (rgba << 8) | 0xFF;
			}
			return new Color(((rgba >> 24) & 0xFF) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
		}

		public static string toHex(Color color)
		{
			return "#" + toHexByte(color.r) + toHexByte(color.g) + toHexByte(color.b) + toHexByte(color.a);
		}

		private static string toHexByte(float channel)
		{
			// Channels are clamped to [0,1] and rounded, so 0.5 gives 128, written as 80.
			return ((int)Math.Round(Math.Clamp(channel, 0f, 1f) * 255f)).ToString("X2", CultureInfo.InvariantCulture);
		}

		public static Vector4 stringToVector4(string text)
		{
			string[] parts = text.Trim('(', ')', ' ').Split(',');
			float[] values = new float[4];
			// Missing components stay 0 and extra ones are ignored, so "(1, 2)" gives (1, 2, 0,
			// 0).
			for (int i = 0; i < values.Length && i < parts.Length; i++)
			{
				values[i] = NIMathUtils.ParseToFloat(parts[i].Trim());
			}
			return new Vector4(values[0], values[1], values[2], values[3]);
		}
	}
}
