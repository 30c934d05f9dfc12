// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}
}
