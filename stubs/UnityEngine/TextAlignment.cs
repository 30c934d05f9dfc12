// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}
}
