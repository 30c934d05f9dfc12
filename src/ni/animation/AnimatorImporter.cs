/*
 * Keeps the JSON index of animation atlases in step with the custom animation folder. When
 * JsonSerializer.create returns null, an empty index is used, and a missing atlases array is
 * added. The paths already listed are collected, and each custom file ending in the atlas suffix
 * is added under its folder-relative name without that suffix if it is new. The index file is
 * written back only when something was added.
 */
using System.Collections.Generic;
using System.IO;
using EditorFactories;
using ni.serialization;

namespace ni.animation
{
	public static class AnimatorImporter
	{
		private const string strResourcesCommon = "Assets/Resources/Common/";
		private const string strMeshAnimatorIndex = "Animation/meshAnimator.txt";
		private const string strCustomFolder = "Animation/custom/";
		private const string strAtlasSuffix = "MA.txt";

		// Lists every animation saved in the custom folder among the atlases of the mesh animator index, so the registry loads them.
		public static void importAnimation()
		{
			string indexPath = strResourcesCommon + strMeshAnimatorIndex;
			JsonSerializer index = JsonSerializer.create(indexPath, true);
			if (index == null)
			{
				index = new JsonSerializer();
			}

			JsonSerializer.Array atlases = index.getArray("atlases");
			if (atlases == null)
			{
				atlases = index.addArray("atlases");
			}

			HashSet<string> listed = new HashSet<string>();
			for (int i = 0; i < atlases.size(); ++i)
			{
				listed.Add(atlases.getItem(i).getString("path", string.Empty));
			}

			string customFolder = strResourcesCommon + strCustomFolder;
			if (!Directory.Exists(customFolder))
			{
				// Without the custom folder nothing is written, even if the index was just created
				// empty.
				return;
			}

			string[] files = Directory.GetFiles(customFolder, "*" + strAtlasSuffix);
			// Ordinal sorting appends new entries in the same order on every run and platform.
			System.Array.Sort(files, System.StringComparer.Ordinal);
			bool changed = false;
			foreach (string file in files)
			{
				string fileName = Path.GetFileName(file);
				// A file walkMA.txt is listed as Animation/custom/walk.
				string path = strCustomFolder + fileName.Substring(0, fileName.Length - strAtlasSuffix.Length);
				// A false result means the path was already listed, which also skips duplicates.
				if (listed.Add(path))
				{
					atlases.addItem().add("path", path);
					changed = true;
				}
			}

			if (changed)
			{
				new TextFileWriter(indexPath).write(index.serialize());
			}
		}
	}
}
