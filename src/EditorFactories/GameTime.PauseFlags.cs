/*
 * Two static flags with getters and setters; the temporary pause starts set and waiting for touch
 * starts cleared.
 */
namespace EditorFactories
{
	public partial class GameTime
	{
		public static void SetPausedTemporarily(bool temporarily)
		{
			pausedTemporarily = temporarily;
		}

		public static bool IsPausedTemporarily()
		{
			return pausedTemporarily;
		}

		public static void SetWaitingForTouch(bool waiting)
		{
			waitingForTouch = waiting;
		}

		public static bool IsWaitingForTouch()
		{
			return waitingForTouch;
		}

		static bool pausedTemporarily = true;

		static bool waitingForTouch = false;
	}
}
