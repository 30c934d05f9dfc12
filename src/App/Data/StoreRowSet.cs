/*
 * Wraps a list of store rows as an indexed collection. The list passed in is kept as given, and
 * the queries in the store each pass in a new list of their own. Dispose swaps in an empty list,
 * so Count is 0 afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppGlobals;

namespace App.Data
{
	// The rows that a resource store query found, in the order of the query.
	internal class StoreRowSet : IItemCollection
	{
		private List<StoreRow> myRows;

		public StoreRowSet(List<StoreRow> rows)
		{
			myRows = rows;
		}

		public IStateStore this[int index]
		{
			get { return myRows[index]; }
		}

		public int Count
		{
			get { return myRows.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		public void CopyTo(Array array, int index)
		{
			((ICollection)myRows).CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return myRows.GetEnumerator();
		}

		public void Dispose()
		{
			myRows = new List<StoreRow>();
		}
	}
}
