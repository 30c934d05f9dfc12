/*
 * Floating-point JSON value kept as a double and written with round-trip formatting.
 */
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	public class JSONNumber : JSONNode
	{
		private readonly double myValue;

		public JSONNumber(float value)
		{
			// through the float's shortest text, so that 0.1f is kept as 0.1 and not as 0.10000000149011612
			myValue = double.Parse(value.ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		internal JSONNumber(double value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue.ToString("R", CultureInfo.InvariantCulture); }
		}

		protected override double toDouble()
		{
			return myValue;
		}

		protected override long toLong()
		{
			// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
			return (long)myValue;
		}

		protected override bool toBool()
		{
			return myValue != 0;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			if (double.IsNaN(myValue) || double.IsInfinity(myValue))
			{
				// NaN and infinities have no JSON number form, so they are written as quoted
				// strings.
				writeQuoted(builder, Value);
			}
			else
			{
				builder.Append(Value);
			}
		}
	}
}
