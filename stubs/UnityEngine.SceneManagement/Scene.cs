// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Exposes no name, unlike Unity's Scene.
	/// </summary>
	public struct Scene
	{
		internal Scene(SceneContent content)
		{
			Content = content;
		}

		internal SceneContent Content { get; }
	}

	internal sealed class SceneContent
	{
		public SceneContent(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public List<GameObject> Roots { get; } = new List<GameObject>();
	}
}
