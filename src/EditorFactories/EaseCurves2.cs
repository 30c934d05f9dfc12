/*
 * Cubic easing curves that map elapsed time over a duration to a value moving from start by
 * change.
 */
namespace EditorFactories
{
	public static class EaseCurves2
	{
		public static float EaseIn(float time, float duration, float start, float change)
		{
			float t = time / duration;

			return change * t * t * t + start;
		}

		public static float EaseOut(float time, float duration, float start, float change)
		{
			float t = time / duration - 1f;

			return change * (t * t * t + 1f) + start;
		}

		public static float EaseInOut(float time, float duration, float start, float change)
		{
			float t = time / duration;

			// Both halves meet at t = 0.5: 4 * 0.125 gives 0.5, and u = -1 gives -0.5 + 1 = 0.5,
			// so the curve has no jump.
			if (t < 0.5f)
			{
				return change * 4f * t * t * t + start;
			}

			float u = 2f * t - 2f;

			return change * (u * u * u / 2f + 1f) + start;
		}
	}
}
