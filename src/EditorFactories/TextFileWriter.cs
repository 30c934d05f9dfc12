/*
 * Wraps one file path for text access: reads default to UTF-8, and writes first create any missing
 * parent folder.
 */
using System;
using System.IO;
using System.Text;

namespace EditorFactories
{
	public class TextFileWriter
	{
		private readonly string myPath;

		public TextFileWriter(string path)
		{
			myPath = path;
		}

		public bool exists()
		{
			return File.Exists(myPath);
		}

		public string read(Encoding encoding = null)
		{
			return File.ReadAllText(myPath, encoding ?? Encoding.UTF8);
		}

		public void write(string text)
		{
			string folder = Path.GetDirectoryName(myPath);
			// A bare file name has an empty folder part, which Directory.CreateDirectory would
			// reject.
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}
			File.WriteAllText(myPath, text);
		}
	}
}
