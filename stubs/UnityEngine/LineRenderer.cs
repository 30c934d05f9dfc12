// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
	}
}
