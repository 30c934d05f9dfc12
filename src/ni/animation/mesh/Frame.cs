/*
 * Four quad vertices and UVs of a frame, plus the values they derive from.
 */
using UnityEngine;

namespace ni.animation.mesh
{
	public class Frame
	{
		public Vector3[] vertices = new Vector3[4];
		public Vector2[] uv = new Vector2[4];

		public Vector2 myPivot;
		public Vector2 mySize;
		public Vector2 myUV;
		public Vector2 myUVSize;
		public bool myRotated;
	}
}
