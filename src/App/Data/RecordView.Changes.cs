/*
 * Save writes only when isChanged is set. UpdateRow returns the row's new id, values are reloaded
 * from that row and the change set is dropped. Delete removes the row under its current id.
 */
using App.Collections;

namespace App.Data
{
	internal partial class RecordView
	{
		private void CopyValues(HashMap<string, object> source, HashMap<string, object> target)
		{
			foreach (HashMap<string, object>.HashEntry entry in source)
			{
				target.SetValue(entry.Key, entry.Value);
			}
		}

		public void Save()
		{
			if (!isChanged)
			{
				return;
			}
			rowId = table.UpdateRow(rowId, changedValues);
			values = new HashMap<string, object>();
			table.LoadRow(rowId, values);
			changedValues = null;
			isChanged = false;
		}

		public void Delete()
		{
			table.DeleteRow(rowId);
		}
	}
}
