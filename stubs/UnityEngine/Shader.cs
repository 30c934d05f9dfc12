// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> myShaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> myPropertyIds = new Dictionary<string, int>();

		private Shader(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Any name yields a shader here, while Unity returns null for an unknown one.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!myShaders.TryGetValue(name, out Shader shader))
			{
				shader = new Shader(name);
				myShaders[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			if (!myPropertyIds.TryGetValue(name, out int id))
			{
				id = myPropertyIds.Count + 1;
				myPropertyIds[name] = id;
			}
			return id;
		}
	}
}
