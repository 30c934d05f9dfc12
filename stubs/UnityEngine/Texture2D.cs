// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
		private Color[] myPixels;
		private bool myHasAlpha;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		/// <summary>
		/// mipChain is ignored here and no mipmaps are made, unlike Unity. textureFormat only
		/// decides whether alpha is kept.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			myHasAlpha = textureFormat != TextureFormat.RGB24;
			Resize(width, height);
		}

		public Color GetPixel(int x, int y)
		{
			return myPixels[Wrap(y, height) * width + Wrap(x, width)];
		}

		public Color[] GetPixels()
		{
			return (Color[])myPixels.Clone();
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; row++)
			{
				for (int column = 0; column < blockWidth; column++)
				{
					myPixels[(y + row) * width + x + column] = Stored(colors[row * blockWidth + column]);
				}
			}
		}

		// The pixels live only in memory: there is nothing to upload.
		public void Apply()
		{
		}

		// Nothing is ever drawn into a render target here, so the pixels read back are cleared ones.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int right = Math.Min(width, destX + (int)source.width);
			int top = Math.Min(height, destY + (int)source.height);
			for (int y = Math.Max(0, destY); y < top; y++)
			{
				for (int x = Math.Max(0, destX); x < right; x++)
				{
					myPixels[y * width + x] = Stored(new Color(0f, 0f, 0f, 0f));
				}
			}
		}

		/// <summary>
		/// In this stub maximumAtlasSize only decides where a row wraps. The atlas can grow taller
		/// than that size and textures are never scaled down, whereas Unity shrinks the textures so
		/// that the atlas fits within maximumAtlasSize.
		/// </summary>
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int[] order = new int[textures.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));
			int[] placedX = new int[textures.Length];
			int[] placedY = new int[textures.Length];
			int x = 0;
			int y = 0;
			int rowHeight = 0;
			int usedWidth = 1;
			foreach (int index in order)
			{
				Texture2D texture = textures[index];
				if (x > 0 && x + texture.width > maximumAtlasSize)
				{
					y += rowHeight + padding;
					x = 0;
					rowHeight = 0;
				}
				placedX[index] = x;
				placedY[index] = y;
				usedWidth = Math.Max(usedWidth, x + texture.width);
				rowHeight = Math.Max(rowHeight, texture.height);
				x += texture.width + padding;
			}
			Resize(NextPowerOfTwo(usedWidth), NextPowerOfTwo(Math.Max(1, y + rowHeight)));
			Rect[] rects = new Rect[textures.Length];
			for (int i = 0; i < textures.Length; i++)
			{
				Texture2D texture = textures[i];
				SetPixels(placedX[i], placedY[i], texture.width, texture.height, texture.myPixels);
				rects[i] = new Rect((float)placedX[i] / width, (float)placedY[i] / height, (float)texture.width / width, (float)texture.height / height);
			}
			return rects;
		}

		private void Resize(int newWidth, int newHeight)
		{
			width = newWidth;
			height = newHeight;
			myPixels = new Color[newWidth * newHeight];
		}

		private Color Stored(Color color)
		{
			if (!myHasAlpha)
			{
				color.a = 1f;
			}
			return color;
		}

		private static int Wrap(int value, int size)
		{
			int result = value % size;
			return result < 0 ? result + size : result;
		}

		private static int NextPowerOfTwo(int value)
		{
			int result = 1;
			while (result < value)
			{
				result *= 2;
			}
			return result;
		}

		private static byte ToByte(float value)
		{
			return (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
		}
	}
}
