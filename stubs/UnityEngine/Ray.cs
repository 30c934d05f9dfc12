// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, the constructor and both properties here are internal and have no setters.
	/// </summary>
	public struct Ray
	{
		internal Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		internal Vector3 origin { get; }

		internal Vector3 direction { get; }
	}
}
