/*
 * Stores DateTime keys as 64-bit tick counts. A null value is written as the ticks of
 * DateTime.MinValue, so it reads back as that date.
 */
using System;
using System.IO;
using App.Caching;

namespace App.Data
{
	internal class DateTimeSerializer : IFieldSerializer
	{
		public void Write(BinaryWriter writer, IndexKey key)
		{
			object value = key.GetValue();
			writer.Write(value == null ? DateTime.MinValue.Ticks : ((DateTime)value).Ticks);
		}

		public void Read(BinaryReader reader, IndexKey key)
		{
			try
			{
				key.SetValue(new DateTime(reader.ReadInt64()));
			}
			catch (ArgumentOutOfRangeException)
			{
				throw new FieldFormatException("Invalid DateTime ticks value");
			}
		}
	}
}
