// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FileName = "PlayerPrefs.txt";

		private static Dictionary<string, object> myValues;
		private static string myLoadedPath;

		public static void SetInt(string key, int value)
		{
			Store(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Store(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Values().TryGetValue(key, out object value) && value is int result ? result : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Values().TryGetValue(key, out object value) && value is float result ? result : defaultValue;
		}

		private static string FilePath()
		{
			return Path.Combine(Application.persistentDataPath, FileName);
		}

		/// <summary>
		/// Rewrites the whole file on every set, while Unity keeps changes in memory until Save or
		/// quit and keeps them in a platform store.
		/// </summary>
		private static void Store(string key, object value)
		{
			Values()[key] = value;
			WriteFile();
		}

		// Loaded on first use, and again when the data folder has changed.
		private static Dictionary<string, object> Values()
		{
			string path = FilePath();
			if (myValues != null && myLoadedPath == path)
			{
				return myValues;
			}
			myValues = new Dictionary<string, object>();
			myLoadedPath = path;
			if (!File.Exists(path))
			{
				return myValues;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Uri.UnescapeDataString(parts[1]);
				string text = Uri.UnescapeDataString(parts[2]);
				if (parts[0] == "int" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
				{
					myValues[key] = intValue;
				}
				else if (parts[0] == "float" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
				{
					myValues[key] = floatValue;
				}
			}
			return myValues;
		}

		private static void WriteFile()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> entry in myValues)
			{
				string type = entry.Value is int ? "int" : "float";
				string value = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Uri.EscapeDataString(entry.Key)).Append('\t').Append(Uri.EscapeDataString(value)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(myLoadedPath));
			File.WriteAllText(myLoadedPath, text.ToString());
		}
	}
}
