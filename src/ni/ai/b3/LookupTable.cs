/*
 * Maps keys to behaviour-tree root nodes. addBTree uses Dictionary.Add, so a duplicate key throws,
 * and get returns null for an unknown key.
 */
using System.Collections.Generic;

using ni.utils.str;

namespace ni.ai.b3 {
	public class LookupTable : ILookupTable {

		private Dictionary < Str, Node > myBTrees = new Dictionary < Str, Node > ();

		public LookupTable () {
			}

		public void addBTree ( Str key, Node root ) {
			myBTrees.Add ( key, root );
			}

		public Node get ( Str key ) {
			Node result = null;
			myBTrees.TryGetValue ( key, out result );
			return result;
			}
		}
	}
