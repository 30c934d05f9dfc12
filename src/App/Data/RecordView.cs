/*
 * Exposes one table row as an IStateStore, loading all its column values from the table at
 * construction. The first SetValue copies the loaded values into a separate change map, and from
 * then on every read comes from that copy. The typed getters cast whatever GetValue returns.
 */
using App.Collections;
using AppGlobals;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace App.Data
{
	// This is a whole table row actually. 
	internal partial class RecordView : IStateStore
	{
		private Table table;

		private int rowId;

		private HashMap<string, object> values;

		private HashMap<string, object> changedValues;

		private bool isChanged;

		internal RecordView(Table table, int rowId)
		{
			this.table = table;
			this.rowId = rowId;
			values = new HashMap<string, object>();
			this.table.LoadRow(this.rowId, values);
		}

		public object GetValue(string name)
		{
			object value;
			if (isChanged)
			{
				value = changedValues.GetValue(name);
			}
			else
			{
				value = values.GetValue(name);
			}
			// Blob columns are held as BlobStream wrappers; readers get the inner stream.
			if (value is BlobStream)
			{
				return ((BlobStream)value).GetStream();
			}
			return value;
		}

		public void SetValue(string name, object value)
		{
			// Copy-on-write: values stays as loaded, so the original row remains beside the edits.
			if (!isChanged)
			{
				isChanged = true;
				changedValues = new HashMap<string, object>();
				CopyValues(values, changedValues);
			}
			changedValues.SetValue(name, value);
		}

		string IStateStore.GetString(string name)
		{
			return (string)GetValue(name);
		}

		int IStateStore.GetInt(string name)
		{
			// The cast unboxes directly, so a stored value of another type, such as a long, throws
			// InvalidCastException.
			return (int)GetValue(name);
		}

		double IStateStore.GetDouble(string name)
		{
			return (double)GetValue(name);
		}

		Stream IStateStore.GetBlob(string name)
		{
			return (Stream)GetValue(name);
		}

		DateTime IStateStore.GetDate(string name)
		{
			return (DateTime)GetValue(name);
		}

		[SpecialName]
		internal int GetRowId()
		{
			return rowId;
		}
	}
}
