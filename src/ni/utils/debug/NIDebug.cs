/*
 * Forwards error messages to Unity's console error log.
 */
namespace ni.utils.debug
{
	public static class NIDebug
	{
		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
