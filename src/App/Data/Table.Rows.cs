/*
 * Reads and writes the table file and keeps the indexes in step with it. Each column's SerialField
 * holds a current value that serves both as the pending row for Commit and as scratch space for
 * reads and writes. So each read or write saves those values with KeepValues and puts them back
 * with RestoreValues. Changes go through indexList, rowCounter and the schema's dirty flag under
 * lock (this).
 */
using System;
using System.Collections;
using System.IO;
using AppGlobals;
using App.Collections;

namespace App.Data
{
	// Table: the rows on disk. A row is a state byte and then the values of the columns ordered by name;
	// its id is its offset in the table file. An update writes the row anew at the end.
	internal partial class Table
	{
		private const byte LiveRow = 0;

		private const byte DeletedRow = 1;

		private ArrayList indexList = new ArrayList();

		int IContext.RowCount
		{
			get
			{
				return RowCounter();
			}
		}

		bool IContext.IsModified
		{
			get
			{
				return IsModified();
			}
		}

		/// <summary>
		/// Ordinal name order is the row layout, so every read and write takes its field order from
		/// here: name, Age, id sort as Age, id, name because uppercase comes first.
		/// </summary>
		public ArrayList GetColumns()
		{
			ArrayList result = new ArrayList();
			foreach (HashMap<string, object>.HashEntry entry in columns)
			{
				result.Add(entry.Value);
			}
			result.Sort(new FieldNameComparer());
			return result;
		}

		internal void LoadRow(int rowId, HashMap<string, object> values)
		{
			lock (this)
			{
				ArrayList fields = GetColumns();
				object[] pending = KeepValues(fields);
				try
				{
					reader.BaseStream.Seek(rowId, SeekOrigin.Begin);
					// A deleted row still lies in the file, so reading it by its old id is refused
					// here.
					if (reader.ReadByte() != LiveRow)
					{
						throw new IndexCorruptedException("Row " + rowId + " of '" + GetName() + "' table is deleted");
					}
					foreach (SerialField field in fields)
					{
						field.ReadValue(reader);
						field.AddToDictionary(values);
					}
				}
				finally
				{
					RestoreValues(fields, pending);
				}
			}
		}

		internal IntArrayList GetRowIds()
		{
			lock (this)
			{
				IntArrayList rowIds = new IntArrayList();
				ArrayList fields = GetColumns();
				object[] pending = KeepValues(fields);
				try
				{
					Stream stream = reader.BaseStream;
					long length = stream.Length;
					stream.Seek(0, SeekOrigin.Begin);
					while (stream.Position < length)
					{
						int rowId = (int)stream.Position;
						byte state = reader.ReadByte();
						// Rows carry no length, so even deleted rows must be read field by field
						// to find where the next one starts.
						foreach (SerialField field in fields)
						{
							field.ReadValue(reader);
						}
						if (state == LiveRow)
						{
							rowIds.Add(rowId);
						}
					}
				}
				finally
				{
					RestoreValues(fields, pending);
				}
				return rowIds;
			}
		}

		internal void CountRows()
		{
			rowCounter = GetRowIds().Count;
		}

		public void Commit()
		{
			lock (this)
			{
				// The fields' current values are the pending row. After they are appended, every
				// field except the id column is cleared for the next row.
				AppendRow(new HashMap<string, object>());
				foreach (SerialField field in GetColumns())
				{
					if (field != idColumn)
					{
						field.SetValue(null);
					}
				}
			}
		}

		public void Rollback()
		{
			lock (this)
			{
				foreach (SerialField field in GetColumns())
				{
					field.SetValue(null);
				}
			}
		}

		internal int UpdateRow(int rowId, HashMap<string, object> newValues)
		{
			lock (this)
			{
				HashMap<string, object> oldValues = new HashMap<string, object>();
				LoadRow(rowId, oldValues);
				// The old row is marked deleted and the new one is appended at the end, so the id
				// changes: a row at offset 100 may come back at 240, and callers must keep the
				// returned id.
				RemoveRow(rowId, oldValues);
				HashMap<string, object> written = new HashMap<string, object>();
				ArrayList fields = GetColumns();
				object[] pending = KeepValues(fields);
				int newRowId;
				try
				{
					foreach (SerialField field in fields)
					{
						object value = newValues.GetValue(field.GetFieldName());
						// A raw Stream given for a blob column is wrapped in a BlobStream for this
						// table before it is written.
						if (field is BlobField && value != null && !(value is BlobStream))
						{
							value = new BlobStream(this, (Stream)value);
						}
						field.SetValue(value);
					}
					newRowId = AppendRow(written);
				}
				finally
				{
					RestoreValues(fields, pending);
				}
				// Runs after the fields are restored. Blob files that the new row still names,
				// according to what AppendRow wrote, are kept.
				DeleteBlobs(oldValues, written);
				return newRowId;
			}
		}

		internal void DeleteRow(int rowId)
		{
			lock (this)
			{
				HashMap<string, object> values = new HashMap<string, object>();
				LoadRow(rowId, values);
				RemoveRow(rowId, values);
				DeleteBlobs(values, null);
			}
		}

		internal void RebuildIndexes()
		{
			lock (this)
			{
				foreach (IViewModel index in indexList)
				{
					index.Rebuild();
				}
				FlushIndexes();
			}
		}

		internal long GetDataLength()
		{
			lock (this)
			{
				// Flushing first makes the length include rows still buffered in the writer.
				writer.Flush();
				return fileStream.Length;
			}
		}

		internal string GetBlobPath(string fileName)
		{
			return Path.Combine(database.Path, fileName);
		}

		internal string CreateBlobName()
		{
			return database.Name + "." + GetName() + "." + Guid.NewGuid().ToString("N") + ".blob";
		}

		private int AppendRow(HashMap<string, object> written)
		{
			// An unknown (negative) count is found by scanning before this row is written;
			// counting afterwards would include the new row, and the increment below would then
			// count it twice.
			if (rowCounter < 0)
			{
				CountRows();
			}
			Stream stream = writer.BaseStream;
			stream.Seek(0, SeekOrigin.End);
			int rowId = (int)stream.Position;
			writer.Write(LiveRow);
			foreach (SerialField field in GetColumns())
			{
				// written receives what each field actually wrote, which the indexes and
				// DeleteBlobs use instead of the caller's values.
				written.SetValue(field.GetFieldName(), field.WriteValue(writer));
			}
			currentRowId = rowId;
			foreach (IViewModel index in indexList)
			{
				index.AddRow(written, rowId);
			}
			rowCounter++;
			schema.SetDirty(true);
			return rowId;
		}

		private void RemoveRow(int rowId, HashMap<string, object> values)
		{
			// Indexes are told the old values so they can find the entries to drop. On disk, only
			// the state byte changes.
			foreach (IViewModel index in indexList)
			{
				index.RemoveRow(values, rowId);
			}
			writer.BaseStream.Seek(rowId, SeekOrigin.Begin);
			writer.Write(DeletedRow);
			recordCache.Remove(rowId);
			rowCounter--;
			schema.SetDirty(true);
		}

		private void DeleteBlobs(HashMap<string, object> values, HashMap<string, object> kept)
		{
			foreach (HashMap<string, object>.HashEntry entry in blobColumns)
			{
				BlobStream blob = values.GetValue(entry.Key) as BlobStream;
				if (blob == null || blob.GetFileName() == null)
				{
					continue;
				}
				BlobStream keptBlob = kept == null ? null : kept.GetValue(entry.Key) as BlobStream;
				// A blob file named by both the old and the new row is left alone. Any other blob
				// file has its open streams removed and is then deleted from disk.
				if (keptBlob != null && blob.GetFileName() == keptBlob.GetFileName())
				{
					continue;
				}
				RemoveStreams(blob.GetFileName());
				File.Delete(GetBlobPath(blob.GetFileName()));
			}
		}

		private void SaveRows()
		{
			writer.Flush();
			fileStream.Flush();
		}

		private void SaveIndexes(HashMap<string, object> map)
		{
			foreach (HashMap<string, object>.HashEntry entry in map)
			{
				((IViewModel)entry.Value).Flush();
			}
		}

		private void OnIndexesChanged()
		{
			indexList = new ArrayList();
			foreach (HashMap<string, object>.HashEntry entry in indexes)
			{
				indexList.Add(entry.Value);
			}
			foreach (HashMap<string, object>.HashEntry entry in pairIndexes)
			{
				indexList.Add(entry.Value);
			}
		}

		private static object[] KeepValues(ArrayList fields)
		{
			object[] values = new object[fields.Count];
			for (int i = 0; i < fields.Count; i++)
			{
				values[i] = ((SerialField)fields[i]).GetValue();
			}
			return values;
		}

		private static void RestoreValues(ArrayList fields, object[] values)
		{
			for (int i = 0; i < fields.Count; i++)
			{
				((SerialField)fields[i]).SetValue(values[i]);
			}
		}

		/// <summary>
		/// Ordinal comparison gives the same column order whatever the current culture.
		/// </summary>
		private class FieldNameComparer : IComparer
		{
			public int Compare(object first, object second)
			{
				return string.CompareOrdinal(((SerialField)first).GetFieldName(), ((SerialField)second).GetFieldName());
			}
		}
	}
}
