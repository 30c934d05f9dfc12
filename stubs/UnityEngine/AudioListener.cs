// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		/// <summary>
		/// This is only stored; unlike in Unity, pausing leaves every AudioSource's time running.
		/// </summary>
		public static bool pause { get; set; }
	}
}
