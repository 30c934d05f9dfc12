// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24,
		ARGB32
	}
}
