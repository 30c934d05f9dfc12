/*
 * Holds debug switches as key/value pairs. They are loaded lazily on first access from the
 * debugConfig text resource, or start empty if it can't be loaded, and can be written back to the
 * asset file on each change.
 */
using EditorFactories;
using ni.serialization;

namespace ni.utils.debug
{
	public static class DebugConfig
	{
		private const string FILE_PATH = "Assets/Resources/Common/Config/debugConfig.txt";

		private static JsonSerializer myData;

		private static JsonSerializer getData()
		{
			if (myData == null)
			{
				myData = JsonSerializer.createFromTextFile("Common", "Config/debugConfig", false) ?? new JsonSerializer();
			}
			return myData;
		}

		public static bool getBool(string key, bool defaultValue)
		{
			return getData().getBool(key, defaultValue);
		}

		public static void setBool(string key, bool value, bool autoSave)
		{
			getData().add(key, value);
			if (autoSave)
			{
				// Writes out the whole set, not just the changed key.
				new TextFileWriter(FILE_PATH).write(getData().serialize());
			}
		}
	}
}
