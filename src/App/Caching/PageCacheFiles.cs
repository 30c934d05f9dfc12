/*
 * Builds the paths of a named page cache's files and opens them as read-write streams. Each path
 * is the directory joined with the name plus a suffix. For example, GetTablePath(dir, "main",
 * "users") gives dir/main.users.table.nidb. Exists looks at the struct file alone.
 */
using System;
using System.IO;
using AppGlobals;

namespace App.Caching
{
  public class PageCacheFiles
  {
    public const string NidbExtension = ".nidb";

    public static string GetStructPath(string directory, string name)
    {
      return Path.Combine(directory, name) + ".database.struct.nidb";
    }

    private static void DeleteFiles(string directory, string pattern)
    {
      string[] files = Directory.GetFiles(directory, pattern);
      foreach (string file in files)
      {
        File.Delete(file);
      }
    }

    public static void DeleteAll(string directory)
    {
      // A missing directory is a no-op.
      if (!Directory.Exists(directory))
      {
        return;
      }
      try
      {
        // .nidb files go before .blob files. A failure is registered then rethrown, and files
        // deleted before it stay deleted.
        DeleteFiles(directory, "*.nidb");
        DeleteFiles(directory, "*.blob");
      }
      catch (Exception ex)
      {
        Globals.Errors.registerException(ex, string.Empty);
        throw ex;
      }
    }

    public static string GetTablePath(string directory, string name, string table)
    {
      return Path.Combine(directory, name) + "." + table + ".table.nidb";
    }

    public static string GetIndexPath(string directory, string name, string table, string index)
    {
      return Path.Combine(directory, name) + "." + table + "." + index + ".index.nidb";
    }

    public static bool Exists(string directory, string name)
    {
      bool exists = new FileInfo(GetStructPath(directory, name)).Exists;
      return exists;
    }

    public static void OpenBuffered(string path, FileMode mode, out FileStream stream, out BufferedStream buffered)
    {
      stream = File.Open(path, mode, FileAccess.ReadWrite);
      // The caller owns both streams. The buffer holds 16384 bytes.
      buffered = new BufferedStream(stream, 16384);
    }

    public static void OpenReaderWriter(string path, FileMode mode, out FileStream stream, out BinaryReader reader, out BinaryWriter writer)
    {
      stream = File.Open(path, mode, FileAccess.ReadWrite);
      // The reader and writer share one stream, so reads and writes move the same position.
      reader = new BinaryReader(stream);
      writer = new BinaryWriter(stream);
    }
  }
}
