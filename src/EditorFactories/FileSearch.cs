/*
 * Appends the files in a folder that match a pattern to a list, sorted ordinally and with
 * backslashes turned into forward slashes.
 */
using System.Collections.Generic;
using System.IO;

namespace EditorFactories
{
	public static class FileSearch
	{
		public static void AddFiles(List<string> files, string folder, string searchPattern, SearchOption searchOption)
		{
			string[] found = Directory.GetFiles(folder, searchPattern, searchOption);
			System.Array.Sort(found, System.StringComparer.Ordinal);
			for (int i = 0; i < found.Length; i++)
			{
				files.Add(found[i].Replace('\\', '/'));
			}
		}
	}
}
