/*
 * Provides in-memory containers: a least-recently-used cache that pairs a doubly linked recency
 * list with a HashMap index, an object pool that hands out lazily created instances from a slot
 * array, an array list that removes by moving the last element into the gap, a linked list with a
 * length limit, and three chained hash tables. The generic map, the set and the int-keyed table
 * share one scheme. Bucket counts come from the HashPrimes table. A table grows when its entry
 * count passes twice its bucket count plus eight, and it falls back to the smallest prime when its
 * last entry is removed.
 */
using System;
using System.Collections.Generic;
using EditorFactories;

namespace App.Collections
{
    /// <summary>
    /// Holds at most Capacity key/value pairs. The nodes form a doubly linked list from LeastRecent
    /// (oldest) to MostRecent through Newer/Older, and index maps each key to its node so lookups
    /// never walk the list.
    /// </summary>
    public class LruCache
    {
        public const int DefaultCapacity = 8192;
        /// <summary>
        /// Smaller requested capacities are raised to this value. When a cache with four or more
        /// slots is full, its oldest node has a newer neighbour for Put to advance to.
        /// </summary>
        public const int MinCapacity = 4;
        protected int Capacity;
        protected LruNode MostRecent;
        protected LruNode LeastRecent;
        /// <summary>
        /// The values are LruNode instances stored as object, so every read casts them back.
        /// </summary>
        protected HashMap<object, object> index;
        /// <summary>
        /// lookups counts every Get call and hits counts the calls that found their key. HitRatio
        /// divides the two.
        /// </summary>
        private long lookups;
        private long hits;

        public LruCache() : this(8192)
        {
        }

        public LruCache(int capacity)
        {
            if (capacity < 4)
                capacity = 4;
			
            this.Capacity   		   = capacity;
            this.MostRecent = this.LeastRecent = null;
            
            // This is a bucket hint of a third of the capacity, which HashMap rounds up to a
            // listed prime. For example, 8192 / 3 = 2730 becomes 3191 buckets. The map grows by
            // itself as more keys arrive.
            this.index   = new HashMap<object, object>(capacity / 3);

            this.lookups = 0;
            this.hits = 0;
        } // method

        /// <summary>
        /// Inserts or updates a pair. Example with capacity 4 holding A (oldest), B, C, D: Put(E)
        /// removes A from index, raises Evicted for A and makes B the oldest. It then rewrites A's
        /// node as E and links it as most recent, giving B, C, D, E.
        /// </summary>
        public void Put(object key, object obj)
        {
            // find the object
            LruNode entry = (LruNode)index.GetValue(key);
            // An existing key only gets its value replaced. Its place in the recency list stays
            // where it was.
            if (entry != null) 
            {
                entry.Value = obj;
            } // if
            else
            {
                // if not full then add a new entry to cache
                if (this.index.Count < this.Capacity) 
                {
                    entry     = new LruNode(key, obj);
                    // the first entry is also the least recently used one
                    if (this.index.Count == 0)
					{
                        this.LeastRecent       = entry;
                        entry.Older = null;
                    } // if

                } // if
                else
                {
                    // reuse the least recently used entry
                    entry = this.LeastRecent;

                    // remove from data table
					this.index.Remove(entry.Key);

                    // The pair is reported before the node is overwritten, so handlers see the old
                    // key and value.
                    if (Evicted != null)
                        this.Evicted.Invoke(this, new EvictedEventArgs(entry.Key, entry.Value));
                    
                    // Moves the oldest end to the next node and detaches it. The reused node is
                    // relinked at the newest end by MakeMostRecent below.
                    this.LeastRecent = entry.Newer;
                    this.LeastRecent.Older = null;

                    // insert the new content
                    entry.Key  = key;
                    entry.Value  = obj;
                }

                // the new entry is the most recently used one
                this.MakeMostRecent(entry);

                // finally add table entry
                this.index.SetValue(key, entry);
            } // else
        }

        /// <summary>
        /// Returns the cached value, or null when the key is absent, so a stored null and a miss
        /// look the same to the caller. A hit moves the node to the most recent end.
        /// </summary>
        public object Get(object key) 
        {
			++(this.lookups);
            // find the object
            LruNode entry = (LruNode)index.GetValue(key);
            // cache don't contain object
            if (entry == null) 
            {
                return null;
            } // if

            ++(this.hits);
            // A node that is already newest needs no relinking.
            if (entry != this.MostRecent)
			{
                this.Unlink(entry);
                this.MakeMostRecent(entry);
            }

            return entry.Value;
        }

        /// <summary>
        /// Removes a key explicitly and raises Evicted here too. The event arguments carry only key
        /// and value, so handlers cannot tell this case from a capacity eviction.
        /// </summary>
        public void Remove(object key)
        {
            LruNode entry = (LruNode)index.GetValue(key);
                if (entry != null)
                {
                    this.Unlink(entry);

                    // remove it from the hash table
                    this.index.Remove(entry.Key);

                    if (Evicted != null)
                        this.Evicted.Invoke(this, new EvictedEventArgs(entry.Key, entry.Value));
                }
        }

		/// <summary>
		/// Gives the fraction of Get calls that found their key. For example, 3 hits out of 4
		/// lookups gives 0.75. It returns 0.0 before any lookup rather than dividing by zero.
		/// </summary>
		public double HitRatio()
		{
			if (this.lookups > 0)
				return (double)this.hits / (double)this.lookups;
			else
				return 0.0;
		}

        /// <summary>
        /// Links a node at the newest end. The node must not already be in the list, because its
        /// old neighbours are not touched here.
        /// </summary>
        private void MakeMostRecent(LruNode newEntry)
        {
            newEntry.Older = MostRecent;
            newEntry.Newer   = null;

            if (MostRecent != null)
                MostRecent.Newer = newEntry;

            MostRecent = newEntry;
        }

        /// <summary>
        /// Splices a node out and moves LeastRecent or MostRecent past it when it sat at either
        /// end. The node's own Newer/Older are left as they were, and MakeMostRecent overwrites
        /// them afterwards.
        /// </summary>
        private void Unlink(LruNode entry)
        {
            if (entry.Newer != null)
                entry.Newer.Older = entry.Older;

            if (entry.Older != null)
                entry.Older.Newer = entry.Newer;
            
            if (entry == this.LeastRecent)
                this.LeastRecent = entry.Newer;

            if (entry == this.MostRecent)
                this.MostRecent = entry.Older;
        } 
        /// <summary>
        /// Raised with EvictedEventArgs when a pair leaves the cache, either through Put reusing
        /// the oldest node or through Remove.
        /// </summary>
        public event ObjectEventHandler Evicted;

        /// <summary>
        /// Newer points toward MostRecent and Older toward LeastRecent.
        /// </summary>
        protected class LruNode 
        {
            public object Key;
            public object Value;
            public LruNode Newer;
            public LruNode Older;

            public LruNode(object key, object value) 
            {
                this.Key   = key;
                this.Value = value;
            } // constructor
        }
    }
    /// <summary>
    /// Carries the key and value of a pair that left an LruCache.
    /// </summary>
    public class EvictedEventArgs : EventArgs 
    {
        private object key;
        private object value;

        public EvictedEventArgs(object key, object value)
        {
            this.key   = key;
            this.value = value;
        } // constructor

        public object GetKey()
        {
            return this.key;
        }

        public object GetValue()
        {
            return this.value;
        }
    }
	/// <summary>
	/// Hands out objects from an array of slots, each free (State 0) or acquired (State 1) and
	/// holding its instance once created. A single cursor marks where the next scan starts, for
	/// both acquiring and releasing. Acquire and Release run their scans inside syncRoot.
	/// </summary>
	public class ObjectPool2 
	{
		private string name;
		private IValueProvider factory;
		private IObjectReceiver receiver;
		private IObjectObserver observer;
		private ObjectPool2.PoolSlot[] slots;
		/// <summary>
		/// After a successful acquire the cursor stays on the slot just taken. The next scan starts
		/// there and steps past it.
		/// </summary>
		private int cursor;
		/// <summary>
		/// Counts the slots currently acquired. It is changed only inside the lock.
		/// </summary>
		private volatile int inUse;
		private object syncRoot = new object();
		/// <summary>
		/// When true, an exhausted pool appends one slot instead of throwing.
		/// </summary>
		private bool canGrow = true;

		public ObjectPool2(string name, int size, IValueProvider factory, IObjectReceiver receiver, IObjectObserver observer) 
		{
			this.Initialize(name, size, factory, receiver, observer);
		}
		public ObjectPool2(int size, IValueProvider factory, IObjectReceiver receiver, IObjectObserver observer) : this(defaultName, size, factory, receiver, observer)
		{
		}
		/// <summary>
		/// Leaves the pool empty. Initialize must run before any acquire.
		/// </summary>
		protected ObjectPool2()
		{
		}
		/// <summary>
		/// Slots start with no instance. The factory creates one only when a slot is acquired for
		/// the first time.
		/// </summary>
		protected void Initialize(string name, int size, IValueProvider factory, IObjectReceiver receiver, IObjectObserver observer)
		{
			this.name     = name;
			this.factory       = factory;
			this.receiver  = receiver;
			this.observer = observer;
			this.slots     = new ObjectPool2.PoolSlot[size];

			for (int i = 0; i < size; ++i)
			{
				this.slots[i] = new ObjectPool2.PoolSlot();
			}
		}
		/// <summary>
		/// Read under the lock, so the value reflects completed acquire and release calls.
		/// </summary>
		public int InUseCount()
		{
			lock(this.syncRoot)
			{
				return this.inUse;
			}
		}
		public bool CanGrow()
		{
			return this.canGrow;
		}
		public void SetCanGrow(bool grow)
		{
			this.canGrow = grow;
		}
		/// <summary>
		/// The id reaches the factory's Create(id) only when the chosen slot has no instance yet. A
		/// slot that already holds one ignores it.
		/// </summary>
		public object Acquire(string id)
		{
			lock (this.syncRoot)
			{
				// The search runs from the cursor to the end, then wraps to 0 and runs up to the
				// saved cursor, so each slot is checked once. For example, with 4 slots and cursor
				// 2 the order is 2, 3, 0, 1.
				int save = this.cursor;
				object obj5 = this.AcquireFrom(this.slots.Length, id);
				if (obj5 != null)
				{
					return obj5;
				}
				// A failed first pass leaves the cursor at slots.Length, so it is reset for the
				// wrapped pass.
				if (this.cursor == this.slots.Length)
				{
					this.cursor = 0;
				}
				obj5 = this.AcquireFrom(save, id);
				if (obj5 != null)
				{
					return obj5;
				}
				if (this.CanGrow())
				{
					// Points the cursor at the slot Grow is about to append, so the final scan
					// examines just that slot.
					this.cursor = this.slots.Length;
					this.Grow();
					return this.AcquireFrom(this.slots.Length, id);
				}
			}
			// Reached only when both passes fail and growth is off. The exception is thrown after
			// the lock has been released.
			throw new ModuleStateException("Pool exhausted: " + this.name);
		}

		/// <summary>
		/// Same search as Acquire(string), but new instances come from the factory's parameterless
		/// Create.
		/// </summary>
		public object Acquire()
		{
			lock (this.syncRoot)
			{
				int save = this.cursor;
				object obj5 = this.AcquireFrom(this.slots.Length);
				if (obj5 != null)
				{
					return obj5;
				}
				if (this.cursor == this.slots.Length)
				{
					this.cursor = 0;
				}
				obj5 = this.AcquireFrom(save);
				if (obj5 != null)
				{
					return obj5;
				}
				if (this.CanGrow())
				{
					this.cursor = this.slots.Length;
					this.Grow();
					return this.AcquireFrom(this.slots.Length);
				}
			}
			throw new ModuleStateException("Pool exhausted: " + this.name);
		}

		/// <summary>
		/// Finds the slot holding this exact instance by reference, scanning from the cursor and
		/// wrapping as Acquire does, and frees it. It throws when the object is in none of the
		/// slots.
		/// </summary>
		public void Release(object item)
		{
			lock (this.syncRoot)
			{
				int save = this.cursor;
				if (this.ReleaseFrom(item, this.slots.Length))
				{
					return;
				}
				if (this.cursor == this.slots.Length)
				{
					this.cursor = 0;
				}
				if (this.ReleaseFrom(item, save))
				{
					return;
				}
			}
			throw new ModuleStateException("Object not found in pool: " + this.name);
		}

		/// <summary>
		/// Adds exactly one free slot, so repeated exhaustion copies the whole array on each
		/// growth.
		/// </summary>
		private void Grow()
		{
			// inc by one
			ObjectPool2.PoolSlot[] NewList = new ObjectPool2.PoolSlot[this.slots.Length + 1];
			System.Array.Copy(this.slots, NewList, this.slots.Length);
			NewList[this.slots.Length] = new ObjectPool2.PoolSlot();
			this.slots = NewList;
		}

		/// <summary>
		/// Claims the first free slot between the cursor and size, marks it acquired, creates its
		/// instance on first use, lets receiver prepare it and returns it. It returns null when no
		/// slot in that range is free.
		/// </summary>
		private object AcquireFrom(int size)
		{
			while (this.cursor < size)
			{
				if (this.slots[this.cursor].State == 0)
				{
					this.slots[this.cursor].State  = 1;
					this.inUse++;
					object object2      = this.slots[this.cursor].instance;
					if (object2 == null)
					{
						// The instance stays in the slot after release, so later acquires of this
						// slot reuse it instead of creating another.
						this.slots[this.cursor].instance = object2 = this.factory.Create();
					}
					if (this.receiver != null)
					{
						this.receiver.OnAcquire(object2);
					}
					return object2;
				}
				this.cursor++;
			}
			return null;
		}

		private object AcquireFrom(int size, string id)
		{
			while (this.cursor < size)
			{
				if (this.slots[this.cursor].State == 0)
				{
					this.slots[this.cursor].State  = 1;
					this.inUse++;
					object object3       = this.slots[this.cursor].instance;
					if (object3 == null)
					{
						this.slots[this.cursor].instance = object3 = this.factory.Create(id);
					}
					if (this.receiver != null)
					{
						this.receiver.OnAcquire(object3);
					}
					return object3;
				}
				this.cursor++;
			}
			return null;
		}

		/// <summary>
		/// Returns true once the slot holding obj is freed. The observer runs before the state
		/// check, so it is called even when the duplicate-release exception follows.
		/// </summary>
		private bool ReleaseFrom(object obj, int size)
		{
			while (this.cursor < size)
			{
				if (this.slots[this.cursor].instance == obj)
				{
					if (this.observer != null)
					{
						this.observer.Release(obj);
					}
					// A slot that is already free means obj was released twice.
					if (this.slots[this.cursor].State != 1)
					{
						throw new ModuleStateException("Duplicate disposal in pool: " + this.name);
					}
					this.slots[this.cursor].State = 0;
					this.inUse--;
					return true;
				}
				this.cursor++;
			}
			return false;
		}
		private static string defaultName = "noname";
		/// <summary>
		/// State is 0 when free and 1 when handed out. instance stays null until the slot's first
		/// acquire.
		/// </summary>
		private class PoolSlot
        {
            public int State;
            public object instance;

            public PoolSlot()
            {
            }
        }
	}
	/// <summary>
	/// An array-backed list whose removals move the last element into the freed position. Nothing
	/// shifts on removal, but element order is not kept.
	/// </summary>
	[global::System.Reflection.DefaultMemberAttribute("Item")]
	public class UnorderedList<T0> : IIndexedCollection<T0>
	{
		/// <summary>
		/// Positions 0 to count-1 hold the elements, and the array length is the capacity.
		/// </summary>
		private T0[] items;
		private int count;
		public UnorderedList(int capacity = 8)
		{
			this.items = new T0[capacity];
		}
		/// <summary>
		/// Sorts only the first count elements. The next removal can break the order again.
		/// </summary>
		public void Sort(IComparer<T0> comparer)
		{
			Array.Sort<T0>(this.items, 0, this.count, comparer);
		}
		/// <summary>
		/// Returns the backing array itself, including the unused positions beyond Count.
		/// </summary>
		public T0[] GetBuffer()
		{
			return this.items;
		}
		/// <summary>
		/// Adopts the array as storage and counts every position as an element.
		/// </summary>
		protected void SetBuffer(T0[] objects)
		{
			this.items   = objects;
			this.count = objects.Length;
		}
		/// <summary>
		/// Removes by index in constant time. For example, [a, b, c, d] with RemoveAt(1) becomes
		/// [a, d, c]. The index must be below count.
		/// </summary>
		public virtual T0 RemoveAt(int v)
		{
			T0 result    = this.items[v];
			     this.items[v]  = this.items[(count-=1)];
			     this.items[count] = default(T0);
            return result;
        }
        /// <summary>
        /// Removes the first element equal to obj, the same way RemoveAt does, and reports whether
        /// one was found.
        /// </summary>
        public virtual bool Remove(T0 obj)
        {
            for (int i = 0; i < this.count; ++i)
            {
                T0 result = this.items[i];
                if (obj.Equals(result))
                {
                    this.items[i]   = this.items[(count -= 1)];
                    this.items[count] = default(T0);
                    return true;
                }
            }
            return false;
        }
		public bool Contains(T0 obj)
		{
			for (int i = 0; this.count > i; ++i)
			{
				if (obj.Equals(this.items[i]))
					return true;
			}
			return false;
		}
		public int IndexOf(T0 obj)
		{
			for (int i = 0; this.count > i; ++i)
			{
				if (obj.Equals(this.items[i]))
					return i;
			}
			return -1;
		}
		public int Count()
		{
			return this.count;
		}
		public int Capacity()
		{
			return this.items.Length;
		}
		public bool IsWithinCapacity(int i)
		{
			return i < this.Capacity();
		}
		public bool IsEmpty()
		{
			return count == 0;
		}
		/// <summary>
		/// Checks the index against capacity, not Count, so positions between Count and capacity
		/// return whatever is stored there.
		/// </summary>
		public T0 Get(int i)
		{
			if (i >= this.items.Length)
				return default(T0);
			return this.items[i];
		}
		public void SetItem(int i, T0 obj)
		{
			this.SetAt(i, obj);
		}
		/// <summary>
		/// At or before the end, moves the element at i to the end and puts obj at i. For example,
		/// [a, b, c] with InsertAt(1, x) gives [a, x, c, b]. An index past Count is written
		/// directly and extends Count, leaving default values in the gap.
		/// </summary>
		public virtual void InsertAt(int i, T0 obj)
		{
			if (i >= this.items.Length)
			{
				// The new capacity is twice the index, so index 10 gives 20 positions.
				this.Resize(i << 1);
			}
			if (i > this.count)
			{
				this.items[i] = obj;
				this.count = i + 1;
			}
			else
			{
				if (this.count == this.items.Length)
					this.Grow();
				this.items[this.count++] = this.items[i];
				this.items[i] = obj;
			}
		}
		public void Add(T0 obj)
		{
			if (this.count == this.items.Length)
				this.Grow();
			this.items[this.count++] = obj;
		}
		/// <summary>
		/// Writes at any index and extends Count to i + 1 when i is at or beyond it. When i is at
		/// or beyond capacity, the array first grows to twice i.
		/// </summary>
		public virtual void SetAt(int i, T0 obj)
		{
			if (i >= this.items.Length)
			{
				this.Resize(i << 1);
				this.count = i + 1;
			}
			else if (this.count <= i)
			{
				this.count = i + 1;
			}
			this.items[i] = obj;
		} // method
		/// <summary>
		/// Resets only the used positions to default, so the array drops its references to the
		/// cleared elements.
		/// </summary>
		public virtual void Clear()
		{
			for (int i = 0; i < this.count; i++)
				this.items[i] = default(T0);

			this.count = 0;
		}
		public List<T0> CopyTo(List<T0> list)
		{
			for (int i = 0; i < this.count; ++i)
				list.Add(this.items[i]);
			return list;
		}

		/// <summary>
		/// Grows by half plus one, so capacity 8 becomes 13.
		/// </summary>
		private void Grow()
		{
			int newCapacity = this.items.Length * 3 / 2 + 1;
			Resize(newCapacity);
		} // method
		/// <summary>
		/// Always copies the whole old array, so newCapacity must be at least the current length.
		/// </summary>
		private void Resize(int newCapacity)
		{
			T0[] oldcontainer = this.items;
			this.items = new T0[newCapacity];
			Array.Copy(oldcontainer, 0, this.items, 0, oldcontainer.Length);
		}
	}
    /// <summary>
    /// A LinkedList that drops its first (oldest) element when AddBounded would make it longer than
    /// maxSize.
    /// </summary>
    [Serializable]
    public class BoundedLinkedList<T0> : global::System.Collections.Generic.LinkedList<T0>
	{
		private uint maxSize;
        public BoundedLinkedList(uint maxSize = uint.MaxValue)
        {
            this.maxSize = maxSize;
        }
        /// <summary>
        /// Expects a non-empty list, because Last is null when the list is empty.
        /// </summary>
        public T0 PeekLast()
        {
            return base.Last.Value;
        }
        /// <summary>
        /// Returns the element before the last, or default when there are fewer than two elements.
        /// </summary>
        public T0 PeekPrevious()
        {
            global::System.Collections.Generic.LinkedListNode<T0> node = base.Last;
            if (node != null)
            {
                node = base.Last.Previous;
                if (node != null)
                    return node.Value;
            }
            return default(T0);
        }
        /// <summary>
        /// Removes and returns the last element, or default when the list is empty.
        /// </summary>
        public T0 PopLast()
        {
            global::System.Collections.Generic.LinkedListNode<T0> node = base.Last;
            if (node != null)
            {
                base.RemoveLast();
                return node.Value;
            }
            return default(T0);
        }
        /// <summary>
        /// Appends at the end and, past the limit, removes from the front. For example, with
        /// maxSize 3 holding a, b, c, adding d leaves b, c, d. Plain AddLast calls skip this check.
        /// </summary>
        public void AddBounded(T0 obj)
        {
            global::System.Collections.Generic.LinkedListNode<T0> node = new global::System.Collections.Generic.LinkedListNode<T0>(obj);

            base.AddLast(node);
            if (base.Count > (long)maxSize)
            {
                base.RemoveFirst();
            }
        }

    }
	/// <summary>
	/// Lists the bucket counts for the hash tables' Resize, each roughly double the one before.
	/// ResizeFactor sets how many entries per bucket are allowed before a table grows.
	/// </summary>
	internal class HashPrimes
	{
		public static readonly int ResizeFactor = 2;
		public static readonly int[] primes = new int[]{5, 11, 23, 47, 101, 199, 397, 797, 1597, 3191, 6397, 12799, 25589, 51199, 102397, 204793, 409579, 819157, 2295859, 4591721, 9183457, 18366923, 36733847, 73467739, 146935499, 293871013, 587742049, 1175484103};
	}
	/// <summary>
	/// Turns a key into a bucket index by taking its absolute value modulo the bucket count. For
	/// example, -12 with 5 buckets gives 2.
	/// </summary>
	public class HashUtil
    {
        public static int IntBucket(object key, int modulus)
        {
            // The key must be a boxed int, or the unboxing cast throws.
            int value = (int)key;
			if (value < 0)
					value = -value;
			return value % modulus;
        }
        public static int LongBucket(object key, int modulus)
        {
            // The key must be a boxed long. The remainder is below modulus, so the cast to int
            // keeps it.
            long value  = (Int64)key;
			if (value < 0)
					value = -value;
			return (int)(value % modulus);
        }
        public static int HashBucket(object key, int modulus)
        {
            int value = key.GetHashCode();
			if (value < 0)
					value = -value;
			return value % modulus;
        }
	}
    /// <summary>
    /// A separate-chaining map in which each bucket holds a singly linked list of HashEntry nodes,
    /// with new keys added at the head. Enumeration and CopyTo yield the HashEntry nodes
    /// themselves, not the values.
    /// </summary>
    [global::System.Reflection.DefaultMemberAttribute("Item")]
    public class HashMap<T0, T1> : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
		public class HashEntry
		{
			public T0 Key;
			public T1 Value;
			public HashMap<T0, T1>.HashEntry Next;
			/// <summary>
			/// Used by the enumerator to build a placeholder whose Next is the head of bucket 0.
			/// </summary>
			public HashEntry(HashMap<T0, T1>.HashEntry next)
			{
				this.Next = next;
			}
			public HashEntry(T0 key, T1 obj)
			{
				this.Key    = key;
				this.Value = obj;
			}

		}
		/// <summary>
		/// Walks the bucket chains in row order over the array and count given at construction, and
		/// stops after size entries.
		/// </summary>
		protected internal class HashEnumerator : global::System.Collections.IEnumerator
		{
			private HashMap<T0, T1>.HashEntry[] entries;
			private int size;
			private int index;
			private int row;
			private HashMap<T0, T1>.HashEntry current;
			public HashEnumerator(HashMap<T0, T1>.HashEntry[] entries, int size)
			{
				this.entries = entries;
				this.size = size;
				Reset();
			}
			public object Current
			{
				get
				{
					return current;
				}
			}
			/// <summary>
			/// Follows the current chain and, when it ends, advances row to the next non-empty
			/// bucket. The index check stops it after the last entry, so row never runs past the
			/// array.
			/// </summary>
			public virtual bool MoveNext()
			{
				if (this.index == this.size)
					return false;
				current = current.Next;
				while (current == null)
					current = this.entries[this.row += 1];
				this.index++;
				return true;
			}
			public void Reset()
			{
				this.index = 0;
				this.row = 0;
				// The placeholder lets the first MoveNext treat bucket 0 like any other chain.
				current = new HashMap<T0, T1>.HashEntry(this.entries[0]);
			}
		}
		protected internal HashMap<T0, T1>.HashEntry[] buckets;
		protected internal int count;
		/// <summary>
		/// The entry count above which Put resizes: 2 * buckets + 8, which is 18 for 5 buckets.
		/// </summary>
		protected internal int threshold;
        public HashMap()
        {
            this.Clear();
        }
        /// <summary>
        /// Starts with the smallest listed prime not below capacity, so 100 gives 101 buckets.
        /// </summary>
        public HashMap(int capacity)
        {
			this.count = 0;
            this.Resize(capacity);
        }
        public HashMap<T0, T1>.HashEntry FindEntry(T0 key)
        {
            int index;
            return this.FindBucketEntry(key, out index);
        }
        public bool ContainsKey(T0 key)
        {
            int index;
            return this.FindBucketEntry(key, out index) != null;
        }
        /// <summary>
        /// Returns default(T1) for a missing key, so a stored default value and an absent key look
        /// alike.
        /// </summary>
        public T1 GetValue(T0 key)
        {
            int hashIndex;
            HashMap<T0, T1>.HashEntry entry = this.FindBucketEntry(key, out hashIndex);
            if (entry == null)
            {
                return default(T1);
            }
            else
            {
                return entry.Value;
            }
        }
        public void SetValue(T0 key, T1 obj)
        {
            this.Put(key, obj);
        }
        /// <summary>
        /// Replaces the value of an existing key. Otherwise it prepends a new entry to the bucket
        /// index reported by the search.
        /// </summary>
        public virtual void Put(T0 key, T1 obj)
        {
            int hashIndex;
            HashMap<T0, T1>.HashEntry entry = this.FindBucketEntry(key, out hashIndex);

            if (entry != null)
                entry.Value = obj;
            else
            {
                // key was not found, we need the hash code index we received from the find function

                // create the new node, to link into the list
                entry = new HashMap<T0, T1>.HashEntry(key, obj);
                entry.Next = this.buckets[hashIndex];
                // Once count passes the threshold, the table moves to the next prime. For example,
                // the 19th key in 5 buckets calls Resize(6), which picks 11 buckets with threshold
                // 30.
                this.buckets[hashIndex] = entry;

                // increase count
                if (++this.count > this.threshold)
                
                    this.Resize(this.buckets.Length + 1);
            }
        }
        /// <summary>
        /// Unlinks the first entry equal to key and does nothing when the key is absent. Removing
        /// the last entry shrinks the table back to 5 buckets.
        /// </summary>
        public void Remove(T0 key)
        {
            // Uses the same bucket formula as FindBucketEntry, so the key is sought in the bucket
            // it was stored in.
            int value = key.GetHashCode() % this.buckets.Length;
            if (value < 0)
                value = -value;

            HashMap<T0, T1>.HashEntry prev = null;
            for (HashMap<T0, T1>.HashEntry entry = this.buckets[value]; entry != null; entry = entry.Next)
            {
                if (key.Equals(entry.Key))
                {
                    if (prev != null)
                        prev.Next = entry.Next;
                    else
                        this.buckets[value] = entry.Next;

                    // shrink the table once it is empty
                    if (--this.count == 0)
                        this.Resize(0);

                    return;
                }
                prev = entry;
            }
        }
        /// <summary>
        /// Drops every bucket and allocates the smallest listed size.
        /// </summary>
        public void Clear()
        {
            this.count = 0;
            this.buckets = null;
            this.Resize(0);
        }
        public int Count
		{
            get
            {
                return this.count;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Writes HashEntry nodes starting at index. The array must have room for all count
        /// entries.
        /// </summary>
        public void CopyTo(global::System.Array dest, int index)
        {
            if (dest == null)
                throw new global::System.ArgumentNullException("HashMap.CopyTo()'s first parameter is null");

            if (index < 0 || index + this.count > dest.Length)
                throw new global::System.ArgumentOutOfRangeException("Array passed to HashMap.CopyTo() has invalid range");

			foreach (HashMap<T0, T1>.HashEntry entry in this)
                dest.SetValue(entry, index++);
        }
        public virtual global::System.Collections.IEnumerator GetEnumerator()
        {
            return new HashMap<T0, T1>.HashEnumerator(this.buckets, this.count);
        }
        /// <summary>
        /// Picks the smallest listed prime not below suggestion and sets the threshold from it. An
        /// empty table just gets a new array, unless its array already has that size. Otherwise the
        /// entries are first copied to a flat array, because relinking overwrites each entry's
        /// Next, which the enumerator follows. Each entry is then prepended to its new bucket.
        /// </summary>
        protected internal void Resize(int suggestion)
        {
            int prime = 0;
            for (; suggestion > HashPrimes.primes[prime]; ++prime)
            {
            }
            int newCapacity = HashPrimes.primes[prime];
            this.threshold = HashPrimes.ResizeFactor * newCapacity + 8;
            if (this.count == 0)
            {
				if (this.buckets != null && this.buckets.Length == newCapacity)
                    return;

				this.buckets = new HashMap<T0, T1>.HashEntry[newCapacity];
                }
            else
            {
				HashMap<T0, T1>.HashEntry[] temptable = new HashMap<T0, T1>.HashEntry[this.count];
                this.CopyTo(temptable, 0);
				this.buckets = new HashMap<T0, T1>.HashEntry[newCapacity];
                prime = 0;
                for (; prime < this.count; ++prime)
                {

					HashMap<T0, T1>.HashEntry entry = temptable[prime];
					int hashCode = entry.Key.GetHashCode() % newCapacity;
                    if (hashCode < 0)
                        hashCode = -hashCode;
                    entry.Next = this.buckets[hashCode];
					this.buckets[hashCode] = entry;
                }
				this.count = prime;
            }
        }
		/// <summary>
		/// Returns the matching entry or null. index is always set to the key's bucket, which Put
		/// uses to insert a missing key.
		/// </summary>
		protected internal HashMap<T0, T1>.HashEntry FindBucketEntry(T0 key, out int index)
		{
			index = key.GetHashCode() % this.buckets.Length;
			if (index < 0)
				index = -index;
			HashMap<T0, T1>.HashEntry entry = this.buckets[index];
			for (; entry != null; entry = entry.Next)
			{
				if (key.Equals(entry.Key))
					break;
			}
			return entry;
		}
      }
	/// <summary>
	/// Uses the same chained, prime-sized scheme as HashMap, storing values with no associated
	/// data.
	/// </summary>
	public class ObjectHashSet<T0> : global::System.Collections.ICollection, global::System.Collections.IEnumerable
	{
		public class SetEntry
		{
			public T0 Value;
			public ObjectHashSet<T0>.SetEntry Next;
			public SetEntry(ObjectHashSet<T0>.SetEntry next)
			{
				this.Next = next;
			}
			public SetEntry(T0 key)
			{
				this.Value = key;
			}
		}
		protected internal class SetEnumerator : global::System.Collections.IEnumerator
		{
			private ObjectHashSet<T0>.SetEntry[] entries;
			private int size;
			private int index;
			private int row;
			private ObjectHashSet<T0>.SetEntry current;
			public SetEnumerator(ObjectHashSet<T0>.SetEntry[] entries, int size)
			{
				this.entries = entries;
				this.size = size;
				Reset();
			}
			public object Current
			{
				get
				{
					return current;
				}
			}
			public virtual bool MoveNext()
			{
				if (this.index == this.size)
					return false;
				current = current.Next;
				while (current == null)
					current = this.entries[this.row += 1];
				this.index++;
				return true;
			}
			public void Reset()
			{
				this.index = 0;
				this.row = 0;
				current = new ObjectHashSet<T0>.SetEntry(this.entries[0]);
			}
		}
		protected internal ObjectHashSet<T0>.SetEntry[] buckets;
		protected internal int count;
		protected internal int threshold;
		public ObjectHashSet()
		{
			this.Clear();
		}
		public ObjectHashSet(int capacity)
		{
          this.count = 0;
            this.Resize(capacity);
        }
        public bool Contains(T0 key)
        {
            int index;
            return this.FindBucketEntry(key, out index) != null;
        }
        /// <summary>
        /// Adds key when it is not present and ignores duplicates. Growth uses the same threshold
        /// as HashMap.
        /// </summary>
        public virtual void Add(T0 key)
        {
            int hashIndex;
            ObjectHashSet<T0>.SetEntry entry = this.FindBucketEntry(key, out hashIndex);
            if (entry == null)
            {
                entry = new ObjectHashSet<T0>.SetEntry(key);
                entry.Next = this.buckets[hashIndex];
                this.buckets[hashIndex] = entry;
                if (++this.count > this.threshold)
                    this.Resize(this.buckets.Length + 1);
            }
        }
        /// <summary>
        /// Unlinks the stored value equal to key. Emptying the set shrinks it back to 5 buckets.
        /// </summary>
        public void Remove(T0 key)
        {
            int value = key.GetHashCode() % this.buckets.Length;
            if (value < 0)
                value = -value;
            ObjectHashSet<T0>.SetEntry prev = null;
            for (ObjectHashSet<T0>.SetEntry entry = this.buckets[value]; entry != null; entry = entry.Next)
            {
                if (key.Equals(entry.Value))
                {
                    if (prev != null)
                        prev.Next = entry.Next;
                    else
                        this.buckets[value] = entry.Next;
                    if (--this.count == 0)
                        this.Resize(0);
                    return;
                }
                prev = entry;
            }
        }
        public void Clear()
        {
            this.count = 0;
            this.buckets = null;
            this.Resize(0);
        }
        public int Count
        {
            get
            {
                return this.count;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
        public void CopyTo(global::System.Array dest, int index)
        {
            if (dest == null)
                throw new global::System.ArgumentNullException("HashMap.CopyTo()'s first parameter is null");
            if (index < 0 || index + this.count > dest.Length)
                throw new global::System.ArgumentOutOfRangeException("Array passed to HashMap.CopyTo() has invalid range");
            foreach (ObjectHashSet<T0>.SetEntry entry in this)
                dest.SetValue(entry, index++);
        }
        public virtual global::System.Collections.IEnumerator GetEnumerator()
        {
           return new ObjectHashSet<T0>.SetEnumerator(this.buckets, this.count);
        }
        /// <summary>
        /// Rebuilds the set as HashMap.Resize does, rehashing each value into the new prime-sized
        /// bucket array.
        /// </summary>
        protected internal void Resize(int suggestion)
        {
            int prime = 0;
            for (; suggestion > HashPrimes.primes[prime]; ++prime)
            {
            }
            int newCapacity = HashPrimes.primes[prime];
            this.threshold = HashPrimes.ResizeFactor * newCapacity + 8;
            if (this.count == 0)
            {
                if (this.buckets != null && this.buckets.Length == newCapacity)
                    return;
                this.buckets = new ObjectHashSet<T0>.SetEntry[newCapacity];
            }
            else
            {
                ObjectHashSet<T0>.SetEntry[] temptable = new ObjectHashSet<T0>.SetEntry[this.count];
                this.CopyTo(temptable, 0);
                this.buckets = new ObjectHashSet<T0>.SetEntry[newCapacity];
                for (prime = 0; prime < this.count; ++prime)
                {
                    ObjectHashSet<T0>.SetEntry entry = temptable[prime];
                    int hashCode = entry.Value.GetHashCode() % newCapacity;
                    if (hashCode < 0)
                        hashCode = -hashCode;
                    entry.Next = this.buckets[hashCode];
                    this.buckets[hashCode] = entry;
                }
                this.count = prime;
            }
        }
        /// <summary>
        /// Takes object, and compares key with Equals against each stored value in the bucket.
        /// </summary>
        protected internal ObjectHashSet<T0>.SetEntry FindBucketEntry(object key, out int index)
        {
            index = key.GetHashCode() % this.buckets.Length;
            if (index < 0)
                index = -index;
           ObjectHashSet<T0>.SetEntry entry = this.buckets[index];
            for (; entry != null; entry = entry.Next)
            {
                if (key.Equals(entry.Value))
                    break;
            }
            return entry;
        }
    }
	
    /// <summary>
    /// A chained table keyed by int, with HashMap's growth and shrink rules but with buckets
    /// computed by HashUtil.IntBucket. For example, key 23 with 11 buckets goes to bucket 1.
    /// </summary>
    [global::System.Reflection.DefaultMemberAttribute("Item")]
    public class IntHashTable : global::System.Collections.ICollection, global::System.Collections.IEnumerable
    {
		public class IntEntry
		{
			public int Key;
			public object Value;
			public IntHashTable.IntEntry Next;
			public IntEntry(IntHashTable.IntEntry next)
			{
				this.Next = next;
			}
			public IntEntry(int key, object obj)
			{
				this.Key    = key;
				this.Value = obj;
			}
		}
		protected internal class IntEnumerator : global::System.Collections.IEnumerator
		{
			private IntHashTable.IntEntry[] entries;
			private int size;
			private int index;
			private int row;
			private IntHashTable.IntEntry current;
			public IntEnumerator(IntHashTable.IntEntry[] entries, int size)
			{
				this.entries = entries;
				this.size = size;
				Reset();
			}
			public object Current
			{
				get
				{
					return current;
				}
			}
			public virtual bool MoveNext()
			{
				if (this.index == this.size)
					return false;
				current = current.Next;
				while (current == null)
					current = this.entries[this.row += 1];
				this.index++;
				return true;
			}
			public void Reset()
			{
				this.index = 0;
				this.row = 0;
				current = new IntHashTable.IntEntry(this.entries[0]);
			}
		}
		protected internal IntHashTable.IntEntry[] buckets;
		protected internal int count;
		protected internal int threshold;
		public IntHashTable()
		{
			this.Clear();
        }
        public IntHashTable(int capacity)
        {
			this.count = 0;
            this.Resize(capacity);
        }
        public IntHashTable.IntEntry FindEntry(int key)
        {
            int index;
            return this.FindBucketEntry(key, out index);
        }
        public bool ContainsKey(int key)
        {
            int index;
            return this.FindBucketEntry(key, out index) != null;
        }
        public bool Contains(int key)
        {
            return this.ContainsKey(key);
        }
        /// <summary>
        /// Gives the same result as GetItem, null for an absent key.
        /// </summary>
        protected object GetValueOrNull(int key)
        {
            int hashIndex;
            IntHashTable.IntEntry entry = this.FindBucketEntry(key, out hashIndex);
            if (entry == null)
            {
                return null;
            }
            else
            {
                return entry.Value;
            }
        }
        public virtual object GetItem(int key)
        {
            int hashIndex;
            IntHashTable.IntEntry entry = this.FindBucketEntry(key, out hashIndex);
            if (entry == null)
            {
                return null;
            }
            else
            {
                return entry.Value;
            }
        }
        public virtual void SetItem(int key, object obj)
        {
            this.Put(key, obj);
        }
        /// <summary>
        /// Replaces the value of an existing key, or prepends a new entry and resizes once count
        /// passes the threshold.
        /// </summary>
        public virtual void Put(int key, object obj)
        {
            int hashIndex;
            IntHashTable.IntEntry entry = this.FindBucketEntry(key, out hashIndex);
            if (entry != null)
                entry.Value = obj;
            else
            {
                entry = new IntHashTable.IntEntry(key, obj);
                entry.Next = this.buckets[hashIndex];
                this.buckets[hashIndex] = entry;
                if (++this.count > this.threshold)
                    this.Resize(this.buckets.Length + 1);
            }
        }
        public void Remove(int key)
        {
            // Uses the same bucket formula as FindBucketEntry, so the key is sought in the bucket
            // where Put stored it.
            int valueIndex = HashUtil.IntBucket(key, this.buckets.Length);
            IntHashTable.IntEntry prev = null;
            for (IntHashTable.IntEntry entry = this.buckets[valueIndex]; entry != null; entry = entry.Next)
            {
                if (entry.Key == key)
                {
                    if (prev != null)
                        prev.Next = entry.Next;
                    else
                        this.buckets[valueIndex] = entry.Next;
                    if (--this.count == 0)

                        this.Resize(0);
                    return;
                }
                prev = entry;
            }
        }
        public void Clear()
        {
            this.count = 0;
            this.buckets = null;
            this.Resize(0);
        }
        public int Count
        {
            get
            {
                return this.count;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        public object SyncRoot
        {
            get
            {
                return this;
            }
        }
        public void CopyTo(global::System.Array dest, int index)
        {
            if (dest == null)
                throw new global::System.ArgumentNullException("IntHashTable.CopyTo()'s first parameter is null");
            if (index < 0 || index + this.count > dest.Length)
                throw new global::System.ArgumentOutOfRangeException("Array passed to IntHashTable.CopyTo() has invalid range");
            foreach (IntHashTable.IntEntry entry in this)
                dest.SetValue(entry, index++);
        }
        public virtual global::System.Collections.IEnumerator GetEnumerator()
        {
            return new IntHashTable.IntEnumerator(this.buckets, this.count);
        }
        /// <summary>
        /// Resizes like HashMap.Resize, but rehashes keys with IntBucket.
        /// </summary>
        protected internal void Resize(int suggestion)
        {
            int prime = 0;
            for (; suggestion > HashPrimes.primes[prime]; ++prime)
            {
            }
            int newCapacity = HashPrimes.primes[prime];
            this.threshold = HashPrimes.ResizeFactor * newCapacity + 8;
            if (this.count == 0)
            {
                if (this.buckets != null && this.buckets.Length == newCapacity)
                    return;
                this.buckets = new IntHashTable.IntEntry[newCapacity];
            }
            else
            {
                IntHashTable.IntEntry[] temptable = new IntHashTable.IntEntry[this.count];
                this.CopyTo(temptable, 0);
                this.buckets = new IntHashTable.IntEntry[newCapacity];
                prime = 0;
                for (; prime < this.count; ++prime)
                {
                    IntHashTable.IntEntry entry = temptable[prime];

                    // Stops at the first empty position in the copied array. count is then set to
                    // the number of entries relinked.
                    if (entry == null)
                        break;

                    int hashCode = HashUtil.IntBucket(entry.Key, newCapacity);
                    entry.Next = this.buckets[hashCode];
                    this.buckets[hashCode] = entry;
                }
                this.count = prime;
            }
        }
        /// <summary>
        /// Compares keys with == on ints. index is the key's bucket, whether or not the key is
        /// found.
        /// </summary>
        protected internal IntHashTable.IntEntry FindBucketEntry(int key, out int index)
        {
            index = HashUtil.IntBucket(key, this.buckets.Length);
           IntHashTable.IntEntry entry = this.buckets[index];
            for (; entry != null; entry = entry.Next)
            {
                if (entry.Key == key)
                    break;
            }
            return entry;
        }

    }
}
