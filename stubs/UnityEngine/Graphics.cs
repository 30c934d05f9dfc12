// A plain stand-in for Unity's engine.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class Graphics
	{
		// Nothing is drawn; as in Unity, the destination becomes the active render target.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			RenderTexture.active = dest;
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			RenderTexture.active = dest;
		}

		/// <summary>
		/// Runs none of the buffer's commands, unlike Unity.
		/// </summary>
		public static void ExecuteCommandBuffer(CommandBuffer buffer)
		{
			if (buffer.RenderTarget != null)
			{
				RenderTexture.active = buffer.RenderTarget;
			}
		}
	}
}
