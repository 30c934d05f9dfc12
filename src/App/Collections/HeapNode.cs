namespace App.Collections
{
    /** A red-black tree node: a Cell whose payload is the key and whose tag is the colour. */
    public class HeapNode : Cell
    {
        internal int size;

        private HeapNode()
        {
        } // end constructor

        internal HeapNode(System.IComparable key, HeapNode sentinel) : base(key, sentinel)
        {
            size = 1;
        } // end constructor

        internal static HeapNode CreateSentinel()
        {
            return new HeapNode();
        } // end CreateSentinel

        internal System.IComparable key
        {
            get { return (System.IComparable)payload; }
            set { payload = value; }
        }

        internal byte rank
        {
            get { return tag; }
            set { tag = value; }
        }

        internal new HeapNode left
        {
            get { return (HeapNode)base.left; }
            set { base.left = value; }
        }

        internal new HeapNode right
        {
            get { return (HeapNode)base.right; }
            set { base.right = value; }
        }

        internal new HeapNode parent
        {
            get { return (HeapNode)base.parent; }
            set { base.parent = value; }
        }

        /** Value accessor: the stored item, also when a comparer-ordered tree keeps it inside its key */
        public override System.Object Value
        {
            get
            {
                RedBlackTree.OrderedKey ordered = payload as RedBlackTree.OrderedKey;
                return (ordered != null) ? ordered.Item : payload;
            }
            set
            {
                RedBlackTree.OrderedKey ordered = payload as RedBlackTree.OrderedKey;
                if (ordered != null)
                    ordered.Item = value;
                else
                    payload = value;
            }
        }
    } // end class HeapNode
}
