/*
 * Shared interned Str constants used as keys for features, actions, animation sequences, dots,
 * group names and stored values across the game logic. Creating each one once as a static field
 * lets callers reuse the same Str object instead of creating a new one at every lookup.
 */
using ni.utils.str;
using App.Collections;

namespace ni.game.logic
{
	/// <summary>
	/// Only the static fields are used; nothing in the class depends on instance state.
	/// </summary>
	public class SystemStrings
	{
		public static readonly Str str_show = Str.create("show");
		public static readonly Str str_hide = Str.create("hide");
		public static readonly Str str_click = Str.create("click");
		public static readonly Str str_spot = Str.create("spot");
		public static readonly Str str_checkPath = Str.create("checkPath");
		public static readonly Str str_blackboard = Str.create("blackboard");
		public static readonly Str str_hoverEnter = Str.create("hoverEnter");
		public static readonly Str str_hoverLeave = Str.create("hoverLeave");
		public static readonly Str str_timer = Str.create("timer");
		public static readonly Str str_byVar = Str.create("byVar");
		public static readonly Str str_ownerspawn = Str.create("ownerspawn");
		public static readonly Str str_autorun = Str.create("autorun");
		public static readonly Str str_autoproduction = Str.create("autoproduction");
		public static readonly Str str_unbinded = Str.create("unbinded");
		public static readonly Str str_clickActionsDisabled = Str.create("clickActionsDisabled");
		public static readonly Str str_baselights = Str.create("baselights");
		public static readonly Str str_none = Str.create("none");
		
		public static readonly Str str_worker = Str.create("worker");
		public static readonly Str str_character = Str.create("character");

		public static readonly Str str_idle = Str.create("idle");
		public static readonly Str str_emptyBrain = Str.create("emptyBrain");
		
		//sequences
		public static readonly Str str_idle0 = Str.create("idle0");
		public static readonly Str str_idle1 = Str.create("idle1");
		public static readonly Str str_idle2 = Str.create("idle2");
		public static readonly Str str_work0 = Str.create("work0");
		public static readonly Str str_indicator = Str.create("indicator");
		public static readonly Str str_run0 = Str.create("run0");

		/// <summary>
		/// The queueForWork key serves both to look up a feature's QueueForWorkAction via
		/// getActionByType and as a work-related key; featuresMenu is the feature ObjectSelector
		/// falls back to for the first menu entry.
		/// </summary>
		public static readonly Str str_queueForWork = Str.create("queueForWork");
		public static readonly Str str_queueForWork_unbinded = Str.create("queueForWork.unbinded");
		public static readonly Str str_workCompleted = Str.create("workCompleted");
		public static readonly Str str_workPercentage = Str.create("workPercentage");
		public static readonly Str str_itemProduction = Str.create("itemProduction");
		public static readonly Str str_runToBase = Str.create("runToBase");
		public static readonly Str str_runToWork = Str.create("runToWork");
		public static readonly Str str_returnedToBase = Str.create("returnedToBase");
		public static readonly Str str_featuresMenu = Str.create("featuresMenu");

		public static readonly Str str_meshAnimator = Str.create("meshAnimator");
		
		public static readonly Str str_IsTutorialActive = Str.create("isTutorialActive");
		public static readonly Str str_tutorialDarkenHSBA = Str.create("tutorialDarkenHSBA");
		public static readonly Str str_tutorialDarkenRGBT = Str.create("tutorialDarkenRGBT");
		
		public static readonly Str str_IsRunningToWork = Str.create("IsRunningToWork");

		public static readonly Str str_returnToBaseSwitch = Str.create("returnToBaseSwitch");
		public static readonly Str str_actorSequenceOnFinish = Str.create("actorSequenceOnFinish");
		public static readonly Str str_actorBagOnFinish = Str.create("actorBagOnFinish");

		public static readonly Str str_createObject = Str.create("createObject");
		public static readonly Str str_stopMeshAnimator = Str.create("stopMeshAnimator");
		public static readonly Str str_startMeshAnimator = Str.create("startMeshAnimator");
		public static readonly Str str_changeMeshAnimator = Str.create("changeMeshAnimator");

		public static readonly Str str_resource = Str.create("resource");

		public static readonly Str str_lastLevelStars = Str.create("lastLevelStars");
		public static readonly Str str_lastLevelTime = Str.create("lastLevelTime");
		public static readonly Str str_lastLevelBestTime = Str.create("lastLevelBestTime");
		public static readonly Str str_lastLevelNum = Str.create("lastLevelNum");

		/// <summary>
		/// Unlike the other keys, this value contains percent signs.
		/// </summary>
		public static readonly Str str_digitGroupingSymbolKey = Str.create("%digit_grouping_symbol%");
		public static readonly Str str_ObjectSelectorHover = Str.create("ObjectSelectorHover");
		
		public static readonly Str str_EntityUnderConstruction = Str.create("EntityUnderConstruction");

		/// <summary>
		/// ObjectSelector checks for this name in an entity's GroupMembership names to decide
		/// whether a big selector keeps showing idle2 when no path exists.
		/// </summary>
		public static readonly Str str_levelUpBoost = Str.create("levelUpBoost");

		public static readonly Str str_pivot = Str.create("pivot");
		public static readonly Str str_blocker = Str.create("blocker");
		public static readonly Str str_interaction = Str.create("interaction");
		
		public static readonly Str str_spawn_item = Str.create("spawn.item");
		public static readonly Str str_spawn_food = Str.create("spawn.food");
		public static readonly Str str_spawn_character = Str.create("spawn.character");

		/// <summary>
		/// Dot names that ObjectSelector searches for on an entity to place the selector; the small
		/// one is tried first.
		/// </summary>
		public static readonly Str str_bigSelector = Str.create("bigSelector");
		public static readonly Str str_smallSelector = Str.create("smallSelector");

		/// <summary>
		/// These two names are read from GameSettings during static initialisation, so they are
		/// fixed once the class has loaded.
		/// </summary>
		public static readonly Str str_selectorMAName = Str.create(GameSettings.BigSelectorAnimatorName());
		public static readonly Str str_selectorSmallMAName = Str.create(GameSettings.SmallSelectorAnimatorName());
		
		public static readonly Str str_worker_parked = Str.create("worker.parked");

		public static readonly Str str_acceptedForWork = Str.create("acceptedForWork");
		public static readonly Str str_workerBase = Str.create("workerBase");
		public static readonly Str str_changeVariables = Str.create("changeVariables");
		public static readonly Str str_createParticleEffect = Str.create("createParticleEffect");
		public static readonly Str str_workerParkedCamera = Str.create("workerParkedCamera");
		public static readonly Str str_workerParkedPosition = Str.create("workerParkedPosition");
		public static readonly Str str_workerParkedSequence = Str.create("workerParkedSequence");
		public static readonly Str str_disableMoving = Str.create("disableMoving");
		public static readonly Str str_bind = Str.create("bind");
		public static readonly Str str_descriptionText = Str.create("descriptionText");
		public static readonly Str str_pathFollowing = Str.create("pathFollowing");
		
		public static readonly Str str_tweenHideProgressBar = Str.create("tweenHideProgressBar");
		public static readonly Str str_tweenShowProgressBar = Str.create("tweenShowProgressBar");

	}
}
