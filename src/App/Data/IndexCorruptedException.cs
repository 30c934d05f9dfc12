/*
 * Exception for a corrupted index; an empty message falls back to a default text.
 */
using System;

namespace App.Data
{
	public class IndexCorruptedException : Exception
	{
		public IndexCorruptedException(string message) : base(message.Length > 0 ? message : "Index is corrupted")
		{
		}
	}
}
