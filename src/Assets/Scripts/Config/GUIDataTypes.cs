using mm2o.mm2;
using mm2o.mm2.pathfinding1;
using ni.core;
using ni.dataInfo;
using ni.game.logic;
using ni.unity.animations;
using ni.unity.behaviours;
using ni.unity.behaviours.pathfollowing;
using ni.unity.crt;
using ni.unity.crt.gui.widget;
using ni.unity.crt.widget;
using ni.unity.crt.widget.behaviours;
using ni.unity.ecs;
using ni.unity.pathfinding;
using ni.unity.pathfinding.astar;
using ni.utils;
using ni.utils.str;
using ni.utils.system;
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
