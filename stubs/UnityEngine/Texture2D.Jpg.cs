// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Baseline JPEG, YCbCr without subsampling, one flat quantiser and fixed-length Huffman codes for every symbol.
	public partial class Texture2D
	{
		private const int DcCodeLength = 4;
		private const int AcCodeLength = 8;

		/// <summary>
		/// Gives a plain baseline JPEG whose bytes differ from Unity's encoder. Quality only sets
		/// one quantiser step for all 64 coefficients, (101 - quality) / 2 clamped to 1..255, so 75
		/// gives 13 and 100 gives 1.
		/// </summary>
		public byte[] EncodeToJPG(int quality)
		{
			byte step = (byte)Math.Clamp((101 - quality) / 2, 1, 255);
			int[] zigzag = ZigzagOrder();
			byte[] acSymbols = AcSymbols();
			int[] acCode = new int[256];
			for (int i = 0; i < acSymbols.Length; i++)
			{
				acCode[acSymbols[i]] = i;
			}

			MemoryStream jpg = new MemoryStream();
			jpg.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
			jpg.Write(new byte[] { 0xFF, 0xDB, 0, 67, 0 });
			for (int i = 0; i < 64; i++)
			{
				jpg.WriteByte(step);
			}
			jpg.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
			jpg.Write(new byte[] { 0xFF, 0xC4, 0, (byte)(2 + 17 + 12 + 17 + acSymbols.Length), 0x00 });
			WriteHuffmanCounts(jpg, DcCodeLength, 12);
			for (int i = 0; i < 12; i++)
			{
				jpg.WriteByte((byte)i);
			}
			jpg.WriteByte(0x10);
			WriteHuffmanCounts(jpg, AcCodeLength, acSymbols.Length);
			jpg.Write(acSymbols);
			jpg.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 });

			BitWriter bits = new BitWriter(jpg);
			int[] previousDc = new int[3];
			float[][] block = { new float[64], new float[64], new float[64] };
			float[] coefficients = new float[64];
			for (int blockY = 0; blockY < height; blockY += 8)
			{
				for (int blockX = 0; blockX < width; blockX += 8)
				{
					for (int i = 0; i < 64; i++)
					{
						int x = Math.Min(blockX + i % 8, width - 1);
						int y = height - 1 - Math.Min(blockY + i / 8, height - 1);
						Color c = myPixels[y * width + x];
						float r = ToByte(c.r);
						float g = ToByte(c.g);
						float b = ToByte(c.b);
						block[0][i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
						block[1][i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
						block[2][i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
					}
					for (int component = 0; component < 3; component++)
					{
						ForwardDct(block[component], coefficients);
						int dc = (int)Math.Round(coefficients[0] / step);
						int diff = dc - previousDc[component];
						previousDc[component] = dc;
						int size = BitSize(diff);
						bits.Write(size, DcCodeLength);
						bits.Write(Magnitude(diff, size), size);
						int run = 0;
						for (int k = 1; k < 64; k++)
						{
							int value = Math.Clamp((int)Math.Round(coefficients[zigzag[k]] / step), -1023, 1023);
							if (value == 0)
							{
								run++;
								continue;
							}
							while (run > 15)
							{
								bits.Write(acCode[0xF0], AcCodeLength);
								run -= 16;
							}
							size = BitSize(value);
							bits.Write(acCode[(run << 4) | size], AcCodeLength);
							bits.Write(Magnitude(value, size), size);
							run = 0;
						}
						if (run > 0)
						{
							bits.Write(acCode[0x00], AcCodeLength);
						}
					}
				}
			}
			bits.Flush();
			jpg.Write(new byte[] { 0xFF, 0xD9 });
			return jpg.ToArray();
		}

		private static void WriteHuffmanCounts(Stream stream, int codeLength, int count)
		{
			for (int length = 1; length <= 16; length++)
			{
				stream.WriteByte((byte)(length == codeLength ? count : 0));
			}
		}

		private static byte[] AcSymbols()
		{
			List<byte> symbols = new List<byte> { 0x00, 0xF0 };
			for (int run = 0; run < 16; run++)
			{
				for (int size = 1; size <= 10; size++)
				{
					symbols.Add((byte)((run << 4) | size));
				}
			}
			return symbols.ToArray();
		}

		private static int[] ZigzagOrder()
		{
			int[] order = new int[64];
			int k = 0;
			for (int sum = 0; sum < 15; sum++)
			{
				int low = Math.Max(0, sum - 7);
				int high = Math.Min(sum, 7);
				for (int i = 0; i <= high - low; i++)
				{
					int row = sum % 2 == 0 ? high - i : low + i;
					order[k++] = row * 8 + sum - row;
				}
			}
			return order;
		}

		private static void ForwardDct(float[] input, float[] output)
		{
			float[] rows = new float[64];
			for (int y = 0; y < 8; y++)
			{
				for (int u = 0; u < 8; u++)
				{
					float sum = 0f;
					for (int x = 0; x < 8; x++)
					{
						sum += input[y * 8 + x] * DctFactor(u, x);
					}
					rows[y * 8 + u] = sum;
				}
			}
			for (int u = 0; u < 8; u++)
			{
				for (int v = 0; v < 8; v++)
				{
					float sum = 0f;
					for (int y = 0; y < 8; y++)
					{
						sum += rows[y * 8 + u] * DctFactor(v, y);
					}
					output[v * 8 + u] = sum;
				}
			}
		}

		private static float DctFactor(int frequency, int position)
		{
			double scale = frequency == 0 ? Math.Sqrt(0.125) : 0.5;
			return (float)(scale * Math.Cos((2 * position + 1) * frequency * Math.PI / 16));
		}

		private static int BitSize(int value)
		{
			int magnitude = Math.Abs(value);
			int size = 0;
			while (magnitude > 0)
			{
				size++;
				magnitude >>= 1;
			}
			return size;
		}

		private static int Magnitude(int value, int size)
		{
			return value < 0 ? value + (1 << size) - 1 : value;
		}

		private sealed class BitWriter
		{
			private readonly Stream myStream;
			private int myBuffer;
			private int myCount;

			public BitWriter(Stream stream)
			{
				myStream = stream;
			}

			public void Write(int value, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					myBuffer = (myBuffer << 1) | ((value >> i) & 1);
					if (++myCount == 8)
					{
						myStream.WriteByte((byte)myBuffer);
						if (myBuffer == 0xFF)
						{
							myStream.WriteByte(0);
						}
						myBuffer = 0;
						myCount = 0;
					}
				}
			}

			public void Flush()
			{
				if (myCount > 0)
				{
					Write(0x7F, 8 - myCount);
				}
			}
		}
	}
}
