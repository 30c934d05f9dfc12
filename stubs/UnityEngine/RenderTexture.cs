// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> myReleased = new List<RenderTexture>();

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Reuses any released texture of equal size and ignores depth, which Unity also matches.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			for (int i = 0; i < myReleased.Count; i++)
			{
				RenderTexture released = myReleased[i];
				if (released.width == width && released.height == height)
				{
					myReleased.RemoveAt(i);
					return released;
				}
			}
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !myReleased.Contains(temp))
			{
				myReleased.Add(temp);
			}
		}
	}
}
