// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public enum EventType
	{
		KeyDown,
		KeyUp,
		Repaint
	}
}
