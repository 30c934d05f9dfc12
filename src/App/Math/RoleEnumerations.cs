/*
 * Adds the two role type names to the global list registered under RoleTypeEnumName.
 */
using AppGlobals;

namespace App.Math
{
	public static class RoleEnumerations
	{
		public const string RoleTypeEnumName = "RoleTypeEnum";

		public static void Register()
		{
			Globals.AddListEntry(RoleTypeEnumName, "character");
			Globals.AddListEntry(RoleTypeEnumName, "people");
		}
	}
}
