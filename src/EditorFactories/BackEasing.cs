/*
 * Back easing curves that overshoot their range. Each takes elapsed time, total duration, start
 * value and total change. Each returns start at time 0 and start + change at time == duration.
 * Duration must be nonzero.
 */
namespace EditorFactories
{
	public static class BackEasing
	{
		/// <summary>
		/// 2.70158 equals the 1.70158 overshoot plus one. At t = 0.5 the factor is 0.25 * (1.35079
		/// - 1.70158) ≈ -0.088, so the value first dips below start.
		/// </summary>
		public static float EaseInBack(float time, float duration, float start, float change)
		{
			float amount = change;

			float t = time / duration;

			time = t;

			return amount * t * time * (2.70158f * time - 1.70158f) + start;
		}

		/// <summary>
		/// Shifts t into -1..0. At t = -1 the bracket is 1 * (-2.70158 + 1.70158) + 1 = 0, which
		/// gives start. The curve passes start + change before settling back at t = 0.
		/// </summary>
		public static float EaseOutBack(float time, float duration, float start, float change)
		{
			float amount = change;

			float t = time / duration - 1f;

			time = t;

			return amount * (t * time * (2.70158f * time + 1.70158f) + 1f) + start;
		}

		/// <summary>
		/// Time is rescaled so the first half of duration maps to 0..1 and the second to 1..2. The
		/// overshoot is multiplied by 1.525 (≈2.595) on both halves, and each half covers change /
		/// 2.
		/// </summary>
		public static float EaseInOutBack(float time, float duration, float start, float change)
		{
			float overshoot = 1.70158f;

			if ((time = time / (duration / 2f)) < 1f)
			{
				return change / 2f * (time * time * ((overshoot * 1.525f + 1f) * time - overshoot * 1.525f)) + start;
			}

			float halfChange = change / 2f;

			float t = time - 2f;

			time = t;

			return halfChange * (t * time * ((overshoot * 1.525f + 1f) * time + overshoot * 1.525f) + 2f) + start;
		}

		/// <summary>
		/// The first half is an out-back from start to start + change / 2. The second half is an
		/// in-back from there to start + change. Both meet exactly at duration / 2, where t and u
		/// are 0.
		/// </summary>
		public static float EaseOutInBack(float time, float duration, float start, float change)
		{
			float overshoot = 1.70158f;

			if (time < duration / 2f)
			{
				float halfChange = change / 2f;

				float t = time * 2f / duration - 1f;

				time = t;

				return halfChange * (t * time * ((overshoot + 1f) * time + overshoot) + 1f) + start;
			}

			float secondHalfChange = change / 2f;

			float u = (time * 2f - duration) / duration;

			time = u;

			return secondHalfChange * u * time * ((overshoot + 1f) * time - overshoot) + (start + change / 2f);
		}
	}
}
