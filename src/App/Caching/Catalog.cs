/*
 * Holds a database's table schemas by name and reads or rewrites them as one binary file. A
 * Database creates it, then during Open either loads it or saves a new one, and afterwards
 * switches the mode to Ok. From then on MarkDirty rewrites the whole file each time it is called.
 * In mode None, changes stay in memory until the next explicit Save.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using AppGlobals;

namespace App.Caching
{
	// The structure of a database, kept in <db>.database.struct.nidb:
	// format version, database version, table count, then each table schema.
	internal class Catalog
	{
		/// <summary>
		/// Every Save writes this version. Load accepts whatever version the file holds and then
		/// resets to this one, so the next Save rewrites the file in the current format.
		/// </summary>
		private const int CurrentFormatVersion = 3;

		private string myPath;

		private string myName;

		private int myVersion;

		private int myFormatVersion = CurrentFormatVersion;

		/// <summary>
		/// Stays None until Database.Open finishes. MarkDirty uses it to decide whether to write.
		/// </summary>
		private ResultCode myMode = ResultCode.None;

		private ListDictionary myTables = new ListDictionary();

		public Catalog(string path, string name, int version)
		{
			myPath = path;
			myName = name;
			myVersion = version;
		}

		public string GetPath()
		{
			return myPath;
		}

		public string GetName()
		{
			return myName;
		}

		public int GetVersion()
		{
			return myVersion;
		}

		public int GetFormatVersion()
		{
			return myFormatVersion;
		}

		// None while the structure is being defined, Ok while the database is open.
		public ResultCode GetMode()
		{
			return myMode;
		}

		internal void SetMode(ResultCode mode)
		{
			myMode = mode;
		}

		/// <summary>
		/// Names are unique: a duplicate throws ArgumentException before anything is added.
		/// </summary>
		public TableSchema AddTable(string name)
		{
			if (myTables.Contains(name))
			{
				throw new ArgumentException("Table '" + name + "' already exists");
			}
			TableSchema table = new TableSchema(name, this);
			myTables.Add(name, table);
			return table;
		}

		internal ICollection GetTables()
		{
			return myTables.Values;
		}

		/// <summary>
		/// While the structure is still being defined (mode None), nothing is written. Once the
		/// database is open, the whole struct file is rewritten from memory.
		/// </summary>
		internal void MarkDirty()
		{
			if (myMode != ResultCode.None)
			{
				Save();
			}
		}

		/// <summary>
		/// Replaces every table in memory with those read from the file. FileMode.Open requires the
		/// file to exist.
		/// </summary>
		internal void Load()
		{
			using (FileStream stream = new FileStream(PageCacheFiles.GetStructPath(myPath, myName), FileMode.Open, FileAccess.Read))
			{
				BinaryReader reader = new BinaryReader(stream);
				myFormatVersion = reader.ReadInt32();
				myVersion = reader.ReadInt32();
				int count = reader.ReadInt32();
				myTables.Clear();
				for (int i = 0; i < count; i++)
				{
					TableSchema table = new TableSchema(reader, this);
					myTables.Add(table.GetName(), table);
				}
			}
			myFormatVersion = CurrentFormatVersion;
		}

		internal void Save()
		{
			// FileMode.Create truncates the file, so it holds exactly the tables now in memory.
			using (FileStream stream = new FileStream(PageCacheFiles.GetStructPath(myPath, myName), FileMode.Create, FileAccess.Write))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(CurrentFormatVersion);
				writer.Write(myVersion);
				writer.Write(myTables.Count);
				foreach (TableSchema table in myTables.Values)
				{
					table.Save(writer);
				}
				writer.Flush();
			}
		}
	}
}
