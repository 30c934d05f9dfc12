/*
 * Stores string key values in BinaryWriter's length-prefixed format; a null value is written as
 * empty, so it reads back as an empty string.
 */
using System.IO;
using App.Caching;

namespace App.Data
{
	internal class StringSerializer : IFieldSerializer
	{
		public void Write(BinaryWriter writer, IndexKey key)
		{
			string value = (string)key.GetValue();
			writer.Write(value == null ? string.Empty : value);
		}

		public void Read(BinaryReader reader, IndexKey key)
		{
			key.SetValue(reader.ReadString());
		}
	}
}
