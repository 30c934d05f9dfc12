/*
 * Base of the JSON node tree. Each node exposes its text as Value, converts to double, long and
 * bool, and writes itself into a StringBuilder. The default conversions parse Value with the
 * invariant culture, falling back from long to double and from bool to number, and subtypes
 * override them with direct conversions. ToString writes compact text when no indent is given, or
 * puts one item per line with the indent repeated once per depth.
 */
using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	public abstract class JSONNode
	{
		public abstract string Value { get; }

		protected virtual double toDouble()
		{
			string text = Value;
			if (text == null)
			{
				return 0;
			}
			double result;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				throw new FormatException("JSON value \"" + text + "\" is not a number");
			}
			return result;
		}

		protected virtual long toLong()
		{
			string text = Value;
			if (text == null)
			{
				return 0;
			}
			long result;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			// Text such as "2.9" fails the long parse and is truncated through double to 2.
			return (long)toDouble();
		}

		protected virtual bool toBool()
		{
			string text = Value;
			if (text == null)
			{
				return false;
			}
			bool result;
			if (bool.TryParse(text, out result))
			{
				return result;
			}
			// Text other than true or false is read as a number, so "0" gives false and "3" gives
			// true; non-numeric text throws.
			return toDouble() != 0;
		}

		internal abstract void write(StringBuilder builder, string indent, int depth);

		public override string ToString()
		{
			return ToString(null);
		}

		public string ToString(string indent)
		{
			StringBuilder builder = new StringBuilder();
			write(builder, indent, 0);
			return builder.ToString();
		}

		internal static void writeLineStart(StringBuilder builder, string indent, int depth)
		{
			if (indent == null)
			{
				return;
			}
			builder.Append('\n');
			for (int i = 0; i < depth; i++)
			{
				builder.Append(indent);
			}
		}

		internal static void writeQuoted(StringBuilder builder, string text)
		{
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}

		public static implicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		public static implicit operator float(JSONNode node)
		{
			// Only the string conversion accepts a null node; the others call a method on it, so a
			// null node throws NullReferenceException.
			return (float)node.toDouble();
		}

		public static implicit operator int(JSONNode node)
		{
			return (int)node.toLong();
		}

		public static implicit operator long(JSONNode node)
		{
			return node.toLong();
		}

		public static implicit operator bool(JSONNode node)
		{
			return node.toBool();
		}
	}
}
