// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	/// <summary>
	/// Only keeps widths and a position array; nothing is drawn, unlike Unity.
	/// </summary>
	public class LineRenderer : Renderer
	{
		private Vector3[] myPositions = new Vector3[0];

		public float startWidth { get; set; }

		public float endWidth { get; set; }

		public int positionCount
		{
			get
			{
				return myPositions.Length;
			}
			set
			{
				Vector3[] positions = new Vector3[value];
				for (int i = 0; i < value && i < myPositions.Length; i++)
				{
					positions[i] = myPositions[i];
				}
				myPositions = positions;
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			myPositions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return myPositions[index];
		}
	}
}
