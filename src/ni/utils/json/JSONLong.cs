/*
 * Whole-number JSON value kept as a long, so integers beyond double precision survive a parse and
 * write unchanged; its text uses the invariant culture.
 */
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	public class JSONLong : JSONNode
	{
		private readonly long myValue;

		public JSONLong(long value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue.ToString(CultureInfo.InvariantCulture); }
		}

		protected override double toDouble()
		{
			return myValue;
		}

		protected override long toLong()
		{
			return myValue;
		}

		protected override bool toBool()
		{
			// Any non-zero value reads as true.
			return myValue != 0;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append(Value);
		}
	}
}
