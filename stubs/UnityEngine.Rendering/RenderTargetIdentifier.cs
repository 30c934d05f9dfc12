// A plain stand-in for Unity's engine.
namespace UnityEngine.Rendering
{
	public struct RenderTargetIdentifier
	{
		public RenderTargetIdentifier(Texture tex)
		{
			Texture = tex;
		}

		internal Texture Texture { get; }
	}
}
