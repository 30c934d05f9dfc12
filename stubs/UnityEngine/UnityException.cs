// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
	}
}
