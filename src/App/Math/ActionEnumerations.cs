/*
 * Adds the fifteen action names, in the order written here, to the global list registered under
 * ActionEnumName; the Register method has to run before other code looks the list up by that name.
 */
using AppGlobals;

namespace App.Math
{
	public static class ActionEnumerations
	{
		/// <summary>
		/// The list name that every entry below is filed under.
		/// </summary>
		public const string ActionEnumName = "ActionEnum";

		public static void Register()
		{
			Globals.AddListEntry(ActionEnumName, "CLOSE_WINDOW");
			Globals.AddListEntry(ActionEnumName, "REPLAY_LEVEL");
			Globals.AddListEntry(ActionEnumName, "PLAY_NEXT_LEVEL");
			Globals.AddListEntry(ActionEnumName, "REPLAY_LEVEL_WITH_CONFIRMATION");
			Globals.AddListEntry(ActionEnumName, "PAUSE_GAME");
			Globals.AddListEntry(ActionEnumName, "GOTO_MAP_WITH_CONFIRMATION");
			Globals.AddListEntry(ActionEnumName, "GOTO_MAP_FROM_LOBBY");
			Globals.AddListEntry(ActionEnumName, "GOTO_MAP");
			Globals.AddListEntry(ActionEnumName, "GOTO_DEBUG_MAP");
			Globals.AddListEntry(ActionEnumName, "GOTO_MENU");
			Globals.AddListEntry(ActionEnumName, "GOTO_OLYMPUS");
			Globals.AddListEntry(ActionEnumName, "GOTO_OPTIONS");
			Globals.AddListEntry(ActionEnumName, "GOTO_ACHIEVES");
			Globals.AddListEntry(ActionEnumName, "GOTO_AUTHORS");
			Globals.AddListEntry(ActionEnumName, "CHANGE_PLAYER");
		}
	}
}
