/*
 * Exception whose message names an index that could not be found.
 */
using System;

namespace App.Data
{
	public class IndexNotFoundException : Exception
	{
		public IndexNotFoundException(string indexName) : base("Index not found: " + indexName)
		{
		}
	}
}
