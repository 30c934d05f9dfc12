/*
 * Key handler for DateTime columns: it creates plain keys and orders null before any date.
 */
using System;
using AppGlobals;

namespace App.Data
{
	internal class DateTimeHandler : IFieldHandler
	{
		public IndexKey CreateKey()
		{
			return new IndexKey(this);
		}

		public int Compare(object first, object second)
		{
			if (first == null || second == null)
			{
				// Two nulls give 0; null against a date gives -1, and a date against null gives 1.
				return (first == null ? 0 : 1) - (second == null ? 0 : 1);
			}
			return DateTime.Compare((DateTime)first, (DateTime)second);
		}
	}
}
