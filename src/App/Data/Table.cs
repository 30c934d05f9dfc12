/*
 * Backs one table with a buffered file, a schema, column fields, an LRU cache of row views and
 * three index maps: single-column indexes by column name, pair indexes by their "first#second"
 * name, and pair indexes again by their own Name. Each select method enters the table's monitor
 * and passes it to the returned RowSet, whose Dispose releases it; if building the set throws, the
 * method releases it instead. Pair queries use a registered pair index when there is one and
 * otherwise intersect two single-column results. CloseTable saves rows and indexes, then flushes
 * and closes the file.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using AppGlobals;
using App.Collections;
using App.Caching;
using AnimationEditor;

namespace App.Data
{
	// Table
	internal partial class Table : IContext, IHostContext
	{
		private Database database;

		private HashMap<string, object> columns = new HashMap<string, object>();

		private HashMap<string, object> blobColumns = new HashMap<string, object>();

		private HashMap<string, object> indexes = new HashMap<string, object>();

		private HashMap<string, object> pairIndexes = new HashMap<string, object>();

		private HashMap<string, object> namedIndexes = new HashMap<string, object>();

		private FileStream fileStream;

		private BinaryReader reader;

		private BinaryWriter writer;

		private int currentRowId = -1;

		private int rowCounter = -1;

		/// <summary>
		/// Row views keyed by row id, sized from the database's cache setting.
		/// </summary>
		private LruCache recordCache;

		/// <summary>
		/// Shared empty id list handed to RowSets that match nothing.
		/// </summary>
		private IntArrayList emptyRowIds = new IntArrayList();

		/// <summary>
		/// Streams grouped by name, so RemoveStreams can close all streams of one name together.
		/// </summary>
		private HashMap<string, object> openStreams = new HashMap<string, object>();

		/// <summary>
		/// Reusable composite key over searchState for pair lookups, filled only while the monitor
		/// is held.
		/// </summary>
		private IndexKey searchKey;

		private SortState searchState;

		private TableSchema schema;

		/// <summary>
		/// The field named "Id", kept for GetLastId; it stays null when the table has no such
		/// column.
		/// </summary>
		private SerialField idColumn;

		internal Table(Database database, TableSchema schema)
		{
			this.database = database;
			this.schema = schema;
			recordCache = new LruCache(database.GetCacheSize());
			string path = PageCacheFiles.GetTablePath(this.database.Path, this.database.Name, GetName());
			BufferedStream stream;
			// Opens the existing file or creates it. The reader and writer share one buffered
			// stream, and so share its position.
			PageCacheFiles.OpenBuffered(path, FileMode.OpenOrCreate, out fileStream, out stream);
			reader = new BinaryReader(stream);
			writer = new BinaryWriter(stream);
			searchState = new SortState();
			searchKey = new CompositeKey(searchState);
		}

		[SpecialName]
		public ResultCode GetSchema()
		{
			return schema.GetDatabase();
		}

		[SpecialName]
		public int GetVersion()
		{
			return database.Version;
		}

		[SpecialName]
		public string GetName()
		{
			return schema.GetName();
		}

		[SpecialName]
		public ICommandContext GetStore()
		{
			return database;
		}

		[SpecialName]
		public bool IsModified()
		{
			return schema.IsDirty();
		}

		internal void DropIndex(string name)
		{
			// Tries single-column indexes first, then pair indexes, and throws
			// IndexNotFoundException when the name is in neither.
			if (indexes.ContainsKey(name))
			{
				indexes.Remove(name);
			}
			else
			{
				if (!pairIndexes.ContainsKey(name))
				{
					throw new IndexNotFoundException(name);
				}
				pairIndexes.Remove(name);
			}
		}

		public void FlushIndexes() //Flush
		{
			Monitor.Enter(this);
			// Both index maps are saved before the dirty flag is cleared, so the schema stays
			// dirty if a save throws.
			SaveIndexes(indexes);
			SaveIndexes(pairIndexes);
			schema.SetDirty(false);
			Monitor.Exit(this);
		}

		internal void AddStream(string name, Stream stream)
		{
			// The first stream for a name creates its list; later ones are appended.
			ArrayList streams = (ArrayList)openStreams.GetValue(name);
			if (streams == null)
			{
				streams = new ArrayList();
				openStreams.SetValue(name, streams);
			}
			streams.Add(stream);
		}

		internal void RemoveStreams(string name)
		{
			ArrayList streams = (ArrayList)openStreams.GetValue(name);
			if (streams != null)
			{
				CloseStreams(streams);
				openStreams.Remove(name);
			}
		}

		private void CloseStreams(ArrayList streams)
		{
			foreach (Stream item in streams)
			{
				// A close failure is swallowed so that the remaining streams in the list still get
				// closed.
				try
				{
					item.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		internal void CloseTable()
		{
			lock (this)
			{
				// Rows and indexes are saved first. The writer is then flushed so buffered bytes
				// reach the file before the file stream closes.
				SaveRows();
				FlushIndexes();
				writer.Flush();
				writer.Close();
				fileStream.Close();
			}
		}

		public void AttachIndex(string name, IViewModel index)
		{
			// The name must be an existing column. That column's field is linked to the index
			// before the index is stored.
			object column = columns.GetValue(name);
			if (column == null)
			{
				throw new ColumnNotFoundException("Column does not exist", name);
			}
			((SerialField)column).SetOwner(index);
			indexes.SetValue(name, index);
			OnIndexesChanged();
		}

		public void RegisterIndex(string name, IViewModel index)
		{
			// Stored under both the "first#second" name and the index's own Name, so GetIndex can
			// find it either way.
			pairIndexes.Put(name, index);
			namedIndexes.Put(index.Name, index);
			OnIndexesChanged();
		}

		public SerialField GetColumn(string name)
		{
			object column = columns.GetValue(name);
			if (column != null)
			{
				return (SerialField)column;
			}
			throw new ColumnNotFoundException("Column does not exist", name);
		}

		public void AddColumn(SerialField column)
		{
			// A column named "Id" becomes the id column. Blob columns are also tracked in their
			// own map.
			if (column.GetFieldName() == "Id")
			{
				idColumn = column;
			}
			columns.SetValue(column.GetFieldName(), column);
			if (column.GetKind() == LayerKind.Blob)
			{
				blobColumns.SetValue(column.GetFieldName(), (BlobField)column);
			}
		}

		public int RowCounter()
		{
			return rowCounter;
		}

		public void SetColumnValue(string name, object value)
		{
			object column = columns.GetValue(name);
			if (column == null)
			{
				throw new ColumnNotFoundException("'" + GetName() + "' table does not contain '" + name + "' field.", name);
			}
			SerialField field = (SerialField)column;
			// Blob values must be Streams. They are wrapped in a BlobStream tied to this table,
			// which RecordView later unwraps.
			if (field is BlobField)
			{
				field.SetValue(new BlobStream(this, (Stream)value));
			}
			else
			{
				field.SetValue(value);
			}
		}

		public RecordView GetRecord(int rowId)
		{
			// A cache hit returns the same view. A miss builds one, which loads the row, and
			// caches it.
			RecordView record = (RecordView)recordCache.Get(rowId);
			if (record == null)
			{
				record = new RecordView(this, rowId);
				recordCache.Put(rowId, record);
			}
			return record;
		}

		internal object GetColumnValue(string name)
		{
			object column = columns.GetValue(name);
			if (column == null)
			{
				throw new ColumnNotFoundException("'" + GetName() + "' table does not contain '" + name + "' field.", name);
			}
			return ((SerialField)column).GetValue();
		}

		public int GetLastId()
		{
			// Without an Id column the result is 0; otherwise it is the Id field's current value
			// cast to int.
			if (idColumn == null)
			{
				return 0;
			}
			return (int)idColumn.GetValue();
		}

		public IStateStore FindFirst(string name, object value)
		{
			IItemCollection rows = null;
			IStateStore result = null;
			// Dispose runs even when the lookup throws, which releases the monitor that Select
			// took. No match returns null.
			try
			{
				rows = Select(name, value, ModeKind.Normal, PhaseKind.Equal);
				if (((ICollection)rows).Count > 0)
				{
					result = rows[0];
				}
			}
			finally
			{
				if (rows != null)
				{
					((IDisposable)rows).Dispose();
				}
			}
			return result;
		}

		private RowSet Intersect(RowSet forCycle, RowSet forSearch)
		{
			if (forCycle == null)
			{
				throw new ArgumentNullException("forCycle");
			}
			if (forSearch == null)
			{
				throw new ArgumentNullException("forSearch");
			}
			try
			{
				ArrayList searchIds = new ArrayList();
				for (int i = 0; i < forSearch.Count; i++)
				{
					searchIds.Add(forSearch.GetRowIds().GetAt(i));
				}
				// The ids are sorted so that BinarySearch works; a single id needs no sort.
				if (searchIds.Count != 1)
				{
					searchIds.Sort();
				}
				IntArrayList matches = new IntArrayList();
				// Keeps the cycle ids found in the search list, in the cycle set's order: cycle
				// [5,2,9] and search [9,5] give [5,9].
				foreach (int rowId in forCycle.GetRowIds())
				{
					if (searchIds.BinarySearch(rowId) >= 0)
					{
						matches.Add(rowId);
					}
				}
				return new RowSet(this, matches);
			}
			finally
			{
				// Each Enter is balanced by the Dispose after it, so the caller's original lock
				// passes on to the returned RowSet.
				Monitor.Enter(this);
				forCycle.Dispose();
				Monitor.Enter(this);
				forSearch.Dispose();
			}
		}

		public IItemCollection SelectByPair(string firstColumn, object firstValue, string secondColumn, object secondValue)
		{
			Monitor.Enter(this);
			// For the same column, equal values reduce to one equality lookup. Different values
			// can never both match, so the result is empty.
			if (firstColumn == secondColumn)
			{
				if (firstValue.Equals(secondValue))
				{
					try
					{
						return new RowSet(this, firstColumn, firstValue, ModeKind.Normal, PhaseKind.Equal);
					}
					catch (Exception)
					{
						Monitor.Exit(this);
						throw;
					}
				}
				return new RowSet(this, emptyRowIds);
			}
			object found = pairIndexes.GetValue(firstColumn + "#" + secondColumn);
			if (found != null)
			{
				IViewModel index = (IViewModel)found;
				// searchState and searchKey are shared fields, filled here while the monitor is
				// held.
				searchState.First = index.GetFirstKey();
				searchState.First.SetValue(firstValue);
				searchState.Second = index.GetSecondKey();
				searchState.Second.SetValue(secondValue);
				// An exact match on both components returns that key's ids; no match gives the
				// shared empty list.
				IndexKey result = index.Lookup(searchKey);
				if (result != null)
				{
					IntArrayList rowIds = new IntArrayList(result.GetIds());
					return new RowSet(this, rowIds);
				}
				return new RowSet(this, emptyRowIds);
			}
			RowSet first = null;
			try
			{
				first = new RowSet(this, firstColumn, firstValue, ModeKind.Normal, PhaseKind.Equal);
				int firstCount = first.Count;
				if (firstCount == 0)
				{
					// The extra Enter offsets the Exit inside first.Dispose, so the lock from the
					// start of the method stays held for the returned empty set.
					Monitor.Enter(this);
					first.Dispose();
					first = null;
					return new RowSet(this, emptyRowIds);
				}
				RowSet second = new RowSet(this, secondColumn, secondValue, ModeKind.Normal, PhaseKind.Equal);
				int secondCount = second.Count;
				if (secondCount == 0)
				{
					Monitor.Enter(this);
					first.Dispose();
					first = null;
					return new RowSet(this, emptyRowIds);
				}
				// The smaller set is scanned while the larger one is sorted and searched. With
				// counts 3 and 10, the 3-row set is the cycle set.
				if (firstCount < secondCount)
				{
					return Intersect(first, second);
				}
				return Intersect(second, first);
			}
			catch (Exception ex)
			{
				Globals.Errors.registerException(ex, string.Empty);
				// The lock is released through first when it exists and directly otherwise, so one
				// Exit balances the Enter at the start.
				if (first != null)
				{
					first.Dispose();
				}
				else
				{
					Monitor.Exit(this);
				}
				throw;
			}
		}

		public IItemCollection SelectByIds(ArrayList ids)
		{
			Monitor.Enter(this);
			// The ids are used in the given order, with no check that the rows exist.
			IntArrayList rowIds = new IntArrayList(ids);
			return new RowSet(this, rowIds);
		}

		public IItemCollection Select(string name, object value, ModeKind order, PhaseKind restriction)
		{
			Monitor.Enter(this);
			// For an unknown column the lock is released before throwing, since no RowSet will own
			// it.
			if (columns.ContainsKey(name))
			{
				try
				{
					return new RowSet(this, name, value, order, restriction);
				}
				catch (Exception)
				{
					Monitor.Exit(this);
					throw;
				}
			}
			Monitor.Exit(this);
			throw new ColumnNotFoundException("Column does not exist", name);
		}

		public IItemCollection SelectAll(string name, ModeKind order)
		{
			Monitor.Enter(this);
			try
			{
				return new RowSet(this, name, order);
			}
			catch (Exception)
			{
				Monitor.Exit(this);
				throw;
			}
		}

		public IItemCollection SelectRange(string firstColumn, object firstValue, string secondColumn, object from, object to)
		{
			Monitor.Enter(this);
			object found = pairIndexes.GetValue(firstColumn + "#" + secondColumn);
			if (found != null)
			{
				IntArrayList rowIds = new IntArrayList();
				IViewModel index = (IViewModel)found;
				SortState lower = new SortState();
				lower.First = index.GetFirstKey().With(firstValue);
				lower.Second = index.GetSecondKey().With(from);
				SortState upper = new SortState();
				upper.First = index.GetFirstKey().With(firstValue);
				upper.Second = index.GetSecondKey().With(to);
				// The lower and upper keys share the first value and bound only the second. This
				// selects rows whose first column equals firstValue and whose second column lies
				// between from and to.
				index.GetRange(rowIds, new CompositeKey(lower), new CompositeKey(upper));
				return new RowSet(this, rowIds);
			}
			RowSet first = null;
			try
			{
				first = new RowSet(this, firstColumn, firstValue, ModeKind.Normal, PhaseKind.Equal);
				if (first.Count == 0)
				{
					// An empty first set already holds the lock, so it is returned as the empty
					// result.
					return first;
				}
				RowSet second = new RowSet(this, secondColumn, from, to, ModeKind.Normal);
				if (second.Count == 0)
				{
					Monitor.Enter(this);
					first.Dispose();
					first = null;
					return second;
				}
				return Intersect(first, second);
			}
			catch (Exception ex)
			{
				Globals.Errors.registerException(ex, string.Empty);
				if (first != null)
				{
					first.Dispose();
				}
				else
				{
					Monitor.Exit(this);
				}
				throw;
			}
		}

		public IItemCollection SelectBetween(string name, object from, object to, ModeKind order)
		{
			Monitor.Enter(this);
			try
			{
				// Equal bounds become an equality lookup instead of a range.
				if (from.Equals(to))
				{
					return new RowSet(this, name, from, order, PhaseKind.Equal);
				}
				return new RowSet(this, name, from, to, order);
			}
			catch (Exception)
			{
				Monitor.Exit(this);
				throw;
			}
		}

		public IViewModel GetIndex(string name, out bool isPairIndex)
		{
			// isPairIndex is true only for an index found by its own Name; one found by its
			// "first#second" name reports false.
			isPairIndex = false;
			object found = indexes.GetValue(name);
			if (found != null)
			{
				return (IViewModel)found;
			}
			found = pairIndexes.GetValue(name);
			if (found != null)
			{
				return (IViewModel)found;
			}
			found = namedIndexes.GetValue(name);
			if (found != null)
			{
				isPairIndex = true;
				return (IViewModel)found;
			}
			throw new NotIndexedException("Column '" + name + "' has not index");
		}

		private enum IndexRole
		{
			Primary,
			Secondary
		}
	}
}
