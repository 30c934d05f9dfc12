// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		private static readonly List<SceneContent> ourLoaded = new List<SceneContent> { new SceneContent("Main") };
		private static readonly SceneContent ourDontDestroyOnLoad = new SceneContent("DontDestroyOnLoad");
		private static SceneContent ourActive = ourLoaded[0];

		public static int sceneCount
		{
			get { return ourLoaded.Count; }
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene(ourLoaded[index]);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(ourLoaded.Find(scene => scene.Name == name));
		}

		public static Scene CreateScene(string sceneName)
		{
			SceneContent scene = new SceneContent(sceneName);
			ourLoaded.Add(scene);
			return new Scene(scene);
		}

		public static void SetActiveScene(Scene scene)
		{
			if (ourLoaded.Contains(scene.Content))
			{
				ourActive = scene.Content;
			}
		}

		// No scene has data here: the loaded scene starts empty, and every scene loaded before is unloaded.
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// Unity finishes the load in the next frame, but here the switch and the destruction
			// of old roots happen at once.
			SceneContent[] previous = ourLoaded.ToArray();
			SceneContent loaded = new SceneContent(sceneName);
			ourLoaded.Add(loaded);
			ourActive = loaded;
			foreach (SceneContent scene in previous)
			{
				Unload(scene);
			}
		}

		// Like Unity, the last loaded scene is not unloaded.
		public static void UnloadSceneAsync(Scene scene)
		{
			// Unloads at once and returns nothing, where Unity's returns an AsyncOperation and
			// unloads over later frames.
			if (ourLoaded.Contains(scene.Content) && ourLoaded.Count > 1)
			{
				Unload(scene.Content);
			}
		}

		private static void Unload(SceneContent scene)
		{
			ourLoaded.Remove(scene);
			if (ourActive == scene)
			{
				ourActive = ourLoaded[0];
			}
			foreach (GameObject root in scene.Roots.ToArray())
			{
				Object.DestroyImmediate(root);
			}
		}

		internal static void AddRoot(GameObject gameObject)
		{
			SceneContent scene = gameObject.EngineScene ?? ourActive;
			gameObject.EngineScene = scene;
			scene.Roots.Add(gameObject);
		}

		internal static void RemoveRoot(GameObject gameObject)
		{
			if (gameObject.EngineScene != null)
			{
				gameObject.EngineScene.Roots.Remove(gameObject);
			}
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			RemoveRoot(root);
			root.EngineScene = ourDontDestroyOnLoad;
			ourDontDestroyOnLoad.Roots.Add(root);
		}

		internal static List<GameObject> AllRoots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (SceneContent scene in ourLoaded)
			{
				roots.AddRange(scene.Roots);
			}
			roots.AddRange(ourDontDestroyOnLoad.Roots);
			return roots;
		}
	}
}
