/*
 * Converts text alignment names from module config into TextAlignment2 values, and registers the
 * same names under TextAlignmentEnumName as a global list.
 */
using ni.core;
using ni.game.logic;
using ni.utils;
using ni.utils.str;
using AppGlobals;
using EditorFactories;

namespace App.Math
{
	public static class TextAlignments
	{
		public const string TextAlignmentEnumName = "TextAlignmentEnum";


		public enum TextAlignment2:int
		{
			Left, 
			Justified, 
			Bottom, 
			Top, 
			TopLeft, 
			Right, 
			Center, 
			MiddleJustified, 
			MiddleLeft, 
		}

		/// <summary>
		/// Names must match exactly, including case. Anything else, null included, reaches the
		/// default branch and throws ModuleConfigException with the bad value in its message.
		/// </summary>
		public static TextAlignment2 ParseAlignment( string n ){
			switch( n ){
			case "Left":
				return TextAlignment2.Left;
			case "Justified":
				return TextAlignment2.Justified;
			case "Bottom":
				return TextAlignment2.Bottom;
			case "Top":
				return TextAlignment2.Top;
			case "TopLeft":
				return TextAlignment2.TopLeft;
			case "Right":
				return TextAlignment2.Right;
			case "Center":
				return TextAlignment2.Center;
			case "MiddleJustified":
				return TextAlignment2.MiddleJustified;
			case "MiddleLeft":
				return TextAlignment2.MiddleLeft;
			default:
				throw new ModuleConfigException("wrong enum value: " + n );
			}
		}

		/// <summary>
		/// The nine names are added in the enum's declaration order. Each is a case in
		/// ParseAlignment, so any registered entry parses back without error.
		/// </summary>
		public static void RegisterAlignments()
		{
			Globals.AddListEntry(TextAlignmentEnumName,"Left" );
			Globals.AddListEntry(TextAlignmentEnumName,"Justified" );
			Globals.AddListEntry(TextAlignmentEnumName,"Bottom" );
			Globals.AddListEntry(TextAlignmentEnumName,"Top" );
			Globals.AddListEntry(TextAlignmentEnumName,"TopLeft" );
			Globals.AddListEntry(TextAlignmentEnumName,"Right" );
			Globals.AddListEntry(TextAlignmentEnumName,"Center" );
			Globals.AddListEntry(TextAlignmentEnumName,"MiddleJustified" );
			Globals.AddListEntry(TextAlignmentEnumName,"MiddleLeft" );
		}
	}

}
