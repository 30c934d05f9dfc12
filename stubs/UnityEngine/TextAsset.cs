// A plain stand-in for Unity's engine.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}

		public byte[] bytes { get; }

		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
