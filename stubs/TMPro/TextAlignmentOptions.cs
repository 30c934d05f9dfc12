// A plain stand-in for Unity's engine.
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft,
		Top,
		Left,
		Center,
		Right,
		Justified,
		MidlineLeft,
		MidlineJustified,
		Bottom
	}
}
