/*
 * Ordered list of JSON nodes. Its Value is its own JSON text, and write emits the items separated
 * by commas, each on its own indented line when an indent is given.
 */
using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> myNodes = new List<JSONNode>();

		public override string Value
		{
			get { return ToString(); }
		}

		public int Count
		{
			get { return myNodes.Count; }
		}

		public JSONNode this[int index]
		{
			// An out-of-range index throws, unlike JSONObject's index, which returns null.
			get { return myNodes[index]; }
		}

		public void Add(JSONNode node)
		{
			myNodes.Add(node);
		}

		public JSONNode Remove(int index)
		{
			JSONNode node = myNodes[index];
			myNodes.RemoveAt(index);
			return node;
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append('[');
			for (int i = 0; i < myNodes.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				writeLineStart(builder, indent, depth + 1);
				myNodes[i].write(builder, indent, depth + 1);
			}
			// An empty array is written as [] with no line break inside.
			if (myNodes.Count > 0)
			{
				writeLineStart(builder, indent, depth);
			}
			builder.Append(']');
		}
	}
}
