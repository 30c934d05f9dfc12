// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
	}
}
