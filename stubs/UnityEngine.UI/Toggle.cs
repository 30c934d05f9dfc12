// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public bool isOn { get; set; }

		public Graphic graphic { get; set; }
	}
}
