/*
 * Declares a marker attribute that may only be placed on methods.
 */
using System;

namespace ni.utils.log
{
	[AttributeUsage(AttributeTargets.Method)]
	public class StackTraceIgnoreAttribute : Attribute
	{
	}
}
