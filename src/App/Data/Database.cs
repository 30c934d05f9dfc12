/*
 * Opens a database by loading its catalog, or by creating the directory and a new struct file. It
 * then builds a Table for each schema, which is registered through ICommandContext.OpenTable. If
 * Build throws IndexCorruptedException, that table's indexes are rebuilt from its rows, and rows
 * are then counted for every table. Close closes each table, saves the catalog and returns it to
 * mode None.
 */
using System;
using System.IO;
using AppGlobals;
using App.Caching;
using App.Collections;

namespace App.Data
{
	// An open database: the tables of a catalog, with their rows, indexes and blobs in one directory.
	public class Database : ICommandContext, IController
	{
		private const int DefaultCacheSize = 1024;

		private Catalog myCatalog;

		private int myCacheSize;

		private HashMap<string, object> myTables = new HashMap<string, object>();

		public Database(string path, string name, int version)
		{
			myCatalog = new Catalog(path, name, version);
			myCacheSize = DefaultCacheSize;
		}

		public string Name
		{
			get { return myCatalog.GetName(); }
		}

		public string Path
		{
			get { return myCatalog.GetPath(); }
		}

		public int Version
		{
			get { return myCatalog.GetVersion(); }
		}

		internal int GetCacheSize()
		{
			return myCacheSize;
		}

		// Defines a table before the first Open; a database that exists takes its tables from its files.
		public TableSchema AddTable(string name)
		{
			return myCatalog.AddTable(name);
		}

		public void Open()
		{
			// When the files already exist, any tables defined through AddTable are replaced by
			// those in the file.
			if (PageCacheFiles.Exists(Path, Name))
			{
				myCatalog.Load();
			}
			else
			{
				Directory.CreateDirectory(Path);
				myCatalog.Save();
			}
			foreach (TableSchema schema in myCatalog.GetTables())
			{
				try
				{
					schema.Build(this);
				}
				catch (IndexCorruptedException)
				{
					((Table)myTables.GetValue(schema.GetName())).RebuildIndexes();
				}
				((Table)myTables.GetValue(schema.GetName())).CountRows();
			}
			// Switching to Ok before saving makes later MarkDirty calls write schema changes at
			// once.
			myCatalog.SetMode(ResultCode.Ok);
			myCatalog.Save();
		}

		public void Close()
		{
			foreach (HashMap<string, object>.HashEntry entry in myTables)
			{
				((Table)entry.Value).CloseTable();
			}
			myTables.Clear();
			myCatalog.Save();
			myCatalog.SetMode(ResultCode.None);
		}

		IHostContext ICommandContext.OpenTable(string name, TableSchema schema)
		{
			// Registers the new table under name; Open and OpenContext look it up there
			// afterwards.
			Table table = new Table(this, schema);
			myTables.SetValue(name, table);
			return table;
		}

		public IContext OpenContext(string name)
		{
			object table = myTables.GetValue(name);
			// A null result from the table map is reported as ArgumentException.
			if (table == null)
			{
				throw new ArgumentException("Table '" + name + "' does not exist");
			}
			return (IContext)table;
		}
	}
}
