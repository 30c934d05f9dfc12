/*
 * Holds the assets loaded under one cache key. It keeps a key-to-wrapper map for lookups and a
 * list of Unity objects; UnloadAll releases every object in that list and then empties both
 * collections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.utils.str;
using ni.game.based;

namespace EditorFactories {
	public class AssetCache {
		public AssetCache(Str key) {
			this.cacheKey = key;
		}


		public Str GetCacheKey() {
			return this.cacheKey;
		}


		public void UnloadAll()
		{
			for (int i = 0; i < this.loadedAssets.Count; i++)
			{
				Resources.UnloadAsset(this.loadedAssets[i]);
			}
			this.loadedAssets.Clear();
			this.assetsByKey.Clear();
		}

		private Str cacheKey;

		public Dictionary<Str, object> assetsByKey = new Dictionary<Str, object>();

		public List<UnityEngine.Object> loadedAssets = new List<UnityEngine.Object>();
	}
}
