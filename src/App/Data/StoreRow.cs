/*
 * Values are staged in a change map by SetValue and copied into the saved map by Save, so reads
 * see only what was last saved. A stream is turned into a byte array when it is saved and handed
 * back as a new read-only MemoryStream each time it is read, so readers never share a position.
 * Save adds the row to its table only the first time; Delete takes it out and clears that mark, so
 * a later Save puts the row back. The typed getters cast the saved value and throw if it has a
 * different type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppGlobals;
using App.Collections;

namespace App.Data
{
	// A row of one of the resource store's tables: SetValue stages a value, Save writes the row into its table.
	internal class StoreRow : IStateStore
	{
		private List<StoreRow> myTable;

		private HashMap<string, object> myValues = new HashMap<string, object>();

		/// <summary>
		/// Values staged by SetValue that GetValue does not see until Save runs.
		/// </summary>
		private HashMap<string, object> myChanges = new HashMap<string, object>();

		/// <summary>
		/// Whether the row is currently in its table; this keeps repeated saves from adding it
		/// twice.
		/// </summary>
		private bool myStored;

		public StoreRow(List<StoreRow> table)
		{
			myTable = table;
		}

		public object GetValue(string name)
		{
			object value = myValues.GetValue(name);
			if (value is byte[])
			{
				return new MemoryStream((byte[])value, false);
			}
			return value;
		}

		public void SetValue(string name, object value)
		{
			myChanges.SetValue(name, value);
		}

		public string GetString(string name)
		{
			return (string)GetValue(name);
		}

		public int GetInt(string name)
		{
			return (int)GetValue(name);
		}

		public Stream GetBlob(string name)
		{
			return (Stream)GetValue(name);
		}

		public double GetDouble(string name)
		{
			return (double)GetValue(name);
		}

		public DateTime GetDate(string name)
		{
			return (DateTime)GetValue(name);
		}

		public void Save()
		{
			foreach (HashMap<string, object>.HashEntry entry in myChanges)
			{
				object value = entry.Value;
				if (value is Stream)
				{
					// A stream is saved as its bytes, so the row keeps its contents even if the
					// caller later changes or closes the stream.
					value = ReadBytes((Stream)value);
				}
				myValues.SetValue(entry.Key, value);
			}
			myChanges.Clear();
			if (!myStored)
			{
				myTable.Add(this);
				myStored = true;
			}
		}

		public void Delete()
		{
			myTable.Remove(this);
			myStored = false;
		}

		private static byte[] ReadBytes(Stream stream)
		{
			// A seekable stream is copied from its start and then put back at its old position; a
			// non-seekable one is read from where it stands and left at its end.
			long position = stream.CanSeek ? stream.Position : 0;
			if (stream.CanSeek)
			{
				stream.Seek(0, SeekOrigin.Begin);
			}
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			if (stream.CanSeek)
			{
				stream.Seek(position, SeekOrigin.Begin);
			}
			return copy.ToArray();
		}
	}
}
