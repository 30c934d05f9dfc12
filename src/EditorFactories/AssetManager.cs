/*
 * Loads Unity Resources assets and caches them as CachedAsset wrappers in two AssetCache
 * instances: the current locale's cache, taken from the platform, and a shared cache keyed
 * "Common". A lookup checks the locale cache, then the common cache, then loads from
 * "<locale>/<key>", falling back to "Common/<key>". The result is stored in the cache that matches
 * the folder it came from. A missed key shaped like "folder/name_3" is retried once, after the
 * whole "folder/name" group has been loaded and its items stored as "folder/name_0",
 * "folder/name_1" and so on. Sprites and text assets can also be written to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ni.utils.str ;
using ni.game.based;

namespace EditorFactories {
	public class AssetManager {
		public AssetManager() {
		}

		/// <summary>
		/// Overwrites any wrapper already stored under the key. Only the key map is written; the
		/// cache's loadedAssets list is left as it is.
		/// </summary>
		private void StoreAsset<T>(AssetCache cache, Str key, CachedAsset<T> cached) where T : UnityEngine.Object {
			cache.assetsByKey[key] = cached;
		}

		/// <summary>
		/// The caches are emptied before Resources.UnloadUnusedAssets so that their dictionaries no
		/// longer hold references to those assets.
		/// </summary>
		public void UnloadUnusedAssets() {
			global::AppGlobals.Globals.Platform.CurrentLocale().UnloadAll();
			this.commonCache.UnloadAll();
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		/// <summary>
		/// The lookup goes through TryGetAsset, so an uncached key is loaded before it is unloaded.
		/// If the key holds a wrapper for a non-Sprite type, the cast in FindAsset throws
		/// InvalidCastException.
		/// </summary>
		public void UnloadAsset(Str key) {
			CachedAsset<UnityEngine.Sprite> cached = this.TryGetAsset<UnityEngine.Sprite>(key);
			if (cached != null) {
				Resources.UnloadAsset(cached.Asset());
			}
			global::AppGlobals.Globals.Platform.CurrentLocale().assetsByKey.Remove(key);
			this.commonCache.assetsByKey.Remove(key);
		}

		public void ListSplashAssets() {
			foreach (Str key in global::AppGlobals.Globals.Platform.CurrentLocale().assetsByKey.Keys) {
				if (key.String.Contains("splash")) {
				}
			}
			foreach (Str key2 in this.commonCache.assetsByKey.Keys) {
				if (key2.String.Contains("splash")) {
				}
			}
		}

		/// <summary>
		/// A missing key leaves obj null, and casting null succeeds, so the result is null. A
		/// wrapper stored under a different T throws InvalidCastException.
		/// </summary>
		private CachedAsset<T> FindAsset<T>(AssetCache cache, Str key) where T : UnityEngine.Object {
			object obj;
			cache.assetsByKey.TryGetValue(key, out obj);
			CachedAsset<T> result;
			try {
				result = (CachedAsset<T>)((object)obj);
			} catch (InvalidCastException ex) {
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// For example, cache "en" and key "ui/splash" load everything under "en/ui/splash" and
		/// store the items as "ui/splash_0", "ui/splash_1" and so on. If nothing is found, the
		/// method returns an empty array and stores nothing.
		/// </summary>
		public CachedAsset<T>[] LoadAllAssets<T>(AssetCache cache, Str key) where T : UnityEngine.Object{
			string path = cache.GetCacheKey().String + "/" + key.String;
			T[] assets = Resources.LoadAll<T>(path);
			CachedAsset<T>[] result = new CachedAsset<T>[assets.Length];
			for (int i = 0; i < assets.Length; i++) {
				T asset = assets[i];
				Str itemKey = Str.create(key.String + "_" + i);
				CachedAsset<T> cached = new CachedAsset<T>(asset, itemKey);
				this.StoreAsset<T>(cache, itemKey, cached);
				result[i] = cached;
			}
			return result;
		}

		/// <summary>
		/// The common folder is tried only when the locale folder yields nothing. The two results
		/// are never merged.
		/// </summary>
		public CachedAsset<T>[] LoadAssets<T>(Str key) where T : UnityEngine.Object {
			AssetCache localeCache = global::AppGlobals.Globals.Platform.CurrentLocale();
			CachedAsset<T>[] result = this.LoadAllAssets<T>(localeCache, key);
			if (result.Length == 0) {
				return this.LoadAllAssets<T>(this.commonCache, key);
			}
			return result;
		}

		public CachedAsset<T> GetStoredAsset<T>(AssetCache cache, Str key) where T : UnityEngine.Object {
			return this.FindAsset<T>(cache, key);
		}

		/// <summary>
		/// Both logging helpers are gated by loggingEnabled and write to the "res" channel in
		/// different colours.
		/// </summary>
		private static void LogInfo(string message) {
			if (!loggingEnabled) {
				return;
			}
			Logger.LogToChannel("green", logChannel, message, new object[0]);
		}

		private static void LogWarning(string message) {
			if (!loggingEnabled) {
				return;
			}
			Logger.LogToChannel("yellow", logChannel, message, new object[0]);
		}

		/// <summary>
		/// Checks the common cache only and never the locale. If the asset is missing from both the
		/// cache and "Common/", the method throws instead of returning null.
		/// </summary>
		public CachedAsset<T> GetOrLoadCommon<T>(Str key) where T : UnityEngine.Object {
			CachedAsset<T> cached = this.FindAsset<T>(this.commonCache, key);
			if (cached == null) {
				string path = "Common/" + key.String;
				T asset = Resources.Load<T>(path);
				if (asset == null) {
					throw new ModuleException("Cannot load common resource: " + key);
				}
				cached = new CachedAsset<T>(asset, key);
				this.StoreAsset<T>(this.commonCache, key, cached);
			}
			return cached;
		}

		/// <summary>
		/// Returns null when the asset cannot be found, even after the group retry, but throws when
		/// no locale is set.
		/// </summary>
		public CachedAsset<T> TryGetAsset<T>(Str key) where T : UnityEngine.Object{
			return this.LoadAsset<T>(key, 0);
		}

		/// <summary>
		/// The attempt argument limits recursion. Calls start at 0, and the group retry calls back
		/// with 1, which returns null on a second miss instead of retrying again.
		/// </summary>
		private CachedAsset<T> LoadAsset<T>(Str key, int attempt) where T : UnityEngine.Object {
			AssetCache localeCache = global::AppGlobals.Globals.Platform.CurrentLocale();
			if (localeCache == null || localeCache.GetCacheKey().String.Length == 0) {
				throw new ModuleStateException("locale == null || locale.Length == 0 ===> " + key);
			}
			CachedAsset<T> cached = this.GetStoredAsset<T>(localeCache, key);
			if (cached == null) {
				cached = this.GetStoredAsset<T>(this.commonCache, key);
			}
			if (cached == null) {
				// targetCache follows the folder the asset was actually found in, so locale assets
				// go to the locale cache and fallbacks go to the common cache.
				AssetCache targetCache = localeCache;
				string path = localeCache.GetCacheKey().String + "/" + key;
				T asset = Resources.Load<T>(path);
				if (asset == null) {
					path = "Common/" + key;
					targetCache = this.commonCache;
					asset = Resources.Load<T>(path);
				}
				if (asset != null) {
					cached = new CachedAsset<T>(asset, key);
					this.StoreAsset<T>(targetCache, key, cached);
				}
			}
			if (cached == null) {
				if (attempt == 1) {
					return null;
				}
				// For example, "icons/coin_2" has its slash at 5 and its underscore at 10, giving
				// folder "icons", baseName "coin" and groupKey "icons/coin". LoadAssets then
				// stores "icons/coin_0", "icons/coin_1" and so on, so the retry finds
				// "icons/coin_2" if the group has at least three items. Keys with no slash, or
				// with no underscore after the last slash, are not retried.
				int slashIndex = key.String.LastIndexOf("/");
				int underscoreIndex = key.String.LastIndexOf("_");
				if (slashIndex != -1 && underscoreIndex != -1 && underscoreIndex > slashIndex) {
					string folder = key.String.Substring(0, slashIndex);
					slashIndex++;
					string baseName = key.String.Substring(slashIndex, underscoreIndex - slashIndex);
					Str groupKey = Str.create(folder + "/" + baseName);
					if (this.LoadAssets<T>(groupKey).Length > 0) {
						try {
							cached = this.LoadAsset<T>(key, 1);
						}
						catch (StackOverflowException ex) {
							global::AppGlobals.Globals.Errors.registerException(ex, string.Empty);
							throw ex;
						}
					}
				}
			}
			return cached;
		}

		public void SaveAsPng(Str key, string filePath) {
			Texture2D texture2D = this.CreateReadableTexture(key);
			byte[] contents = texture2D.EncodeToPNG();
			File.WriteAllBytes(filePath, contents);
			BaseObject.destroy(texture2D, 0f);
		}

		public void SaveAsJpg(Str key, string filePath) {
			Texture2D texture2D = this.CreateReadableTexture(key);
			byte[] contents = texture2D.EncodeToJPG(100);
			File.WriteAllBytes(filePath, contents);
			BaseObject.destroy(texture2D, 0f);
		}

		/// <summary>
		/// Copies the sprite's whole texture, not only the sprite's rect, into a new ARGB32 texture
		/// without mipmaps, which can then be encoded. GetPixels needs a readable source texture. A
		/// null result from TryGetAsset throws NullReferenceException here.
		/// </summary>
		private Texture2D CreateReadableTexture(Str key) {
			Sprite sprite = this.TryGetAsset<Sprite>(key).Asset();
			Texture2D texture = sprite.texture;
			Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
			texture2D.SetPixels(0, 0, texture.width, texture.height, texture.GetPixels());
			texture2D.Apply();
			return texture2D;
		}

		/// <summary>
		/// Deletes any existing file first, then writes the asset's raw bytes.
		/// </summary>
		public void SaveTextAsset(Str key, string filePath) {
			TextAsset textAsset = this.TryGetAsset<TextAsset>(key).Asset();
			byte[] bytes = textAsset.bytes;
			if (File.Exists(filePath)) {
				File.Delete(filePath);
			}
			FileStream fileStream = File.Create(filePath);
			BinaryWriter binaryWriter = new BinaryWriter(fileStream);
			binaryWriter.Write(bytes);
			fileStream.Close();
		}

		/// <summary>
		/// The cache key "Common" is also the Resources folder prefix used by the fallback loads.
		/// </summary>
		private AssetCache commonCache = new AssetCache(CommonCacheKey);

		private static string logChannel = "res";

		private static bool loggingEnabled = true;

		private static readonly Str CommonCacheKey = Str.create("Common");
	}
}
