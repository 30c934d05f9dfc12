// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		private static readonly List<Collider> ourColliders = new List<Collider>();

		public Collider()
		{
			ourColliders.Add(this);
		}

		public bool enabled { get; set; } = true;

		public Bounds bounds
		{
			get
			{
				return TryGetWorldBounds(out Bounds result) ? result : new Bounds(transform.position, Vector3.zero);
			}
		}

		internal static List<Collider> Active()
		{
			ourColliders.RemoveAll(collider => collider == null);
			return ourColliders.FindAll(collider => collider.enabled && collider.gameObject != null && collider.gameObject.activeInHierarchy);
		}

		internal virtual bool TryGetWorldBounds(out Bounds result)
		{
			result = default(Bounds);
			return false;
		}

		internal virtual Vector2 TextureCoord(Vector3 point)
		{
			return default(Vector2);
		}

		// The box that holds the local box centred at localCenter, once the transform has moved, turned and scaled it.
		internal Bounds WorldBounds(Vector3 localCenter, Vector3 localSize)
		{
			Matrix4x4 matrix = transform.localToWorldMatrix;
			Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int corner = 0; corner < 8; corner++)
			{
				Vector3 local = new Vector3(
					localCenter.x + ((corner & 1) == 0 ? -0.5f : 0.5f) * localSize.x,
					localCenter.y + ((corner & 2) == 0 ? -0.5f : 0.5f) * localSize.y,
					localCenter.z + ((corner & 4) == 0 ? -0.5f : 0.5f) * localSize.z);
				Vector3 world = matrix.MultiplyPoint3x4(local);
				min = Vector3.Min(min, world);
				max = Vector3.Max(max, world);
			}
			Bounds result = new Bounds();
			result.SetMinMax(min, max);
			return result;
		}

		internal bool Intersect(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (!TryGetWorldBounds(out Bounds worldBounds))
			{
				return false;
			}
			// Rays are tested against the axis-aligned world bounds, so a rotated collider is hit
			// anywhere in its bounding box, unlike Unity, which tests the collider's actual shape.
			Vector3 min = worldBounds.min;
			Vector3 max = worldBounds.max;
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = Axis(ray.origin, axis);
				float direction = Axis(ray.direction, axis);
				float low = Axis(min, axis);
				float high = Axis(max, axis);
				if (direction == 0f)
				{
					if (origin < low || origin > high)
					{
						return false;
					}
					continue;
				}
				float near = (low - origin) / direction;
				float far = (high - origin) / direction;
				if (near > far)
				{
					(near, far) = (far, near);
				}
				if (near > enter)
				{
					enter = near;
					enterAxis = axis;
				}
				if (far < exit)
				{
					exit = far;
				}
			}
			// A ray that starts inside a collider does not hit it.
			if (enterAxis < 0 || enter > exit || enter < 0f || enter > maxDistance)
			{
				return false;
			}
			Vector3 point = new Vector3(ray.origin.x + ray.direction.x * enter, ray.origin.y + ray.direction.y * enter, ray.origin.z + ray.direction.z * enter);
			float side = Axis(ray.direction, enterAxis) > 0f ? -1f : 1f;
			Vector3 normal = new Vector3(enterAxis == 0 ? side : 0f, enterAxis == 1 ? side : 0f, enterAxis == 2 ? side : 0f);
			hit = new RaycastHit(this, point, normal, enter, TextureCoord(point));
			return true;
		}

		private static float Axis(Vector3 vector, int axis)
		{
			return axis == 0 ? vector.x : axis == 1 ? vector.y : vector.z;
		}
	}
}
