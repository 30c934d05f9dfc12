/*
 * Null checks that throw ArgumentNullException for arguments and NullReferenceException, naming
 * the variable, for locals.
 */
using System;

namespace ni.utils.debug
{
	public static class Guard
	{
		public static void NullArgument(object argument, string name)
		{
			if (argument == null)
			{
				throw new ArgumentNullException(name);
			}
		}

		public static void NullLocalVariable(object variable, string name)
		{
			if (variable == null)
			{
				throw new NullReferenceException("Local variable is null: " + name);
			}
		}
	}
}
