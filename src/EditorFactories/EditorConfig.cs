/*
 * Keeps editor settings as key-value pairs in one JSON text file. A single static JsonSerializer
 * holds them, and GetData loads it lazily on first use. Each getter returns its default when the
 * key is absent or cannot be parsed. Each setter adds the key and by default saves the whole file
 * at once; passing autoSave false defers the write until Save is called.
 */
using System;
using ni.utils.json;
using ni.serialization;
using ni.utils.str;
using AppGlobals;

namespace EditorFactories
{
	public class EditorConfig
	{
		private static readonly Str CONFIG_FILE_PATH = Str.create("Assets/Resources/Common/Config/levelEditorConfig.txt");

		private static JsonSerializer jsonData;

		public EditorConfig()
		{
		}

		/// <summary>
		/// A missing file is treated as the empty object "{}". A parse or validation failure is
		/// reported to Globals.Errors and surfaces as ModuleStateException.
		/// </summary>
		public static void Load()
		{
			TextFileWriter textOutputInputStream = new TextFileWriter(EditorConfig.CONFIG_FILE_PATH.String);
			string inputData;
			if (textOutputInputStream.exists())
			{
				inputData = textOutputInputStream.read().Trim();
			}
			else
			{
				inputData = "{}";
			}
			// An existing serializer is reused, so calling Load again parses the file into the
			// same instance.
			if (jsonData == null)
			{
				jsonData = new JsonSerializer();
			}
			try
			{
				jsonData.unSerialize(inputData);
				if (!jsonData.validate())
				{
					// This throw is caught by the catch below, which reports it and throws a new
					// exception with the same message.
					throw new ModuleStateException("Error while unserializing level editor config");
				}
			}
			catch (Exception ex)
			{
				Globals.Errors.registerException(ex, string.Empty);
				throw new ModuleStateException("Error while unserializing level editor config");
			}
		}

		public static void Save()
		{
			// Rewrites the whole file from the in-memory JSON, so settings added with autoSave
			// false are written here as well.
			new TextFileWriter(EditorConfig.CONFIG_FILE_PATH.String).write(jsonData.serialize());
		}

		private static JsonSerializer GetData()
		{
			if (jsonData == null)
			{
				Load();
			}
			return jsonData;
		}

		public static bool GetBool(string key, bool defaultValue = false)
		{
			JSONNode jSONNode = EditorConfig.GetData().getJSONNode(key);
			if (jSONNode != null)
			{
				// Matching ignores case, so "True" parses; a value that is not a boolean makes
				// bool.Parse throw FormatException.
				return bool.Parse(jSONNode.Value.ToLower());
			}
			return defaultValue;
		}

		public static void SetBool(string key, bool value, bool autoSave = true)
		{
			EditorConfig.GetData().add(key, value);
			if (autoSave)
			{
				EditorConfig.Save();
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			JSONNode jSONNode = EditorConfig.GetData().getJSONNode(key);
			if (jSONNode != null)
			{
				return jSONNode.Value;
			}
			return defaultValue;
		}

		public static void SetString(string key, string value, bool autoSave = true)
		{
			EditorConfig.GetData().add(key, value);
			if (autoSave)
			{
				EditorConfig.Save();
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			JSONNode jSONNode = EditorConfig.GetData().getJSONNode(key);
			long num;
			// Parses into a long and then narrows to int; in an unchecked context values outside
			// the int range wrap.
			if (jSONNode != null && ni.utils.math.NIMathUtils.TryParse(jSONNode.Value, out num))
			{
				return (int)num;
			}
			return defaultValue;
		}

		public static void SetInt(string key, int value, bool autoSave = true)
		{
			EditorConfig.GetData().add(key, value);
			if (autoSave)
			{
				EditorConfig.Save();
			}
		}

		/// <summary>
		/// The default is taken as an int and widened to long.
		/// </summary>
		public static long GetLong(string key, int defaultValue = 0)
		{
			JSONNode jSONNode = EditorConfig.GetData().getJSONNode(key);
			long result;
			if (jSONNode != null && ni.utils.math.NIMathUtils.TryParse(jSONNode.Value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static void SetLong(string key, long value, bool autoSave = true)
		{
			EditorConfig.GetData().add(key, value);
			if (autoSave)
			{
				EditorConfig.Save();
			}
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			JSONNode jSONNode = EditorConfig.GetData().getJSONNode(key);
			float result;
			if (jSONNode != null && ni.utils.math.NIMathUtils.TryParse(jSONNode.Value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public static void SetFloat(string key, float value, bool autoSave = true)
		{
			EditorConfig.GetData().add(key, value);
			if (autoSave)
			{
				EditorConfig.Save();
			}
		}
	}
}
