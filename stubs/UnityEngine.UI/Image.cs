// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}
}
