/*
 * Wraps a string as a JSON node that writes the literal null for a null string and a quoted string
 * otherwise.
 */
using System.Text;

namespace ni.utils.json
{
	public class JSONString : JSONNode
	{
		private readonly string myValue;

		public JSONString(string value)
		{
			myValue = value;
		}

		public override string Value
		{
			get { return myValue; }
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			if (myValue == null)
			{
				builder.Append("null");
			}
			else
			{
				writeQuoted(builder, myValue);
			}
		}
	}
}
