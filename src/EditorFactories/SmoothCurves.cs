/*
 * Sine, quadratic and elastic easing curves sharing one signature, each returning start at time 0
 * and start + change at the full duration.
 */
using UnityEngine;

namespace EditorFactories
{
	public static class SmoothCurves
	{
		public static float InSine(float time, float duration, float start, float change)
		{
			return change * (1f - Mathf.Cos(time / duration * (Mathf.PI / 2f))) + start;
		}

		public static float InOutSine(float time, float duration, float start, float change)
		{
			return change / 2f * (1f - Mathf.Cos(Mathf.PI * time / duration)) + start;
		}

		public static float QuadraticIn(float time, float duration, float start, float change)
		{
			float t = time / duration;

			return change * t * t + start;
		}

		public static float QuadraticOut(float time, float duration, float start, float change)
		{
			float t = time / duration;

			return change * t * (2f - t) + start;
		}

		public static float ELASTIC_EASE_OUT(float time, float duration, float start, float change)
		{
			float t = time / duration;

			// The ends are returned exactly because the oscillating formula only approaches them:
			// at t = 1 the decay is still 2^-10, not zero.
			if (t <= 0f)
			{
				return start;
			}

			if (t >= 1f)
			{
				return start + change;
			}

			float period = 0.3f;

			float decay = (float)System.Math.Pow(2.0, -10.0 * t);

			// The sine has period 0.3 and is shifted by a quarter period, so at t = 0 it is -1,
			// and with decay 1 that cancels the +1.
			return change * (decay * Mathf.Sin((t - period / 4f) * (2f * Mathf.PI) / period) + 1f) + start;
		}
	}
}
