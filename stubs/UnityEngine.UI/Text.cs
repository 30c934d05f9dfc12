// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;

		public Font font { get; set; }

		public int fontSize { get; set; } = 14;

		public TextAnchor alignment { get; set; }
	}
}
