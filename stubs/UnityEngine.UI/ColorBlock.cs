// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }

		public Color highlightedColor { get; set; }

		public float colorMultiplier { get; set; }
	}
}
