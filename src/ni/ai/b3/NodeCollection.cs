/*
 * Base for nodes that keep a child list. The array constructor copies into a new list, while the
 * List constructor keeps the caller's list, so later changes made through either side are shared.
 */
using System.Collections.Generic;

namespace ni.ai.b3 {

	public abstract class NodeCollection : Node {

		private List < Node > myNodes;

		public NodeCollection ( string name )
			: base ( name )
			{
			myNodes = new List < Node > ();
			}

		public NodeCollection ( string name, Node[] nodes )
			: base ( name )
			{
			myNodes = new List < Node > ( nodes );
			}

		public NodeCollection ( string name, List < Node > nodes )
			: base ( name )
			{
			myNodes = nodes;
			}

		protected List < Node > getNodes () {
			return myNodes;
			}

		public void addNode ( Node node ) {
			myNodes.Add ( node );
			}

		public void removeNode ( Node node ) {
			myNodes.Remove ( node );
			}
		}
	}
