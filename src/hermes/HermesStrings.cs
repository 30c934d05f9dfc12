/*
 * Holds shared string keys for gameplay mode types, faith-in-gods values, booster and altar items,
 * a window path and worker names, each built once by Str.create when the class first initializes.
 */
namespace hermes {
	using ni.utils.str;

	public static class HermesStrings {
	//gameplay mode types
		public static readonly Str str_newbie = Str.create("newbie");
		public static readonly Str str_expert = Str.create("expert");
		public static readonly Str str_relax = Str.create("relax");
		
		public static readonly Str str_gatherItem = Str.create("gatherItem");
		
		// faith in gods	
		
		public static readonly Str str_faithInGods = Str.create("faithingods");
		public static readonly Str str_deltaFaithInGods = Str.create("deltafaithingods");
		
		public static readonly Str str_removeBlockersBoosterItem = Str.create("removeBlockersBoosterItem");
		public static readonly Str str_boosterUpgradeProduction = Str.create("boosterUpgradeProduction");
		public static readonly Str str_altarposeidonwater = Str.create("altarposeidonwater");

		// Paths
		public static readonly Str str_LevelFaithInGodsPanelPath = Str.create("Data/Windows/LevelFaithInGodsPanel");

		public static readonly Str str_workerBaseName = Str.create("herobase");
		public static readonly Str str_workerName = Str.create("worker");
	}
}
