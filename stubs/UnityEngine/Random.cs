// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random myGenerator = new System.Random();

		public static float value
		{
			get { return (float)myGenerator.NextDouble(); }
		}

		/// <summary>
		/// Never returns max, while Unity's float Range includes it.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)myGenerator.NextDouble();
		}
	}
}
