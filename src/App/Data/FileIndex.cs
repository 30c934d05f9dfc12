/*
 * Keeps a table index in memory as a list of keys sorted by CompareTo, each key carrying the
 * sorted ids of its rows, and saves the index to its own file. Open checks the file against the
 * table's current data length, so an index saved before the table file changed length counts as
 * corrupted. AddRow and RemoveRow keep keys and ids sorted by binary search, and Rebuild refills
 * the index from the table's rows. The Traverse and Get methods collect row ids by full scan, by
 * key range or by pattern.
 */
using System.Collections;
using System.IO;
using AppGlobals;
using App.Caching;
using App.Collections;

namespace App.Data
{
	// An index over a column or a pair of columns ("first#second"): its keys sorted, each with the ids of its rows.
	// File: magic, length of the table file when saved, key count, then each key and its row ids.
	internal class FileIndex : IViewModel
	{
		/// <summary>
		/// Value that must start an index file; Open rejects a file without it.
		/// </summary>
		private const int Magic = 0x4E494458;

		private Table myTable;

		private string myName;

		private string myFirstColumn;

		private string mySecondColumn;

		private IFieldHandler myHandler;

		private IFieldSerializer mySerializer;

		/// <summary>
		/// Sorted ascending by IndexKey.CompareTo, with no two equal keys and no empty id list.
		/// Search relies on this order, and Validate checks it.
		/// </summary>
		private ArrayList myNodes = new ArrayList();

		public FileIndex(Table table, string name, IFieldHandler handler, IFieldSerializer serializer, IFieldSerializer firstSerializer, IFieldSerializer secondSerializer)
		{
			myTable = table;
			myName = name;
			myHandler = handler;
			mySerializer = serializer;
			// For a name like "a#b", the serializer must be a CompositeKey, which receives the two
			// column serializers here. Keys from the handler must then hold a SortState.
			int separator = name.IndexOf('#');
			if (separator < 0)
			{
				myFirstColumn = name;
			}
			else
			{
				myFirstColumn = name.Substring(0, separator);
				mySecondColumn = name.Substring(separator + 1);
				((CompositeKey)serializer).SetSerializers(firstSerializer, secondSerializer);
			}
		}

		public string Name
		{
			// Holds only the first column, even for a pair index; the full name is used for the
			// file path.
			get { return myFirstColumn; }
		}

		public string Path
		{
			get
			{
				ICommandContext store = myTable.GetStore();
				return PageCacheFiles.GetIndexPath(store.Path, store.Name, myTable.GetName(), myName);
			}
		}

		public string Description
		{
			get { return "'" + myName + "' index of '" + myTable.GetName() + "' table, " + Count + " keys"; }
		}

		public int Version
		{
			get { return myTable.GetVersion(); }
		}

		public int Count
		{
			get { return myNodes.Count; }
		}

		public int Depth
		{
			get
			{
				int depth = 0;
				// Counts how many times the key count can be halved before reaching zero: 1 key
				// gives 1, 5 keys give 3, 8 keys give 4, and no keys give 0.
				for (int count = myNodes.Count; count > 0; count >>= 1)
				{
					depth++;
				}
				return depth;
			}
		}

		public void Open()
		{
			myNodes.Clear();
			string path = Path;
			long dataLength = myTable.GetDataLength();
			if (!File.Exists(path))
			{
				// A missing file is accepted only for a table with no data; otherwise
				// IndexCorruptedException is thrown so the caller can rebuild.
				if (dataLength != 0)
				{
					throw new IndexCorruptedException("Index file '" + path + "' is missing");
				}
				return;
			}
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					BinaryReader reader = new BinaryReader(stream);
					// The saved data length must equal the table's current one; a table file whose
					// length changed since the last Flush fails here.
					if (reader.ReadInt32() != Magic || reader.ReadInt64() != dataLength)
					{
						throw new IndexCorruptedException("Index file '" + path + "' does not match its table");
					}
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						IndexKey key = myHandler.CreateKey();
						mySerializer.Read(reader, key);
						int idCount = reader.ReadInt32();
						for (int j = 0; j < idCount; j++)
						{
							key.GetIds().Add(reader.ReadInt32());
						}
						myNodes.Add(key);
					}
				}
			}
			catch (IndexCorruptedException)
			{
				// Every failure leaves the index empty. Corruption is rethrown as is, while format
				// and I/O errors become IndexReadException.
				myNodes.Clear();
				throw;
			}
			catch (FieldFormatException ex)
			{
				myNodes.Clear();
				throw new IndexReadException(ex.Message);
			}
			catch (IOException ex)
			{
				myNodes.Clear();
				throw new IndexReadException(ex.Message);
			}
		}

		public void Close()
		{
			Flush();
			myNodes.Clear();
		}

		public void Flush()
		{
			// Records the table's length at this moment, so Flush must follow the table writes it
			// covers, or the next Open reports corruption.
			long dataLength = myTable.GetDataLength();
			using (FileStream stream = new FileStream(Path, FileMode.Create, FileAccess.Write))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(Magic);
				writer.Write(dataLength);
				writer.Write(myNodes.Count);
				foreach (IndexKey key in myNodes)
				{
					mySerializer.Write(writer, key);
					IntArrayList ids = key.GetIds();
					writer.Write(ids.Count);
					for (int i = 0; i < ids.Count; i++)
					{
						writer.Write(ids.GetAt(i));
					}
				}
				writer.Flush();
			}
		}

		public void Clear()
		{
			myNodes.Clear();
		}

		public void Rebuild()
		{
			// Reads every row back through the table and adds it, so the index ends up sorted
			// whatever state it was in before.
			myNodes.Clear();
			IntArrayList rowIds = myTable.GetRowIds();
			for (int i = 0; i < rowIds.Count; i++)
			{
				HashMap<string, object> values = new HashMap<string, object>();
				myTable.LoadRow(rowIds.GetAt(i), values);
				AddRow(values, rowIds.GetAt(i));
			}
		}

		public void Validate()
		{
			for (int i = 0; i < myNodes.Count; i++)
			{
				IndexKey key = (IndexKey)myNodes[i];
				// Example: keys 3, 5, 5 fail at key 2, because 5 does not sort after 5. A key with
				// no ids also fails.
				if (key.GetIds().Count == 0 || (i > 0 && ((IndexKey)myNodes[i - 1]).CompareTo(key) >= 0))
				{
					throw new IndexCorruptedException("'" + myName + "' index is out of order at key " + i);
				}
			}
		}

		public DataNode GetRoot()
		{
			// Returns the middle key, for example key 2 of 5.
			return myNodes.Count == 0 ? null : (DataNode)myNodes[myNodes.Count / 2];
		}

		public DataNode GetFirst()
		{
			return myNodes.Count == 0 ? null : (DataNode)myNodes[0];
		}

		public DataNode GetLast()
		{
			return myNodes.Count == 0 ? null : (DataNode)myNodes[myNodes.Count - 1];
		}

		public DataNode GetNext(DataNode node)
		{
			// Finds node by its key and steps one forward. A key not in the index, or the last
			// key, gives null.
			int position = Search((IndexKey)node, 0);
			if (position < 0 || position + 1 >= myNodes.Count)
			{
				return null;
			}
			return (DataNode)myNodes[position + 1];
		}

		public int Find(object key, int start)
		{
			IndexKey searchKey = key as IndexKey;
			// A raw value is wrapped in a new key from the handler. start limits the search to
			// keys from that position on, and a miss returns the complement of the insertion
			// point.
			if (searchKey == null)
			{
				searchKey = myHandler.CreateKey();
				searchKey.SetValue(key);
			}
			return Search(searchKey, start);
		}

		public void Insert(DataNode node, int position)
		{
			// Does not check order: the caller must choose a position that keeps the list sorted,
			// such as the complement of a missed Find.
			myNodes.Insert(position, node);
		}

		public void Traverse(NodeVisitor visitor, DataNode from, DataNode to)
		{
			int position = 0;
			if (from != null)
			{
				position = Search((IndexKey)from, 0);
				// If from is not present, the scan starts at the first key after it; to is
				// inclusive.
				if (position < 0)
				{
					position = ~position;
				}
			}
			for (; position < myNodes.Count; position++)
			{
				IndexKey key = (IndexKey)myNodes[position];
				if (to != null && key.CompareTo((IndexKey)to) > 0)
				{
					break;
				}
				visitor(key);
			}
		}

		public void Traverse(NodeVisitor visitor, DataNode start, IComparer comparer)
		{
			IndexKey pattern = (IndexKey)start;
			foreach (IndexKey key in myNodes)
			{
				// With a comparer, keys that compare equal to start are visited. Otherwise start
				// acts as a pattern through Matches, which for a pair key may skip its second
				// part. Every key is scanned in both cases.
				if (comparer != null ? comparer.Compare(key, start) == 0 : pattern.Matches(key))
				{
					visitor(key);
				}
			}
		}

		public void Traverse(NodeVisitor visitor)
		{
			foreach (IndexKey key in myNodes)
			{
				visitor(key);
			}
		}

		public IFieldHandler GetKeyHandler()
		{
			return myHandler;
		}

		public IndexKey GetFirstKey()
		{
			// A pair index hands out a separate key for each of its columns, while a single-column
			// index returns an ordinary key from both methods.
			PairKeyHandler pair = myHandler as PairKeyHandler;
			return pair != null ? pair.CreateFirstKey() : myHandler.CreateKey();
		}

		public IndexKey GetSecondKey()
		{
			PairKeyHandler pair = myHandler as PairKeyHandler;
			return pair != null ? pair.CreateSecondKey() : myHandler.CreateKey();
		}

		public IndexKey Lookup(IndexKey key)
		{
			int position = Search(key, 0);
			return position < 0 ? null : (IndexKey)myNodes[position];
		}

		public void GetAll(IntArrayList rowIds)
		{
			// Ids are appended key by key, so the result is sorted within each key's ids but not
			// overall.
			Traverse(node => rowIds.AddRange(node.GetIds()));
		}

		public void GetRange(IntArrayList rowIds, IndexKey from, IndexKey to)
		{
			Traverse(node => rowIds.AddRange(node.GetIds()), from, to);
		}

		public void GetMatches(IntArrayList rowIds, IndexKey key, IComparer comparer)
		{
			Traverse(node => rowIds.AddRange(node.GetIds()), key, comparer);
		}

		public void AddRow(HashMap<string, object> values, int rowId)
		{
			IndexKey key = CreateRowKey(values);
			int position = Search(key, 0);
			// A new key goes in at its sorted position, while an existing equal key is reused so
			// its ids accumulate. Adding the same row twice leaves a single id.
			if (position < 0)
			{
				myNodes.Insert(~position, key);
			}
			else
			{
				key = (IndexKey)myNodes[position];
			}
			IntArrayList ids = key.GetIds();
			int idPosition = ids.BinarySearch(rowId);
			if (idPosition < 0)
			{
				ids.Insert(~idPosition, rowId);
			}
		}

		public void RemoveRow(HashMap<string, object> values, int rowId)
		{
			int position = Search(CreateRowKey(values), 0);
			if (position < 0)
			{
				return;
			}
			IntArrayList ids = ((IndexKey)myNodes[position]).GetIds();
			int idPosition = ids.BinarySearch(rowId);
			if (idPosition >= 0)
			{
				ids.RemoveAt(idPosition);
			}
			// A key left without ids is dropped, keeping the rule that no key has an empty id
			// list.
			if (ids.Count == 0)
			{
				myNodes.RemoveAt(position);
			}
		}

		private IndexKey CreateRowKey(HashMap<string, object> values)
		{
			IndexKey key = myHandler.CreateKey();
			// Single-column keys take the value directly, while pair keys set each part of their
			// SortState.
			if (mySecondColumn == null)
			{
				key.SetValue(values.GetValue(myFirstColumn));
			}
			else
			{
				SortState state = (SortState)key.GetValue();
				state.First.SetValue(values.GetValue(myFirstColumn));
				state.Second.SetValue(values.GetValue(mySecondColumn));
			}
			return key;
		}

		/// <summary>
		/// Binary search over the keys from start on, returning the position of an equal key or the
		/// complement of the insertion point. Example: searching 25 among keys 10, 20, 30 ends with
		/// low at 2 and returns ~2 = -3.
		/// </summary>
		private int Search(IndexKey key, int start)
		{
			int low = start;
			int high = myNodes.Count - 1;
			while (low <= high)
			{
				int middle = low + ((high - low) >> 1);
				int result = ((IndexKey)myNodes[middle]).CompareTo(key);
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
	}
}
