/*
 * Exception whose message ends with a colon and the column name.
 */
using System;

namespace App.Data
{
	public class ColumnExistsException : Exception
	{
		public ColumnExistsException(string message, string columnName) : base(message + ": " + columnName)
		{
		}
	}
}
