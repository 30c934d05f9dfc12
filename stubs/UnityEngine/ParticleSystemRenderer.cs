// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
