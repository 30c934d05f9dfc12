// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		/// <summary>
		/// Unity exposes this publicly as center.
		/// </summary>
		internal Vector3 Center { get; set; }

		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

		internal override bool TryGetWorldBounds(out Bounds result)
		{
			result = WorldBounds(Center, size);
			return true;
		}
	}
}
