// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 myTorque;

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

		public void AddTorque(Vector3 torque)
		{
			myTorque += torque;
		}
	}
}
