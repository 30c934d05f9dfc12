// A plain stand-in for Unity's engine.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public partial class Texture2D
	{
		private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] myCrcTable;

		public byte[] EncodeToPNG()
		{
			int channels = myHasAlpha ? 4 : 3;
			byte[] raw = new byte[height * (width * channels + 1)];
			int p = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[p++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color c = myPixels[row * width + x];
					raw[p++] = ToByte(c.r);
					raw[p++] = ToByte(c.g);
					raw[p++] = ToByte(c.b);
					if (channels == 4)
					{
						raw[p++] = ToByte(c.a);
					}
				}
			}
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
			{
				zlib.Write(raw, 0, raw.Length);
			}
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = (byte)(channels == 4 ? 6 : 2);
			MemoryStream png = new MemoryStream();
			png.Write(PngSignature, 0, PngSignature.Length);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads 8-bit, non-interlaced grey, grey+alpha, RGB and RGBA PNG images.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is read here: Unity's LoadImage also loads JPG, which this stub
			// rejects by returning false at the signature check.
			if (data == null || data.Length < PngSignature.Length || !data.AsSpan(0, PngSignature.Length).SequenceEqual(PngSignature))
			{
				return false;
			}
			int imageWidth = 0;
			int imageHeight = 0;
			int channels = 0;
			MemoryStream idat = new MemoryStream();
			int pos = PngSignature.Length;
			while (pos + 8 <= data.Length)
			{
				int length = ReadBigEndian(data, pos);
				string type = Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length > data.Length)
				{
					return false;
				}
				if (type == "IHDR")
				{
					imageWidth = ReadBigEndian(data, body);
					imageHeight = ReadBigEndian(data, body + 4);
					int colorType = data[body + 9];
					channels = colorType == 0 ? 1 : colorType == 4 ? 2 : colorType == 2 ? 3 : colorType == 6 ? 4 : 0;
					if (data[body + 8] != 8 || data[body + 12] != 0)
					{
						return false;
					}
				}
				else if (type == "IDAT")
				{
					idat.Write(data, body, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = body + length + 4;
			}
			if (channels == 0 || imageWidth <= 0 || imageHeight <= 0)
			{
				return false;
			}
			int stride = imageWidth * channels;
			byte[] raw = new byte[imageHeight * (stride + 1)];
			idat.Position = 0;
			try
			{
				using (ZLibStream zlib = new ZLibStream(idat, CompressionMode.Decompress))
				{
					zlib.ReadExactly(raw, 0, raw.Length);
				}
			}
			catch (Exception e) when (e is InvalidDataException || e is EndOfStreamException)
			{
				return false;
			}
			Resize(imageWidth, imageHeight);
			myHasAlpha = channels == 2 || channels == 4;
			byte[] current = new byte[stride];
			byte[] previous = new byte[stride];
			for (int row = 0; row < imageHeight; row++)
			{
				int start = row * (stride + 1);
				int filter = raw[start];
				for (int i = 0; i < stride; i++)
				{
					int left = i >= channels ? current[i - channels] : 0;
					int up = previous[i];
					int upLeft = i >= channels ? previous[i - channels] : 0;
					int value = raw[start + 1 + i];
					switch (filter)
					{
						case 1:
							value += left;
							break;
						case 2:
							value += up;
							break;
						case 3:
							value += (left + up) / 2;
							break;
						case 4:
							value += Paeth(left, up, upLeft);
							break;
					}
					current[i] = (byte)value;
				}
				for (int x = 0; x < imageWidth; x++)
				{
					int o = x * channels;
					float r = current[o] / 255f;
					float g = channels >= 3 ? current[o + 1] / 255f : r;
					float b = channels >= 3 ? current[o + 2] / 255f : r;
					float a = channels == 2 ? current[o + 1] / 255f : channels == 4 ? current[o + 3] / 255f : 1f;
					myPixels[(imageHeight - 1 - row) * imageWidth + x] = new Color(r, g, b, a);
				}
				byte[] swap = previous;
				previous = current;
				current = swap;
			}
			return true;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
			{
				return a;
			}
			return pb <= pc ? b : c;
		}

		private static void WriteChunk(Stream stream, string type, byte[] body)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			byte[] number = new byte[4];
			WriteBigEndian(number, 0, body.Length);
			stream.Write(number, 0, 4);
			stream.Write(typeBytes, 0, 4);
			stream.Write(body, 0, body.Length);
			uint crc = Crc(0xFFFFFFFFu, typeBytes);
			crc = Crc(crc, body) ^ 0xFFFFFFFFu;
			WriteBigEndian(number, 0, (int)crc);
			stream.Write(number, 0, 4);
		}

		private static uint Crc(uint crc, byte[] bytes)
		{
			if (myCrcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				myCrcTable = table;
			}
			foreach (byte b in bytes)
			{
				crc = myCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		private static void WriteBigEndian(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static int ReadBigEndian(byte[] buffer, int offset)
		{
			return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
		}
	}
}
