/*
 * Writes an index key's value to a stream and reads it back into a key.
 */
using System.IO;
using App.Data;

namespace App.Caching
{
	internal interface IFieldSerializer
	{
		void Write(BinaryWriter writer, IndexKey key);

		void Read(BinaryReader reader, IndexKey key);
	}
}
