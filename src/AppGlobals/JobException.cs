/*
 * Declares an empty BugReport type and JobException, which wraps an inner exception.
 */
using System;

namespace AppGlobals
{
	public class BugReport
	{
		public BugReport()
		{
		}
	}
	
	public class JobException : Exception
	{
		public JobException(String message, Exception innerException) : base(message, innerException)
		{}
	}
}
