/*
 * Pools Mesh objects on a static stack and builds two flat shapes in the XY plane. One is a quad
 * attached to a BaseObject, whose mesh goes back to the pool when that object is destroyed. The
 * other is a triangle-fan disc returned to the caller, who must free it.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.utils.material;
using UnityEngine;

namespace ni.utils.mesh
{
	public static class MeshUtils
	{
		private static readonly Stack<Mesh> myFreeMeshes = new Stack<Mesh>();

		public static Mesh getMesh()
		{
			if (myFreeMeshes.Count > 0)
			{
				return myFreeMeshes.Pop();
			}
			return new Mesh();
		}

		public static void freeMesh(Mesh mesh)
		{
			if (mesh == null)
			{
				return;
			}
			// The mesh is cleared before pooling so that a reused one starts without vertices or
			// triangles.
			mesh.Clear();
			myFreeMeshes.Push(mesh);
		}

		public static void createPlaneMesh(BaseObject baseObject, float halfWidth, float halfHeight)
		{
			Mesh mesh = getMesh();
			mesh.name = "plane: " + baseObject.name;
			mesh.vertices = new Vector3[] {
				new Vector3(-halfWidth, -halfHeight, 0f),
				new Vector3(halfWidth, -halfHeight, 0f),
				new Vector3(halfWidth, halfHeight, 0f),
				new Vector3(-halfWidth, halfHeight, 0f)
			};
			mesh.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
			// Both triangles share corner 0 and the diagonal to corner 2, and the index order
			// fixes their winding.
			mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
			mesh.RecalculateNormals();

			MeshFilter filter = baseObject.GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = baseObject.addComponent<MeshFilter>();
			}
			filter.mesh = mesh;

			MeshRenderer renderer = baseObject.GetComponent<MeshRenderer>();
			if (renderer == null)
			{
				renderer = baseObject.addComponent<MeshRenderer>();
			}
			renderer.material = new Material(MaterialUtils.shaderUnlitTransparent);
			baseObject.addDestroyHandler(() => { freeMesh(mesh); });
		}

		public static Mesh createCircleMesh(int segments, float radius)
		{
			Mesh mesh = getMesh();
			Vector3[] vertices = new Vector3[segments + 1];
			Vector2[] uv = new Vector2[segments + 1];
			int[] triangles = new int[segments * 3];
			vertices[0] = new Vector3(0f, 0f, 0f);
			uv[0] = new Vector2(0.5f, 0.5f);
			for (int i = 0; i < segments; ++i)
			{
				float angle = 2f * Mathf.PI * i / segments;
				float cos = Mathf.Cos(angle);
				float sin = Mathf.Sin(angle);
				vertices[i + 1] = new Vector3(cos * radius, sin * radius, 0f);
				// The UVs map the unit circle into the texture's inscribed circle, centred at
				// (0.5, 0.5).
				uv[i + 1] = new Vector2(0.5f + cos * 0.5f, 0.5f + sin * 0.5f);
				triangles[i * 3] = 0;
				// Each fan triangle joins the centre to rim vertices i+2 and i+1, and the modulo
				// closes the ring: with 4 segments the last triangle is 0, 1, 4.
				triangles[i * 3 + 1] = (i + 1) % segments + 1;
				triangles[i * 3 + 2] = i + 1;
			}
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			return mesh;
		}
	}
}
