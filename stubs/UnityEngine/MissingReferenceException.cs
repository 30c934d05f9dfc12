// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message)
			: base(message)
		{
		}
	}
}
