/*
 * Serializable type with only an empty constructor and no state.
 */
using System;

namespace App.Caching
{
	[Serializable]
	public class NoOpChange
	{
		public NoOpChange()
		{
		}
	}
}
