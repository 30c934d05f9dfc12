/*
 * Exception for stored or declared field data in a form the code can not use.
 */
using System;

namespace App.Data
{
	public class FieldFormatException : Exception
	{
		public FieldFormatException(string message) : base(message)
		{
		}
	}
}
