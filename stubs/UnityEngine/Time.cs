// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }

		// The host steps the frames: real time is the time of the frames that it stepped.
		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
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
