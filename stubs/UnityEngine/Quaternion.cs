// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Euler composes half-angle rotations as Y*X*Z; AngleAxis normalizes the axis and returns
	/// identity for a zero-length one, and Inverse divides the conjugate by the squared norm, also
	/// giving identity at zero. eulerAngles reads rotation-matrix entries; when |sin x| reaches
	/// 0.9999999 it fixes z at 0 and puts the turn into y. Each angle is mapped into 0..360, so -90
	/// becomes 270.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		// Unity's order: rotate about Z, then X, then Y (q = qY * qX * qZ); angles in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0;
			double hy = y * Math.PI / 360.0;
			double hz = z * Math.PI / 360.0;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double length = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (length < 1e-12)
			{
				return identity;
			}
			double half = angle * Math.PI / 360.0;
			double s = Math.Sin(half) / length;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float norm = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (norm <= 0f)
			{
				return identity;
			}
			return new Quaternion(-q.x / norm, -q.y / norm, -q.z / norm, q.w / norm);
		}

		public Vector3 eulerAngles
		{
			get
			{
				double m12 = 2.0 * ((double)y * z - (double)w * x);
				double sinX = Math.Clamp(-m12, -1.0, 1.0);
				double ex = Math.Asin(sinX);
				double ey;
				double ez;
				if (Math.Abs(sinX) < 0.9999999)
				{
					double m02 = 2.0 * ((double)x * z + (double)w * y);
					double m22 = 1.0 - 2.0 * ((double)x * x + (double)y * y);
					double m10 = 2.0 * ((double)x * y + (double)w * z);
					double m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z);
					double m20 = 2.0 * ((double)x * z - (double)w * y);
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(ToDegrees360(ex), ToDegrees360(ey), ToDegrees360(ez));
			}
		}

		private static float ToDegrees360(double radians)
		{
			double degrees = radians * 180.0 / Math.PI % 360.0;
			if (degrees <= 0.0)
			{
				degrees += 360.0;
			}
			float result = (float)degrees;
			return result >= 360f ? 0f : result;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
