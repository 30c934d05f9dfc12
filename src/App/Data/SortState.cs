/*
 * Pairs two index keys and orders pairs lexicographically, so the first keys decide and the second
 * keys only break ties.
 */
namespace App.Data
{
	// The two parts of a key over a pair of columns.
	internal class SortState
	{
		private IndexKey myFirst;

		private IndexKey mySecond;

		public SortState()
		{
		}

		public SortState(IndexKey first, IndexKey second)
		{
			myFirst = first;
			mySecond = second;
		}

		public IndexKey First
		{
			get { return myFirst; }
			set { myFirst = value; }
		}

		public IndexKey Second
		{
			get { return mySecond; }
			set { mySecond = value; }
		}

		public void SetFirst(IndexKey first)
		{
			myFirst = first;
		}

		public void SetSecond(IndexKey second)
		{
			mySecond = second;
		}

		/// <summary>
		/// Both parts must be set before comparing. Example: (a, z) against (b, a) returns the
		/// first comparison; (a, b) against (a, c) falls through to b against c.
		/// </summary>
		public int CompareTo(SortState other)
		{
			int result = myFirst.CompareTo(other.First);
			if (result != 0)
			{
				return result;
			}
			return mySecond.CompareTo(other.Second);
		}
	}
}
