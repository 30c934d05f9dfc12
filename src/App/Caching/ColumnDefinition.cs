/*
 * Describes one column as the struct file stores it, and turns it into the runtime field object
 * for a table. The reading constructor and Save must keep the same field order, or existing struct
 * files will be misread.
 */
using System.IO;
using AppGlobals;
using App.Data;

namespace App.Caching
{
	// A column of a table schema, as the struct file keeps it: name, kind, indexed.
	public class ColumnDefinition
	{
		private string myName;

		private LayerKind myKind;

		private bool myIndexed;

		internal ColumnDefinition(BinaryReader reader)
		{
			myName = reader.ReadString();
			myKind = (LayerKind)reader.ReadInt32();
			myIndexed = reader.ReadBoolean();
		}

		internal ColumnDefinition(string name, LayerKind kind, bool indexed)
		{
			myName = name;
			myKind = kind;
			myIndexed = indexed;
		}

		public string GetName()
		{
			return myName;
		}

		public bool IsIndexed()
		{
			return myIndexed;
		}

		internal void SetIndexed()
		{
			myIndexed = true;
		}

		internal void ClearIndexed()
		{
			myIndexed = false;
		}

		internal void Save(BinaryWriter writer)
		{
			writer.Write(myName);
			writer.Write((int)myKind);
			writer.Write(myIndexed);
		}

		/// <summary>
		/// The new field's index is the table's current column count, so fields must be created in
		/// column order. Only String, DateTime and Blob kinds are accepted; any other kind throws
		/// FieldFormatException.
		/// </summary>
		internal SerialField CreateField(Table table, string name)
		{
			int fieldIndex = table.GetColumns().Count;
			switch (myKind)
			{
				case LayerKind.String:
					return new StringField(table, name, fieldIndex);
				case LayerKind.DateTime:
					return new DateTimeField(table, name, fieldIndex);
				case LayerKind.Blob:
					return new BlobField(table, name, fieldIndex);
			}
			throw new FieldFormatException("Column '" + name + "' has kind " + myKind + " that a table can not store");
		}
	}
}
