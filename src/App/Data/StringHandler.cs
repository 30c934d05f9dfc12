/*
 * Field handler for string keys, ordered by ordinal comparison of UTF-16 code units rather than by
 * culture rules.
 */
using AppGlobals;

namespace App.Data
{
	internal class StringHandler : IFieldHandler
	{
		public IndexKey CreateKey()
		{
			return new IndexKey(this);
		}

		public int Compare(object first, object second)
		{
			return string.CompareOrdinal((string)first, (string)second);
		}
	}
}
