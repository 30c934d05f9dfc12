// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance, Vector2 textureCoord)
		{
			this.collider = collider;
			this.point = point;
			this.normal = normal;
			this.distance = distance;
			this.textureCoord = textureCoord;
		}

		public Collider collider { get; }

		/// <summary>
		/// Always the collider's transform, while Unity prefers the attached rigidbody's.
		/// </summary>
		public Transform transform
		{
			get
			{
				return collider != null ? collider.transform : null;
			}
		}

		public Vector3 point { get; }

		public Vector3 normal { get; }

		internal float distance { get; }

		public Vector2 textureCoord { get; }
	}
}
