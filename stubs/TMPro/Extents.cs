// A plain stand-in for Unity's engine.
using UnityEngine;

namespace TMPro
{
	public struct Extents
	{
		public Vector2 min;
		public Vector2 max;
	}
}
