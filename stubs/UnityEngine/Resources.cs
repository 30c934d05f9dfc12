// A plain stand-in for Unity's engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };
		private static readonly Dictionary<string, Object> myBuiltinResources = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			// The untyped Load finds only text assets, while Unity's returns an asset of any type.
			return LoadText(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				return (T)(Object)LoadText(path);
			}
			if (typeof(T).IsAssignableFrom(typeof(Texture2D)) || typeof(T) == typeof(Sprite))
			{
				Texture2D texture = LoadTexture(path);
				if (texture == null || typeof(T) != typeof(Sprite))
				{
					return (T)(Object)texture;
				}
				return (T)(Object)new Sprite(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(texture.width * 0.5f, texture.height * 0.5f), 100f);
			}
			if (typeof(T) == typeof(GameObject))
			{
				return (T)(Object)LoadPrefab(path);
			}
			if (typeof(T) == typeof(AudioClip))
			{
				return (T)(Object)LoadClip(path);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
			{
				return LoadScriptableObject<T>(path);
			}
			return null;
		}

		// A scriptable object's asset (a font asset...) stands as an empty <path>.asset file: an instance of the asked type.
		private static T LoadScriptableObject<T>(string path) where T : Object
		{
			if (!File.Exists(Path.Combine(Root(), path + ".asset")))
			{
				return null;
			}
			// The instance keeps its default field values, while Unity fills them from the asset's
			// saved data.
			T asset = (T)Activator.CreateInstance(typeof(T), true);
			asset.name = Path.GetFileName(path);
			return asset;
		}

		// A prefab stands as a text file that names the components of its root object, one a line: a UnityEngine type
		// (its name after "UnityEngine.") or a full type name of a loaded assembly; "Child/Path: Type" puts it on a child.
		private static GameObject LoadPrefab(string path)
		{
			string file = Path.Combine(Root(), path + ".prefab");
			if (!File.Exists(file))
			{
				return null;
			}
			// The prefab becomes a scene root, and each Load builds a new one, while Unity returns
			// one shared asset outside any scene.
			GameObject prefab = new GameObject(Path.GetFileName(path));
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.Trim().Length > 0)
				{
					GameObject target = prefab;
					string typeName = line.Trim();
					int colon = typeName.IndexOf(':');
					if (colon >= 0)
					{
						foreach (string childName in typeName.Substring(0, colon).Trim().Split('/'))
						{
							Transform child = target.transform.Find(childName);
							if (child == null)
							{
								child = new GameObject(childName).transform;
								child.SetParent(target.transform, false);
							}
							target = child.gameObject;
						}
						typeName = typeName.Substring(colon + 1).Trim();
					}
					target.AddComponent(FindType(typeName));
				}
			}
			return prefab;
		}

		private static Type FindType(string typeName)
		{
			Type type = Type.GetType("UnityEngine." + typeName);
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = type ?? assembly.GetType(typeName);
			}
			return type;
		}

		// Images are PNG files beside the text assets.
		private static Texture2D LoadTexture(string path)
		{
			string file = FindIgnoringCase(Path.Combine(Root(), path + ".png"));
			if (file == null || !File.Exists(file))
			{
				return null;
			}
			Texture2D texture = new Texture2D(1, 1);
			texture.LoadImage(File.ReadAllBytes(file));
			texture.name = Path.GetFileName(path);
			return texture;
		}

		// Sounds and music are WAV files (a 44-byte header, then the samples) beside the text assets.
		private static AudioClip LoadClip(string path)
		{
			string file = FindIgnoringCase(Path.Combine(Root(), path + ".wav"));
			if (file == null || !File.Exists(file))
			{
				return null;
			}
			byte[] wav = File.ReadAllBytes(file);
			return new AudioClip(Path.GetFileName(path), (wav.Length - 44) / (float)BitConverter.ToInt32(wav, 28));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> assets = new List<T>();
			// Only text assets are returned, while Unity's LoadAll returns every asset of the
			// asked type.
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				return assets.ToArray();
			}
			TextAsset single = LoadText(path);
			if (single != null)
			{
				assets.Add((T)(Object)single);
			}
			string folder = Path.Combine(Root(), path);
			if (Directory.Exists(folder))
			{
				List<string> files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
					{
						assets.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
					}
				}
			}
			return assets.ToArray();
		}

		// Loaded assets are plain managed objects: nothing is held here to release.
		public static void UnloadUnusedAssets()
		{
		}

		/// <summary>
		/// Does nothing, unlike Unity, which frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static Object GetBuiltinResource(Type type, string path)
		{
			string key = type.FullName + "/" + path;
			if (!myBuiltinResources.TryGetValue(key, out Object resource))
			{
				resource = (Object)Activator.CreateInstance(type, true);
				resource.name = Path.GetFileNameWithoutExtension(path);
				myBuiltinResources[key] = resource;
			}
			return resource;
		}

		private static string Root()
		{
			return Path.Combine(Application.dataPath, "Resources");
		}

		// Unity's resource paths ignore case.
		private static string FindIgnoringCase(string path)
		{
			if (File.Exists(path) || Directory.Exists(path))
			{
				return path;
			}
			string parent = Path.GetDirectoryName(path);
			parent = string.IsNullOrEmpty(parent) ? null : FindIgnoringCase(parent);
			if (parent == null || !Directory.Exists(parent))
			{
				return null;
			}
			foreach (string entry in Directory.EnumerateFileSystemEntries(parent))
			{
				if (string.Equals(Path.GetFileName(entry), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
				{
					return entry;
				}
			}
			return null;
		}

		private static TextAsset LoadText(string path)
		{
			foreach (string extension in TextExtensions)
			{
				string file = FindIgnoringCase(Path.Combine(Root(), path + extension));
				if (file != null && File.Exists(file))
				{
					return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
			}
			return null;
		}
	}
}
