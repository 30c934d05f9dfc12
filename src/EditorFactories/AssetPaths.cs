/*
 * Builds editor paths under the Unity project's data folder: its Resources folder and the
 * Common/Config folder inside that.
 */
using System.IO;
using UnityEngine;

namespace EditorFactories {
    public static class AssetPaths {
        public static string GetTexturesPath() {
            return Path.Combine(Application.dataPath, "Resources");
        }

        public static string GetConfigsDirectory() {
            return Path.Combine(GetTexturesPath(), "Common", "Config");
        }
    }
}
