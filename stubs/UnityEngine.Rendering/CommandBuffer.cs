// A plain stand-in for Unity's engine.
namespace UnityEngine.Rendering
{
	public class CommandBuffer
	{
		internal RenderTexture RenderTarget { get; private set; }

		public void SetRenderTarget(RenderTargetIdentifier rt)
		{
			RenderTarget = rt.Texture as RenderTexture;
		}
	}
}
