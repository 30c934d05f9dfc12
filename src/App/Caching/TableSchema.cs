/*
 * Holds the persisted description of one table: its name, a version counter, a dirty flag, column
 * definitions keyed by name, and pairs of column names that each back a two-column index. The
 * reading constructor and Save use the same field order, except that the version is read only when
 * the catalog's format version is at least 3, while Save always writes it. Changes to the dirty
 * flag go through SetDirty, which tells the owning catalog. Build creates the live Table from
 * these definitions, opening one file index per indexed column and per pair, and throws once at
 * the end if any index failed.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using AppGlobals;
using App.Data;
using AnimationEditor;

namespace App.Caching
{
	public class TableSchema
	{
		private string name;

		/// <summary>
		/// ListDictionary keeps insertion order, so Save and Build visit columns in the order they
		/// were added or read.
		/// </summary>
		private ListDictionary columns = new ListDictionary();

		/// <summary>
		/// Maps the first column name to the second column name. Since the first name is the key,
		/// each column can start at most one pair.
		/// </summary>
		private ListDictionary pairs = new ListDictionary();

		private bool isDirty;

		private Catalog catalog;

		/// <summary>
		/// The live table, set by Build. While it is null, index removals only update the schema
		/// and delete the index file.
		/// </summary>
		private Table table;

		private int version;

		/// <summary>
		/// Reads the name, the optional version, the dirty flag, then a count-prefixed list of
		/// columns and a count-prefixed list of string pairs. A duplicate column name or pair key
		/// in the stream makes ListDictionary.Add throw.
		/// </summary>
		internal TableSchema(BinaryReader reader, Catalog owner)
		{
			catalog = owner;
			name = reader.ReadString();
			if (catalog.GetFormatVersion() >= 3)
			{
				version = reader.ReadInt32();
			}
			isDirty = reader.ReadBoolean();
			int columnCount = reader.ReadInt32();
			for (int i = 0; i < columnCount; i++)
			{
				ColumnDefinition column = new ColumnDefinition(reader);
				columns.Add(column.GetName(), column);
			}
			int pairCount = reader.ReadInt32();
			for (int j = 0; j < pairCount; j++)
			{
				string first = reader.ReadString();
				string second = reader.ReadString();
				pairs.Add(first, second);
			}
		}

		internal TableSchema(string name, Catalog owner)
		{
			catalog = owner;
			this.name = name;
		}

		public void ResetVersion()
		{
			version = 0;
			SetDirty(true);
		}

		public int NextVersion()
		{
			SetDirty(true);
			// Post-increment: with version 0 the call returns 0 and leaves 1 for the next call.
			return version++;
		}

		[SpecialName]
		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Throws when the column is missing or already marked indexed; otherwise it sets the
		/// indexed flag and marks the schema dirty.
		/// </summary>
		public void RemoveColumn(string columnName)
		{
			if (!columns.Contains(columnName))
			{
				throw new ColumnNotFoundException(string.Empty, columnName);
			}
			ColumnDefinition column = (ColumnDefinition)columns[columnName];
			if (column.IsIndexed())
			{
				throw new IndexExistsException(columnName);
			}
			column.SetIndexed();
			SetDirty(true);
		}

		[SpecialName]
		public ResultCode GetDatabase()
		{
			return catalog.GetMode();
		}

		/// <summary>
		/// Requires an existing indexed column. It drops the live index when Build has run, clears
		/// the flag, then removes the index file.
		/// </summary>
		public void DeleteColumn(string columnName)
		{
			if (!columns.Contains(columnName))
			{
				throw new ColumnNotFoundException(string.Empty, columnName);
			}
			ColumnDefinition column = (ColumnDefinition)columns[columnName];
			if (!column.IsIndexed())
			{
				throw new NotIndexedException(columnName);
			}
			if (table != null)
			{
				table.DropIndex(columnName);
			}
			column.ClearIndexed();
			string path = PageCacheFiles.GetIndexPath(catalog.GetPath(), catalog.GetName(), GetName(), column.GetName());
			// A failed delete, such as for a file that never existed, is ignored so that the dirty
			// mark below still happens.
			try
			{
                File.Delete(path);
            }
			catch (System.Exception)
			{
			}
			SetDirty(true);
		}

		public bool IsColumnUnique(string columnName)
		{
			if (!columns.Contains(columnName))
			{
				throw new ColumnNotFoundException(string.Empty, columnName);
			}
			ColumnDefinition column = (ColumnDefinition)columns[columnName];
			// The answer is the column's indexed flag.
			return column.IsIndexed();
		}

		public bool HasPair(string firstColumn, string secondColumn)
		{
			if (!pairs.Contains(firstColumn))
			{
				return false;
			}
			// Exact string match on the stored second name, so a first column paired with another
			// column gives false.
			if (!((string)pairs[firstColumn]).Equals(secondColumn))
			{
				return false;
			}
			return true;
		}

		public void RemovePair(string firstColumn, string secondColumn)
		{
			if (!HasPair(firstColumn, secondColumn))
			{
				// The index name joins both columns with '#': columns A and B give "A#B", the same
				// name that Build registers and Table looks up.
				throw new IndexNotFoundException(firstColumn + "#" + secondColumn);
			}
			pairs.Remove(firstColumn);
			if (table != null)
			{
				table.DropIndex(firstColumn + "#" + secondColumn);
			}
			string path = PageCacheFiles.GetIndexPath(catalog.GetPath(), catalog.GetName(), GetName(), firstColumn + "#" + secondColumn);
			try
			{
                File.Delete(path);
            }
			catch (System.Exception)
			{
			}
			SetDirty(true);
		}

		public ColumnDefinition AddColumn(string columnName, LayerKind kind, bool indexed)
		{
			// Adding a column leaves the dirty flag unchanged, unlike the index edits.
			if (!columns.Contains(columnName))
			{
				ColumnDefinition column = new ColumnDefinition(columnName, kind, indexed);
				columns.Add(columnName, column);
				return column;
			}
			throw new ColumnExistsException("Column with this name already exists", columnName);
		}

		public ColumnDefinition GetColumn(string columnName)
		{
			if (!columns.Contains(columnName))
			{
				throw new ColumnNotFoundException(string.Empty, columnName);
			}
			return (ColumnDefinition)columns[columnName];
		}

		private void EnsureColumnExists(string columnName)
		{
			if (!columns.Contains(columnName))
			{
				throw new ColumnNotFoundException("Column does not exist", columnName);
			}
		}

		public void AddPair(string firstColumn, string secondColumn)
		{
			EnsureColumnExists(firstColumn);
			EnsureColumnExists(secondColumn);
			// An exact duplicate is rejected with IndexExistsException. If the first column is
			// already paired with a different column, ListDictionary.Add throws ArgumentException
			// instead.
			if (pairs.Contains(firstColumn) && secondColumn.Equals((string)pairs[firstColumn]))
			{
				throw new IndexExistsException(firstColumn + "#" + secondColumn);
			}
			pairs.Add(firstColumn, secondColumn);
			// Dirty is raised only when the catalog's mode is not None.
			if (catalog.GetMode() != ResultCode.None)
			{
				SetDirty(true);
			}
		}

		[SpecialName]
		internal bool IsDirty()
		{
			return isDirty;
		}

		[SpecialName]
		internal void SetDirty(bool dirty)
		{
			// The catalog is notified only on a real change, so repeated SetDirty(true) calls mark
			// it once.
			if (isDirty != dirty)
			{
				isDirty = dirty;
				catalog.MarkDirty();
			}
		}

		internal void Save(BinaryWriter writer)
		{
			writer.Write(name);
			// The version is written unconditionally, which matches the reader when the format
			// version is 3 or more.
			writer.Write(version);
			writer.Write(isDirty);
			writer.Write(columns.Count);
			foreach (ColumnDefinition column in columns.Values)
			{
				column.Save(writer);
			}
			writer.Write(pairs.Count);
			foreach (string key in pairs.Keys)
			{
				writer.Write(key);
				writer.Write((string)pairs[key]);
			}
		}

		internal void Build(ICommandContext context)
		{
			// The table is stored before columns are added, so index drops made later reach it.
			Table createdTable = (Table)context.OpenTable(GetName(), this);
			table = createdTable;
			foreach (ColumnDefinition column in columns.Values)
			{
				SerialField field = column.CreateField(createdTable, column.GetName());
				createdTable.AddColumn(field);
				if (column.IsIndexed())
				{
					// Opening and attaching are tried separately. A corrupt or unreadable index is
					// still offered to AttachIndex, and the loop goes on with the other columns.
					IViewModel index = new FileIndex(createdTable, column.GetName(), field.CreateHandler(), field.CreateSerializer(), null, null);
					try
					{
						index.Open();
					}
					catch (IndexCorruptedException)
					{
						// This sets the field directly rather than through SetDirty, so the
						// catalog is not notified here.
						isDirty = true;
					}
					catch (IndexReadException)
					{
						isDirty = true;
					}
					try
					{
						createdTable.AttachIndex(column.GetName(), index);
					}
					catch (IndexCorruptedException)
					{
						isDirty = true;
					}
					catch (IndexReadException)
					{
						isDirty = true;
					}
				}
			}
			foreach (string key in (IEnumerable)pairs.Keys)
			{
				// Both pair columns must have been added above, or GetColumn throws
				// ColumnNotFoundException.
				SerialField firstField = createdTable.GetColumn(key);
				string secondName = (string)pairs[key];
				SerialField secondField = createdTable.GetColumn(secondName);
				IFieldHandler firstHandler = firstField.CreateHandler();
				IFieldHandler secondHandler = secondField.CreateHandler();
				string indexName = key + "#" + secondName;
				// The pair index keys on both fields through PairKeyHandler and keeps one
				// serializer per component.
				IViewModel pairIndex = new FileIndex(createdTable, indexName, new PairKeyHandler(firstHandler, secondHandler), new CompositeKey(), firstField.CreateSerializer(), secondField.CreateSerializer());
				try
				{
					pairIndex.Open();
				}
				catch (IndexCorruptedException)
				{
					isDirty = true;
				}
				catch (IndexReadException)
				{
					isDirty = true;
				}
				try
				{
					createdTable.RegisterIndex(indexName, pairIndex);
				}
				catch (IndexCorruptedException)
				{
					isDirty = true;
				}
				catch (IndexReadException)
				{
					isDirty = true;
				}
			}
			// This also fires when the dirty flag was already true from the stream, even if every
			// index opened.
			if (isDirty)
			{
				throw new IndexCorruptedException(string.Empty);
			}
		}
	}
}
