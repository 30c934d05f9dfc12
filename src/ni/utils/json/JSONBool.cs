/*
 * JSON true or false; as a number it reads 1 or 0, and it writes itself as the bare word.
 */
using System.Text;

namespace ni.utils.json
{
	public class JSONBool : JSONNode
	{
		private readonly bool myValue;

		public JSONBool(bool value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue ? "true" : "false"; }
		}

		protected override double toDouble()
		{
			return myValue ? 1 : 0;
		}

		protected override long toLong()
		{
			return myValue ? 1 : 0;
		}

		protected override bool toBool()
		{
			return myValue;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append(Value);
		}
	}
}
