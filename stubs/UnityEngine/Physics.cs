// A plain stand-in for Unity's engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance);
		}

		// Hits every enabled collider on an active object whose world bounds the ray enters, nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Collider.Active())
			{
				if (collider.Intersect(ray, maxDistance, out RaycastHit hit))
				{
					hits.Add(hit);
				}
			}
			return hits.OrderBy(hit => hit.distance).ToArray();
		}
	}
}
