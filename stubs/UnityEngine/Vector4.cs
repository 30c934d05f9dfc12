// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 operator -(Vector4 a, Vector4 b)
		{
			return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		}

		public static implicit operator Vector3(Vector4 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}

		public static Vector4 operator *(Vector4 a, float d)
		{
			return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
		}

		public static bool operator ==(Vector4 a, Vector4 b)
		{
			Vector4 d = a - b;
			return d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w < 1e-10f;
		}

		public static bool operator !=(Vector4 a, Vector4 b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Vector4 v && x == v.x && y == v.y && z == v.z && w == v.w;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, z, w);
		}
	}
}
