// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption(float maxWidth)
		{
			this.maxWidth = maxWidth;
		}

		internal float maxWidth { get; }
	}
}
