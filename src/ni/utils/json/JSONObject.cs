/*
 * JSON object that remembers key insertion order: a dictionary gives lookup by key, and a parallel
 * key list gives the order used for index access and writing.
 */
using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
	public class JSONObject : JSONNode
	{
		/// <summary>
		/// Holds each key once, in the order it was first added, and must stay in step with
		/// myNodes.
		/// </summary>
		private readonly List<string> myKeys = new List<string>();
		private readonly Dictionary<string, JSONNode> myNodes = new Dictionary<string, JSONNode>();

		public override string Value
		{
			get { return ToString(); }
		}

		public JSONNode this[int index]
		{
			// An out-of-range index gives null instead of throwing.
			get { return index >= 0 && index < myKeys.Count ? myNodes[myKeys[index]] : null; }
		}

		public string getKey(int index)
		{
			return index >= 0 && index < myKeys.Count ? myKeys[index] : null;
		}

		public bool containsKey(string key)
		{
			return myNodes.ContainsKey(key);
		}

		public JSONNode getValue(string key)
		{
			JSONNode node;
			// A missing key gives null.
			myNodes.TryGetValue(key, out node);
			return node;
		}

		public void Add(string key, JSONNode node)
		{
			if (!myNodes.ContainsKey(key))
			{
				myKeys.Add(key);
			}
			// Re-adding a key replaces its value but keeps its original position.
			myNodes[key] = node;
		}

		public void Remove(string key)
		{
			if (myNodes.Remove(key))
			{
				myKeys.Remove(key);
			}
		}

		internal override void write(StringBuilder builder, string indent, int depth)
		{
			builder.Append('{');
			for (int i = 0; i < myKeys.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(',');
				}
				writeLineStart(builder, indent, depth + 1);
				writeQuoted(builder, myKeys[i]);
				// Compact output has no space after the colon; indented output adds one.
				builder.Append(indent == null ? ":" : ": ");
				myNodes[myKeys[i]].write(builder, indent, depth + 1);
			}
			if (myKeys.Count > 0)
			{
				writeLineStart(builder, indent, depth);
			}
			builder.Append('}');
		}
	}
}
