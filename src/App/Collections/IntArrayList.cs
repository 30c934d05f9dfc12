/*
 * A growable list of unboxed ints, used for sorted row ids, with binary search, sorting and set
 * operations on sorted lists. Only the first myCount slots of the array are valid, and
 * EnsureCapacity grows the array when more room is needed. Merge and Intersect each walk two lists
 * in one pass and expect both to be sorted by the same comparer. The ICollection members box each
 * int, as the non-generic interfaces require.
 */
using System;
using System.Collections;

namespace App.Collections
{
    public class IntArrayList : ICollection, IEnumerable, ICloneable
    {
        /// <summary>
        /// Slots at or beyond myCount are spare capacity and may hold stale values.
        /// </summary>
        private int[] myItems;
        private int myCount;

        public IntArrayList() : this(8)
        {
        }

        public IntArrayList(int capacity)
        {
            // Capacity is at least 4, so a request of 0 still gives four slots and doubling never
            // starts from zero.
            myItems = new int[capacity < 4 ? 4 : capacity];
            myCount = 0;
        }

        /// <summary>
        /// Initial capacity equals the source count, so AddRange fills the list without growing it.
        /// </summary>
        public IntArrayList(ICollection items) : this(items.Count)
        {
            AddRange(items);
        }

        public int Count
        {
            get { return myCount; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public int GetAt(int index)
        {
            if (index < 0 || index >= myCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return myItems[index];
        }

        public void Add(int value)
        {
            EnsureCapacity(myCount + 1);
            myItems[myCount++] = value;
        }

        public void AddRange(ICollection items)
        {
            EnsureCapacity(myCount + items.Count);
            foreach (object item in items)
            {
                // Each item must be a boxed int, or the cast throws InvalidCastException. Capacity
                // is reserved once, before the loop.
                myItems[myCount++] = (int)item;
            }
        }

        public void Insert(int index, int value)
        {
            // index may equal Count, which appends at the end.
            if (index < 0 || index > myCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            EnsureCapacity(myCount + 1);
            // Shifts the tail right by one. For index 2 in [5,7,9,11], 9 and 11 move up before 3
            // is written, giving [5,7,3,9,11].
            Array.Copy(myItems, index, myItems, index + 1, myCount - index);
            myItems[index] = value;
            myCount++;
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= myCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            // The count is decremented first, so the copy length myCount - index covers exactly
            // the items after the removed one.
            myCount--;
            Array.Copy(myItems, index + 1, myItems, index, myCount - index);
        }

        public int IndexOf(int value)
        {
            // Only valid items are searched, so stale spare slots never match.
            return Array.IndexOf(myItems, value, 0, myCount);
        }

        public int BinarySearch(int value)
        {
            // The list must be sorted ascending. A miss returns the bitwise complement of the
            // insertion point; for example, searching 6 in [1,4,8] returns ~2 = -3.
            return Array.BinarySearch(myItems, 0, myCount, value);
        }

        public int BinarySearch(int value, IComparer comparer)
        {
            if (comparer == null)
            {
                return BinarySearch(value);
            }
            // Same contract as Array.BinarySearch, but ordered by the comparer, so the list must
            // be sorted by that same comparer.
            int low = 0;
            int high = myCount - 1;
            while (low <= high)
            {
                // Computing the midpoint this way avoids the overflow that low + high could cause.
                int middle = low + ((high - low) >> 1);
                int result = comparer.Compare(myItems[middle], value);
                if (result == 0)
                {
                    return middle;
                }
                if (result < 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            }
            return ~low;
        }

        public void Sort()
        {
            Array.Sort(myItems, 0, myCount);
        }

        public void Sort(IComparer comparer)
        {
            if (comparer == null)
            {
                Sort();
                return;
            }
            // Array.Sort with a non-generic IComparer needs objects, so items are boxed into a
            // temporary array, sorted, and then written back.
            object[] boxed = new object[myCount];
            for (int i = 0; i < myCount; i++)
            {
                boxed[i] = myItems[i];
            }
            Array.Sort(boxed, comparer);
            for (int i = 0; i < myCount; i++)
            {
                myItems[i] = (int)boxed[i];
            }
        }

        public void Reverse()
        {
            Array.Reverse(myItems, 0, myCount);
        }

        public object Clone()
        {
            IntArrayList copy = new IntArrayList(myCount);
            Array.Copy(myItems, copy.myItems, myCount);
            copy.myCount = myCount;
            return copy;
        }

        public static IntArrayList Merge(IntArrayList first, IntArrayList second)
        {
            return Merge(first, second, null);
        }

        // Both lists are sorted by the comparer; the result is sorted too and holds each id once.
        public static IntArrayList Merge(IntArrayList first, IntArrayList second, IComparer comparer)
        {
            if (comparer == null)
            {
                comparer = Comparer.Default;
            }
            // Example: [1,3,5] and [3,4] give [1,3,4,5], with the shared 3 emitted once.
            // Duplicates within a single list are all kept: [3,3] and [3] give [3,3].
            IntArrayList result = new IntArrayList(first.myCount + second.myCount);
            int i = 0;
            int j = 0;
            while (i < first.myCount && j < second.myCount)
            {
                int a = first.myItems[i];
                int b = second.myItems[j];
                int order = comparer.Compare(a, b);
                if (a == b)
                {
                    result.Add(a);
                    i++;
                    j++;
                }
                else if (order <= 0)
                {
                    result.Add(a);
                    i++;
                }
                else
                {
                    result.Add(b);
                    j++;
                }
            }
            for (; i < first.myCount; i++)
            {
                result.Add(first.myItems[i]);
            }
            for (; j < second.myCount; j++)
            {
                result.Add(second.myItems[j]);
            }
            return result;
        }

        public static IntArrayList Intersect(IntArrayList first, IntArrayList second)
        {
            return Intersect(first, second, null);
        }

        // Both lists are sorted by the comparer; ids that compare equal but differ are matched within their run.
        public static IntArrayList Intersect(IntArrayList first, IntArrayList second, IComparer comparer)
        {
            if (comparer == null)
            {
                comparer = Comparer.Default;
            }
            // The result can never hold more than the shorter list.
            IntArrayList result = new IntArrayList(System.Math.Min(first.myCount, second.myCount));
            int i = 0;
            int j = 0;
            while (i < first.myCount && j < second.myCount)
            {
                int a = first.myItems[i];
                int order = comparer.Compare(a, second.myItems[j]);
                if (order < 0)
                {
                    i++;
                }
                else if (order > 0)
                {
                    j++;
                }
                else
                {
                    // Scans the run in the second list that compares equal to a, looking for the
                    // same id. j is not advanced, so a later item of the first list can still
                    // match within that run. Example with a comparer on id/10: [11,12] and [12,13]
                    // give [12].
                    for (int k = j; k < second.myCount && comparer.Compare(a, second.myItems[k]) == 0; k++)
                    {
                        if (second.myItems[k] == a)
                        {
                            result.Add(a);
                            break;
                        }
                    }
                    i++;
                }
            }
            return result;
        }

        public void CopyTo(Array array, int index)
        {
            // Boxes each int into the target array starting at index. The array must be large
            // enough to hold all items.
            for (int i = 0; i < myCount; i++)
            {
                array.SetValue(myItems[i], index + i);
            }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < myCount; i++)
            {
                yield return myItems[i];
            }
        }

        /// <summary>
        /// Grows to double the current length, or to exactly size if doubling is not enough, and
        /// copies only the valid items.
        /// </summary>
        private void EnsureCapacity(int size)
        {
            if (size > myItems.Length)
            {
                int capacity = myItems.Length * 2;
                if (capacity < size)
                {
                    capacity = size;
                }
                int[] items = new int[capacity];
                Array.Copy(myItems, items, myCount);
                myItems = items;
            }
        }
    }
}
