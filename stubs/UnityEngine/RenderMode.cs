// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay
	}
}
