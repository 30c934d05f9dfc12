/*
 * Exception for a value that is not indexed, carrying the caller's message.
 */
using System;

namespace App.Data
{
	public class NotIndexedException : Exception
	{
		public NotIndexedException(string message) : base(message)
		{
		}
	}
}
