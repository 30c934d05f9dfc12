/*
 * Same pattern as the font styles, but the enum has no members: GetSkin throws for every name and
 * RegisterSkins adds nothing.
 */
using UnityEngine;

namespace App.Math
{
	public static class HoverableSpriteObjectSkins
	{
		public const string HoverableSpriteObjectSkinEnumName = "HoverableSpriteObjectSkinEnum";

		public enum HoverableSpriteObjectSkin
		{
		}

		public static HoverableSpriteObjectSkin GetSkin(
		  string name)
		{
			throw new EditorFactories.ModuleConfigException("wrong enum value: " + name);
		}

		public static void RegisterSkins()
		{
		}
	}
}
