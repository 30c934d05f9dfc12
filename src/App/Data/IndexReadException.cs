/*
 * Exception for a failed index read, carrying the caller's message unchanged.
 */
using System;

namespace App.Data
{
	public class IndexReadException : Exception
	{
		public IndexReadException(string message) : base(message)
		{
		}
	}
}
