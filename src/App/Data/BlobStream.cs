/*
 * Wraps a blob either as a caller's stream or as a file named by the table. Store copies a pending
 * stream into a new file, drops the stream and keeps the file name. After that, later Store calls
 * return the same name without copying again.
 */
using System.IO;

namespace App.Data
{
	// The content of a blob cell: a stream still to be stored, or a *.blob file beside the table.
	internal class BlobStream
	{
		private Table myTable;

		private Stream mySource;

		private string myFileName;

		public BlobStream(Table table, Stream source)
		{
			myTable = table;
			mySource = source;
		}

		public BlobStream(Table table, string fileName)
		{
			myTable = table;
			myFileName = fileName;
		}

		public Stream GetStream()
		{
			// A pending stream is rewound when seekable and returned as is. A stored blob opens a
			// new read stream, which the table records; its share flags let others write or delete
			// the file while it is open.
			if (myFileName == null)
			{
				if (mySource.CanSeek)
				{
					mySource.Position = 0;
				}
				return mySource;
			}
			FileStream stream = new FileStream(myTable.GetBlobPath(myFileName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
			myTable.AddStream(myFileName, stream);
			return stream;
		}

		internal string GetFileName()
		{
			return myFileName;
		}

		internal string Store()
		{
			if (myFileName == null)
			{
				string fileName = myTable.CreateBlobName();
				// CreateNew throws if a file with that name already exists, instead of overwriting
				// it.
				using (FileStream file = new FileStream(myTable.GetBlobPath(fileName), FileMode.CreateNew, FileAccess.Write))
				{
					if (mySource.CanSeek)
					{
						mySource.Position = 0;
					}
					mySource.CopyTo(file);
				}
				myFileName = fileName;
				mySource = null;
			}
			return myFileName;
		}
	}
}
