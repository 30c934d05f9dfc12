// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public struct Navigation
	{
		public enum Mode
		{
			Automatic
		}

		public Mode mode { get; set; }
	}
}
