/*
 * Pairs a loaded Unity object with the key it was cached under; Release passes that key to the
 * scene's LoadAssets.
 */
using System;
using ni.utils.str;

namespace EditorFactories {
	public class CachedAsset<T> where T : UnityEngine.Object {
		public CachedAsset(T asset, Str key) {
			this.asset = asset;
			this.key = key;
		}


		public void Release() {
			global::AppGlobals.Globals.Scene.LoadAssets<T>(this.key);
		}


		public T Asset() {
			return this.asset;
		}


		public Str Key() {
			return this.key;
		}

		private T asset;

		private Str key;
	}
}
