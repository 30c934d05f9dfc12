// A plain stand-in for Unity's engine.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// The host stands where Unity's editor would: quitting is left to it.
		public static bool isEditor { get; set; } = true;

		public static string productName { get; set; } = "Hermes";

		public static int targetFrameRate { get; set; } = -1;

		private static string myDataPath;

		// The project's Assets folder: the current directory's unless the host sets it.
		public static string dataPath
		{
			get { return myDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
			set { myDataPath = value; }
		}

		public static string persistentDataPath
		{
			get
			{
				string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				string path = Path.Combine(home, ".config", "unity3d", productName);
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}
