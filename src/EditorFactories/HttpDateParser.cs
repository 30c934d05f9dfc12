/*
 * Parses RFC 1123-style HTTP date strings and returns local time. It removes a trailing
 * parenthesised comment and a leading three-letter weekday. A numeric offset or a listed US zone
 * abbreviation is replaced with "GMT", and a matching hour and minute correction is recorded. A
 * one-digit day is padded and a two-digit year is expanded. The text is then parsed with one exact
 * format, and the correction is added before converting to local time.
 */
using System;
using System.Collections;
using System.Globalization;

namespace EditorFactories {
	public class HttpDateParser {
		/// <summary>
		/// Maps each US zone abbreviation to its offset from UTC in hours.
		/// </summary>
		private static Hashtable timeZoneOffsets;

		private static CultureInfo culture;


		static HttpDateParser() {
			timeZoneOffsets = new Hashtable();
			// The en-us culture makes month abbreviations such as "Nov" parse in English whatever
			// the device culture is.
			culture = new CultureInfo("en-us");
			timeZoneOffsets["EST"] = -5;
			timeZoneOffsets["EDT"] = -4;
			timeZoneOffsets["CST"] = -6;
			timeZoneOffsets["CDT"] = -5;
			timeZoneOffsets["MST"] = -7;
			timeZoneOffsets["MDT"] = -6;
			timeZoneOffsets["PST"] = -8;
			timeZoneOffsets["PDT"] = -7;
		}


		public static DateTime ParseHttpDate(string text)
		{
			if (text.EndsWith(")"))
			{
				// For example, "... GMT (Pacific)" becomes "... GMT".
				int openParen = text.LastIndexOf("(");
				if (openParen >= 0)
				{
					text = text.Substring(0, openParen).Trim();
				}
			}
			int commaIndex = text.IndexOf(",");
			// Only a comma at index 3 preceded by three letters, such as "Sun,", counts as a
			// weekday to strip.
			if (commaIndex == 3 && char.IsLetter(text, 0) && char.IsLetter(text, 1) && char.IsLetter(text, 2))
			{
				text = text.Substring(4).Trim();
			}
			int hourOffset = 0;
			int minuteOffset = 0;
			int lastSpace = text.LastIndexOf(' ');
			if (lastSpace >= 0)
			{
				string zone = text.Substring(lastSpace + 1);
				if (zone[0] == '+' || zone[0] == '-')
				{
					// The offset is negated to get back to UTC. For "+0530" the sign is -1, so
					// hourOffset is -5 and minuteOffset is -30, which subtracts 5h30 from the
					// parsed time.
					int sign = (zone[0] != '-') ? -1 : 1;
					hourOffset = ni.utils.math.NIMathUtils.ParseToInt(zone.Substring(1, 2)) * sign;
					minuteOffset = ni.utils.math.NIMathUtils.ParseToInt(zone.Substring(3, 2)) * sign;
					text = text.Substring(0, lastSpace + 1) + "GMT";
				}
				else if (timeZoneOffsets[zone] != null)
				{
					// EST maps to -5, so hourOffset becomes +5 and 5 hours are added to reach UTC.
					hourOffset = -(int)timeZoneOffsets[zone];
					text = text.Substring(0, lastSpace + 1) + "GMT";
				}
			}
			string[] parts = text.Split(new char[]
			{
				' '
			});
			bool changed = false;
			// Pads a one-digit day, so "6 Nov ..." becomes "06 Nov ..." to match the "dd" format.
			if (parts.Length >= 1 && parts[0].Length == 1)
			{
				parts[0] = '0' + parts[0];
				changed = true;
			}
			if (parts.Length >= 3 && parts[2].Length == 2)
			{
				// A two-digit year is expanded using the culture calendar's two-digit-year rule.
				parts[2] = DateTime.ParseExact(parts[2], "yy", culture).Year.ToString();
				changed = true;
			}
			if (changed)
			{
				text = string.Join(" ", parts);
			}
			// ParseExact yields a DateTime of Unspecified kind, and ToLocalTime treats that as
			// UTC, so the offset has to be applied before the conversion.
			DateTime result = DateTime.ParseExact(text, "dd MMM yyyy HH':'mm':'ss 'GMT'", culture);
			result = result.AddHours((double)hourOffset);
			return result.AddMinutes((double)minuteOffset).ToLocalTime();
		}
	}
}
