/*
 * Field handler for keys over two columns: each key wraps a SortState that holds a key from each
 * column's handler, and keys are ordered by the first column, then by the second.
 */
using AppGlobals;

namespace App.Data
{
	internal class PairKeyHandler : IFieldHandler
	{
		private IFieldHandler myFirst;

		private IFieldHandler mySecond;

		public PairKeyHandler(IFieldHandler first, IFieldHandler second)
		{
			myFirst = first;
			mySecond = second;
		}

		public IndexKey CreateKey()
		{
			return new CompositeKey(new SortState(myFirst.CreateKey(), mySecond.CreateKey()));
		}

		public IndexKey CreateFirstKey()
		{
			return myFirst.CreateKey();
		}

		public IndexKey CreateSecondKey()
		{
			return mySecond.CreateKey();
		}

		public int Compare(object first, object second)
		{
			// Both values must be SortState objects, or the casts throw.
			return ((SortState)first).CompareTo((SortState)second);
		}
	}
}
