// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 myCenter;
		private Vector3 myExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			myCenter = center;
			myExtents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return myCenter; }
			set { myCenter = value; }
		}

		public Vector3 size
		{
			get { return myExtents * 2f; }
			set { myExtents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return myExtents; }
			set { myExtents = value; }
		}

		public Vector3 min
		{
			get { return myCenter - myExtents; }
			set { SetMinMax(value, max); }
		}

		public Vector3 max
		{
			get { return myCenter + myExtents; }
			set { SetMinMax(min, value); }
		}

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			myExtents = (max - min) * 0.5f;
			myCenter = min + myExtents;
		}

		public void Encapsulate(Bounds bounds)
		{
			SetMinMax(Vector3.Min(min, bounds.min), Vector3.Max(max, bounds.max));
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x
				&& point.y >= lo.y && point.y <= hi.y
				&& point.z >= lo.z && point.z <= hi.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 otherLo = bounds.min;
			Vector3 otherHi = bounds.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x
				&& lo.y <= otherHi.y && hi.y >= otherLo.y
				&& lo.z <= otherHi.z && hi.z >= otherLo.z;
		}
	}
}
