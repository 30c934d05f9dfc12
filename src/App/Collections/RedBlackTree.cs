using System.Collections;

namespace App.Collections
{
    /** A RedBlackTree2 that also takes items without a natural order, sorted by a comparer. */
    public class RedBlackTree : RedBlackTree2
    {
        public RedBlackTree()
        {
        } // end constructor

        public RedBlackTree(IComparer comparer)
        {
            myComparer = comparer;
        } // end constructor

        /** Returns the node holding the supplied item, or null. */
        public HeapNode Find(System.Object item)
        {
            return base.Find(ToKey(item));
        } // end Find

        /** Adds an item to the tree. */
        public void Add(System.Object item)
        {
            base.Add(ToKey(item));
        } // end Add

        /** Removes the supplied item from this tree if present. */
        public void Remove(System.Object item)
        {
            base.Remove(ToKey(item));
        } // end Remove

        /** Removes every node from the tree. */
        public void Clear()
        {
            for (HeapNode node = MinEntry(); node != null; node = MinEntry())
                RemoveNode(node);
        } // end Clear

        private System.IComparable ToKey(System.Object item)
        {
            if (myComparer == null)
                return (System.IComparable)item;
            return new OrderedKey(item, myComparer);
        } // end ToKey

        private IComparer myComparer;

        /** Key that orders an item with the tree's comparer. */
        internal class OrderedKey : System.IComparable
        {
            internal System.Object Item;
            private IComparer myComparer;

            internal OrderedKey(System.Object item, IComparer comparer)
            {
                Item = item;
                myComparer = comparer;
            } // end constructor

            public int CompareTo(System.Object other)
            {
                return myComparer.Compare(Item, ((OrderedKey)other).Item);
            } // end CompareTo
        } // end class OrderedKey
    } // end class RedBlackTree
}
