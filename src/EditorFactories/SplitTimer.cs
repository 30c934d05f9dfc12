/*
 * Measures real time since startup. Stop returns the time since Start, and Lap returns the time
 * since the previous Start or Lap and restarts from now.
 */
namespace EditorFactories
{
	using UnityEngine;

	public class SplitTimer
	{
		public SplitTimer(string name)
		{
			timerName = name;
		}

		public void Start()
		{
			startTime = Time.realtimeSinceStartup;
		}

		public float GetElapsed()
		{
			return elapsed;
		}

		public float Stop()
		{
			endTime = Time.realtimeSinceStartup;

			elapsed = endTime - startTime;

			return elapsed;
		}

		/// <summary>
		/// Moving startTime to the current time makes each lap independent. Calls at 1.0, 1.5 and
		/// 2.5 s after Start give 0.5 and then 1.0.
		/// </summary>
		public float Lap(string label)
		{
			endTime = Time.realtimeSinceStartup;

			elapsed = endTime - startTime;

			startTime = endTime;

			return elapsed;
		}

		string timerName;

		float startTime;

		float endTime;

		float elapsed;
	}
}
