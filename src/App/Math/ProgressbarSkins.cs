/*
 * Maps progress bar skin names from module config to the ProgressbarSkin enum, and registers the
 * accepted names in a global list.
 */
using ni.core;
using ni.game.logic;
using ni.utils;
using ni.utils.str;
using AppGlobals;
using EditorFactories;

namespace App.Math
{
	public static class ProgressbarSkins
	{
		public const string ProgressbarSkinEnumName = "ProgressbarSkinEnum";


		public enum ProgressbarSkin:int
		{
			OlympusProgressbar, 
		}

		/// <summary>
		/// The match is exact and case-sensitive. Any other text throws ModuleConfigException.
		/// </summary>
		public static ProgressbarSkin ParseSkin( string n ){
			switch( n ){
			case "olympusprogressbar":
				return ProgressbarSkin.OlympusProgressbar;
			default:
				throw new ModuleConfigException("wrong enum value: " + n );
			}
		}

		public static void RegisterSkins()
		{
			Globals.AddListEntry(ProgressbarSkinEnumName,"olympusprogressbar" );
		}
	}

}
