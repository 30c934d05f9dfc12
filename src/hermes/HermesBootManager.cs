/*
 * Boots the Hermes game on top of BaseBootManager: it registers game-specific features, actions,
 * window and manuscript factories, and event listeners, and builds the shared UI windows, the
 * fireworks rocket and the screen borders. At startup, onStartBeginProcess runs first, then
 * onStartEndProcess, which calls initGameLogic and initGUI; most later behaviour runs through
 * listeners registered there. ActionEvent strings drive menu and level navigation, and
 * TriggerCompletedEvent drives level completion, scoring and Tracker persistence. Per-entity
 * indicator signs are attached and removed through descriptor bind and unbind hooks. Level load
 * and unload handlers pause the game until the first click, which is detected in Update through
 * processShortcuts.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using App.Data;
using App.Math;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using HsvColorPicker.Components;
using hermes.logic;
using hermes.logic.actions;
using hermes.logic.features;
using hermes.ui;
using ni.algo.graph;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.core;
using ni.events;
using ni.game.achievements;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.craft;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.game.tutorial;
using ni.manuscript;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using ni.utils;
using ni.utils.debug;
using ni.utils.math;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.calc;
using UnityEngine;

namespace hermes
{
    /// <summary>
    /// Game-specific boot manager. Static fields hold objects shared by every instance, such as the
    /// main level UI, the rocket and the border holder. Instance fields hold the pause, achievement
    /// and win windows, which initGameLogic opens once and then hides.
    /// </summary>
    public class HermesBootManager : BaseBootManager
    {
        #region Global
        /// <summary>
        /// Created in initGameLogic and parented to this manager; showUI dereferences it without a
        /// null check, so it must not be called before initGameLogic has run.
        /// </summary>
        public static hermes.ui.LevelMainUIWindow myLevelMainUIWindow;
        /// <summary>
        /// Parent of the top and bottom border planes built by createOuterBorders; the
        /// PauseChangedEvent listener activates or deactivates it as a whole.
        /// </summary>
        private static BaseObject myScreenBordersHolder;
        /// <summary>
        /// Created only once, when it is still null, so repeated initGameLogic calls reuse the same
        /// rocket; startFireworks and stopAndHideFireworks depend on it and on
        /// myRocketParticleSystem being set.
        /// </summary>
        private static PrefabObject myRocket;
        private static ParticleSystem myRocketParticleSystem;

        /// <summary>
        /// Logic variable incremented on completion of level numbers 34 and above.
        /// </summary>
        private static readonly Str strRitualReady = Str.create("ritual.ready");
        /// <summary>
        /// The two resource names below choose which indicator animation arrangeBuildingIndicators
        /// loads: the first for a building in the work0 sequence, the second for a production
        /// building in any other sequence.
        /// </summary>
        private static readonly Str str_housebuildready = Str.create("housebuildready");
        private static readonly Str str_houseupgradeready = Str.create("houseupgradeready");

        /// <summary>
        /// Blackboard key under which the indicator's repeating update job is stored, so
        /// removeIndicators can find and cancel it; the next key names the reference part on the
        /// building's mesh.
        /// </summary>
        private static readonly Str str_buildingIndicatorUpdateJob = Str.create("buildingIndicatorUpdateJob");
        private static readonly Str str_buildingIndicator = Str.create("buildingIndicator");

        /// <summary>
        /// Buildings in this list get an indicator both in the work0 sequence and afterwards,
        /// whenever their menu offers a QueueForWorkFeature.
        /// </summary>
        private static readonly List<Str> productionBuildingsList = new List<Str>(){
            Str.create("olivegrove"),
            Str.create("bank"),
            Str.create("forge"),
            Str.create("mine")
        };

        /// <summary>
        /// Buildings in this list get an indicator only while in the work0 sequence;
        /// preloadObjectsCreatedAtLevel also scans them for objects created on work completion.
        /// </summary>
        private static readonly List<Str> repairableBuildingsList = new List<Str>(){
            Str.create("shoolappolo"),
            Str.create("goodtemple"),
            Str.create("shoolartemida"),
            Str.create("tradetent"),
            Str.create("buildplace"),
            Str.create("aresbase"),
            Str.create("altardemetra"),
            Str.create("altareol"),
            Str.create("altarposeidon"),
            Str.create("altarzevs")
        };

        /// <summary>
        /// Window resource paths. Listeners compare them by equality with loaded window paths, and
        /// registerWindowFabrics uses them as factory keys.
        /// </summary>
        private static readonly Str strDataWindows_PauseGameBox = Str.create("Data/Windows/PauseGameBox");
        private static readonly Str strDataWindows_PauseGameBoxStandard = Str.create("Data/Windows/PauseGameBoxStandard");
        private static readonly Str strDataWindows_options = Str.create("Data/Windows/options");
        private static readonly Str strDataWindows_achieves = Str.create("Data/Windows/achieves");
        private static readonly Str strDataWindows_AchieveFound = Str.create("Data/Windows/AchieveFound");
        private static readonly Str strDataWindows_LevelWinPopup = Str.create("Data/Windows/LevelWinPopup");
        private static readonly Str strDataWindows_authors = Str.create("Data/Windows/authors");
        private static readonly Str strDataWindows_changePlayerWindow = Str.create("Data/Windows/changePlayerWindow");
        private static readonly Str strDataWindows_mainMenuStandard = Str.create("Data/Windows/mainMenuStandard");
        private static readonly Str strDataWindows_map = Str.create("Data/Windows/map");
        private static readonly Str strDataWindows_debugMap = Str.create("Data/Windows/debugMap");
        private static readonly Str strDataWindows_infoWindow = Str.create("Data/Windows/infoWindow");
        private static readonly Str strDataWindows_olympus = Str.create("Data/Windows/olympus");
        #endregion

        #region Windows
        /// <summary>
        /// Opened once in initGameLogic and hidden; the PAUSE_GAME action shows it again only when
        /// no other blocking UI is active.
        /// </summary>
        private UIWindowPauseObject myPauseWindow;
        private AchieveFoundWindow myAchieveFoundTooltip;
        /// <summary>
        /// Hidden after creation; shown by the level-completed job once the afterword finishes, and
        /// hidden again on level unload.
        /// </summary>
        public LevelWinPopup myLevelWinPopup;
        /// <summary>
        /// Set to true each time a level starts its gameplay. processShortcuts clears it on the
        /// first world click that ends the initial touch wait, so the delayed unpause is scheduled
        /// only once per level.
        /// </summary>
        public bool myWaitForFirstClick = true;
        #endregion

        public HermesBootManager()
        {
        }

        /// <summary>
        /// Intentionally empty: this game applies no extra processing to the data model.
        /// </summary>
        protected override void onProcessDataModel(DataModel model)
        {
        }

        /// <summary>
        /// Factory method used by the base class to obtain the game-specific data model.
        /// </summary>
        protected override DataModel createDataModel()
        {
            return new HermesGameDataModel ();
        }

        #region Boot manager handlers
        /// <summary>
        /// Null-guarded, unlike showUI, so it can be called before the level UI exists.
        /// </summary>
        public override void toggleShowUI()
        {
            if (myLevelMainUIWindow != null) {
                myLevelMainUIWindow.toggleShowUI ();
            }
        }

        public override void toggleShowLevelBorder()
        {
            if (myLevelMainUIWindow != null) {
                myLevelMainUIWindow.toggleShowBorder ();
            }
        }

        /// <summary>
        /// The UI is never shown while the game is paused: a true request turns into false whenever
        /// Globals.IsPaused() holds.
        /// </summary>
        public override void showUI(bool isShow)
        {
            myLevelMainUIWindow.showUI(!Globals.IsPaused() && isShow);
        }
        #endregion

        #region Boot manager
        /// <summary>
        /// Runs before onStartEndProcess. It registers features, actions and the click-condition
        /// hook, sets frame pacing, and initializes the AI.
        /// </summary>
        protected override void onStartBeginProcess()
        {
            // Each lookup of the workCompleted feature name produces a fresh WorkCompletedFeature
            // through this factory lambda.
            FeatureFabric.registerFeatureFabric (SystemStrings.str_workCompleted,
                () => {
                    return new WorkCompletedFeature ();
                }
            );
            // Global hook that lets the game override a feature's click condition result. The
            // booster-upgrade feature bypasses all extra handling and returns its computed state
            // unchanged.
            FeatureBase.myClickConditionHook = delegate (App.Caching.Entity entity, FeatureBase feature, bool allConditionsCheckState) {

                    if (feature.getName() != HermesStrings.str_boosterUpgradeProduction) {

                        // When the conditions fail and at least one worker-base entity exists, the
                        // hook shows why: it finds a path from the worker base to the clicked
                        // entity, highlights the impassable part, and fires CantDoActionsEvent.
                        if (allConditionsCheckState == false) {
                            List<Entity> lst = Globals.Descriptors.getEntitiesWithRole (HermesStrings.str_workerBaseName);
                            if (lst != null && lst.Count > 0) {
                                WorkerBaseFeature workBaseFeature;
                                // findPathTo also reports, through the out parameter, which worker
                                // base it used; showImpassablePath takes that base together with
                                // the path.
                                List<Node<SpotNode>> path = WorkerBaseFeature.findPathTo (entity, out workBaseFeature, HermesStrings.str_workerName);
                                WorkerBaseFeature.showImpassablePath (path, workBaseFeature);
                                Globals.Events.fireEvent<CantDoActionsEvent> (new CantDoActionsEvent ());
                            }
                        }

                        // An entity with click actions disabled is refused even when every
                        // condition passed.
                        if (EntityUtils.isClickActionsDisabled(entity)) {
                            return false;
                        }
                    }

                    return allConditionsCheckState;
                };

            // Actions are registered by name so that data-driven scripts can refer to them; each
            // name maps to one shared action instance.
            ActionFabric.registerAction (Str.create("setSelectorByName"), new SetSelectorByObjName ());
            ActionFabric.registerAction (Str.create("fireResourceAddedEvent"), new FireResourceAddedEvent());
            ActionFabric.registerAction (Str.create("createIconsCarousel"), new CreateIconsCarouselAction ());
            ActionFabric.registerAction (Str.create("createFaithInGodsEffect"), new CreateFaithInGodsEffectAction ());

            // In Unity, targetFrameRate is ignored while vSyncCount is non-zero, so the configured
            // cap is applied only when VSync is off.
            QualitySettings.vSyncCount = GameSettings.VSyncCount();
            if (GameSettings.VSyncCount() == 0)
            {
                Application.targetFrameRate = GameSettings.TargetFrameRate();
            }
            else
            {
                // -1 leaves the frame rate to the platform default while VSync paces frames.
                Application.targetFrameRate = -1;
            }

            // AI initialization is the last step of the begin phase.
            hermes.ai.HermesAI.initAI ();
        }

        protected override Type getLevelType()
        {
            return typeof (HermesLevel);
        }

        /// <summary>
        /// Runs after onStartBeginProcess. initGameLogic must come before started() and before any
        /// window loads, because it registers the window factories and the ActionEvent listener
        /// that those events rely on.
        /// </summary>
        protected override void onStartEndProcess()
        {
            Globals.Cursor.readCursorTextures(CursorAnimations.CursorFrames());

            // Newbie and expert modes are flagged and relax mode is not; the level-completed
            // handler records times only when the current mode is flagged.
            Globals.SetModeEntry(HermesStrings.str_newbie, true);
            Globals.SetModeEntry(HermesStrings.str_expert, true);
            Globals.SetModeEntry(HermesStrings.str_relax, false);
            initGameLogic();
            initGUI();

            started ();

            // Fires for every window load. Each load starts a 0.5 unshading tween, and the main
            // menu additionally restores the player profile.
            Globals.Events.registerListener<UIWindowLoadedEvent>((evt) => {
                Globals.Levels.createUnshadingTween(0.5f);
                if (evt.windowPath == strDataWindows_mainMenuStandard)
                {
                    onMainMenuLoaded(evt.windowObject);
                    Globals.Levels.fadingOn();
                    // A debug fast-run skips the menu by firing the same PLAY_LEVEL_ action the
                    // menu would; for example, a fast-run number of 5 sends "PLAY_LEVEL_5", which
                    // the default branch in initGameLogic turns into playLevel("5"). A negative
                    // number disables it.
                    if (GameSettings.DebugMode() && GameSettings.FastRunLevelNumber() >= 0)
                    {
                        Globals.Events.fireEvent<ActionEvent>(new ActionEvent("PLAY_LEVEL_" + GameSettings.FastRunLevelNumber(), null));
                    }
                }
            }, false);

            // Cheat shortcuts are registered only when both debug and cheat mode are on.
            if (GameSettings.DebugMode() && GameSettings.CheatMode())
            {
                CheatController.RegisterShortcuts();
            }

            // Matches getLevelType, so levels created through the level manager are HermesLevel
            // objects.
            Globals.Levels.setLevelObjectType(typeof (HermesLevel));

            // Color is a struct, so it is copied, modified, and assigned back to make the camera
            // background fully opaque.
            Color c = Globals.MainCamera().backgroundColor;
            c.a = 1.0f;
            Globals.MainCamera().backgroundColor = c;
        }

        /// <summary>
        /// Called at the start of every Update. It handles only the first world click after a level
        /// starts, which ends the touch wait and unpauses the game.
        /// </summary>
        private void processShortcuts()
        {

            // Clicks are ignored outside a level, when no level object exists, or when the level
            // is not currently accepting events, for example while a modal window covers it.
            if (LevelManager.InLevel == false) {
                return;
            }

            LevelObject lv = LevelObject.getLevelObject ();
            if (lv == null) {
                return;
            }

            if (Globals.Windows.isWindowAccessibleForEvents (lv) == false) {
                return;
            }

            // Only the top collision of the current click is examined.
            if (Globals.Windows.isAnyClicked()) {
                Collider pickedCollider = Globals.Windows.getTopCollision().collider;

                if (pickedCollider != null) {
                    BaseObject gameObject = Globals.Windows.getRegisteredCollider(pickedCollider);

                    if (gameObject != null)
                    {
                        // Walks up the parent-window chain. parentWindow is non-null whenever the
                        // clicked object belongs to any window, so clicks on UI never count as the
                        // first gameplay touch.
                        UIWindowBaseObject window = gameObject.getParentWindow();
                        UIWindowBaseObject parentWindow = null;
                        while (window != null)
                        {
                            parentWindow = window;
                            window = window.getParentWindow();
                        }

                        if (parentWindow != null)
                        {
                            return;
                        }
                    }
                }

                // GameTime must still be waiting for touch; otherwise the flag is left untouched
                // and a later click can still trigger the unpause.
                if (myWaitForFirstClick && GameTime.IsWaitingForTouch())
                {
                    myWaitForFirstClick = false;
                    // The unpause is deferred by 100 on the primary ticker instead of happening
                    // inside the click frame itself.
                    Globals.PrimaryTicker.CreateJob(100, delegate
                    {
                        GameTime.SetPaused(false);
                    }, "unpause", false, 0);
                }
            }
        }
        #endregion

        #region GUI
        /// <summary>
        /// Forces quality level 0. The true argument lets Unity apply expensive changes such as
        /// anti-aliasing immediately.
        /// </summary>
        public void initGUI() {
            QualitySettings.SetQualityLevel (0, true);
        }
        #endregion

        #region Building Indicator
        /// <summary>
        /// Installed as GameObjectDescriptorManager.bindHook; it attaches indicators when a
        /// descriptor binds to an entity.
        /// </summary>
        public static void bindHandler(Entity entity,
            GameObjectDescriptor god)
        {
            arrangeIndicators(entity, god);
        }

        /// <summary>
        /// Unbind hook. It detaches the selector and the left-click listener from the entity's mesh
        /// and then removes both indicator kinds. The entity must have a MeshAnimation component.
        /// </summary>
        public static void unbindHandler(Entity entity,
            GameObjectDescriptor god)
        {
            MeshAnimation animationDataComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator baseMesh = animationDataComponent.Animator;
            // The selector is removed under the same key that the setSelectorByName action
            // registers.
            ObjectSelector.removeObjectSelector (SetSelectorByObjName.str_SetSelectorByObjName, entity);
            baseMesh.setLBClickListener(null);
            removeIndicators(entity, god);
        }

        /// <summary>
        /// Mirror of arrangeIndicators. Only production and repairable buildings can hold an
        /// upgrade indicator and its update job; every entity is checked for a question indicator.
        /// </summary>
        private static void removeIndicators(Entity entity,
                                                   GameObjectDescriptor god)
        {
            MeshAnimation animationDataComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator baseMesh = animationDataComponent.Animator;

            // attempt to destroy building upgrade sign.
            if (productionBuildingsList.Contains(god.getName()) ||
                repairableBuildingsList.Contains(god.getName()))
            {
                // The job stored by arrangeBuildingIndicators is cancelled and its key removed. If
                // no indicator was ever created, the lookup yields null and CancelJob receives
                // null.
                WorkBlackboard wcDataComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                Job job = wcDataComponent.values.GetValue(str_buildingIndicatorUpdateJob) as Job;
                Globals.SecondaryTicker.CancelJob(job);
                wcDataComponent.values.Remove(str_buildingIndicatorUpdateJob);

                // The part is detached before it is destroyed, so the mesh keeps no reference to a
                // dead animator; isAlive avoids destroying it twice.
                MeshAnimator indicator = baseMesh.getReferencePart(str_buildingIndicator);
                if (indicator != null && indicator.isAlive())
                {
                    baseMesh.removeReferencePart(str_buildingIndicator);
                    indicator.destroy();
                }
            }

            // The question sign is a reference part that other code creates; this method only
            // removes it.
            MeshAnimator indicatorQuestion = baseMesh.getReferencePart(SystemStrings.str_indicator);
            if (indicatorQuestion != null && indicatorQuestion.isAlive())
            {
                baseMesh.removeReferencePart(SystemStrings.str_indicator);
                indicatorQuestion.destroy();
            }
        }

        /// <summary>
        /// Decides whether the building gets an upgrade or build-ready indicator, creates it, keeps
        /// its animation in sync with feature availability through a repeating job, and positions
        /// it above the building.
        /// </summary>
        private static void arrangeBuildingIndicators(Entity entity, GameObjectDescriptor god)
        {
            MeshAnimation animationDataComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator baseMesh = animationDataComponent.Animator;

            // Local mesh bounds are scaled by the entity's X scale to find the building's
            // horizontal extent in world units.
            Bounds indicatorBounds = baseMesh.recalculateBounds();
            TransformController PositionComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);

            float objectXOffset;
            float objectXRight;
            // A negative X scale mirrors the mesh, so min and max swap. For bounds from -2 to 3
            // and scale -1, objectXOffset = 3 * -1 = -3 and objectXRight = -2 * -1 = 2, which
            // keeps objectXOffset as the left edge.
            if (PositionComponent.GetScaleX() > 0)
            {
                objectXOffset = indicatorBounds.min.x * PositionComponent.GetScaleX();
                objectXRight = indicatorBounds.max.x * PositionComponent.GetScaleX();
            }
            else
            {
                objectXOffset = indicatorBounds.max.x * PositionComponent.GetScaleX();
                objectXRight = indicatorBounds.min.x * PositionComponent.GetScaleX();
            }

            FeaturesMenuFeature featuresMenuFeature = null;
            FeatureBase upgradeFeature = null;
            Str strIndicatorType = null;

            // Case 1: the building is in the work0 sequence and is in either list. It prefers its
            // queueForWork feature and falls back to the features menu when that is absent. Both
            // lead to the build-ready indicator.
            if (baseMesh.getCurrentSequenceName() == SystemStrings.str_work0)
            {
                if (productionBuildingsList.Contains(god.getName()) ||
                    repairableBuildingsList.Contains(god.getName()))
                {
                    upgradeFeature = god.getFeature(SystemStrings.str_queueForWork);

                    if (upgradeFeature == null)
                    {
                        featuresMenuFeature = (FeaturesMenuFeature)god.getFeature(SystemStrings.str_featuresMenu);
                    }

                    strIndicatorType = str_housebuildready;
                }
            }
            else if (productionBuildingsList.Contains(god.getName()))
            {
                // Case 2: a production building in any other sequence. The menu is tracked only if
                // one of its currently valid features is a QueueForWorkFeature. This casts the
                // feature without a check, so such buildings are expected to have a features menu.
                List<FeatureBase> features = ((FeaturesMenuFeature)god.getFeature(SystemStrings.str_featuresMenu)).getValidFeatures();
                for (int i = 0; i < features.Count; i++)
                {
                    if (features[i].GetType() == typeof(QueueForWorkFeature))
                    {
                        featuresMenuFeature = (FeaturesMenuFeature)god.getFeature(SystemStrings.str_featuresMenu);
                        break;
                    }
                }

                strIndicatorType = str_houseupgradeready;
            }

            // No tracked feature means no indicator; this also covers repairable buildings outside
            // work0.
            if (upgradeFeature == null && featuresMenuFeature == null)
                return;

            // Loads the indicator animation chosen above. Its idle0 sequence is the not-ready
            // state and idle1 is the ready state.
            MeshAnimator buildingIndicator = AnimatorRegistry.createFromResource(strIndicatorType, true, false);
            float coeff = 1.0f;
            // With a factor of 1.0 this resets the indicator to unit scale.
            buildingIndicator.transform.localScale = new Vector3(coeff, coeff, coeff);

            buildingIndicator.setSequence(SystemStrings.str_idle0);
            baseMesh.addReferencePart(str_buildingIndicator, buildingIndicator);

            // job is declared before it is assigned so the lambda captures the variable and can
            // cancel its own job once the indicator has died.
            Job job = null;
            // Runs repeatedly on the secondary ticker with period 100 and updates the sign from
            // the tracked feature's canDoActions.
            job = Globals.SecondaryTicker.CreateJob(100, () =>
            {
                if (!buildingIndicator.isAlive())
                {
                    Globals.SecondaryTicker.CancelJob(job);
                    return;
                }

                if (upgradeFeature != null)
                {
                    if (upgradeFeature.canDoActions())
                    {
                        // HouseBuildReadyEvent fires only on the idle0 to idle1 transition, not on
                        // every tick while the feature stays ready.
                        if (buildingIndicator.getCurrentSequenceName() == SystemStrings.str_idle0)
                        {
                            Globals.Events.fireEvent<HouseBuildReadyEvent>(new HouseBuildReadyEvent());
                        }
                        buildingIndicator.setSequence(SystemStrings.str_idle1);

                    }
                    else
                    {
                        buildingIndicator.setSequence(SystemStrings.str_idle0);
                    }
                }
                else
                {
                    // In menu mode, the ready state needs some currently valid QueueForWorkFeature
                    // that can act. The menu is fetched again each tick because its valid features
                    // change over time.
                    bool hasQueueFeature = false;
                    List<FeatureBase> features = ((FeaturesMenuFeature)god.getFeature(SystemStrings.str_featuresMenu)).getValidFeatures();
                    for (int i = 0; i < features.Count; i++)
                    {
                        if (features[i].GetType() == typeof(QueueForWorkFeature) && features[i].canDoActions())
                        {
                            if (buildingIndicator.getCurrentSequenceName() == SystemStrings.str_idle0)
                            {
                                Globals.Events.fireEvent<HouseBuildReadyEvent>(new HouseBuildReadyEvent());
                            }
                            buildingIndicator.setSequence(SystemStrings.str_idle1);
                            hasQueueFeature = true;
                            break;
                        }
                    }

                    if (!hasQueueFeature)
                    {
                        buildingIndicator.setSequence(SystemStrings.str_idle0);
                    }
                }
            }, "updateIndicator", true, 0);

            // Stores the job on the entity's blackboard so removeIndicators can cancel it when the
            // descriptor unbinds.
            WorkBlackboard wcDataComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            wcDataComponent.values.SetValue(str_buildingIndicatorUpdateJob, job);

            // If the indicator is destroyed by another path, this handler cancels the job and
            // clears the blackboard key too, so no orphaned job keeps running.
            buildingIndicator.addDestroyHandler(delegate ()
            {
                Globals.SecondaryTicker.CancelJob(job);

                wcDataComponent.values.Remove(str_buildingIndicatorUpdateJob);
            });

            Vector3 localPosition;
            // A "buildingIndicator" dot placed on the entity takes priority over the bounds-based
            // fallback.
            Dot dot = DotRegistry.FindFirstDot(entity, str_buildingIndicator);
            if (dot != null)
            {
                Vector3 indicatorFullPos = DotRegistry.ComputeDotPosition(entity, dot, null, true);
                localPosition = new Vector3(indicatorFullPos.x, indicatorFullPos.y, -90.0f);
            }
            else
            {
                // Fallback position: X is the horizontal centre, since right - (right - left) / 2
                // = (left + right) / 2; with left -3 and right 2 that gives -0.5. Y is half the
                // scaled mesh height above the entity origin. Both include the entity's offset.
                localPosition = new Vector3(
                    PositionComponent.PositionX + objectXRight - (objectXRight - objectXOffset) / 2.0f + PositionComponent.Offset.x,
                    PositionComponent.PositionY + indicatorBounds.max.y * PositionComponent.GetScaleY() / 2.0f + PositionComponent.Offset.y,
                    -90.0f);
            }
            // The building indicator uses no correction and bobs up and down.
            arrangeIndicator(entity, buildingIndicator, localPosition, 0.0f, 0.0f, true);
        }

        /// <summary>
        /// Adds the indicator to the level's grid layer at the given X and Y, rounded to 2
        /// decimals, and optionally loops it up and down. Only X and Y of indicatorsPosition are
        /// read; depth is fixed at -100. It requires a loaded level object.
        /// </summary>
        private static void arrangeIndicator(Entity entity, MeshAnimator indicator, Vector3 indicatorsPosition,
            float xCorrector, float yCorrector, bool isMoving)
        {
            LevelObject lv = LevelObject.getLevelObject();
            float xPosIndicator = NIMathUtils.roundXdigits(indicatorsPosition.x + xCorrector, 2);
            float yPosIndicator = NIMathUtils.roundXdigits(indicatorsPosition.y - yCorrector, 2);
            // The final false argument is passed to addChild as given.
            lv.getGridLayer().addChild(indicator,
                new Vector3(xPosIndicator, yPosIndicator, -100),
                false);

            if (isMoving)
            {
                Vector3 startPos = indicator.transform.position;
                Vector2 v1 = new Vector2(startPos.x, startPos.y);
                // One bob cycle moves 0.16 up and then back down, each leg taking 1.05, so a full
                // cycle takes 2.1 and repeats indefinitely.
                Vector2 v2 = new Vector2(startPos.x, startPos.y + 0.16f);

                IDisposableHandle tween1 = TweenFactory.CreateVector2MoveTween(indicator.transform, v1, v2, true, 1.05f, EaseCurves2.EaseInOut);
                IDisposableHandle tween2 = TweenFactory.CreateVector2MoveTween(indicator.transform, v2, v1, true, 1.05f, EaseCurves2.EaseInOut);

                // The two tweens run in order inside one looping sequence.
                TweenSequence pingPong = new TweenSequence(new IDisposableHandle[] { tween1, tween2 }, true);
                pingPong.SetLoop(true);

                if (GameSettings.DebugMode() && DebugConfig.getBool("EnableMovingIndicators", true) == true)
                {
                    EditorFactories.TweenManager.AddTween(pingPong);
                }

                // When the indicator is destroyed, the tween registered under the str_indicator
                // key on the entity's TweenManager is destroyed with it.
                indicator.addDestroyHandler(() =>
                {
                    Events.TweenManager ts = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
                    if (ts != null)
                    {
                        ts.destroyTween(SystemStrings.str_indicator);
                    }
                });

                // The tween is registered on the entity only when a TweenManager component exists;
                // otherwise only the debug path above adds it.
                Events.TweenManager tweenStack = entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId);
                if (tweenStack != null)
                {
                    entity.GetComponentById<Events.TweenManager>(Events.TweenManager.TypeId).AddTween(SystemStrings.str_indicator, pingPong);
                }
            }
        }

        /// <summary>
        /// Called from bindHandler. It builds the building indicator and then places an existing
        /// question sign above the building. The bounds maths repeats arrangeBuildingIndicators
        /// because the question sign needs the same horizontal centre.
        /// </summary>
        private static void arrangeIndicators(Entity entity, GameObjectDescriptor god)
        {
            MeshAnimation animationDataComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator baseMesh = animationDataComponent.Animator;
            Bounds indicatorBounds = baseMesh.recalculateBounds();
            TransformController PositionComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);

            float objectXOffset;
            float objectXRight;
            if (PositionComponent.GetScaleX() > 0)
            {
                objectXOffset = indicatorBounds.min.x * PositionComponent.GetScaleX();
                objectXRight = indicatorBounds.max.x * PositionComponent.GetScaleX();
            }
            else
            {
                objectXOffset = indicatorBounds.max.x * PositionComponent.GetScaleX();
                objectXRight = indicatorBounds.min.x * PositionComponent.GetScaleX();
            }

            // This runs before the question-sign lookup, so the building indicator is created even
            // when the entity has no question sign.
            arrangeBuildingIndicators(entity, god);   // attempt to arrange building upgrade sign.

            // attempt to arrange question sign.
            MeshAnimator indicatorQuestion = baseMesh.getReferencePart(SystemStrings.str_indicator);
            // The question sign is optional; entities without one stop here.
            if (indicatorQuestion == null)
            {
                return;
            }
            Vector3 indicatorQuestionLocPos;
            // The question sign has its own dot; without one it sits at the full scaled mesh
            // height rather than half.
            Dot dot = DotRegistry.FindFirstDot(entity, SystemStrings.str_indicator);
            if (dot != null)
            {
                Vector3 buildingIndicatorPos = DotRegistry.ComputeDotPosition(entity, dot, null, false);
                indicatorQuestionLocPos = new Vector3(buildingIndicatorPos.x, buildingIndicatorPos.y, -90.0f);
            }
            else
            {
                // Same centring formula as for the building indicator, with the full height
                // indicatorBounds.max.y * scaleY added to PositionY.
                indicatorQuestionLocPos = new Vector3(
                    PositionComponent.PositionX + objectXRight - (objectXRight - objectXOffset) / 2.0f + PositionComponent.Offset.x,
                    PositionComponent.PositionY + indicatorBounds.max.y * PositionComponent.GetScaleY() + PositionComponent.Offset.y,
                    -90.0f);
            }

            Bounds indicatorQuestionBounds = indicatorQuestion.recalculateBounds();
            // Subtracting the sign's own bounds min.y shifts it so its lowest point rests on the
            // target position; for min.y = -0.3 the sign is raised by 0.3.
            arrangeIndicator(entity, indicatorQuestion, indicatorQuestionLocPos, 0.0f, indicatorQuestionBounds.min.y, true);
        }
        #endregion

        #region Game Logic
        /// <summary>
        /// Wires hooks, factories, listeners and shared windows. It must run before any level
        /// loads, since bindHandler, the windows and myLevelMainUIWindow are used from then on.
        /// </summary>
        public void initGameLogic()
        {
            // The descriptor manager calls these hooks for every bound or unbound entity, which is
            // how indicators follow descriptor changes.
            GameObjectDescriptorManager.bindHook = bindHandler;
            GameObjectDescriptorManager.unbindHook = unbindHandler;
            registerWindowFabrics();
            registerManuscriptFabrics();
            // Central router for named ActionEvents from menus, buttons and debug code. Unknown
            // actions fall through to the default case.
            Globals.Events.registerListener<ActionEvent>((evt) =>
            {
                switch (evt.ACTION)
                {
                    case "REPLAY_LEVEL":
                        replayLevel();
                        break;
                    case "PLAY_NEXT_LEVEL":
                        playNextLevel();
                        break;
                    // Asks for confirmation and replays only when the action button is pressed;
                    // cancelling does nothing.
                    case "REPLAY_LEVEL_WITH_CONFIRMATION":
                        {
                            ConfirmationWindowMesh confWind = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
                            confWind.setFirstText("%RESTART_LEVEL?%");
                            confWind.setActionButtonText("%YES_BTN%");
                            confWind.setCancelButtonText("%NO_BTN%");
                            confWind.setActionDelegate(delegate () {
                                replayLevel();
                            });
                        }
                        break;
                    // The pause window opens only when it is not already active and no tutorial,
                    // level-start window, foreword comic or achievement tooltip is showing;
                    // otherwise the request is silently dropped.
                    case "PAUSE_GAME":
                        if (myPauseWindow != null && !myPauseWindow.isActive())
                        {
                            if (!TutorialManager.isTutorialActive())
                            {
                                if (HermesLevel.myLevelStartWindow == null || !HermesLevel.myLevelStartWindow.isActive())
                                {
                                    if (LevelObject.getLevelObject().getForewordComics() == null)
                                    {
                                        if (myAchieveFoundTooltip == null || !myAchieveFoundTooltip.isActive())
                                        {
                                            // Remembers whether tutorial scripts were enabled and
                                            // disables them while the pause window is shown, so
                                            // the options window can see the previous state.
                                            OptionsWindow.lastTutorialScriptsState = ManuscriptEngine.isEnabledScriptsForType("tutorial");
                                            if (OptionsWindow.lastTutorialScriptsState)
                                            {
                                                ManuscriptEngine.enableScriptsForType("tutorial", false);
                                            }
                                            myPauseWindow.showNow();
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    // Confirmed return to the map, which also stops every playing sound first.
                    case "GOTO_MAP_WITH_CONFIRMATION":
                        {
                            ConfirmationWindowMesh confWind = Globals.Windows.openWindow<ConfirmationWindowMesh>(Str.create(GameSettings.ConfirmationWindowPath()), WindowType.System, default(Vector3), null);
                            confWind.setFirstText("%GOTO_MAP?%");
                            confWind.setActionButtonText("%YES_BTN%");
                            confWind.setCancelButtonText("%NO_BTN%");
                            confWind.setActionDelegate(delegate ()
                            {
                                Globals.Objects.StopAllSounds();
                                // A player who last entered through the debug map returns to it.
                                // The stored action is left unchanged, so later confirmations keep
                                // going to the debug map.
                                if (Globals.Tracker.GetString("LAST_MAP_ENTER_ACTION") == "GOTO_DEBUG_MAP")
                                {
                                    Globals.Levels.loadLevelOrWindow(strDataWindows_debugMap);
                                }
                                else
                                {
                                    // Here evt.ACTION is "GOTO_MAP_WITH_CONFIRMATION", and that
                                    // value is recorded as the last map entry action.
                                    Globals.Tracker.SetString("LAST_MAP_ENTER_ACTION", evt.ACTION);
                                    Globals.Levels.loadLevelOrWindow(strDataWindows_map);
                                }
                            });
                        }
                        break;
                    // Both names take the same path. The map briefing comic plays on the first
                    // visit only; its completion delegate sets MAP_COMICS_PLAYED so later visits
                    // load the map directly.
                    case "GOTO_MAP_FROM_LOBBY":
                    case "GOTO_MAP":
                        {
                            Globals.Tracker.SetString("LAST_MAP_ENTER_ACTION", evt.ACTION);

                            if (Globals.Tracker.GetBool("MAP_COMICS_PLAYED", false))
                            {
                                Globals.Levels.loadLevelOrWindow(strDataWindows_map);
                            }
                            else
                            {
                                loadAndRunBriefing(false, "Map", delegate () {
                                    Globals.Tracker.SetBool("MAP_COMICS_PLAYED", true);
                                    Globals.Levels.loadLevelOrWindow(strDataWindows_map);
                                });
                            }
                        }
                        break;
                    case "GOTO_DEBUG_MAP":
                        {
                            Globals.Tracker.SetString("LAST_MAP_ENTER_ACTION", evt.ACTION);
                            Globals.Levels.loadLevelOrWindow(strDataWindows_debugMap);
                        }
                        break;
                    case "GOTO_MENU":
                        Globals.Levels.loadLevelOrWindow(strDataWindows_mainMenuStandard);
                        break;
                    case "GOTO_OLYMPUS":
                        Globals.Levels.loadLevelOrWindow(strDataWindows_olympus);
                        break;
                    case "GOTO_OPTIONS":
                        Globals.Windows.openWindow<OptionsWindow>(strDataWindows_options, WindowType.System, default(Vector3), null);
                        break;
                    case "GOTO_ACHIEVES":
                        Globals.Windows.openWindow<AchievesWindow>(strDataWindows_achieves, WindowType.System, default(Vector3), null);
                        break;
                    case "GOTO_AUTHORS":
                        HermesBootManager.openAuthorsWindow();
                        break;
                    case "CHANGE_PLAYER":
                        HermesBootManager.openChangePlayerWindow();
                        break;
                    default:
                        // Any action starting with "PLAY_LEVEL_" passes the rest of the string to
                        // playLevel; for example "PLAY_LEVEL_12" passes "12". Any other unmatched
                        // action is ignored.
                        if (evt.ACTION.IndexOf("PLAY_LEVEL_") == 0)
                        {
                            playLevel(evt.ACTION.Substring("PLAY_LEVEL_".Length));
                        }
                        break;
                }
            }, false);

            // Created inactive; showUI activates it once a level is loaded.
            myLevelMainUIWindow = BaseObject.createObject<hermes.ui.LevelMainUIWindow>();
            myLevelMainUIWindow.setActive(false);
            myLevelMainUIWindow.transform.parent = transform;

            // The static null check means the rocket is built at most once, even if initGameLogic
            // runs again.
            if (myRocket == null)
            {
                myRocket = BaseObject.createObject<PrefabObject>();
                myRocket.setFromResource(Str.create("Prefabs/Rocket"));
                Globals.RegisterObject(myRocket);
                myRocket.transform.localPosition = new Vector3(0, -5, 510);
                myRocket.setActive(false);
                // The particle system is stopped right away so nothing plays until startFireworks.
                myRocketParticleSystem = myRocket.getPrefabInstance().GetComponent<ParticleSystem>();
                myRocketParticleSystem.Stop();
            }

            // The achievement tooltip is created in the SystemTop layer and positioned with a
            // configured vertical offset, then hidden until needed.
            myAchieveFoundTooltip = Globals.Windows.openWindow<AchieveFoundWindow>(strDataWindows_AchieveFound, WindowType.SystemTop, default(Vector3), null);
            myAchieveFoundTooltip.myPositionOffset = new Vector3 (0.29f, (float)AppConfig.AchieveTooltipOffsetY (), -1.0f);
            myAchieveFoundTooltip.hideNow();
            Globals.RegisterObject(myAchieveFoundTooltip);

            // The borders are built before the pause listener is registered; that listener hides
            // them whenever the game pauses and shows them when it resumes.
            createOuterBorders();

            Globals.Events.registerListener<App.Data.PauseChangedEvent>((evt) =>
            {
                setOuterBordersVisible(!Globals.IsPaused());
            }, false);

            // The win popup is opened once, then hidden and reused for every completed level.
            myLevelWinPopup = Globals.Windows.openWindow<LevelWinPopup>(strDataWindows_LevelWinPopup, WindowType.System, Vector3.zero, (BaseObject target) => null);
            myLevelWinPopup.hideNow();
            Globals.RegisterObject(myLevelWinPopup);

            // Collector's edition builds use a different pause window resource; both are hidden
            // until PAUSE_GAME shows them.
            if (GameSettings.IsCollectorsEdition())
            {
                myPauseWindow = Globals.Windows.openWindow<UIWindowPauseObject>(strDataWindows_PauseGameBox, WindowType.System, Vector3.zero, (BaseObject target) => null);
            }
            else
            {
                myPauseWindow = Globals.Windows.openWindow<UIWindowPauseObject>(strDataWindows_PauseGameBoxStandard, WindowType.System, Vector3.zero, (BaseObject target) => null);
            }
            myPauseWindow.hideNow();
            Globals.RegisterObject(myPauseWindow);

            // Handles triggers completed by level logic. Only the three names below are handled;
            // others are ignored.
            Globals.Events.registerListener<TriggerCompletedEvent>((TriggerCompletedEvent action) =>
            {
                switch (action.TRIGGER_ACTION)
                {
                    // The parameter is cast to string, so a craft.open trigger must carry the
                    // recipe name as a string.
                    case "craft.open":
                        Globals.Descriptors.getCraftRecipeByName(Str.create((string)action.myParameter)).setIsOpenByUser(true);
                        Globals.Events.fireEvent<CraftRecipeOpenEvent>(new CraftRecipeOpenEvent((string)action.myParameter));
                        break;

                    // Unlike craft.open, this converts the parameter with ToString, so any
                    // parameter type works.
                    case "achieveCompleted":
                        string achiveName = action.myParameter.ToString();
                        AchieveManager.setAchieveCompleted(achiveName, true);
                        break;

                    // Runs at most once per level: a level already marked completed returns at
                    // once, so duplicate triggers cannot repeat scoring or the win sequence.
                    case "levelCompleted":
                        LevelObject levelObject = LevelObject.getLevelObject();
                        Guard.NullLocalVariable(levelObject, "levelObject");
                        if (levelObject.isCompleted())
                            return;

                        levelObject.setCompleted(true);
                        // A fog screen in the SystemTop layer covers the level until the delayed
                        // completion job destroys it.
                        var fogScreen = Globals.Windows.createFogScreen(WindowType.SystemTop);
                        fogScreen.name = "fog: levelCompleted";

                        // For numbered levels in a flagged mode, the time is taken now; for other
                        // modes it stays 0.
                        int levelTime = 0;
                        int levelNum = levelObject.getLevelNum();
                        if ((levelNum >= 0) && (Globals.IsCurrentModeFlagged()))
                        {
                            levelTime = (int)Globals.GetLevelTime ();
                        }

                        Globals.Events.fireEvent<ActionEvent>(new ActionEvent("levelCompleted", null));

                        // Deferred work for numbered levels (levelNum >= 0): fireworks, scoring,
                        // and writing per-profile records to the Tracker. Negative level numbers
                        // skip all of it.
                        Globals.PrimaryTicker.CreateJob(0, delegate ()
                        {
                            if (levelNum >= 0)
                            {
                                startFireworks(true);
                                // Two fireworks sound bursts, the second starting 3000 after the
                                // first.
                                playFireworksSound(0);
                                playFireworksSound(3000);

                                // Retries the time read if it was still 0 when the trigger
                                // arrived.
                                if (Globals.IsCurrentModeFlagged() && levelTime == 0)
                                {
                                    levelTime = (int)Globals.GetLevelTime ();
                                }

                                Globals.MainLogic.setVariableValue(SystemStrings.str_lastLevelTime, levelTime);

                                // Fewer stars need more time: with thresholds of 60, 90 and 120
                                // for three, two and one star, a time of 75 gives 2 stars and 130
                                // gives 0.
                                int levelStars = 0;
                                if (levelTime < levelObject.getLevel3StarsTime())
                                    levelStars = 3;
                                else if (levelTime < levelObject.getLevel2StarsTime())
                                    levelStars = 2;
                                else if (levelTime < levelObject.getLevel1StarsTime())
                                    levelStars = 1;
                                Globals.MainLogic.setVariableValue(SystemStrings.str_lastLevelStars, levelStars);

                                string profile = Globals.GetCurrentMode().String;
                                // Tracker keys are prefixed by the current mode's name, so each
                                // mode keeps its own records. The best star count only increases.
                                int prevLevelStars = Globals.Tracker.GetInt(profile + "_STARS_LEVEL_" + levelNum);
                                if (levelStars > prevLevelStars)
                                    Globals.Tracker.SetInt(profile + "_STARS_LEVEL_" + levelNum, levelStars);

                                // Only an improvement is saved. With a previous value of 5 and a
                                // current value of 8, the level record becomes 8 and the global
                                // total grows by 3; with a current value of 4 nothing is saved.
                                int faith = TypeConvert.asInt(Globals.MainLogic.getVariable(HermesStrings.str_faithInGods).getValue());
                                int prevFaith = Globals.Tracker.GetInt(profile + "_FAITH_IN_GODS_" + levelNum);
                                int deltaFaith = faith - prevFaith;
                                if (deltaFaith > 0)
                                {
                                    Globals.Tracker.SetInt(profile + "_FAITH_IN_GODS_" + levelNum, faith);
                                    int globalFaith = Globals.Tracker.GetInt(profile + "_GLOBAL_FAITH_IN_GODS");
                                    Globals.Tracker.SetInt(profile + "_GLOBAL_FAITH_IN_GODS", globalFaith + deltaFaith);
                                }
                                // The delta is exposed even when it is zero or negative.
                                Globals.MainLogic.getVariable(HermesStrings.str_deltaFaithInGods).setValue(deltaFaith);

                                Globals.Tracker.SetBool(profile + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", true);
                                Globals.Tracker.SetBool(profile + "_COMPLETED_LEVEL_" + levelNum, true);

                                int playTimes = Globals.Tracker.GetInt(profile + "_PLAY_TIMES_LEVEL_" + levelNum);
                                Globals.Tracker.SetInt(profile + "_PLAY_TIMES_LEVEL_" + levelNum, playTimes + 1);

                                // The stored best time is replaced when no positive best exists
                                // yet, or when the new time is positive and shorter; for example,
                                // a best of 100 and a new time of 80 store 80. prevLevelTime ends
                                // up holding the best time to display.
                                int prevLevelTime = Globals.Tracker.GetInt(profile + "_BEST_TIME_LEVEL_" + levelNum);
                                if (((prevLevelTime > 0) && (levelTime > 0) && (levelTime < prevLevelTime))
                                    || (prevLevelTime <= 0))
                                {
                                    Globals.Tracker.SetInt(profile + "_BEST_TIME_LEVEL_" + levelNum, levelTime);
                                    prevLevelTime = levelTime;
                                }
                                Globals.MainLogic.setVariableValue(SystemStrings.str_lastLevelBestTime, prevLevelTime);

                                // For level numbers 34 and above, each completion increments the
                                // ritual.ready variable by 1.
                                if (levelNum >= 34)
                                {
                                    Globals.MainLogic.getVariable(strRitualReady).inc(1);
                                }
                            }
                        }, "levelCompleted", false, 0);

                        // The level UI is shown for the completion sequence, subject to the pause
                        // rule in showUI.
                        showUI(true);

                        int completedDelay = AppConfig.LevelCompletedEventDelay();
                        float startTime = Time.realtimeSinceStartup;
                        int elapsed = (int)((Time.realtimeSinceStartup - startTime) * 1000f);
                        int waitTime = completedDelay - elapsed;
                        if (waitTime < 0)
                        {
                            waitTime = 0;
                        }

                        // After the configured delay this job pauses the game, removes the fog,
                        // stops the fireworks, and then runs the level afterword.
                        var jobLevelCompleted = Globals.SecondaryTicker.CreateJob(waitTime, delegate () {
                            GameTime.SetPaused(true);
                            if (fogScreen != null)
                            {
                                fogScreen.destroy();
                            }

                            stopAndHideFireworks();

                            // The win popup appears only after the afterword finishes. Achievement
                            // listening stops and all music and sounds are stopped before the win
                            // sound plays.
                            processAfterword(levelObject, delegate () {
                                AchieveManager.stopListen();
                                myLevelWinPopup.initialize();
                                myLevelWinPopup.show();
                                Globals.Objects.StopMusic(false);
                                Globals.Objects.StopAllSounds();
                                Globals.Objects.TryPlaySound("win_window", false, 8, false);
                            });
                        }, "LevelCompletedJob", false, 0);

                        // If the level is destroyed before the delayed job runs, the job is
                        // cancelled so it does not act on a level that no longer exists.
                        levelObject.addDestroyHandler(delegate () {
                            Globals.SecondaryTicker.CancelJob(jobLevelCompleted);
                        });
                        break;
                }
            }, false);

            // Copies an externally set resource amount into the logic variable of the same name;
            // names without a variable are ignored.
            Globals.Events.registerListener<ResourceSetEvent>((evt) =>
            {
                CalcVarBase variable = Globals.MainLogic.tryGetVariable(evt.RESOURCE_NAME);
                if (variable != null)
                {
                    variable.setValue(evt.AMOUNT);
                }
            }, false);

            // Runs for each entity whose role type is "character". It makes sure the entity has a
            // work queue and a speed provider, adding them only when missing, so running it again
            // on the same entity replaces the getters rather than duplicating components.
            Globals.Descriptors.registerRoleTypeHandler(Str.create("character"), (Entity character, Str role) =>
            {
                WorkQueueFeature workQueue = character.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
                if (workQueue == null)
                {
                    workQueue = character.AddAndGetComponent<WorkQueueFeature>(Globals.Text.CreateComponent<WorkQueueFeature>());
                }
                ValueProvider speedProvider = character.GetComponentById<ValueProvider>(ValueProvider.TypeId);
                if (speedProvider == null)
                {
                    speedProvider = character.AddAndGetComponent<ValueProvider>(Globals.Text.CreateComponent<ValueProvider>());
                }

                // Getters are lambdas evaluated on each call, so changes to the EELevelObject
                // coefficients take effect immediately.
                if (role == SystemStrings.str_worker)
                {
                    // Workers multiply both the character and the worker coefficients for movement
                    // and for job speed.
                    speedProvider.Getter = () => AppConfig.WorkerSpeed() * EELevelObject.myCharacterRunSpeedCoeff * EELevelObject.myWorkerRunSpeedCoeff;
                    workQueue.ValueGetter = () => EELevelObject.myCharacterJobSpeedCoeff * EELevelObject.myWorkerJobSpeedCoeff;
                }
                else
                {
                    // Other character roles use the base character speed but still multiply by
                    // both run coefficients; their job speed uses only the character coefficient.
                    speedProvider.Getter = () => AppConfig.CharacterSpeed() * EELevelObject.myCharacterRunSpeedCoeff * EELevelObject.myWorkerRunSpeedCoeff;
                    workQueue.ValueGetter = () => EELevelObject.myCharacterJobSpeedCoeff;
                }
            });

            // The "people" role type gets the same components as characters, but only the
            // character coefficients apply.
            Globals.Descriptors.registerRoleTypeHandler(Str.create("people"), (Entity character, Str role) =>
            {
                WorkQueueFeature workQueue = character.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
                if (workQueue == null)
                {
                    workQueue = character.AddAndGetComponent<WorkQueueFeature>(Globals.Text.CreateComponent<WorkQueueFeature>());
                }
                ValueProvider speedProvider = character.GetComponentById<ValueProvider>(ValueProvider.TypeId);
                if (speedProvider == null)
                {
                    speedProvider = character.AddAndGetComponent<ValueProvider>(Globals.Text.CreateComponent<ValueProvider>());
                }

                speedProvider.Getter = () => AppConfig.CharacterSpeed() * EELevelObject.myCharacterRunSpeedCoeff;
                workQueue.ValueGetter = () => EELevelObject.myCharacterJobSpeedCoeff;
            });
        }

		/// <summary>
		/// Requires initGameLogic to have created the rocket. The loop flag is written to the
		/// particle system's main module before playing.
		/// </summary>
		public static void startFireworks(bool loop = false) {
            var mainModule = myRocketParticleSystem.main;
            mainModule.loop = loop;
            myRocketParticleSystem.Play ();
			myRocket.setActive (true);
		}

		/// <summary>
		/// Stops emission and hides the rocket.
		/// </summary>
		public static void stopAndHideFireworks() {
            myRocketParticleSystem.Stop();
            myRocket.setActive (false);
		}

		/// <summary>
		/// Schedules four fireworks sounds relative to delay: at delay, +1500, +2250 and +2500.
		/// Called with 0 and then 3000, they play at 0, 1500, 2250, 2500, 3000, 4500, 5250 and
		/// 5500.
		/// </summary>
		public void playFireworksSound(int delay) {
			Globals.PrimaryTicker.CreateJob (delay, delegate () {
				Globals.Objects.TryPlaySound("Fireworks 1", false, 8, false);
			}, "FireLaunch", false, 0);
			Globals.PrimaryTicker.CreateJob (delay + 1500, delegate () {
				Globals.Objects.TryPlaySound("Fireworks 2", false, 8, false);
			}, "FireBoom1", false, 0);
			Globals.PrimaryTicker.CreateJob (delay + 2250, delegate () {
				Globals.Objects.TryPlaySound("Fireworks 2", false, 8, false);
			}, "FireBoom2", false, 0);
            Globals.PrimaryTicker.CreateJob (delay + 2500, delegate () {
                Globals.Objects.TryPlaySound("Fireworks 3", false, 8, false);
            }, "FireAfter", false, 0);
        }

        /// <summary>
        /// Builds two 25.6 by 7.4 planes under a shared holder, at Y = 12.8 above and below the
        /// holder's origin.
        /// </summary>
        public void createOuterBorders() {
            myScreenBordersHolder = BaseObject.createObject<BaseObject>();
            myScreenBordersHolder.name = "ScreenBordersHolder";
            Globals.RegisterObject(myScreenBordersHolder);

            BaseObject screenBorderObjectUp = BaseObject.createObject<BaseObject>();
            screenBorderObjectUp.name = "screenBorderObjectTop";
            MeshUtils.createPlaneMesh(screenBorderObjectUp, 25.6f, 7.4f);
            myScreenBordersHolder.addChild(screenBorderObjectUp, new Vector3(0, 12.8f, 0), false);

            // Both planes get the HSBA shader with the same adjustment vector, set through the
            // renderer's material.
            MeshRenderer renderer = screenBorderObjectUp.GetComponent<MeshRenderer>();
            renderer.material.shader = MaterialUtils.shaderHSBA;
            renderer.material.SetVector("_HSLAAdjust", new Vector4(0.0f, 0.0f, -100.0f, 1.0f));

            BaseObject screenBorderObjectDown = BaseObject.createObject<BaseObject>();
            screenBorderObjectDown.name = "screenBorderObjectBottom";
            MeshUtils.createPlaneMesh(screenBorderObjectDown, 25.6f, 7.4f);
            myScreenBordersHolder.addChild(screenBorderObjectDown, new Vector3(0, -12.8f, 0), false);

            renderer = screenBorderObjectDown.GetComponent<MeshRenderer>();
            renderer.material.shader = MaterialUtils.shaderHSBA;
            renderer.material.SetVector("_HSLAAdjust", new Vector4(0.0f, 0.0f, -100.0f, 1.0f));
        }

        /// <summary>
        /// The null check allows calls before createOuterBorders has run.
        /// </summary>
        public void setOuterBordersVisible(bool isVisible) {
            if (myScreenBordersHolder != null) {
                myScreenBordersHolder.setActive(isVisible);
            }
        }

        #region Windows
        /// <summary>
        /// Each call opens a new authors window in the System layer and returns it.
        /// </summary>
        public static AuthorsWindow openAuthorsWindow()
        {
            AuthorsWindow wind = Globals.Windows.openWindow<AuthorsWindow>(strDataWindows_authors, WindowType.System, default(Vector3), null);
            return wind;
        }

        public static ChangePlayerWindow openChangePlayerWindow()
        {
            ChangePlayerWindow wind = Globals.Windows.openWindow<ChangePlayerWindow>(strDataWindows_changePlayerWindow, WindowType.System, default(Vector3), null);
            return wind;
        }

        /// <summary>
        /// Registers factories by window path. The map and the debug map share the same factory
        /// type, with a separate instance for each.
        /// </summary>
        private void registerWindowFabrics()
        {
            Globals.Windows.registerWindowFabric(strDataWindows_mainMenuStandard, new MainMenuWindowFabric());
            Globals.Windows.registerWindowFabric(strDataWindows_map, new HermesMapWindowFabric());
            Globals.Windows.registerWindowFabric(strDataWindows_debugMap, new HermesMapWindowFabric());
            Globals.Windows.registerWindowFabric(strDataWindows_olympus, new OlympusWindowFabric());
        }

        /// <summary>
        /// Adds the face tutorial box as a manuscript factory class.
        /// </summary>
        private void registerManuscriptFabrics()
        {
            Manuscript.addFactoryClass(new hermes.manuscript.OpenFaceTutorialBox());
        }
        #endregion
        /// <summary>
        /// Registers the game's enumerations, styles, skins and sprite names; all are static
        /// registrations.
        /// </summary>
        public override void onSetupEnumerations()
        {
            ActionEnumerations.Register();
            FontStyles.RegisterFontStyles();
            TextAlignments.RegisterAlignments();
            RoleEnumerations.Register();
            ProgressbarSkins.RegisterSkins();
            HoverableSpriteObjectSkins.RegisterSkins();
            SpriteNames.RegisterNames();
        }
        #endregion

        /// <summary>
        /// Per-frame work. The first-click check runs before the base update, and camera aspect
        /// fitting runs only when enabled and the game is not paused.
        /// </summary>
        public override void Update()
        {
			processShortcuts();
            base.Update();

            if (GameSettings.AdjustCamera() && !Globals.IsPaused())
            {
                // Fits the main camera between 21:9 and 4:3 with the value 5.4, then removes the
                // four named layers from its culling mask every frame.
                CameraUtils.adjustBetween_21x9_And_4x3(Globals.MainCamera(), 5.4f);
                CameraUtils.excludeLayer(Globals.MainCamera(), "Offscreen");
                CameraUtils.excludeLayer(Globals.MainCamera(), "Offscreen1");
                CameraUtils.excludeLayer(Globals.MainCamera(), "CompoundButton");
                CameraUtils.excludeLayer(Globals.MainCamera(), "SlideArea");
            }
        }

        /// <summary>
        /// After the base change-player handling, reloads the achievement config for the new
        /// player. A load failure is recorded, and the reset runs either way.
        /// </summary>
        protected override void onChangePlayerHandler(IntPayloadEvent evt)
        {
            base.onChangePlayerHandler(evt);

            try
            {
                AchieveManager.loadConfig("achieve");
            }
            catch (Exception ex)
            {
                Globals.Errors.registerException(ex, string.Empty);
            }

            AchieveManager.reset("achieve");
        }

        /// <summary>
        /// Restores the profile when the main menu appears: it loads the tracker if needed, selects
        /// the logged-in player, shows the name, and reapplies a saved camera saturation.
        /// </summary>
        private void onMainMenuLoaded(UIWindowBaseObject windowObject)
        {
            // The tracker file is loaded only once; later menu loads skip this block.
            if (!Globals.Tracker.IsAvailable())
            {
                try
                {
                    Globals.Tracker.LoadFromFile();
                }
                catch (Exception)
                {
                    // A corrupt or unreadable file resets the tracker and shows an info window.
                    // The player is chosen only after that window closes, through a job with delay
                    // 0.
                    Globals.Tracker.Reset();

                    InfoWindow window = Globals.Windows.openWindow<InfoWindow>(strDataWindows_infoWindow, ni.ui.WindowType.System, default(Vector3), null);
                    window.setInfoText("%USER_PROFILES_INFO_FILE_ERROR%");
                    window.setClosedDelegate(delegate () {
                        Globals.PrimaryTicker.CreateJob(0, delegate () {
                            tryToChangePlayer(Globals.Tracker.getLoggedPlayerIndex(), null);
                            ((MainMenuWindow)windowObject).setUserName(Globals.Tracker.GetCurrentPlayerName());
                        }, "SetOrCreatePlayerJob", false, 0);
                    });
                    // Returns early, so the saturation step below is skipped on this path.
                    return;
                }
            }

            tryToChangePlayer(Globals.Tracker.getLoggedPlayerIndex(), null);
            ((MainMenuWindow)windowObject).setUserName(Globals.Tracker.GetCurrentPlayerName());

            // Saturation is stored per logged-in player and defaults to 0. Zero leaves the camera
            // untouched; any other value adds or reuses an HsbaEffect with the saturation in the
            // second component.
            float saturation = Globals.Tracker.GetFloat(
                Globals.Tracker.getLoggedPlayerIndex(), "HSBA.saturation", 0);
            if (NIMathUtils.notZero(saturation))
            {
                Camera camera = Globals.MainCamera();
                HsbaEffect cmp = TransformUtils.GetOrAddComponent<HsbaEffect>(camera.gameObject);
                cmp.HslaAdjust = new Vector4(0.0f, saturation, 0.0f, 1.0f);
                cmp.enabled = true;
                cmp.updateShader();
            }
        }

        /// <summary>
        /// Sets up each newly loaded level. Everything is skipped while the game is paused.
        /// </summary>
        protected override void onLevelLoadedHandler(LevelLoadedEvent anEvent)
        {
            base.onLevelLoadedHandler(anEvent);

            if (!Globals.IsPaused())
            {
                preloadObjectsCreatedAtLevel(anEvent.levelObject as EELevelObject);

                // Records the last played level and marks it as not completed; the level-completed
                // handler sets the completed flag back to true.
                int levelNum = anEvent.levelObject.getLevelNum();
                Globals.Tracker.SetInt(Globals.GetCurrentMode() + "_LAST_PLAYED_LEVEL", levelNum);
                Globals.Tracker.SetBool(Globals.GetCurrentMode() + "_WAS_LAST_PLAYED_LEVEL_COMPLETED", false);

                Globals.Levels.createUnshadingTween(0.5f);

                // Every craft recipe starts each level closed to the user; craft.open triggers
                // reopen them one by one.
                List<CraftRecipe> recipes = Globals.Descriptors.getCraftRecipes();
                for (int i = 0; i < recipes.Count; i++)
                {
                    recipes[i].setIsOpenByUser(false);
                }

                // UI initialization is deferred to a job with delay 0 rather than running during
                // the load event.
                Globals.PrimaryTicker.CreateJob(0, delegate () {
                    myLevelMainUIWindow.initialize();
                    showUI(true);
                }, "ShowLevelUIJob", false, 0);

                Globals.MainLogic.getVariable(SystemStrings.str_IsTutorialActive).setValue(0);

                // After the foreword, a pending briefing delegate takes priority over starting
                // gameplay.
                processForeword(anEvent.levelObject, delegate () {
                    // The delegate is cleared before it is invoked, so a re-entrant call cannot
                    // run it twice.
                    if (myBriefingCompletedDelegate != null)
		            {
			            VoidAction bd = myBriefingCompletedDelegate;
			            myBriefingCompletedDelegate = null;
			            bd();
                    }
                    else if (anEvent.levelObject != null)
                    {
                        // Gameplay starts paused and waiting for touch. processShortcuts ends the
                        // wait on the first click outside any window, and this job, after 100,
                        // sets myWaitForFirstClick so that click is accepted.
                        GameTime.SetWaitingForTouch(true);
                        GameTime.SetPaused(true);
                        Globals.PrimaryTicker.CreateJob(100, delegate () {
                            AchieveManager.startListen();

                            myWaitForFirstClick = true;

                            EELevelObject eelo = (EELevelObject)anEvent.levelObject;
                            eelo.startTasksListening();}, "gameplay:started", false, 0);
                    }
                });

                // Achievement listening always stops when the level is destroyed. Achievements and
                // the tracker are saved here only when the level was left uncompleted.
                anEvent.levelObject.addDestroyHandler(delegate () {
                    AchieveManager.stopListen();

                    if (!anEvent.levelObject.isCompleted())
                    {
                        AchieveManager.save("achieve");
                        Globals.Tracker.Save(false);
                    }
                });
            }
        }

        /// <summary>
        /// Hides the level UI and the win popup after the base unload handling.
        /// </summary>
        protected override void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
        {
            base.onLevelUnLoadedHandler(anEvent);

            showUI (false);
            myLevelWinPopup.hideNow();
        }

        private void preloadObjectsCreatedAtLevel(EELevelObject lo)
        {
            // Preload objects created with action CreateObjectAction
            // If object isn't preloaded, it will be loaded when CreateObjectAction call XmlActionsProcessor
            // and this may cause hang of the game.

            if (lo != null)
            {
                // Scans every entity on every layer for repairable buildings. For each, the
                // workCompleted feature's ChangeMeshAnimator sequence names the building's
                // post-repair descriptor, whose createObject actions list the objects to preload.
                for (var i = 0; i < GameSettings.LayersNumber(); i++)
                {
                    List<Entity> entities = lo.getEntities(i);
                    for (int it = 0; it < entities.Count; it++)
                    {
                        Entity entity = entities[it];
                        
                        var buildingComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
                        if (buildingComponent != null)
                        {
                            if (buildingComponent.descriptor != null)
                            {
                                // Only repairable buildings are scanned.
                                if (repairableBuildingsList.Contains(buildingComponent.descriptor.getName()))
                                {
                                    FeatureBase featureBase = buildingComponent.descriptor.getFeature(SystemStrings.str_workCompleted);
                                    if (featureBase != null)
                                    {
                                        ChangeMeshAnimator action = featureBase.getActionByType(SystemStrings.str_changeMeshAnimator) as ChangeMeshAnimator;
                                        if (action != null)
                                        {
                                            // The post-repair descriptor name is the building
                                            // name, '#', and the sequence; for building
                                            // "tradetent" and sequence S the lookup is
                                            // "tradetent#S".
                                            string descriptorName = buildingComponent.descriptor.getName().String + "#" + action.getSequence();
                                            var gameObjectDescriptor = Globals.Descriptors.getGameObjectDescriptor(Str.create(descriptorName));
                                            if (gameObjectDescriptor != null)
                                            {
                                                List<FeatureBase> features = gameObjectDescriptor.getFeatures();
                                                for (int j = 0; j < features.Count; j++)
                                                {
                                                    // Every createObject action on every feature of that
                                                    // descriptor is preloaded; non-matching action types
                                                    // are skipped by the cast check.
                                                    List<ActionBase> actions = features[j].getActionsByType(SystemStrings.str_createObject);
                                                    for (int k = 0; k < actions.Count; k++)
                                                    {
                                                        CreateObjectAction createAction = actions[k] as CreateObjectAction;
                                                        if (createAction != null)
                                                        {
                                                            var descriptor = Globals.Descriptors.getDescriptor(createAction.getRole());
                                                            if (descriptor != null)
                                                            {
                                                                // The entity is built from the role descriptor's
                                                                // mesh serializer, its animator is destroyed if one
                                                                // was created, and the entity is passed to
                                                                // Globals.Text.AddEntity.
                                                                MeshAnimatorSerializer mas = new MeshAnimatorSerializer(descriptor.getName());
                                                                Entity createdEntity = mas.createEntity(null);

                                                                var animationDataComponent = createdEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                                                                if (animationDataComponent.Animator != null)
                                                                {
                                                                    animationDataComponent.Animator.destroy();
                                                                }

                                                                Globals.Text.AddEntity(createdEntity);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
