/*
 * Keeps one global clock in static fields, with an unscaled time that follows a caller-supplied
 * clock and a scaled time that only advances while unpaused. Advance is driven once per tick with
 * the current absolute time. Both deltas are derived from it and read back by the getters.
 * SetPaused changes the pause flag only when pausing is allowed, and announces each actual change
 * with a PauseChangedEvent.
 */
namespace EditorFactories
{
	using AppGlobals;
	using Events;
	using ni.events;
	using UnityEngine;

	public partial class GameTime
	{
		public GameTime()
		{
		}

		public static bool IsPauseAllowed()
		{
			return pauseAllowed;
		}

		public static void SetPauseAllowed(bool allowed)
		{
			pauseAllowed = allowed;
		}

		/// <summary>
		/// Seed this before the first Advance. unscaledTime starts at 0, so otherwise the first
		/// delta equals the whole clock value.
		/// </summary>
		public static void SetUnscaledTime(float time)
		{
			unscaledTime = time;
		}

		/// <summary>
		/// Example: with timeScale 0.5, advancing from 10 to 10.2 gives an unscaled delta of 0.2
		/// and adds 0.1 to scaled time. While paused, scaled time stays frozen and its delta is 0.
		/// </summary>
		public static void Advance(float time)
		{
			unscaledDelta = time - unscaledTime;

			unscaledTime += unscaledDelta;

			if (!paused)
			{
				scaledDelta = unscaledDelta * timeScale;

				scaledTime += scaledDelta;
			}
			else
			{
				scaledDelta = 0f;
			}
		}

		public static float GetTimeScale()
		{
			return timeScale;
		}

		public static void SetTimeScale(float scale)
		{
			timeScale = scale;
		}

		public static float UnscaledDelta()
		{
			return unscaledDelta;
		}

		public static float ScaledDelta()
		{
			if (paused)
			{
				return 0f;
			}
			return scaledDelta;
		}

		public static float UnscaledTime()
		{
			return unscaledTime;
		}

		public static float ScaledTime()
		{
			return scaledTime;
		}

		/// <summary>
		/// Does nothing when pausing is disallowed. The event fires only when the flag really
		/// flips, so repeated calls with the same value are silent. SetPauseAllowed(false) leaves
		/// an existing pause in place.
		/// </summary>
		public static void SetPaused(bool pause)
		{
			if (!IsPauseAllowed())
			{
				return;
			}

			if (paused != pause)
			{
				paused = pause;

				Globals.Events.fireEvent<PauseChangedEvent>(new PauseChangedEvent(paused));
			}
		}

		public static bool Paused()
		{
			return paused;
		}

		public static float GetDelta(bool scaled)
		{
			if (scaled)
			{
				return ScaledDelta();
			}

			return UnscaledDelta();
		}

		public static float GetTime(bool scaled)
		{
			if (scaled)
			{
				return ScaledTime();
			}

			return UnscaledTime();
		}
		
		static float timeScale = 1f;

		static float unscaledDelta;

		static float scaledDelta;

		static float unscaledTime;

		static float scaledTime;

		static bool paused = false;

		static bool pauseAllowed = true;
	}
}
