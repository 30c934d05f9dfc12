/*
 * Exception whose message names an index that already exists.
 */
using System;

namespace App.Data
{
	public class IndexExistsException : Exception
	{
		public IndexExistsException(string indexName) : base("Index already exists: " + indexName)
		{
		}
	}
}
