/*
 * Loads tuning values once from the JSON text resource at Config/appConfig and serves them through
 * static getter methods. The field initializers build the Str path and then the JsonSerializer.
 * The static constructor then reads each key through getInt, getFloat or getString and stores the
 * result in a private field. Every getter just returns that cached value, so later edits to the
 * file are not seen while the app runs. A missing key or a null value logs the key name and yields
 * 0, 0f or null, and loading moves on to the next key.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using ni.utils.str;
using ni.utils.json;
using ni.serialization;

namespace App.Math
{
	public static class AppConfig
	{		
		/// <summary>
		/// This must stay above jsonSerializer. Static field initializers run in textual order, so
		/// if the two were swapped, the serializer would be created while this path was still null.
		/// </summary>
		private static Str boosterConfigUrl = Str.create ("Config/appConfig");
		/// <summary>
		/// This is created during type initialization. Any exception here, or anywhere in the
		/// static constructor, makes every later use of AppConfig throw
		/// TypeInitializationException.
		/// </summary>
		private static JsonSerializer jsonSerializer = JsonSerializer.createFromTextFile (boosterConfigUrl, true);

		/// <summary>
		/// Each backing field is assigned once by the static constructor and never written again,
		/// and none has a setter.
		/// </summary>
		private static int boostersCount;
		private static string comment;
		private static string boosterWoodAmuletVariable;
		private static int boosterWoodAmuletIncValue;
		private static string boosterStoneAmuletVariable;
		private static int boosterStoneAmuletIncValue;
		private static int boosterVerticalProgressbarTime;
		private static float boosterRunspeed;
		private static float boosterJobspeed;
		private static float boosterWorkerRunspeed;
		private static float boosterWorkerJobspeed;
		private static int boosterWorkerAdd;
		private static float boosterProductionspeed;
		private static int boosterGatherTime;
		private static int boosterWoodTime;
		private static int boosterStoneTime;
		private static int boosterRunspeedTime;
		private static int boosterJobspeedTime;
		private static int boosterWorkerRunspeedTime;
		private static int boosterWorkerJobspeedTime;
		private static int boosterWorkerAddTime;
		private static int boosterProduceTime;
		private static int boosterProductionspeedTime;
		private static string workerMAName;
		private static int workerIdleTimeAfterJob;
		private static float workerSpeed;
		private static float characterSpeed;
		private static int newbieMode3StarsExtraTime;
		private static int timeoutBuildingIncome;
		private static int levelCompletedEventDelay;
		private static int olympusAvailableFromLevel;
		private static int risingStairs;
		private static int templeZeus;
		private static int protectiveColumn1;
		private static int protectiveColumn2;
		private static int herasGarden;
		private static int placeAudience;
		private static int livingArea;
		private static int idolZeus;
		private static int idolPower;
		private static int stageFame;
		private static int bookAncestors;
		private static int fireEternity;
		private static int levelInfoPopupShowTimeout;
		private static int levelInfoPopupHideTimeout;
		private static int levelInfoPopupUpdateTime;
		private static int menuButtonInfoPopupShowTimeout;
		private static int menuButtonInfoPopupHideTimeout;
		private static int levelInfoPopupOffsetY;
		private static int mapInfoPopupShowTimeout;
		private static int mapInfoPopupHideTimeout;
		private static int mapInfoPopupOffsetY;
		private static int boosterInfoPopupLifetime;
		private static int timeToShowAchieveFoundPopup;
		private static int achieveTooltipOffsetY;

		/// <summary>
		/// This runs once, after the field initializers and before the first use of any member.
		/// Each call passes only its own key, so these assignments can be reordered. The JSON keys
		/// do not share one casing: some are camelCase, some snake_case (booster_runspeed) and some
		/// PascalCase (WorkerMAName). A key must match the file character for character, or the
		/// value drops to 0, 0f or null with only a plain log line naming the key.
		/// </summary>
		static AppConfig ()
		{
			boostersCount = getInt ("boostersCount");
			comment = getString ("comment");
			boosterWoodAmuletVariable = getString ("boosterWoodAmuletVariable");
			boosterWoodAmuletIncValue = getInt ("boosterWoodAmuletIncValue");
			boosterStoneAmuletVariable = getString ("boosterStoneAmuletVariable");
			boosterStoneAmuletIncValue = getInt ("boosterStoneAmuletIncValue");
			boosterVerticalProgressbarTime = getInt ("boosterVerticalProgressbarTime");
			// These speed values and booster_productionspeed go through getFloat, so fractional
			// values are kept. The paired durations further down go through getInt.
			boosterRunspeed = getFloat ("booster_runspeed");
			boosterJobspeed = getFloat ("booster_jobspeed");
			boosterWorkerRunspeed = getFloat ("booster_worker_runspeed");
			boosterWorkerJobspeed = getFloat ("booster_worker_jobspeed");
			boosterWorkerAdd = getInt ("booster_worker_add");
			boosterProductionspeed = getFloat ("booster_productionspeed");
			boosterGatherTime = getInt ("boosterGatherTime");
			boosterWoodTime = getInt ("boosterWoodTime");
			boosterStoneTime = getInt ("boosterStoneTime");
			boosterRunspeedTime = getInt ("boosterRunspeedTime");
			boosterJobspeedTime = getInt ("boosterJobspeedTime");
			boosterWorkerRunspeedTime = getInt ("boosterWorkerRunspeedTime");
			boosterWorkerJobspeedTime = getInt ("boosterWorkerJobspeedTime");
			boosterWorkerAddTime = getInt ("boosterWorkerAddTime");
			boosterProduceTime = getInt ("boosterProduceTime");
			boosterProductionspeedTime = getInt ("boosterProductionspeedTime");
			// getString returns null, not an empty string, when this key is absent, so callers of
			// WorkerMAName must handle null.
			workerMAName = getString ("WorkerMAName");
			workerIdleTimeAfterJob = getInt ("WorkerIdleTimeAfterJob");
			workerSpeed = getFloat ("WorkerSpeed");
			characterSpeed = getFloat ("CharacterSpeed");
			newbieMode3StarsExtraTime = getInt ("NewbieMode3StarsExtraTime");
			timeoutBuildingIncome = getInt ("TimeoutBuildingIncome");
			levelCompletedEventDelay = getInt ("LevelCompletedEventDelay");
			olympusAvailableFromLevel = getInt ("OlympusAvailableFromLevel");
			risingStairs = getInt ("rising_stairs");
			templeZeus = getInt ("temple_zeus");
			protectiveColumn1 = getInt ("protective_column1");
			protectiveColumn2 = getInt ("protective_column2");
			herasGarden = getInt ("heras_garden");
			placeAudience = getInt ("place_audience");
			livingArea = getInt ("living_area");
			idolZeus = getInt ("idol_zeus");
			idolPower = getInt ("idol_power");
			stageFame = getInt ("stage_fame");
			bookAncestors = getInt ("book_ancestors");
			fireEternity = getInt ("fire_eternity");
			levelInfoPopupShowTimeout = getInt ("levelInfoPopupShowTimeout");
			levelInfoPopupHideTimeout = getInt ("levelInfoPopupHideTimeout");
			levelInfoPopupUpdateTime = getInt ("levelInfoPopupUpdateTime");
			menuButtonInfoPopupShowTimeout = getInt ("menuButtonInfoPopupShowTimeout");
			menuButtonInfoPopupHideTimeout = getInt ("menuButtonInfoPopupHideTimeout");
			levelInfoPopupOffsetY = getInt ("levelInfoPopupOffsetY");
			mapInfoPopupShowTimeout = getInt ("mapInfoPopupShowTimeout");
			mapInfoPopupHideTimeout = getInt ("mapInfoPopupHideTimeout");
			mapInfoPopupOffsetY = getInt ("mapInfoPopupOffsetY");
			boosterInfoPopupLifetime = getInt ("boosterInfoPopupLifetime");
			timeToShowAchieveFoundPopup = getInt ("timeToShowAchieveFoundPopup");
			achieveTooltipOffsetY = getInt ("achieveTooltipOffsetY");
		}

		/// <summary>
		/// Each getter is a plain read of a cached field. The first access to any AppConfig member
		/// is what triggers the file load and the static constructor.
		/// </summary>
		public static int BoostersCount ()
		{
			return boostersCount;
		}

		public static string Comment ()
		{
			return comment;
		}

		public static string BoosterWoodAmuletVariable ()
		{
			return boosterWoodAmuletVariable;
		}

		public static int BoosterWoodAmuletIncValue ()
		{
			return boosterWoodAmuletIncValue;
		}

		public static string BoosterStoneAmuletVariable ()
		{
			return boosterStoneAmuletVariable;
		}

		public static int BoosterStoneAmuletIncValue ()
		{
			return boosterStoneAmuletIncValue;
		}

		public static int BoosterVerticalProgressbarTime ()
		{
			return boosterVerticalProgressbarTime;
		}

		public static float BoosterRunspeed ()
		{
			return boosterRunspeed;
		}

		public static float BoosterJobspeed ()
		{
			return boosterJobspeed;
		}

		public static float BoosterWorkerRunspeed ()
		{
			return boosterWorkerRunspeed;
		}

		public static float BoosterWorkerJobspeed ()
		{
			return boosterWorkerJobspeed;
		}

		public static int BoosterWorkerAdd ()
		{
			return boosterWorkerAdd;
		}

		public static float BoosterProductionspeed ()
		{
			return boosterProductionspeed;
		}

		public static int BoosterGatherTime ()
		{
			return boosterGatherTime;
		}

		public static int BoosterWoodTime ()
		{
			return boosterWoodTime;
		}

		public static int BoosterStoneTime ()
		{
			return boosterStoneTime;
		}

		public static int BoosterRunspeedTime ()
		{
			return boosterRunspeedTime;
		}

		public static int BoosterJobspeedTime ()
		{
			return boosterJobspeedTime;
		}

		public static int BoosterWorkerRunspeedTime ()
		{
			return boosterWorkerRunspeedTime;
		}

		public static int BoosterWorkerJobspeedTime ()
		{
			return boosterWorkerJobspeedTime;
		}

		public static int BoosterWorkerAddTime ()
		{
			return boosterWorkerAddTime;
		}

		public static int BoosterProduceTime ()
		{
			return boosterProduceTime;
		}

		public static int BoosterProductionspeedTime ()
		{
			return boosterProductionspeedTime;
		}

		public static string WorkerMAName ()
		{
			return workerMAName;
		}

		public static int WorkerIdleTimeAfterJob ()
		{
			return workerIdleTimeAfterJob;
		}

		public static float WorkerSpeed ()
		{
			return workerSpeed;
		}

		public static float CharacterSpeed ()
		{
			return characterSpeed;
		}

		public static int NewbieMode3StarsExtraTime ()
		{
			return newbieMode3StarsExtraTime;
		}

		public static int TimeoutBuildingIncome ()
		{
			return timeoutBuildingIncome;
		}

		public static int LevelCompletedEventDelay ()
		{
			return levelCompletedEventDelay;
		}

		public static int OlympusAvailableFromLevel ()
		{
			return olympusAvailableFromLevel;
		}

		public static int RisingStairs ()
		{
			return risingStairs;
		}

		public static int TempleZeus ()
		{
			return templeZeus;
		}

		public static int ProtectiveColumn1 ()
		{
			return protectiveColumn1;
		}

		public static int ProtectiveColumn2 ()
		{
			return protectiveColumn2;
		}

		public static int HerasGarden ()
		{
			return herasGarden;
		}

		public static int PlaceAudience ()
		{
			return placeAudience;
		}

		public static int LivingArea ()
		{
			return livingArea;
		}

		public static int IdolZeus ()
		{
			return idolZeus;
		}

		public static int IdolPower ()
		{
			return idolPower;
		}

		public static int StageFame ()
		{
			return stageFame;
		}

		public static int BookAncestors ()
		{
			return bookAncestors;
		}

		public static int FireEternity ()
		{
			return fireEternity;
		}

		public static int LevelInfoPopupShowTimeout ()
		{
			return levelInfoPopupShowTimeout;
		}

		public static int LevelInfoPopupHideTimeout ()
		{
			return levelInfoPopupHideTimeout;
		}

		public static int LevelInfoPopupUpdateTime ()
		{
			return levelInfoPopupUpdateTime;
		}

		public static int MenuButtonInfoPopupShowTimeout ()
		{
			return menuButtonInfoPopupShowTimeout;
		}

		public static int MenuButtonInfoPopupHideTimeout ()
		{
			return menuButtonInfoPopupHideTimeout;
		}

		public static int LevelInfoPopupOffsetY ()
		{
			return levelInfoPopupOffsetY;
		}

		public static int MapInfoPopupShowTimeout ()
		{
			return mapInfoPopupShowTimeout;
		}

		public static int MapInfoPopupHideTimeout ()
		{
			return mapInfoPopupHideTimeout;
		}

		public static int MapInfoPopupOffsetY ()
		{
			return mapInfoPopupOffsetY;
		}

		public static int BoosterInfoPopupLifetime ()
		{
			return boosterInfoPopupLifetime;
		}

		public static int TimeToShowAchieveFoundPopup ()
		{
			return timeToShowAchieveFoundPopup;
		}

		public static int AchieveTooltipOffsetY ()
		{
			return achieveTooltipOffsetY;
		}

		/// <summary>
		/// This fetches the node for the key. On a missing node or null Value it returns 0.
		/// Otherwise it parses with NIMathUtils.TryParse, and on failure it logs an error naming
		/// the key and returns whatever TryParse left in r instead of throwing. Example: a stored
		/// "12" gives 12, and an absent key gives 0.
		/// </summary>
		private static int getInt (string id)
		{
			JSONNode node = jsonSerializer.getJSONNode (id);
			
			int r = 0;
			
			// A node that exists but has a null Value counts as missing. Both cases log only the
			// bare key with Debug.Log, not as an error, so a misspelled key is easy to overlook in
			// the console.
			if (node == null || node.Value == null) {
				Debug.Log (id);
				return 0;
			}
			
			if (!ni.utils.math.NIMathUtils.TryParse (node.Value, out r))
				Debug.LogError ("Error parsing Int! Key: \"" + id + "\"");
			
			return r;
		}

		/// <summary>
		/// This follows the same flow as getInt but parses a float. An absent key returns 0f, and a
		/// parse failure logs an error and returns what TryParse left in r.
		/// </summary>
		private static float getFloat (string id)
		{
			JSONNode node = jsonSerializer.getJSONNode (id);
			
			float r = 0f;
			
			if (node == null || node.Value == null) {
				Debug.Log (id);
				return 0f;
			}
			
			if (!ni.utils.math.NIMathUtils.TryParse (node.Value, out r))
				Debug.LogError ("Error parsing Float! Key: \"" + id + "\"");
			
			return r;
		}

		/// <summary>
		/// Unlike getInt and getFloat, a malformed value is not caught here. After lowercasing,
		/// Boolean.Parse throws FormatException for any text other than true or false.
		/// </summary>
		private static bool getBoolean (string id)
		{
			JSONNode node = jsonSerializer.getJSONNode (id);
			
			if (node == null || node.Value == null) {
				Debug.Log (id);
				return false;
			}
			return Boolean.Parse (node.Value.ToLower ());
		}

		/// <summary>
		/// This returns the node's text as stored, with no trimming or conversion. An absent key or
		/// null value logs the key and returns null.
		/// </summary>
		private static string getString (string id)
		{
			JSONNode node = jsonSerializer.getJSONNode (id);
			
			if (node == null || node.Value == null) {
				Debug.Log (id);
				return null;
			}
			
			return node.Value;
		}
	}
}
