/*
 * Uses the given message, or a standard message naming the column when that message is empty.
 */
using System;

namespace App.Data
{
	public class ColumnNotFoundException : Exception
	{
		public ColumnNotFoundException(string message, string columnName) : base(message.Length > 0 ? message : "Column '" + columnName + "' does not exist")
		{
		}
	}
}
