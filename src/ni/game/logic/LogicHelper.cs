/*
 * Static helpers for level progress and extra mode. Completion is read from tracker variables
 * named mode + "_COMPLETED_LEVEL_" + n, with "EXTRA_" inserted before n for extra levels. The
 * extra-mode switch is an integer variable in Globals.ModeLogic, where 0 means off. Three-star
 * time limits are read from the properties of each level's JSON file.
 */
using System;
using UnityEngine;
using ni.utils.math;
using ni.utils.str;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.game.based;
using ni.game.gameresources;
using App.Collections;
using AppGlobals;

namespace ni.game.logic
{
	public static class LogicHelper
	{
		
		#region constants
		public static readonly Str strExtraModeFlag = Str.create("extraModeFlag");
		#endregion

		public static void setExtraMode(bool mode)
		{
			// LogicManager.setVariableValue indexes its dictionary directly, so the extraModeFlag
			// variable must already have been added.
			Globals.ModeLogic.setVariableValue(strExtraModeFlag, (mode ? 1 : 0));		
		}

		public static bool isExtraModeAvailable()
		{
			// Requires the collector's edition plus either debug and cheat mode together, or the
			// last standard level completed (with LevelsNumber 30, the variable mode +
			// "_COMPLETED_LEVEL_30").
			return GameSettings.IsCollectorsEdition() && ( GameSettings.DebugMode() && GameSettings.CheatMode()  || Globals.Tracker.hasVariable( Globals.GetCurrentMode() + "_COMPLETED_LEVEL_" + GameSettings.LevelsNumber()) );
		}

		public static bool isExtraMode() 
		{
			bool result = false;
			// getVariableValue throws VariableNotFoundException for an unregistered name, so this
			// check only covers a registered variable with a null value.
			if (Globals.ModeLogic.getVariableValue(strExtraModeFlag) != null)
			{
				int extraModeValue = 0;
				NIMathUtils.TryParse(Globals.ModeLogic.getVariableValue(strExtraModeFlag).ToString(), out extraModeValue );
				result = extraModeValue != 0;
			}
			return result;
		}
		
		public static int getFirstNotPassedExtraLevel()
		{
			int n = 1;
			// Counts up from 1 while each level is completed, capped at 1000: with levels 1 and 2
			// done, it returns 3.
			while (n < 1000) {
				bool levelIsPassed = Globals.Tracker.hasVariable( Globals.GetCurrentMode()+"_COMPLETED_LEVEL_EXTRA_" + n.ToString() );
				if (levelIsPassed) n++;
				else break;
			}
			return n;		
		}
		
		public static int getFirstNotPassedStandardLevel()
		{
			int n = 1;
			while (n < 1000) {
				bool levelIsPassed = Globals.Tracker.hasVariable( Globals.GetCurrentMode()+"_COMPLETED_LEVEL_" + n.ToString() );
				if (levelIsPassed) n++;
				else break;
			}
			return n;		
		}
		
		/// <summary>
		/// Uses the resource's icon name, and falls back to varName itself when there is no
		/// resource or no icon.
		/// </summary>
		public static Str getIconName(Str varName)
		{
			Str         logicVarName = null;
			GameResource gameRes = Globals.GetBootManager().getGameDataModel().getResource(varName);

			if (gameRes != null)     
				logicVarName = gameRes.getIcon();
	
			if (logicVarName == null)
				logicVarName = varName;

			return logicVarName;
		}
		
		public static int getFirstNotPassedLevel()
		{
			int n = 1;
			while (n < 1000) {
				// Re-checks extra mode on each step to pick the "EXTRA_" prefix. Otherwise it
				// matches the two scans above.
				bool levelIsNotPassed = !Globals.Tracker.hasVariable( Globals.GetCurrentMode()+"_COMPLETED_LEVEL_" + (isExtraMode() ? "EXTRA_":"") + n.ToString());
				if (levelIsNotPassed) break;
				else n++;
			}
			return n;		
		}

		public static int getLevelToPlay()
		{
			int currLevel = Globals.Tracker.GetInt(Globals.GetCurrentMode()+"_LAST_PLAYED_LEVEL");
			bool wasCompeted = Globals.Tracker.hasVariable(Globals.GetCurrentMode()+"_WAS_LAST_PLAYED_LEVEL_COMPLETED");
			// With last level 5 completed, it returns 6, unless 5 is at or past LevelsNumber, in
			// which case it returns LevelsNumber. A level at or below 0 gives 1.
			if(currLevel>0)
			{
				if(!wasCompeted)
				{
					return currLevel;
				}
				else
				{
					if(currLevel>=GameSettings.LevelsNumber())
						return GameSettings.LevelsNumber();
					else
						return currLevel+1;
				}
			}
			else
			{
				return 1;
			}
		}

		public static int getPassedLevelsCount()
		{
			// Checks levels 1 through n inclusive.
			int n = isExtraMode() ? GameSettings.ExtraLevelsNumber() : GameSettings.LevelsNumber();
			int count = 0;
			for (int i = 1; i < n + 1; ++i)
			{
				if (Globals.Tracker.hasVariable( Globals.GetCurrentMode()+"_COMPLETED_LEVEL_" + (isExtraMode() ? "EXTRA_":"") + i.ToString()))
					++count;				
			}

			return count;
		}
		
		public static bool isEqualNames(string str1, string str2)
		{
			// Matches case-insensitively, or when one side equals the other's uppercase wrapped in
			// percent signs. That wrapped side is not uppercased: "dog" and "%DOG%" match, but
			// "dog" and "%Dog%" do not.
			return str1.ToUpper() == str2.ToUpper() || "%"+str1.ToUpper()+"%" == str2 || str1=="%"+str2.ToUpper()+"%";
		}

		public static bool isAvailableAtCurrentLevel(int availableFromLevel)
		{
			// Everything counts as available in extra mode or when no level is loaded.
			if (LogicHelper.isExtraMode())
				return true;

			var levelObject = LevelObject.getLevelObject();
			if (levelObject == null)
				return true;

			return levelObject.getLevelNum() >= availableFromLevel;
		}

		#region 3stars
		public static readonly Str str_3stars_level_time = Str.create("3stars.level.time");
		public static int getLevel3StarsTime(int levelNum, bool isExtraLevel = false)
		{
			int result = 0;
			Str pathToFile;
			// "D3" pads to three digits: level 7 reads "Data/Levels/level007".
			if (isExtraLevel) 	pathToFile = Str.create("Data/LevelsExtra/levelExtra" + levelNum.ToString("D3"));
			else 				pathToFile = Str.create("Data/Levels/level" + levelNum.ToString("D3"));
			
			var serializer = JsonSerializer.createFromTextFile(pathToFile, true);

			var serProp = serializer.getObject("properties");
			if (serProp != null)
			{
				var properties = new VariablesList();
				properties.unSerialize(serProp);

				var varObj = properties.getVariableValue(str_3stars_level_time);
				if (varObj != null)
				{
					// The int cast truncates the scaled value: 120 with a multiplier of 1.5 gives
					// 180. The result stays 0 when the file has no properties or no
					// 3stars.level.time entry.
					result = (int)(TypeConvert.asInt(varObj) * GameSettings.ThreeStarsTimeMultiplier());
				}
			}
			
			return result;
		}
		#endregion

	}
}
