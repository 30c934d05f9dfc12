/*
 * Keeps three parallel forms of the same set of 70 text styles: the FontStyle2 enum, a
 * string-to-enum lookup, and a list of names registered with the global list store.
 * RegisterFontStyles publishes every name under the "FontStyleEnum" key. GetFontStyle turns any of
 * those exact strings back into its enum member and throws for anything else. No state is kept
 * here. What the parts share is the list key and the exact spelling of each name, which must agree
 * across the enum comments, the lookup branches and the registration calls.
 */
using UnityEngine;

namespace App.Math
{
	/// <summary>
	/// The class has no fields, only one constant, so its methods can be called in any order.
	/// GetFontStyle uses only string literals and does not depend on RegisterFontStyles having run
	/// first.
	/// </summary>
	public static class FontStyles
	{
		/// <summary>
		/// Holds the same text that RegisterFontStyles passes as a literal on every call. That
		/// method does not read this constant, so changing the key means editing both this value
		/// and each of the 70 calls, or the two would name different keys.
		/// </summary>
		public const string FontStyleEnumName = "FontStyleEnum";

		/// <summary>
		/// Members take implicit values 0 to 69 in declaration order, so SystemFont is 0 and
		/// BipsNormalLightBlue26OutlineBlue is 69. Inserting or removing a member anywhere but the
		/// end shifts the value of every later member, and any stored integer form of a style would
		/// then mean a different one. Each new member also needs a branch in GetFontStyle and a
		/// call in RegisterFontStyles.
		/// </summary>
		public enum FontStyle2
		{
			/// <summary>
			/// The enum name and its string differ: only the exact string "System" maps here, while
			/// "SystemFont" is rejected by GetFontStyle.
			/// </summary>
			SystemFont, // System
			ButtonFont, // ButtonFont
			ComicsText, // ComicsText
			LevelGuiPopup0, // LevelGuiPopup0
			LevelGuiPopup1, // LevelGuiPopup1
			/// <summary>
			/// Value 5. It sits among the plain names rather than beside the other names containing
			/// 28 further down, and its string keeps the underscore that the member name drops.
			/// </summary>
			BrushtypeSemiboldNormalWhite28OutlineBlackNum, // BrushtypeSemiboldNormalWhite28_OutlineBlackNum
			GuiResources, // GuiResources
			Briefing, // Briefing
			PlayerName, // PlayerName
			Coints, // Coints
			/// <summary>
			/// Value 10. Its string is lower case with an underscore, so
			/// GetFontStyle("options_btn") returns this member. "OptionsBtn" or "Options_Btn"
			/// throws instead, because the comparison is exact and case-sensitive.
			/// </summary>
			OptionsBtn, // options_btn
			ConfirmationWindowText, // ConfirmationWindowText
			MyriadProRegularNormalBlack18, // MyriadProRegularNormalBlack18
			BrushtypeSemiboldNormalGray21OutlineBlack, // BrushtypeSemiboldNormalGray21_OutlineBlack
			BrushtypeSemiboldNormalWhite22OutlineDarkBlue, // BrushtypeSemiboldNormalWhite22_OutlineDarkBlue
			BrushtypeSemiboldBoldYellow22OutlineDarkRed, // BrushtypeSemiboldBoldYellow22_OutlineDarkRed
			BrushtypeSemiboldNormalDarkBlue25, // BrushtypeSemiboldNormalDarkBlue25
			BrushtypeSemiboldNormalYellow25OutlineBrown, // BrushtypeSemiboldNormalYellow25_OutlineBrown
			BrushtypeSemiboldNormalBlue25, // BrushtypeSemiboldNormalBlue25
			BrushtypeSemiboldNormalYellow26OutlineBlack, // BrushtypeSemiboldNormalYellow26_OutlineBlack
			BrushtypeSemiboldBoldBrown27, // BrushtypeSemiboldBoldBrown27
			BrushtypeSemiboldBoldDarkBlue27, // BrushtypeSemiboldBoldDarkBlue27
			BrushtypeSemiboldNormalWhite28Brown, // BrushtypeSemiboldNormalWhite28_Brown
			BrushtypeSemiboldNormalWhite28OutlineBlack, // BrushtypeSemiboldNormalWhite28_OutlineBlack
			BrushtypeSemiboldNormalYellow30OutlineBrown, // BrushtypeSemiboldNormalYellow30_OutlineBrown
			BrushtypeSemiboldBoldYellow31OutlineDarkRed, // BrushtypeSemiboldBoldYellow31_OutlineDarkRed
			BrushtypeSemiboldBoldYellow31OutlineDarkBlue, // BrushtypeSemiboldBoldYellow31_OutlineDarkBlue
			BrushtypeSemiboldNormalBrown31OutlineLightBrown, // BrushtypeSemiboldNormalBrown31_OutlineLightBrown
			BrushtypeSemiboldNormalDarkRed32, // BrushtypeSemiboldNormalDarkRed32
			BrushtypeSemiboldNormalWhite32OutlineDarkPurple, // BrushtypeSemiboldNormalWhite32_OutlineDarkPurple
			BrushtypeSemiboldNormalYellow32OutlinePurple, // BrushtypeSemiboldNormalYellow32_OutlinePurple
			BrushtypeSemiboldBlue32, // BrushtypeSemiboldBlue32
			BrushtypeSemiboldWhite32OutlineLightGreen, // BrushtypeSemiboldWhite32_OutlineLightGreen
			/// <summary>
			/// This member is listed between members whose names contain 32, so declaration order
			/// is not sorted by the number. Keep new members at the end rather than inserting them
			/// by number, or the values of later members shift.
			/// </summary>
			BrushtypeSemiboldWhite34OutlineDarkRed, // BrushtypeSemiboldWhite34_OutlineDarkRed
			BrushtypeSemiboldWhite32OutlineGreen, // BrushtypeSemiboldWhite32_OutlineGreen
			BrushtypeSemiboldWhite32OutlineTurquoise, // BrushtypeSemiboldWhite32_OutlineTurquoise
			BrushtypeSemiboldWhite32OutlineViolet, // BrushtypeSemiboldWhite32_OutlineViolet
			BrushtypeSemiboldWhite32OutlineBlue, // BrushtypeSemiboldWhite32_OutlineBlue
			BrushtypeSemiboldNormalBrown32, // BrushtypeSemiboldNormalBrown32
			BrushtypeSemiboldNormalBrown32WithLineSpacing, // BrushtypeSemiboldNormalBrown32_WithLineSpacing
			BrushtypeSemiboldNormalRed32OutlineDarkRed, // BrushtypeSemiboldNormalRed32_OutlineDarkRed
			BrushtypeSemiboldBoldWhite32OutlineDarkRed, // BrushtypeSemiboldBoldWhite32_OutlineDarkRed
			BrushtypeSemiboldNormalGreen32OutlineDarkBrown, // BrushtypeSemiboldNormalGreen32_OutlineDarkBrown
			BrushtypeSemiboldNormalRed32OutlineRed, // BrushtypeSemiboldNormalRed32_OutlineRed
			BrushtypeSemiboldNormalGreen34OutlineDarkPurple, // BrushtypeSemiboldNormalGreen34_OutlineDarkPurple
			BrushtypeSemiboldBoldYellow35OutlineDarkRed, // BrushtypeSemiboldBoldYellow35_OutlineDarkRed
			BrushtypeSemiboldNormalWhite36OutlineBlue, // BrushtypeSemiboldNormalWhite36_OutlineBlue
			/// <summary>
			/// Its string differs from the next member's string only by the missing "Normal"
			/// segment. Both strings are registered and each maps to its own member, so they are
			/// two separate choices.
			/// </summary>
			BrushtypeSemiboldWhite36OutlinePurple, // BrushtypeSemiboldWhite36_OutlinePurple
			/// <summary>
			/// The Alt suffix appears only in the member name, not in the string GetFontStyle
			/// matches to it. A string spelled with Alt therefore throws.
			/// </summary>
			BrushtypeSemiboldNormalWhite36OutlinePurpleAlt, // BrushtypeSemiboldNormalWhite36_OutlinePurple
			BrushtypeSemiboldWhite37OutlineBrown, // BrushtypeSemiboldWhite37_OutlineBrown
			BrushtypeSemiboldNormalBrown38, // BrushtypeSemiboldNormalBrown38
			BrushtypeSemiboldNormalWhite38OutlineDarkRed, // BrushtypeSemiboldNormalWhite38_OutlineDarkRed
			BrushtypeSemiboldNormalWhite38OutlineDarkPurple, // BrushtypeSemiboldNormalWhite38_OutlineDarkPurple
			BrushtypeSemiboldNormalBlue38OutlineDarkBlue, // BrushtypeSemiboldNormalBlue38_OutlineDarkBlue
			BrushtypeSemiboldNormalYellow38OutlineDarkBlue, // BrushtypeSemiboldNormalYellow38_OutlineDarkBlue
			BrushtypeSemiboldNormalWhite42OutlineDarkBlue, // BrushtypeSemiboldNormalWhite42_OutlineDarkBlue
			BrushtypeSemiboldNormalWhite42OutlinePurple, // BrushtypeSemiboldNormalWhite42_OutlinePurple
			BrushtypeSemiboldNormalWhite44OutlineDarkGreen, // BrushtypeSemiboldNormalWhite44_OutlineDarkGreen
			BrushtypeSemiboldNormalWhite44OutlineGreen, // BrushtypeSemiboldNormalWhite44_OutlineGreen
			BrushtypeSemiboldNormalWhite48, // BrushtypeSemiboldNormalWhite48
			BrushtypeSemiboldNormalWhite48OutlineBlue, // BrushtypeSemiboldNormalWhite48_OutlineBlue
			BrushtypeSemiboldNormalWhite50OutlineDarkBlue, // BrushtypeSemiboldNormalWhite50_OutlineDarkBlue
			BrushtypeSemiboldNormalWhite50OutlineDarkGreen, // BrushtypeSemiboldNormalWhite50_OutlineDarkGreen
			BrushtypeSemiboldNormalWhite50OutlinePurple, // BrushtypeSemiboldNormalWhite50_OutlinePurple
			BrushtypeSemiboldNormalWhite62OutlineGreen, // BrushtypeSemiboldNormalWhite62_OutlineGreen
			BrushtypeSemiboldNormalWhite62OutlineLightBrown, // BrushtypeSemiboldNormalWhite62_OutlineLightBrown
			SegoeuibNormalWhite14, // SegoeuibNormalWhite14
			BipsNormalRed26OutlineDarkRed, // BipsNormalRed26_OutlineDarkRed
			BipsNormalYellow26OutlineBrown, // BipsNormalYellow26_OutlineBrown
			/// <summary>
			/// Last member, value 69; appending new styles after it leaves all existing values
			/// unchanged.
			/// </summary>
			BipsNormalLightBlue26OutlineBlue, // BipsNormalLightBlue26_OutlineBlue
		}

		/// <summary>
		/// Compares name against each known string in turn with C# string equality, which is
		/// ordinal and case-sensitive, and returns the member of the first match. No two strings
		/// are equal, so branch order affects only speed: a name near the end such as
		/// "BipsNormalLightBlue26_OutlineBlue" takes 70 comparisons. No trimming or normalising is
		/// done, so a trailing space makes an otherwise valid name fail.
		/// </summary>
		public static FontStyle2 GetFontStyle(
		  string name)
		{
			// Example: "System" matches on the first comparison and returns value 0. A null name
			// matches none of the branches, since string == with one null side is false, and falls
			// through to the throw.
			if (name == "System") { return FontStyle2.SystemFont; }
			if (name == "ButtonFont") { return FontStyle2.ButtonFont; }
			if (name == "ComicsText") { return FontStyle2.ComicsText; }
			if (name == "LevelGuiPopup0") { return FontStyle2.LevelGuiPopup0; }
			if (name == "LevelGuiPopup1") { return FontStyle2.LevelGuiPopup1; }
			// Example: "BrushtypeSemiboldNormalWhite28_OutlineBlackNum" is tested sixth and
			// returns value 5. The same text without the underscore would fail all 70 tests and
			// throw.
			if (name == "BrushtypeSemiboldNormalWhite28_OutlineBlackNum") { return FontStyle2.BrushtypeSemiboldNormalWhite28OutlineBlackNum; }
			if (name == "GuiResources") { return FontStyle2.GuiResources; }
			if (name == "Briefing") { return FontStyle2.Briefing; }
			if (name == "PlayerName") { return FontStyle2.PlayerName; }
			if (name == "Coints") { return FontStyle2.Coints; }
			if (name == "options_btn") { return FontStyle2.OptionsBtn; }
			if (name == "ConfirmationWindowText") { return FontStyle2.ConfirmationWindowText; }
			if (name == "MyriadProRegularNormalBlack18") { return FontStyle2.MyriadProRegularNormalBlack18; }
			if (name == "BrushtypeSemiboldNormalGray21_OutlineBlack") { return FontStyle2.BrushtypeSemiboldNormalGray21OutlineBlack; }
			if (name == "BrushtypeSemiboldNormalWhite22_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldNormalWhite22OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldBoldYellow22_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldBoldYellow22OutlineDarkRed; }
			if (name == "BrushtypeSemiboldNormalDarkBlue25") { return FontStyle2.BrushtypeSemiboldNormalDarkBlue25; }
			if (name == "BrushtypeSemiboldNormalYellow25_OutlineBrown") { return FontStyle2.BrushtypeSemiboldNormalYellow25OutlineBrown; }
			if (name == "BrushtypeSemiboldNormalBlue25") { return FontStyle2.BrushtypeSemiboldNormalBlue25; }
			if (name == "BrushtypeSemiboldNormalYellow26_OutlineBlack") { return FontStyle2.BrushtypeSemiboldNormalYellow26OutlineBlack; }
			if (name == "BrushtypeSemiboldBoldBrown27") { return FontStyle2.BrushtypeSemiboldBoldBrown27; }
			if (name == "BrushtypeSemiboldBoldDarkBlue27") { return FontStyle2.BrushtypeSemiboldBoldDarkBlue27; }
			if (name == "BrushtypeSemiboldNormalWhite28_Brown") { return FontStyle2.BrushtypeSemiboldNormalWhite28Brown; }
			if (name == "BrushtypeSemiboldNormalWhite28_OutlineBlack") { return FontStyle2.BrushtypeSemiboldNormalWhite28OutlineBlack; }
			if (name == "BrushtypeSemiboldNormalYellow30_OutlineBrown") { return FontStyle2.BrushtypeSemiboldNormalYellow30OutlineBrown; }
			if (name == "BrushtypeSemiboldBoldYellow31_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldBoldYellow31OutlineDarkRed; }
			if (name == "BrushtypeSemiboldBoldYellow31_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldBoldYellow31OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldNormalBrown31_OutlineLightBrown") { return FontStyle2.BrushtypeSemiboldNormalBrown31OutlineLightBrown; }
			if (name == "BrushtypeSemiboldNormalDarkRed32") { return FontStyle2.BrushtypeSemiboldNormalDarkRed32; }
			if (name == "BrushtypeSemiboldNormalWhite32_OutlineDarkPurple") { return FontStyle2.BrushtypeSemiboldNormalWhite32OutlineDarkPurple; }
			if (name == "BrushtypeSemiboldNormalYellow32_OutlinePurple") { return FontStyle2.BrushtypeSemiboldNormalYellow32OutlinePurple; }
			if (name == "BrushtypeSemiboldBlue32") { return FontStyle2.BrushtypeSemiboldBlue32; }
			if (name == "BrushtypeSemiboldWhite32_OutlineLightGreen") { return FontStyle2.BrushtypeSemiboldWhite32OutlineLightGreen; }
			if (name == "BrushtypeSemiboldWhite34_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldWhite34OutlineDarkRed; }
			if (name == "BrushtypeSemiboldWhite32_OutlineGreen") { return FontStyle2.BrushtypeSemiboldWhite32OutlineGreen; }
			if (name == "BrushtypeSemiboldWhite32_OutlineTurquoise") { return FontStyle2.BrushtypeSemiboldWhite32OutlineTurquoise; }
			if (name == "BrushtypeSemiboldWhite32_OutlineViolet") { return FontStyle2.BrushtypeSemiboldWhite32OutlineViolet; }
			if (name == "BrushtypeSemiboldWhite32_OutlineBlue") { return FontStyle2.BrushtypeSemiboldWhite32OutlineBlue; }
			if (name == "BrushtypeSemiboldNormalBrown32") { return FontStyle2.BrushtypeSemiboldNormalBrown32; }
			if (name == "BrushtypeSemiboldNormalBrown32_WithLineSpacing") { return FontStyle2.BrushtypeSemiboldNormalBrown32WithLineSpacing; }
			if (name == "BrushtypeSemiboldNormalRed32_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldNormalRed32OutlineDarkRed; }
			if (name == "BrushtypeSemiboldBoldWhite32_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldBoldWhite32OutlineDarkRed; }
			if (name == "BrushtypeSemiboldNormalGreen32_OutlineDarkBrown") { return FontStyle2.BrushtypeSemiboldNormalGreen32OutlineDarkBrown; }
			if (name == "BrushtypeSemiboldNormalRed32_OutlineRed") { return FontStyle2.BrushtypeSemiboldNormalRed32OutlineRed; }
			if (name == "BrushtypeSemiboldNormalGreen34_OutlineDarkPurple") { return FontStyle2.BrushtypeSemiboldNormalGreen34OutlineDarkPurple; }
			if (name == "BrushtypeSemiboldBoldYellow35_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldBoldYellow35OutlineDarkRed; }
			if (name == "BrushtypeSemiboldNormalWhite36_OutlineBlue") { return FontStyle2.BrushtypeSemiboldNormalWhite36OutlineBlue; }
			if (name == "BrushtypeSemiboldWhite36_OutlinePurple") { return FontStyle2.BrushtypeSemiboldWhite36OutlinePurple; }
			// This branch and the one above differ only by "Normal". Matching is on the whole
			// string, so neither name can be taken for the other.
			if (name == "BrushtypeSemiboldNormalWhite36_OutlinePurple") { return FontStyle2.BrushtypeSemiboldNormalWhite36OutlinePurpleAlt; }
			if (name == "BrushtypeSemiboldWhite37_OutlineBrown") { return FontStyle2.BrushtypeSemiboldWhite37OutlineBrown; }
			if (name == "BrushtypeSemiboldNormalBrown38") { return FontStyle2.BrushtypeSemiboldNormalBrown38; }
			if (name == "BrushtypeSemiboldNormalWhite38_OutlineDarkRed") { return FontStyle2.BrushtypeSemiboldNormalWhite38OutlineDarkRed; }
			if (name == "BrushtypeSemiboldNormalWhite38_OutlineDarkPurple") { return FontStyle2.BrushtypeSemiboldNormalWhite38OutlineDarkPurple; }
			if (name == "BrushtypeSemiboldNormalBlue38_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldNormalBlue38OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldNormalYellow38_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldNormalYellow38OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldNormalWhite42_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldNormalWhite42OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldNormalWhite42_OutlinePurple") { return FontStyle2.BrushtypeSemiboldNormalWhite42OutlinePurple; }
			if (name == "BrushtypeSemiboldNormalWhite44_OutlineDarkGreen") { return FontStyle2.BrushtypeSemiboldNormalWhite44OutlineDarkGreen; }
			if (name == "BrushtypeSemiboldNormalWhite44_OutlineGreen") { return FontStyle2.BrushtypeSemiboldNormalWhite44OutlineGreen; }
			if (name == "BrushtypeSemiboldNormalWhite48") { return FontStyle2.BrushtypeSemiboldNormalWhite48; }
			if (name == "BrushtypeSemiboldNormalWhite48_OutlineBlue") { return FontStyle2.BrushtypeSemiboldNormalWhite48OutlineBlue; }
			if (name == "BrushtypeSemiboldNormalWhite50_OutlineDarkBlue") { return FontStyle2.BrushtypeSemiboldNormalWhite50OutlineDarkBlue; }
			if (name == "BrushtypeSemiboldNormalWhite50_OutlineDarkGreen") { return FontStyle2.BrushtypeSemiboldNormalWhite50OutlineDarkGreen; }
			if (name == "BrushtypeSemiboldNormalWhite50_OutlinePurple") { return FontStyle2.BrushtypeSemiboldNormalWhite50OutlinePurple; }
			if (name == "BrushtypeSemiboldNormalWhite62_OutlineGreen") { return FontStyle2.BrushtypeSemiboldNormalWhite62OutlineGreen; }
			if (name == "BrushtypeSemiboldNormalWhite62_OutlineLightBrown") { return FontStyle2.BrushtypeSemiboldNormalWhite62OutlineLightBrown; }
			if (name == "SegoeuibNormalWhite14") { return FontStyle2.SegoeuibNormalWhite14; }
			if (name == "BipsNormalRed26_OutlineDarkRed") { return FontStyle2.BipsNormalRed26OutlineDarkRed; }
			if (name == "BipsNormalYellow26_OutlineBrown") { return FontStyle2.BipsNormalYellow26OutlineBrown; }
			if (name == "BipsNormalLightBlue26_OutlineBlue") { return FontStyle2.BipsNormalLightBlue26OutlineBlue; }
			// Reached only when no branch matched: unknown, misspelled, wrongly cased, empty or
			// null names. There is no fallback to a default member such as SystemFont. The message
			// appends the name, so a null or empty one shows as nothing after the colon and space.
			throw new EditorFactories.ModuleConfigException("wrong enum value: " + name);
		}

		/// <summary>
		/// Adds every style string, one call each, under the key "FontStyleEnum", in the same order
		/// the enum declares its members. Each string passed here has a matching branch in
		/// GetFontStyle. No flag guards against repeats, so calling this more than once passes
		/// every name again, and whether duplicates are merged is up to AddListEntry.
		/// </summary>
		public static void RegisterFontStyles()
		{
			// First of the calls. Keeping call order equal to declaration order makes the n-th
			// registered name the member with value n, here 0 for "System".
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "System");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "ButtonFont");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "ComicsText");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "LevelGuiPopup0");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "LevelGuiPopup1");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite28_OutlineBlackNum");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "GuiResources");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "Briefing");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "PlayerName");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "Coints");
			// Registers the lower-case underscored spelling, the only one GetFontStyle accepts for
			// OptionsBtn.
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "options_btn");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "ConfirmationWindowText");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "MyriadProRegularNormalBlack18");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalGray21_OutlineBlack");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite22_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldYellow22_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalDarkBlue25");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalYellow25_OutlineBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBlue25");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalYellow26_OutlineBlack");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldBrown27");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldDarkBlue27");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite28_Brown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite28_OutlineBlack");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalYellow30_OutlineBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldYellow31_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldYellow31_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBrown31_OutlineLightBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalDarkRed32");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite32_OutlineDarkPurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalYellow32_OutlinePurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBlue32");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite32_OutlineLightGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite34_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite32_OutlineGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite32_OutlineTurquoise");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite32_OutlineViolet");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite32_OutlineBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBrown32");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBrown32_WithLineSpacing");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalRed32_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldWhite32_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalGreen32_OutlineDarkBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalRed32_OutlineRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalGreen34_OutlineDarkPurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldBoldYellow35_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite36_OutlineBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite36_OutlinePurple");
			// Registers the Normal variant that maps to the Alt member; the call above it
			// registers the one without Normal.
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite36_OutlinePurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldWhite37_OutlineBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBrown38");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite38_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite38_OutlineDarkPurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalBlue38_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalYellow38_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite42_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite42_OutlinePurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite44_OutlineDarkGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite44_OutlineGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite48");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite48_OutlineBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite50_OutlineDarkBlue");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite50_OutlineDarkGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite50_OutlinePurple");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite62_OutlineGreen");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BrushtypeSemiboldNormalWhite62_OutlineLightBrown");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "SegoeuibNormalWhite14");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BipsNormalRed26_OutlineDarkRed");
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BipsNormalYellow26_OutlineBrown");
			// Last of the 70 calls. A style added to the enum needs a call here too, or it can be
			// looked up but will not appear in the registered list.
			AppGlobals.Globals.AddListEntry("FontStyleEnum", "BipsNormalLightBlue26_OutlineBlue");
		}
	}
}
