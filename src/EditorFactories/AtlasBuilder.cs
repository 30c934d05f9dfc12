/*
 * Packs PNG textures into one texture atlas and writes it out as a PNG image plus a JSON text file
 * of per-texture rectangles. Callers first collect paths, either directly with AddTexturePath or
 * by registering folders and calling ScanSourceFolders. PackAtlas then loads every collected path
 * as a Texture2D through Globals.Scene and packs them into a 1024 texture. It writes the JSON and
 * PNG into the output folder and passes the texture names to EnumGenerator.
 */
namespace EditorFactories
{
	using AppGlobals;
	using ni.serialization;
	using ni.utils;
	using System.Collections.Generic;
	using System.IO;
	using UnityEngine;

	public class AtlasBuilder
	{
		public AtlasBuilder()
		{
		}

		public void AddSourceFolder(string folder)
		{
			sourceFolders.Add(folder);
		}

		public void AddTexturePath(string path)
		{
			texturePaths.Add(path);
		}

		/// <summary>
		/// Appends every *.png under each registered folder, recursively, to texturePaths through
		/// FileSearch.AddFiles, so scanned files join any paths already added by hand.
		/// </summary>
		public void ScanSourceFolders()
		{
			for (int i = 0; i < sourceFolders.Count; i++)
			{
				FileSearch.AddFiles(texturePaths, sourceFolders[i], "*.png", SearchOption.AllDirectories);
			}
		}

		/// <summary>
		/// Every path must lie in a subfolder below Assets/Resources/Common/. The directory text
		/// after that 24-character prefix, plus the file name without extension, forms the asset
		/// key. A file directly inside Common has a 23-character directory, so Substring throws.
		/// </summary>
		public void PackAtlas(string outputFolder, string atlasName)
		{
			string[] textureNames = new string[texturePaths.Count];

			Texture2D[] textures = new Texture2D[texturePaths.Count];

			for (int i = 0; i < texturePaths.Count; i++)
			{
				string path = texturePaths[i];

				string folder = Path.GetDirectoryName(path);

				folder = folder.Substring("Assets/Resources/Common/".Length);

				string textureName = Path.GetFileNameWithoutExtension(path);

				textureNames[i] = textureName;

				textures[i] = Globals.Scene.TryGetAsset<Texture2D>(ni.utils.str.Str.create(folder + "/" + textureName)).Asset();
			}

			JsonSerializer serializer = new JsonSerializer();

			JsonSerializer.Array uvArray = serializer.addArray("uv", null);

			Texture2D atlas = new Texture2D(1024, 1024);

			// PackTextures returns one rect per input texture, in input order and in normalized UV
			// units, so rects[i] pairs with textureNames[i] in the JSON loop.
			Rect[] rects = atlas.PackTextures(textures, 0, 1024);

			atlas.name = atlasName;

			atlas.Apply();

			for (int i = 0; i < rects.Length; i++)
			{
				Rect rect = rects[i];

				JsonSerializer item = uvArray.addItem();

				item.add("n", textureNames[i]);

				item.add("x", rect.x);

				item.add("y", rect.y);

				item.add("w", rect.size.x);

				item.add("h", rect.size.y);
			}

			// Writes the rectangles as "<outputFolder>/<atlasName>.txt" with keys n, x, y, w and
			// h; the PNG beside it shares the same base name.
			TextFileWriter writer = new TextFileWriter(outputFolder + "/" + atlas.name + ".txt");

			writer.write(serializer.serializeWithoutIndent());

			ni.utils.generators.EnumGenerator.generateEnum("AtlasEnum", "SandboxAtlasEnum", textureNames, null);

			FileStream stream = new FileStream(outputFolder + "/" + atlas.name + ".png", FileMode.Create);

			BinaryWriter binaryWriter = new BinaryWriter(stream);

			binaryWriter.Write(atlas.EncodeToPNG());

			binaryWriter.Close();

			stream.Close();
		}

		List<string> sourceFolders = new List<string>();

		List<string> texturePaths = new List<string>();
	}
}
