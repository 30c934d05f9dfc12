// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Arrays are copied in and out, and setting vertices or triangles recomputes bounds.
	/// RecalculateNormals adds each triangle's cross product to its three corners, so larger faces
	/// weigh more, then normalizes. CombineMeshes skips null meshes, transforms points and normals
	/// by each matrix, fills missing normals and UVs with zero, and offsets indices: two 3-vertex
	/// parts turn the second's index 0 into 3.
	/// </summary>
	public class Mesh : Object
	{
		private Vector3[] myVertices = new Vector3[0];
		private Vector3[] myNormals = new Vector3[0];
		private Vector2[] myUV = new Vector2[0];
		private int[] myTriangles = new int[0];

		public Vector3[] vertices
		{
			get
			{
				return (Vector3[])myVertices.Clone();
			}
			set
			{
				myVertices = (Vector3[])value.Clone();
				RecalculateBounds();
			}
		}

		public Vector3[] normals
		{
			get
			{
				return (Vector3[])myNormals.Clone();
			}
			set
			{
				myNormals = (Vector3[])value.Clone();
			}
		}

		public Vector2[] uv
		{
			get
			{
				return (Vector2[])myUV.Clone();
			}
			set
			{
				myUV = (Vector2[])value.Clone();
			}
		}

		public int[] triangles
		{
			get
			{
				return (int[])myTriangles.Clone();
			}
			set
			{
				myTriangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public Bounds bounds { get; private set; }

		public void Clear()
		{
			myVertices = new Vector3[0];
			myNormals = new Vector3[0];
			myUV = new Vector2[0];
			myTriangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (myVertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = myVertices[0];
			Vector3 max = myVertices[0];
			foreach (Vector3 vertex in myVertices)
			{
				min = Vector3.Min(min, vertex);
				max = Vector3.Max(max, vertex);
			}
			Bounds result = new Bounds();
			result.SetMinMax(min, max);
			bounds = result;
		}

		public void RecalculateNormals()
		{
			Vector3[] result = new Vector3[myVertices.Length];
			for (int i = 0; i + 2 < myTriangles.Length; i += 3)
			{
				int a = myTriangles[i];
				int b = myTriangles[i + 1];
				int c = myTriangles[i + 2];
				Vector3 face = Vector3.Cross(myVertices[b] - myVertices[a], myVertices[c] - myVertices[a]);
				result[a] += face;
				result[b] += face;
				result[c] += face;
			}
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = result[i].normalized;
			}
			myNormals = result;
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> combinedVertices = new List<Vector3>();
			List<Vector3> combinedNormals = new List<Vector3>();
			List<Vector2> combinedUV = new List<Vector2>();
			List<int> combinedTriangles = new List<int>();
			foreach (CombineInstance instance in combine)
			{
				Mesh part = instance.mesh;
				if (part == null)
				{
					continue;
				}
				Matrix4x4 m = instance.transform;
				int first = combinedVertices.Count;
				foreach (Vector3 vertex in part.myVertices)
				{
					combinedVertices.Add(m.MultiplyPoint3x4(vertex));
				}
				for (int i = 0; i < part.myVertices.Length; i++)
				{
					Vector3 n = i < part.myNormals.Length ? part.myNormals[i] : Vector3.zero;
					combinedNormals.Add(new Vector3(m.m00 * n.x + m.m01 * n.y + m.m02 * n.z, m.m10 * n.x + m.m11 * n.y + m.m12 * n.z, m.m20 * n.x + m.m21 * n.y + m.m22 * n.z).normalized);
					combinedUV.Add(i < part.myUV.Length ? part.myUV[i] : Vector2.zero);
				}
				foreach (int index in part.myTriangles)
				{
					combinedTriangles.Add(first + index);
				}
			}
			myVertices = combinedVertices.ToArray();
			myNormals = combinedNormals.ToArray();
			myUV = combinedUV.ToArray();
			myTriangles = combinedTriangles.ToArray();
			RecalculateBounds();
		}
	}
}
