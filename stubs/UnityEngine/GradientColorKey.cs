// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color color, float time)
		{
			this.color = color;
			this.time = time;
		}
	}
}
