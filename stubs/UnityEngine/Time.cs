// A plain stand-in for Unity's engine.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch ourClock = Stopwatch.StartNew();

		public static float deltaTime { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return (float)ourClock.Elapsed.TotalSeconds; }
		}

		public static float time { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static int frameCount { get; private set; }

		internal static void Advance(float delta)
		{
			deltaTime = delta * timeScale;
			time += deltaTime;
			unscaledTime += delta;
			frameCount++;
		}
	}
}
