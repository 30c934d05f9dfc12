using App.Collections;

namespace App.Data
{
	// A node of an index: the sorted ids of the rows that hold its key.
	internal class DataNode
	{
		private IntArrayList myIds = new IntArrayList();

		public IntArrayList GetIds()
		{
			return myIds;
		}
	}
}
