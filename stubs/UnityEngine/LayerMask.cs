// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] myLayerNames = CreateLayerNames();

		private static string[] CreateLayerNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		// Unity reads user layers from the project settings; here a new name takes the next free user layer (8..31).
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (myLayerNames)
			{
				int index = Array.IndexOf(myLayerNames, layerName);
				if (index >= 0)
				{
					return index;
				}
				for (int layer = 8; layer < myLayerNames.Length; layer++)
				{
					if (myLayerNames[layer] == null)
					{
						myLayerNames[layer] = layerName;
						return layer;
					}
				}
				return -1;
			}
		}
	}
}
