/*
 * Conversions between strings and Unity enums, colours and numeric arrays. Each enum pair
 * round-trips its listed names. Unrecognized text maps to a fixed default: Normal style, UpperLeft
 * anchor or Left alignment.
 */
namespace ni.serialization
{
	using ni.utils.str;
	using ni.utils.math;
	using ni.animation;
	using ni.utils;
	using System;
	using UnityEngine;

	public static class SerializerHelper
	{
		/// <summary>
		/// Null or empty yields KeyCode.None. Any other text goes to Enum.Parse, which is
		/// case-sensitive, accepts numeric strings and throws ArgumentException for unknown names.
		/// </summary>
		public static KeyCode keyCodeFromString(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return KeyCode.None;
			}
			return (KeyCode)System.Enum.Parse(typeof(KeyCode), str);
		}

		public static string stringFromKeyCode(KeyCode keyCode)
		{
			return keyCode.ToString();
		}

		/// <summary>
		/// Only "Bold", "BoldAndItalic" and "Italic" are matched exactly; every other string,
		/// including null, returns Normal.
		/// </summary>
		public static UnityEngine.FontStyle fontStyleFromString(string str)
		{
			switch (str)
			{
				case "Bold":
					return FontStyle.Bold;
				case "BoldAndItalic":
					return FontStyle.BoldAndItalic;
				case "Italic":
					return FontStyle.Italic;
				default:
					return FontStyle.Normal;
			}
		}

		public static string stringFromFontStyle(UnityEngine.FontStyle fontStyle)
		{
			switch (fontStyle)
			{
				case FontStyle.Bold:
					return "Bold";
				case FontStyle.BoldAndItalic:
					return "BoldAndItalic";
				case FontStyle.Italic:
					return "Italic";
				case FontStyle.Normal:
					return "Normal";
				default:
					return "Normal";
			}
		}

		/// <summary>
		/// Nine names are matched exactly; anything else, including null, returns UpperLeft.
		/// </summary>
		public static UnityEngine.TextAnchor textAnchorFromString(string str)
		{
			switch (str)
			{
				case "LowerCenter":
					return TextAnchor.LowerCenter;
				case "LowerLeft":
					return TextAnchor.LowerLeft;
				case "UpperLeft":
					return TextAnchor.UpperLeft;
				case "LowerRight":
					return TextAnchor.LowerRight;
				case "UpperRight":
					return TextAnchor.UpperRight;
				case "UpperCenter":
					return TextAnchor.UpperCenter;
				case "MiddleCenter":
					return TextAnchor.MiddleCenter;
				case "MiddleLeft":
					return TextAnchor.MiddleLeft;
				case "MiddleRight":
					return TextAnchor.MiddleRight;

				default:
					return TextAnchor.UpperLeft;
			}
		}

		public static string stringFromTextAnchor(UnityEngine.TextAnchor textAnchor)
		{
			switch (textAnchor)
			{
				case TextAnchor.LowerCenter:
					return "LowerCenter";

				case TextAnchor.LowerLeft:
					return "LowerLeft";

				case TextAnchor.UpperLeft:
					return "UpperLeft";

				case TextAnchor.LowerRight:
					return "LowerRight";

				case TextAnchor.UpperRight:
					return "UpperRight";

				case TextAnchor.UpperCenter:
					return "UpperCenter";

				case TextAnchor.MiddleCenter:
					return "MiddleCenter";

				case TextAnchor.MiddleLeft:
					return "MiddleLeft";

				case TextAnchor.MiddleRight:
					return "MiddleRight";

				default:
					return "UpperLeft";
			}
		}
		
			/// <summary>
			/// Only "Center" and "Right" are recognized; every other value becomes Left.
			/// </summary>
			public static TextAlignment textAlignmentFromString(string str)
			{
				switch (str)
				{
					case "Center":
						return TextAlignment.Center;

					case "Right":
						return TextAlignment.Right;

					default:
						return TextAlignment.Left;
				}
			}

			public static string stringFromTextAlignment(TextAlignment textAlignment)
			{
				switch (textAlignment)
				{
					case TextAlignment.Center:
						return "Center";

					case TextAlignment.Right:
						return "Right";

					default:
						return "Left";
				}
			}
		



		public static string stringFromColor(Color color)
		{
			return StringUtils.toHex(color);
		}

		public static Color colorFromString(string hex)
		{
			return StringUtils.fromHex(hex);
		}

		/// <summary>
		/// Splits on commas without trimming and parses each piece with NIMathUtils.ParseToInt:
		/// "1,2,3" gives {1, 2, 3}. A null argument throws before parsing.
		/// </summary>
		public static int[] intArrayFromString(string arrayDecription)
		{
			string[] sintArr = arrayDecription.Split(',');

			int[] intArr = new int[sintArr.Length];

			for (int i = 0; i < sintArr.Length; i++)
			{
				intArr[i] = NIMathUtils.ParseToInt(sintArr[i]);
			}

			return intArr;
		}

		/// <summary>
		/// Same layout as the int version, with each piece parsed by NIMathUtils.ParseToFloat.
		/// </summary>
		public static float[] floatArrayFromString(string arrayDecription)
		{
			string[] sfloatArr = arrayDecription.Split(',');

			float[] floatArr = new float[sfloatArr.Length];

			for (int i = 0; i < sfloatArr.Length; i++)
			{
				floatArr[i] = NIMathUtils.ParseToFloat(sfloatArr[i]);
			}

			return floatArr;
		}

		/// <summary>
		/// Joins each element's ToString with "," and no spaces, so {1, 2, 3} becomes "1,2,3", the
		/// form intArrayFromString reads.
		/// </summary>
		public static string stringFromArray<TValue>(TValue[] array)
		{
			string[] stringArr = new string[array.Length];

			for (int i = 0; i < stringArr.Length; i++)
			{
				stringArr[i] = array[i].ToString();
			}

			return string.Join(",", stringArr);
		}
	}
	
}
