/*
 * Table field for blob columns, whose value is a BlobStream or null. Writing a row stores the blob
 * content in its own file and puts only that file name into the row. Reading turns the name back
 * into a BlobStream, and a zero-length name becomes null.
 */
using System.IO;
using AppGlobals;
using App.Caching;

namespace App.Data
{
	internal class BlobField : SerialField
	{
		private Table myTable;

		private BlobStream myValue;

		internal BlobField(Table table, string name, int fieldIndex) : base(table, name, fieldIndex)
		{
			myTable = table;
		}

		public override object GetValue()
		{
			return myValue;
		}

		public override void SetValue(object value)
		{
			myValue = (BlobStream)value;
		}

		public override void ReadValue(BinaryReader reader)
		{
			string fileName = reader.ReadString();
			myValue = fileName.Length == 0 ? null : new BlobStream(myTable, fileName);
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(myValue == null ? string.Empty : myValue.Store());
			return myValue;
		}

		/// <summary>
		/// Blob columns can not be indexed, so this method and CreateSerializer both throw
		/// NotIndexedException.
		/// </summary>
		public override IFieldHandler CreateHandler()
		{
			throw new NotIndexedException("Blob column '" + fieldName + "' can not be indexed");
		}

		public override IFieldSerializer CreateSerializer()
		{
			throw new NotIndexedException("Blob column '" + fieldName + "' can not be indexed");
		}

		public override LayerKind GetKind()
		{
			return LayerKind.Blob;
		}
	}
}
