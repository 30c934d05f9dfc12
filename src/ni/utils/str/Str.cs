/*
 * Interns strings as unique Str instances held in a process-wide concurrent table, so equality is
 * reference identity and the ordinal hash is computed once. create adds to the table and get only
 * looks up. Derived strings, such as the lowercase form, replacements and split parts, are
 * interned as well.
 */
using System;
using System.Collections.Concurrent;

namespace ni.utils.str
{
	public sealed class Str : IComparable<Str>
	{
		private static readonly ConcurrentDictionary<string, Str> ourStrings = new ConcurrentDictionary<string, Str>(StringComparer.Ordinal);

		public static readonly Str Empty = create(string.Empty);

		private readonly string myString;
		private readonly int myHash;
		private Str myLower;

		private Str(string text)
		{
			myString = text;
			myHash = StringComparer.Ordinal.GetHashCode(text);
		}

		public string String
		{
			get { return myString; }
		}

		public static Str create(string text)
		{
			if (text == null)
			{
				return null;
			}
			// Null gives null instead of an entry, and entries are never removed from the table.
			return ourStrings.GetOrAdd(text, key => new Str(key));
		}

		public static Str get(string text)
		{
			Str result;
			if (text != null && ourStrings.TryGetValue(text, out result))
			{
				return result;
			}
			return null;
		}

		public static bool isNullOrEmpty(Str str)
		{
			return str == null || str.myString.Length == 0;
		}

		public Str toLower()
		{
			if (myLower == null)
			{
				// The lowercase form is cached per instance; concurrent first calls may compute it
				// twice, but both get the same interned Str.
				myLower = create(myString.ToLowerInvariant());
			}
			return myLower;
		}

		public Str replace(string oldValue, string newValue)
		{
			return create(myString.Replace(oldValue, newValue));
		}

		public Str[] split(char separator)
		{
			string[] parts = myString.Split(separator);
			Str[] result = new Str[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				result[i] = create(parts[i]);
			}
			return result;
		}

		public bool isValidLocalizationKey()
		{
			// Needs a % at each end with at least one character between them: "%a%" passes and
			// "%%" fails.
			return myString.Length > 2 && myString[0] == '%' && myString[myString.Length - 1] == '%';
		}

		public int CompareTo(Str other)
		{
			if (other == null)
			{
				return 1;
			}
			return string.CompareOrdinal(myString, other.myString);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return myHash;
		}

		public override string ToString()
		{
			return myString;
		}
	}
}
