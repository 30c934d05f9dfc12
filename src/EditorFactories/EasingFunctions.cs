/*
 * Linear and quarter-sine easing, each giving start at time 0 and start + change when time equals
 * duration.
 */
using UnityEngine;

namespace EditorFactories
{
	public static class EasingFunctions
	{
		public static float Linear(float time, float duration, float start, float change)
		{
			return change * time / duration + start;
		}

		public static float Sine(float time, float duration, float start, float change)
		{
			return change * Mathf.Sin(time / duration * (Mathf.PI / 2f)) + start;
		}
	}
}
