// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}
}
