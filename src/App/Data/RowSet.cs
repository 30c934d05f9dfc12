/*
 * Holds an ordered list of row ids selected from a table and presents them as a collection and
 * enumerator of RecordView rows fetched on demand. The constructors fill the list either from ids
 * passed in or by querying the column's index for every key, a key range or one value; the
 * all-keys and range forms reverse the list for inverted order. The set acts as its own
 * enumerator, and Dispose releases the table monitor that the Table select methods enter before
 * building a set.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using AppGlobals;
using App.Collections;
using App.Caching;
using AnimationEditor;
using UnityEngine;

namespace App.Data
{
    [DefaultMember("Item")]
	internal class RowSet : IItemCollection, IEnumerator, ICollection, IDisposable, IEnumerable
	{
		private Table table;

		private string columnName;

		private IViewModel index;

		private bool isPairIndex;

		/// <summary>
		/// Enumeration uses this snapshot of the id count taken at construction.
		/// </summary>
		private int count;

		private IntArrayList rowIds;

		private ModeKind order;

		/// <summary>
		/// Enumerator cursor: -1 before the first MoveNext, equal to count once past the end.
		/// </summary>
		private int position;

		private IndexKey fromKey;

		private IndexKey toKey;

		private IndexKey compositeKey;

		private SortState sortState;

		public RowSet(Table table, IntArrayList rowIds)
		{
			position = -1;
			// fromKey and toKey are still null here, so the sort state starts with empty bounds.
			sortState = new SortState(fromKey, toKey);
			compositeKey = new CompositeKey(sortState);
			this.table = table;
			this.rowIds = rowIds;
			count = this.rowIds.Count;
		}

		public RowSet(Table table, string columnName, ModeKind order)
		{
			position = -1;
			Initialize(table, columnName, order);
			rowIds = new IntArrayList();
			// Gets every id in index order; Inverted reverses it afterwards.
			index.GetAll(rowIds);
			if (order == ModeKind.Inverted)
			{
				rowIds.Reverse();
			}
			count = rowIds.Count;
		}

		public RowSet(Table table, string columnName, object from, object to, ModeKind order)
		{
			position = -1;
			Initialize(table, columnName, order);
			fromKey = index.GetKeyHandler().CreateKey();
			toKey = index.GetKeyHandler().CreateKey();
			fromKey.SetValue(from);
			toKey.SetValue(to);
			rowIds = new IntArrayList();
			// Range query between two keys built by the column's key handler from the given
			// values.
			index.GetRange(rowIds, fromKey, toKey);
			if (order == ModeKind.Inverted)
			{
				rowIds.Reverse();
			}
			count = rowIds.Count;
		}

		public RowSet(Table table, string columnName, object value, ModeKind order, PhaseKind restriction)
		{
			position = -1;
			Initialize(table, columnName, order);
			// For a pair index only the first component holds a value and the second is null. The
			// match then covers rows whose first column equals value, and order and restriction
			// are not applied in this branch.
			if (isPairIndex)
			{
				toKey = index.GetKeyHandler().CreateKey();
				sortState = new SortState(fromKey, toKey);
				compositeKey = new CompositeKey(sortState);
				fromKey = index.GetFirstKey();
				fromKey.SetValue(value);
				toKey.SetValue(null);
				sortState.SetFirst(fromKey);
				sortState.SetSecond(toKey);
				compositeKey.SetValue(sortState);
				rowIds = new IntArrayList();
				index.GetMatches(rowIds, compositeKey, null);
				count = rowIds.Count;
			}
			else
			{
				fromKey = index.GetKeyHandler().CreateKey();
				fromKey.SetValue(value);
				// A single-column index accepts only equality; any other restriction throws after
				// the key is built.
				if (restriction != PhaseKind.Equal)
				{
					throw new Exception(" Restriction does not supported ");
				}
				IndexKey found = index.Lookup(fromKey);
				// A value with no key in the index yields an empty set rather than null.
				if (found != null)
				{
					rowIds = new IntArrayList(found.GetIds());
					count = rowIds.Count;
				}
				else
				{
					rowIds = new IntArrayList(0);
					count = 0;
				}
			}
		}

		[SpecialName]
		internal IntArrayList GetRowIds()
		{
			return rowIds;
		}

		private void Initialize(Table table, string columnName, ModeKind order)
		{
			this.table = table;
			this.columnName = columnName;
			this.order = order;
			// GetIndex throws NotIndexedException when the column has no index, so selecting on an
			// unindexed column fails here.
			index = this.table.GetIndex(columnName, out isPairIndex);
		}

		void ICollection.CopyTo(Array array, int arrayIndex)
		{
			foreach (int rowId in rowIds)
			{
				// Each row comes through the table's record cache, so copies can share RecordView
				// objects with other lookups.
				array.SetValue(table.GetRecord(rowId), arrayIndex);
				arrayIndex++;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return this;
			}
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Returns itself, so one set supports one enumeration at a time; IEnumerator.Reset
			// rewinds it.
			return this;
		}

		[SpecialName]
		public IStateStore GetItem(int itemIndex)
		{
			return table.GetRecord(rowIds.GetAt(itemIndex));
		}

		IStateStore IItemCollection.this[int itemIndex]
		{
			get
			{
				return GetItem(itemIndex);
			}
		}

		void IEnumerator.Reset()
		{
			position = -1;
		}

		bool IEnumerator.MoveNext()
		{
			// With count 2, position goes -1 to 0 (true), 0 to 1 (true), then 1 to 2 (false).
			// Later calls stay at 2 and keep returning false.
			if (position < count)
			{
				position++;
			}
			return position != count;
		}

		object IEnumerator.Current
		{
			get
			{
				if (position < 0 || position == count)
				{
					throw new InvalidOperationException();
				}
				return table.GetRecord(rowIds.GetAt(position));
			}
		}

		public void Dispose()
		{
			// Call exactly once per set, to balance the Monitor.Enter made by the Table method
			// that returned it.
			Monitor.Exit(table);
		}
	}
}
