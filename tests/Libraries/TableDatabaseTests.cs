/*
 * Builds a table database in a temporary folder, writes rows through a context, and reads them
 * back in index order, in reverse, by a pair of values, and after closing and reopening the same
 * folder. The class has no collection attribute, so xUnit may run it alongside the game tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using App.Caching;
using App.Data;
using AppGlobals;
using Xunit;

public class TableDatabaseTests
{
	/// <summary>
	/// Reads each row's Name and disposes the rows collection when done, even when it is empty.
	/// </summary>
	private static List<string> Names(IItemCollection rows)
	{
		List<string> names = new List<string>();
		using (rows)
		{
			for (int i = 0; i < ((ICollection)rows).Count; i++)
			{
				names.Add(rows[i].GetString("Name"));
			}
		}
		return names;
	}

	[Fact]
	public void RowsOfATableComeInTheOrderOfTheirIndexAndAreThereAfterReopening()
	{
		// A new GUID keeps each run's files apart.
		string folder = Path.Combine(Path.GetTempPath(), "hermes-db-" + Guid.NewGuid().ToString("N"));
		Database database = new Database(folder, "hermes", 1);
		TableSchema schema = database.AddTable("Workers");
		schema.AddColumn("Name", LayerKind.String, true);
		schema.AddColumn("Hired", LayerKind.DateTime, false);
		database.Open();
		IContext workers = database.OpenContext("Workers");
		foreach (string name in new[] { "Zeus", "Ares", "Hera" })
		{
			workers.SetColumnValue("Name", name);
			// Each name has 4 letters, so every row gets day 4 of the month.
			workers.SetColumnValue("Hired", new DateTime(2022, 1, name.Length));
			// One Commit per name, and the reopened table is expected to hold 3 rows.
			workers.Commit();
		}

		Assert.Equal(new[] { "Ares", "Hera", "Zeus" }, Names(workers.SelectAll("Name", ModeKind.Normal)));
		Assert.Equal(new[] { "Zeus", "Hera", "Ares" }, Names(workers.SelectAll("Name", ModeKind.Inverted)));
		// a pair whose first value is in no row gives no rows
		Assert.Empty(Names(workers.SelectByPair("Name", "Hermes", "Hired", new DateTime(2022, 1, 4))));
		database.Close();

		Database reopened = new Database(folder, "hermes", 1);
		reopened.Open();
		IContext again = reopened.OpenContext("Workers");
		Assert.Equal(3, again.RowCount);
		Assert.Equal(new[] { "Ares", "Hera", "Zeus" }, Names(again.SelectAll("Name", ModeKind.Normal)));
		Assert.Equal(new DateTime(2022, 1, 4), again.FindFirst("Name", "Hera").GetValue("Hired"));
		reopened.Close();
		// Removes the folder and everything in it.
		Directory.Delete(folder, true);
	}
}
