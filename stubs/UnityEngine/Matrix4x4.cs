// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	/// <summary>
	/// Stores row-major fields mRC; the product and the inverse flatten them into 16-entry arrays
	/// indexed row*4+col through ToArray and FromArray. TRS puts the quaternion's rotation columns
	/// scaled by s in the upper 3x3, the position in the last column and 1 in m33. For an identity
	/// rotation, position (1,2,3) and scale 2, MultiplyPoint3x4 of (1,0,0) gives (3,2,3). The
	/// inverse is built from cofactors in double and divided by the determinant; a zero determinant
	/// yields an all-zero matrix.
	/// </summary>
	public struct Matrix4x4
	{
		public float m00;
		public float m01;
		public float m02;
		public float m03;
		public float m10;
		public float m11;
		public float m12;
		public float m13;
		public float m20;
		public float m21;
		public float m22;
		public float m23;
		public float m30;
		public float m31;
		public float m32;
		public float m33;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
			float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
			float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = (1f - 2f * (yy + zz)) * s.x;
			m.m01 = 2f * (xy - wz) * s.y;
			m.m02 = 2f * (xz + wy) * s.z;
			m.m03 = pos.x;
			m.m10 = 2f * (xy + wz) * s.x;
			m.m11 = (1f - 2f * (xx + zz)) * s.y;
			m.m12 = 2f * (yz - wx) * s.z;
			m.m13 = pos.y;
			m.m20 = 2f * (xz - wy) * s.x;
			m.m21 = 2f * (yz + wx) * s.y;
			m.m22 = (1f - 2f * (xx + yy)) * s.z;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] l = a.ToArray();
			float[] r = b.ToArray();
			float[] result = new float[16];
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++)
					{
						sum += l[row * 4 + k] * r[k * 4 + col];
					}
					result[row * 4 + col] = sum;
				}
			}
			return FromArray(result);
		}

		public Matrix4x4 inverse
		{
			get
			{
				double[] a = new double[16];
				float[] src = ToArray();
				for (int i = 0; i < 16; i++)
				{
					a[i] = src[i];
				}
				double[] inv = new double[16];
				inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
				inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
				inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
				inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
				inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
				inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
				inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
				inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
				inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
				inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
				inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
				inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
				inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
				inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
				inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
				inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
				double det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
				float[] result = new float[16];
				if (det == 0.0)
				{
					return new Matrix4x4();
				}
				for (int i = 0; i < 16; i++)
				{
					result[i] = (float)(inv[i] / det);
				}
				return FromArray(result);
			}
		}

		private float[] ToArray()
		{
			return new float[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
		}

		private static Matrix4x4 FromArray(float[] v)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = v[0];
			m.m01 = v[1];
			m.m02 = v[2];
			m.m03 = v[3];
			m.m10 = v[4];
			m.m11 = v[5];
			m.m12 = v[6];
			m.m13 = v[7];
			m.m20 = v[8];
			m.m21 = v[9];
			m.m22 = v[10];
			m.m23 = v[11];
			m.m30 = v[12];
			m.m31 = v[13];
			m.m32 = v[14];
			m.m33 = v[15];
			return m;
		}
	}
}
