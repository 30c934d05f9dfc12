// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 position
		{
			get
			{
				return transform.position;
			}
			set
			{
				transform.position = value;
			}
		}
	}
}
