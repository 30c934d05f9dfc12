/*
 * Marker attribute that can be placed only on methods and carries no data.
 */
using System;

namespace ni.game.based
{
	[AttributeUsage(AttributeTargets.Method)]
	public class EditorButtonAttribute : Attribute
	{
	}
}
