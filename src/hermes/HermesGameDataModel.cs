/*
 * Adds a data model that, after the base state is read back from JSON, registers a fixed set of
 * integer variables, some on the mode logic and some on the main logic. It also declares an event
 * type that carries no data.
 */
namespace hermes {
	using AppGlobals;
	using ni.core;
	using ni.serialization;
	using ni.utils;
	using ni.utils.calc;
	using System;
	using ni.game.logic;
	using ni.utils.str;

	public class HouseBuildReadyEvent:ni.events.AbstractEvent {
		public HouseBuildReadyEvent() {
			
		}
	}

	public class HermesGameDataModel:DataModel {
		public HermesGameDataModel() {
			
		}

		public void setValueListener(CalcVarBase calcVar,IComparable oldValue,IComparable newValue) {
			
		}

		public override void unSerialize(JsonSerializer serializer) {
			// The base state is restored first, so the variables below are added on top of
			// whatever the base loaded.
			base.unSerialize(serializer);
		
			// The level number goes to the mode logic, while the star, time and best-time entries
			// below go to the main logic.
			Globals.ModeLogic.addVariableInt(SystemStrings.str_lastLevelNum,Str.Empty,0,string.Empty);

			Globals.MainLogic.addVariableInt(SystemStrings.str_lastLevelStars,Str.Empty,0,string.Empty);

			Globals.MainLogic.addVariableInt(SystemStrings.str_lastLevelTime,Str.Empty,0,string.Empty);

			Globals.MainLogic.addVariableInt(SystemStrings.str_lastLevelBestTime,Str.Empty,0,string.Empty);
			Globals.ModeLogic.addVariableInt(Str.create("gameplayModeIndex"), Str.Empty,0,string.Empty);
			Globals.ModeLogic.addVariableInt(Str.create("extraModeFlag"), Str.Empty,0,string.Empty);
		}
	}
}
