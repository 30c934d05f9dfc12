using System;

namespace App.Collections
{
    public class RedBlackTree2
    {
        /** Constructs a new, empty tree, sorted according to the
         *  <CODE>Comparable</CODE> natural ordering of its keys.
         */
        public RedBlackTree2()
        {
            // The sentinel stands for every empty child and for the root's parent. It links to
            // itself, so a walk that steps past a leaf stays on it.
            sentinel = HeapNode.CreateSentinel();
            sentinel = HeapNode.CreateSentinel();
            sentinel.key = "sentinel";
            // Size 0 lets a subtree size be summed as left.size + right.size + 1 with no leaf
            // checks.
            sentinel.size = 0;
            sentinel.left = sentinel;
            sentinel.right = sentinel;
            sentinel.parent = sentinel;
            root = sentinel;
        } // end constructor
        
        /** The number of keys in this tree. */
        public int Count
        {
            get { return count; }
        } // end Count
        
        /** Returns the node holding the supplied key.
         *  @param key
         *         the key to lookup
         * @return the node representing the key, or null if the key is not in the tree.
        */
        public HeapNode Find(System.IComparable key)
        {
            // Keys are compared with key.CompareTo, so key must not be null. With equal keys the
            // walk stops at the first match met from the root.
            for (HeapNode node = root; node != sentinel; )
            {
                int cmp = key.CompareTo(node.key);
                
                if (cmp == 0)
                    return node;
                else if (cmp < 0)
                    node = node.left;
                else
                    node = node.right;
            }
            return null;
        } // end Find
        
        /** Returns the 0-based index of the supplied key.
         *  @param key key to search for
         *  @return the index of the key, -1 if the tree is empty, or a negative
         *          value derived from the nearest key if the key is not in the tree
        */
        public int BinarySearch(System.IComparable key)
        {
            // An empty tree gives -1, which is ~0: the same form as a miss whose insertion index
            // is 0.
            if (root == sentinel)
                return -1;
            
            HeapNode nearest;
            // For an absent key the result is the bitwise complement of its insertion index. With
            // keys {10, 20, 30}, 25 ends to the left of 30, giving -Rank(30) - 1 = -3 = ~2. 35
            // ends to the right of 30, giving -2 - 2 = -4 = ~3.
            int side = NearestNode(key, out nearest);
            if (side == 0)
                return Rank(nearest.key);
            if (side == 1)
                return -Rank(nearest.key) - 2;
            return -Rank(nearest.key) - 1;
        } // end BinarySearch
        
        /** Returns the node with the smallest key that is not less than the supplied key.
        * @param key key to search for
        * @param lowest unused
        * @return the node, or null if no key is greater than or equal to the supplied key.
        */
        public HeapNode Ceiling(System.IComparable key, System.IComparable lowest)
        {
            if (root == sentinel)
                return null;
            HeapNode node = root;
            // candidate holds the last node where the walk went left, which is the smallest key
            // seen that is above the search key. With {10, 20, 30}, key 15 gives 20 and key 35
            // gives null.
            HeapNode candidate = sentinel;
            while (node != sentinel)
            {
                int cmp = key.CompareTo(node.key);
                if (cmp == 0)
                    return node;
                else if (cmp > 0)
                    node = node.right;
                else // (cmp < 0)
                {
                    candidate = node;
                    node = node.left;
                }
            }
            return candidate == sentinel ? null : candidate;
        } // end Ceiling
        
        /** Returns the 0-based index of the argument node in the ordered set of
        *  keys.  If node == null the result is -1. */
        public int RankOfNode(HeapNode node)
        {
            if (node == null || node.left == null)
                return -1;
            // Counts from 1: the node's own left subtree plus itself, then each ancestor reached
            // from its right side adds its left subtree and itself. The node must belong to this
            // tree, since the climb only stops at root.
            int rank = node.left.size + 1;
            for (HeapNode current = node; current != root; current = current.parent)
            { if (current == current.parent.right)
                    rank += current.parent.left.size + 1; }
            // In {10, 20, 30} with root 20, node 30 gets 0 + 1, then 1 + 1 from 20, for 3, which
            // is returned as 2.
            return rank - 1;
        } // end RankOfNode
        
        /** Returns the 0-based index of the argument key in the ordered set of
        *  keys.  If the key is not in the tree, the result is -1. */
        public int Rank(System.IComparable key)
        {
            HeapNode node = Find(key);
            return RankOfNode(node);
        } // end Rank
        
        /** Returns the key at the nth position
        * @param index the position of the key to retrieve
        * @return the key at position index, or null if no key at that position.
        */
        public System.Object GetByIndex(int index)
        {
            if (index < 0 || index >= count)
                return null;
            // Switches to 1-based so the index can be matched against position, the node's rank
            // within its subtree. For index 2 in {10, 20, 30} with root 20: position is 2, so go
            // right with index 3 - 2 = 1, and 30 has position 1.
            index += 1;
            HeapNode node = root;
            int position = node.left.size + 1;
            while (index != position)
            {
                if (index < position)
                {
                    node = node.left;
                }
                else
                {
                    node = node.right;
                    index -= position;
                }
                position = node.left.size + 1;
            }
            return node.key;
        } // end GetByIndex
        
        /**Removes a node from the tree.
        * @param node the node to remove
        */
        public void RemoveNode(HeapNode node)
        {
            if (node == null || count == 0)
                return ;
            count--;
            HeapNode target = node;
            HeapNode spliced;
            // A node with two children is not unlinked itself. Its successor, which has no left
            // child, is removed in its place, so the spliced node always has at most one child.
            if (target.left == sentinel || target.right == sentinel)
                spliced = target;
            else
                spliced = SuccessorNode(target);
            HeapNode ancestor = spliced.parent;
            HeapNode child;
            if (spliced.left != sentinel)
                child = spliced.left;
            else
                child = spliced.right;
            // child may be the sentinel. Its parent is still set so FixAfterRemove can climb from
            // it.
            child.parent = spliced.parent;
            if (spliced.parent == sentinel)
                root = child;
            else if (spliced == spliced.parent.left)
                spliced.parent.left = child;
            else
                spliced.parent.right = child;
            // Only the key moves into the kept node. The node object actually detached is spliced,
            // so a caller holding that successor now holds a node outside the tree.
            if (spliced != target)
                target.key = spliced.key;
            
            if (ancestor != sentinel)
            {
                // Sizes drop from the detached node's old parent up to the root. target lies on
                // that path, so it is covered too.
                for (; ancestor != sentinel; ancestor = ancestor.parent)
                    ancestor.size--;
            }
            
            // Removing a red node leaves black heights unchanged, so only a black removal needs
            // the fixup.
            if (spliced.rank == NodeColors.Black)
                FixAfterRemove(child);
        } // end RemoveNode
        
        /** Removes the given key from this tree if present.
        * @param key key to remove.
        */
        public void Remove(System.IComparable key)
        {
            // An absent key makes Find return null, which RemoveNode ignores.
            RemoveNode(Find(key));
        }
        
        /** Returns the last (highest) key in the tree.*/
        public System.Object MaxKey()
        {
            if (count == 0)
                return null;
            return MaxNode(root).key;
        }
        
        /** Returns the node with the last (highest) key in the tree.*/
        public HeapNode MaxEntry()
        {
            if (count == 0)
                return null;
            return MaxNode(root);
        } // end MaxEntry
        
        /** Returns the first (lowest) key in the tree.*/
        public System.Object MinKey()
        {
            if (count == 0)
                return null;
            return MinNode(root).key;
        }
        
        /** Returns the node with the first (lowest) key in the tree.*/
        public HeapNode MinEntry()
        {
            if (count == 0)
                return null;
            return MinNode(root);
        } // end MinEntry
        
        /** Adds a new key to the tree.
        * @param key key to add.
        */
        public void Add(System.IComparable key)
        {
            HeapNode node = new HeapNode(key, sentinel);
            // Equal keys are not rejected: InsertNode sends them right, so Add can store
            // duplicates, unlike FindOrInsert.
            InsertNode(node);
            // The fixup runs after InsertNode has linked the node and raised the sizes on its
            // path. The rotations keep those sizes correct.
            FixAfterInsert(node);
            count++;
        } // end Add
        
        public void SetPair(System.Object key, System.Object value)
        {
        } // end SetPair
        
        /** Returns the successor of the supplied node.*/
        public HeapNode Successor(HeapNode node)
        {
            HeapNode next = SuccessorNode(node);
            // The sentinel is mapped to null, so the last node has no successor.
            return next == sentinel ? null : next;
        } // end Successor
        
        /** Performs the binary search.*/
        private int NearestNode(System.IComparable key, out HeapNode nearest)
        {
            // Only called on a non-empty tree, since the first CompareTo reads root.key before any
            // check.
            HeapNode node = root;
            HeapNode leftLeaf = sentinel;
            HeapNode rightLeaf = sentinel;
            int cmp = key.CompareTo(node.key);
            while (node != sentinel && cmp != 0)
            {
                if (cmp < 0)
                {
                    if (node.left == sentinel)
                        leftLeaf = node;
                    node = node.left;
                }
                else
                {
                    if (node.right == sentinel)
                        rightLeaf = node;
                    node = node.right;
                }
                if (node != sentinel)
                    cmp = key.CompareTo(node.key);
            }
            
            // The walk left the tree from the last node it visited, and only that node can set
            // leftLeaf or rightLeaf. -1 means the key sorts just before it; 1 means just after it.
            if (node == sentinel)
            {
                if (leftLeaf == sentinel)
                {
                    nearest = rightLeaf;
                    return 1;
                }
                nearest = leftLeaf;
                return - 1;
            }
            
            nearest = node;
            return 0;
        } // end NearestNode
        
        /** Performs post-remove node fixup. This bring the RB Tree back to 
         *  consistent state. Imagine the behavior of this function as pushing 
         *  the extra blackness that a deleted Node left on it's parent/hanger Node.
         *  This continues until the extra blackness rests on a red Node, in 
         *  which case this function recolors the Node black, and the tree is 
         *  fixed enough for another Node deletion. In the worst case, the Black
         *  Node is pushed all the way to the root. In this case the function 
         *  simply discards the extra blackness on the root, and returns, the 
         *  tree is now fixed.
        */
        private void FixAfterRemove(HeapNode node)
        {
            for (; node != root && node.rank == NodeColors.Black; )
            {
                HeapNode sibling;
                if (node == node.parent.left)
                {
                    sibling = node.parent.right;
                    // A red sibling is rotated above the parent, so the new sibling is black and
                    // the cases below apply.
                    if (sibling.rank == NodeColors.Red)
                    {
                        sibling.rank = NodeColors.Black;
                        node.parent.rank = NodeColors.Red;
                        RotateLeft(node.parent);
                        sibling = node.parent.right;
                    }
                    // Both nephews are black: the sibling turns red and the extra black moves up
                    // to the parent.
                    if (sibling.left.rank == NodeColors.Black && sibling.right.rank == NodeColors.Black)
                    {
                        sibling.rank = NodeColors.Red;
                        node = node.parent;
                    }
                    else if (sibling.right.rank == NodeColors.Black)
                    {
                        // Only the near nephew is red: rotating it into the sibling's place makes
                        // the far nephew red.
                        sibling.left.rank = NodeColors.Black;
                        sibling.rank = NodeColors.Red;
                        RotateRight(sibling);
                        sibling = node.parent.right;
                    }
                    else
                    {
                        // The far nephew is red: this rotation absorbs the extra black, and
                        // setting node to root ends the loop.
                        sibling.rank = node.parent.rank;
                        node.parent.rank = NodeColors.Black;
                        sibling.right.rank = NodeColors.Black;
                        RotateLeft(node.parent);
                        node = root;
                    }
                }
                else
                {
                    // Mirror of the left-child case, with left and right swapped.
                    sibling = node.parent.left;
                    if (sibling.rank == NodeColors.Red)
                    {
                        sibling.rank = NodeColors.Black;
                        node.parent.rank = NodeColors.Red;
                        RotateRight(node.parent);
                        sibling = node.parent.left;
                    }
                    if (sibling.right.rank == NodeColors.Black && sibling.left.rank == NodeColors.Black)
                    {
                        sibling.rank = NodeColors.Red;
                        node = node.parent;
                    }
                    else if (sibling.left.rank == NodeColors.Black)
                    {
                        sibling.right.rank = NodeColors.Black;
                        sibling.rank = NodeColors.Red;
                        RotateLeft(sibling);
                        sibling = node.parent.left;
                    }
                    else
                    {
                        sibling.rank = node.parent.rank;
                        node.parent.rank = NodeColors.Black;
                        sibling.left.rank = NodeColors.Black;
                        RotateRight(node.parent);
                        node = root;
                    }
                }
            }
            node.rank = NodeColors.Black;
        } // end FixAfterRemove
        
        /** Returns the maximum node in the subtree.*/
        private HeapNode MaxNode(HeapNode node)
        {
            // Returns null on an empty tree, whatever node is passed. Otherwise node must not be
            // the sentinel.
            if (root == sentinel)
                return null;
            for (; node.right != sentinel; node = node.right)
            {
            }
            return node;
        } // end MaxNode
        
        /** Returns the minimum node in the subtree.*/
        private HeapNode MinNode(HeapNode node)
        {
            if (root == sentinel)
                return null;
            for (; node.left != sentinel; node = node.left)
            {
            }
            return node;
        } // end MinNode
        
        /** Returns the predecessor of a argument Node.*/
        public HeapNode Predecessor(HeapNode node)
        {
            HeapNode previous = PredecessorNode(node);
            return previous == sentinel ? null : previous;
        } // end Predecessor
        
        /** Returns the predecessor of a argument Node.*/
        private HeapNode PredecessorNode(HeapNode node)
        {
            if (node.left != sentinel)
                return MaxNode(node.left);
            HeapNode ancestor = node.parent;
            // Climbs while coming up from a left child. The first ancestor reached from the right
            // is the predecessor, or the sentinel if there is none.
            for (; ancestor != sentinel && node == ancestor.left; node = ancestor, ancestor = ancestor.parent)
            {
            }
            return ancestor;
        } // end PredecessorNode
        
        /** Returns the successor of a argument Node.*/
        private HeapNode SuccessorNode(HeapNode node)
        {
            if (node.right != sentinel)
                return MinNode(node.right);
            
            HeapNode ancestor = node.parent;
            // Mirror of PredecessorNode: the first ancestor reached from a left child is the
            // successor, or the sentinel if there is none.
            for (; ancestor != sentinel && node == ancestor.right; node = ancestor, ancestor = ancestor.parent)
            {
            }
            return ancestor;
        } // end SuccessorNode
        
        /** Finds the node holding the key, or inserts a new node for it.
        *  @param key key to look up or add.
        *  @param node out parameter holding the node in the tree that holds the key
        *  @return true if the tree already contained the key, false if the key was added
        */
        public bool FindOrInsert(System.IComparable key, out HeapNode node)
        {
            HeapNode current = root;
            HeapNode parent = sentinel;
            for (; current != sentinel; )
            {
                // parent trails current so the new node can be hung under the last node compared.
                parent = current;
                int cmp = key.CompareTo(current.key);
                if (cmp < 0)
                    current = current.left;
                else if (cmp > 0)
                    current = current.right;
                else if (cmp == 0)
                {
                    node = current;
                    return true;
                }
            }
            // Sizes are raised only once the key is known to be absent, because a found key must
            // leave them untouched.
            count++;
            node = new HeapNode(key, sentinel);
            node.parent = parent;
            if (parent == sentinel)
            {
                root = node;
                FixAfterInsert(node);
                return false;
            }
            
            // The loop's last comparison is not kept, so it is repeated to pick the side.
            if (key.CompareTo(parent.key) < 0)
                parent.left = node;
            else
                parent.right = node;
            for (; parent != sentinel; parent = parent.parent)
                parent.size++;
            FixAfterInsert(node);
            return false;
        } // end FindOrInsert
        
        /** Places a new node in the tree without rebalancing, updating the
         *  subtree sizes along the way.
         *  @param node The Node to add to the tree
        */
        private void InsertNode(HeapNode node)
        {
            HeapNode current = root;
            HeapNode parent = sentinel;
            System.IComparable key = node.key;
            for (; current != sentinel; )
            {
                // Sizes rise on the way down because this insert never fails. Equal keys go right.
                current.size += 1;
                parent = current;
                if (key.CompareTo(current.key) < 0)
                    current = current.left;
                else
                    current = current.right;
            }
            
            node.parent = parent;
            if (parent == sentinel)
                root = node; //tree was empty
            else if (key.CompareTo(parent.key) < 0)
                parent.left = node;
            else
                parent.right = node;
        } // end InsertNode
        
        /** Fixes the tree after a node was added. Sets colors red and black
         *  appropriately as well as rotating tree.
         *  @param node Node that has just been added.
        */
        private void FixAfterInsert(HeapNode node)
        {
            // A new node is red so black heights stay equal. Only a red parent breaks the rules.
            node.rank = NodeColors.Red;
            // A red parent is never the root, since the root is kept black, so the grandparent
            // exists.
            for (; node != root && node.parent.rank == NodeColors.Red; )
            {
                HeapNode parent = node.parent;
                HeapNode grandparent = parent.parent;
                if (parent == grandparent.left)
                {
                    HeapNode uncle = grandparent.right;
                    // Red uncle: recolor and move up two levels, where the grandparent may now
                    // clash with its own parent.
                    if (uncle.rank == NodeColors.Red)
                    {
                        parent.rank = NodeColors.Black;
                        uncle.rank = NodeColors.Black;
                        grandparent.rank = NodeColors.Red;
                        node = grandparent;
                    }
                    else if (node == parent.right)
                    {
                        // Inner child: rotate it to the outer position, and the next pass handles
                        // it as an outer child.
                        node = parent;
                        RotateLeft(node);
                    }
                    else
                    {
                        // Outer child: recolor and rotate the grandparent. The parent becomes a
                        // black subtree root, so the loop ends.
                        parent.rank = NodeColors.Black;
                        grandparent.rank = NodeColors.Red;
                        RotateRight(grandparent);
                    }
                }
                else
                {
                    // Mirror of the left case.
                    HeapNode uncle = grandparent.left;
                    if (uncle.rank == NodeColors.Red)
                    {
                        parent.rank = NodeColors.Black;
                        uncle.rank = NodeColors.Black;
                        grandparent.rank = NodeColors.Red;
                        node = grandparent;
                    }
                    else if (node == parent.left)
                    {
                        node = parent;
                        RotateRight(node);
                    }
                    else
                    {
                        parent.rank = NodeColors.Black;
                        grandparent.rank = NodeColors.Red;
                        RotateLeft(grandparent);
                    }
                }
            }
            // Covers the first insert and a red root left behind by recoloring.
            root.rank = NodeColors.Black;
        } // end FixAfterInsert
        
        /** Rotates the tree to the left, such that if x is the argument Node,
         *  the new tree will have: hanger(x) == Node(x).Right, with 
         *  hanger(x).Left = x;
         *  @param node Node to rotate to the left.
        */
        private void RotateLeft(HeapNode node)
        {
            HeapNode pivot = node.right;
            node.right = pivot.left;
            if (pivot.left != sentinel)
                pivot.left.parent = node;
            pivot.parent = node.parent;
            HeapNode parent = node.parent;
            if (parent == sentinel)
                root = pivot;
            else if (node == parent.left)
                parent.left = pivot;
            else
                parent.right = pivot;
            pivot.left = node;
            node.parent = pivot;
            // The pivot now roots the same set of nodes, so it takes node's old size. This must
            // happen before node's size is recomputed from its new children. Example: node has
            // size 5, its left subtree 1, and the pivot 3 with children of 1 and 1. The pivot
            // becomes 5 and node becomes 1 + 1 + 1 = 3.
            pivot.size = node.size;
            node.size = node.left.size + node.right.size + 1;
        } // end RotateLeft
        
        /** Rotates the tree to the right, such that if x is the argument Node,
         *  the new tree will have: hanger(x) == Node(x).Left, with 
         *  hanger(x).Right = x;
         *  @param node Node to rotate to the right.
        */
        private void RotateRight(HeapNode node)
        {
            HeapNode pivot = node.left;
            node.left = pivot.right;
            if (pivot.right != sentinel)
                pivot.right.parent = node;
            pivot.parent = node.parent;
            HeapNode parent = node.parent;
            if (parent == sentinel)
                root = pivot;
            else if (node == parent.right)
                parent.right = pivot;
            else
                parent.left = pivot;
            pivot.right = node;
            node.parent = pivot;
            // Same size rule as RotateLeft, mirrored.
            pivot.size = node.size;
            node.size = node.left.size + node.right.size + 1;
        } // end RotateRight
        
        /** Visits every node of the tree in preorder. */
        public void Traverse(IOptionsHandler visitor)
        {
            if (root == sentinel || visitor == null)
                return ;
            Traverse(visitor, root);
        } // end Traverse
        
        /** Visits a subtree in preorder.*/
        private void Traverse(IOptionsHandler visitor, HeapNode node)
        {
            // Preorder: a node is handled before its subtrees. Recursion depth equals the tree
            // height.
            visitor.Handle(node); // preorder traversal
            if (node.left != sentinel)
                Traverse(visitor, node.left);
            if (node.right != sentinel)
                Traverse(visitor, node.right);
        } // end Traverse

        public void Reset()
        {
            ResetSubtree(root);
        } // end Reset
        
        private void ResetSubtree(HeapNode node)
        {
        } // end ResetSubtree

        /** The root node of the tree. Not used for direct manipulation */
        private HeapNode root;
        
        /** The size of the tree. */
        private int count;

        /// <summary>
        /// Shared by every empty child position. Its size must stay 0, and the fixups read its rank
        /// as that of a black leaf.
        /// </summary>
        internal HeapNode sentinel;
    } // end class RedBlackTree2
}
