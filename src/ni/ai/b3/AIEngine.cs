/*
 * Keeps one process-wide LookupTable of named behaviour trees, so adding a key that is already
 * present throws, as in LookupTable.addBTree.
 */
using ni.serialization;
using ni.utils.json;
using UnityEngine;

namespace ni.ai.b3 {
	public static class AIEngine {

		public static LookupTable myLookupTable = new LookupTable();

		public static void addBTree ( ni.utils.str.Str key, Node root ){
			myLookupTable.addBTree ( key, root );
			}

		public static Node getBTree ( ni.utils.str.Str key ){
			return myLookupTable.get ( key );
			}
		}
	}
