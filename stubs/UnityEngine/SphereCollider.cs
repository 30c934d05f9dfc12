// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal override bool TryGetWorldBounds(out Bounds result)
		{
			Matrix4x4 matrix = transform.localToWorldMatrix;
			float scale = Math.Max(ColumnLength(matrix.m00, matrix.m10, matrix.m20), Math.Max(ColumnLength(matrix.m01, matrix.m11, matrix.m21), ColumnLength(matrix.m02, matrix.m12, matrix.m22)));
			float diameter = 2f * radius * scale;
			// Centered on the transform's origin, since this stub has no offset like Unity's
			// center.
			result = new Bounds(matrix.MultiplyPoint3x4(Vector3.zero), new Vector3(diameter, diameter, diameter));
			return true;
		}

		private static float ColumnLength(float x, float y, float z)
		{
			return (float)Math.Sqrt(x * x + y * y + z * z);
		}
	}
}
