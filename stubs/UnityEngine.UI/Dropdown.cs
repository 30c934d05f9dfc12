// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		public RectTransform template { get; set; }

		public Text captionText { get; set; }

		public Text itemText { get; set; }
	}
}
