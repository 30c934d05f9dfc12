// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static bool InFrame { get; private set; }

		internal static bool InEndOfFrame { get; private set; }

		// One frame: Start for new behaviours, Update, coroutines, LateUpdate, OnGUI per input event, end-of-frame coroutines, then what Destroy queued.
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			InFrame = true;
			try
			{
				MonoBehaviour.StartAll();
				MonoBehaviour.SendToStarted("Update");
				Coroutine.ResumeAll(false);
				MonoBehaviour.SendToStarted("LateUpdate");
				Event.Dispatch(() => MonoBehaviour.SendToStarted("OnGUI"));
				InEndOfFrame = true;
				Coroutine.ResumeAll(true);
				Object.DestroyPending(Time.time);
			}
			finally
			{
				InFrame = false;
				InEndOfFrame = false;
			}
		}
	}
}
