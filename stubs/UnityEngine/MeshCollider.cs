// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		public MeshColliderCookingOptions cookingOptions { get; set; }

		internal override bool TryGetWorldBounds(out Bounds result)
		{
			if (sharedMesh == null)
			{
				result = default(Bounds);
				return false;
			}
			Bounds local = sharedMesh.bounds;
			result = WorldBounds(local.center, local.size);
			return true;
		}

		// The mesh's texture is taken to span its bounds in x and y.
		internal override Vector2 TextureCoord(Vector3 point)
		{
			if (sharedMesh == null)
			{
				return default(Vector2);
			}
			Vector3 local = transform.localToWorldMatrix.inverse.MultiplyPoint3x4(point);
			Bounds bounds = sharedMesh.bounds;
			Vector3 min = bounds.min;
			Vector3 size = bounds.size;
			return new Vector2(size.x > 0f ? (local.x - min.x) / size.x : 0f, size.y > 0f ? (local.y - min.y) / size.y : 0f);
		}
	}
}
