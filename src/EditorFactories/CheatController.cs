/*
 * Turns named shortcut ids into debug and editor actions: time-scale control, resource and booster
 * grants, level completion, UI toggles, and opening the level and mesh animator editors.
 * RegisterShortcuts must run first; it pairs each id with an action and a predicate, registers the
 * two editor window factories and subscribes OnKeyDown to key presses. The global pause flag
 * (Globals.IsPaused) acts as an editor-mode switch shared by all of it. Most predicates allow
 * their action only while that flag is off, and OnKeyDown forwards keys to the editors only while
 * it is on. The editor instances live in static fields that the Create and Clear methods set and
 * reset, and other code reads them through the Get methods.
 */
using System;
using ni.events;
using ni.ui;
using UnityEngine;
using ni.ui.shortcuts;
using UnityEngine.UI;
using ni.utils;
using ni.ui.std;
using ni.game.logic;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.gameresources;
using ni.utils.str;
using System.IO;
using ni.camera;

namespace EditorFactories {
    /// <summary>
    /// Holds all state in static fields, so every caller shares one set of editors, cached panels
    /// and easing combiners for the life of the process.
    /// </summary>
    public static class CheatController {

        /// <summary>
        /// Resource path that OpenCheatWindow passes to the window system when it opens the debug
        /// options window.
        /// </summary>
        private static readonly Str str_openCheatWindow = Str.create("Data/Windows/CheatPropertiesWindow");

        /// <summary>
        /// Shortcut ids looked up by the shortcut system; each one below is bound to a matching
        /// action and predicate in RegisterShortcuts.
        /// </summary>
        private static readonly Str shortcutUpgradeAllBuildingsInLevel = Str.create("editor.upgradeBuildings");

        private static readonly Str shortcutTogglePause = Str.create("gameplay.pause");

        private static readonly Str shortcutToggleSlowTime = Str.create("gameplay.time.slow");

        private static readonly Str shortcutToggleFastTime = Str.create("gameplay.time.fast");

        private static readonly Str shortcutAddResources = Str.create("cheat.addResources");

        private static readonly Str shortcutAddGlobalFaithInGods = Str.create("cheat.addGlobalFaithInGods");

        private static readonly Str shortcutToggleUI = Str.create("cheat.toggleUI");

        private static readonly Str shortcutToggleBorder = Str.create("cheat.toggleBorder");

        private static readonly Str shortcutUnlockAllSpots = Str.create("cheat.unlockAllSpots");

        private static readonly Str shortcutLvlComplete = Str.create("cheat.levelCompleted");

        private static readonly Str shortcutOpenCheatWindow = Str.create("cheat.openCheatWindow");

        private static readonly Str shortcutWood = Str.create("cheat.booster.wood.amulet");

        private static readonly Str shortcutStone = Str.create("cheat.booster.stone.amulet");

        private static readonly Str shortcutRunSpeed = Str.create("cheat.booster.runspeed.amulet");

        private static readonly Str shortcutExpSpeed = Str.create("cheat.booster.jobspeed.amulet");

        private static readonly Str shortcutLevelUpSpeed = Str.create("cheat.booster.levelup.amulet");

        private static readonly Str shortcutGather = Str.create("cheat.booster.gather.amulet");

        private static readonly Str shortcutProduce = Str.create("cheat.booster.produce.amulet");

        private static readonly Str shortcutProdSpeed = Str.create("cheat.booster.productionspeed.amulet");

        private static readonly Str shortcutWorkerRun = Str.create("cheat.booster.worker.runspeed.amulet");

        private static readonly Str shortcutWorkerExp = Str.create("cheat.booster.worker.jobspeed.amulet");

        private static readonly Str shortcutWorkerAdd = Str.create("cheat.booster.worker.add.amulet");

        private static readonly Str shortcutOpenResourcesBalance = Str.create("cheat.openResourcesBalanceWindow");

        private static readonly Str shortcutChangeCamSaturation = Str.create("cheat.changeCameraSaturation");

        private static readonly Str shortcutReturnZoom = Str.create("cheat.returnZoom");

        private static readonly Str shortcutTimeFaster = Str.create("gameplay.time.faster");

        private static readonly Str shortcutTimeSlower = Str.create("gameplay.time.slower");

        private static readonly Str shortcutOpenLevelEditor = Str.create("cheat.openLevelEditor");

        private static readonly Str shortcutOpenMeshAnimatorEditor = Str.create("cheat.openMeshAnimatorEditor");

        /// <summary>
        /// Set by CreateKeyCheats and cleared by ClearKeyCheats; while it is non-null, OnKeyDown
        /// forwards paused key presses to it.
        /// </summary>
        private static global::AnimationEditor.LevelEditor levelEditor = null;

        /// <summary>
        /// Set by CreateDebugCheats and cleared by ClearDebugCheats; it gets key presses in
        /// OnKeyDown the same way as levelEditor.
        /// </summary>
        private static global::AnimationEditor.MeshAnimatorEditor meshAnimatorEditor = null;

        /// <summary>
        /// Caches the opened debug options window so OpenCheatWindow opens it only while this is
        /// null; nothing in this class sets it back to null.
        /// </summary>
        private static global::EditorPanels.DebugOptionsWindow debugOptionsWindow = null;

        /// <summary>
        /// Created lazily by the first SpawnStarParticles call and reused by later calls to raise
        /// its emission rate.
        /// </summary>
        public static ni.game.based.ParticlesObject StarParticles;

        /// <summary>
        /// Passed straight to CameraUtils.adjustBetween_21x9_And_4x3 by ReturnZoom.
        /// </summary>
        private const float ReturnZoomRatio = 5.4f;

        /// <summary>
        /// Tracks the one balance panel that ShowResourcesBalance keeps on screen, so a new call
        /// can destroy the previous panel before creating another.
        /// </summary>
        private static ResourcesBalancePanel resourcesBalancePanel;

        /// <summary>
        /// Easing combiners are created on the first slow or fast tween and reused after that, so
        /// repeated shortcut presses do not allocate new ones.
        /// </summary>
        private static FloatCombiner slowTimeEase;

        private static FloatCombiner fastTimeEase;

        public static void CreateKeyCheats() {
            levelEditor = (new global::AnimationEditor.LevelEditor());
        }

        public static void ClearKeyCheats() {
            levelEditor = (null);
        }

        public static void CreateDebugCheats() {
            meshAnimatorEditor = (new global::AnimationEditor.MeshAnimatorEditor(null));
        }

        public static void ClearDebugCheats() {
            meshAnimatorEditor = (null);
        }

        /// <summary>
        /// Opens the level editor on a given level. It exits quietly when no level is loaded, and
        /// it throws ModuleConfigException when levelNumber is outside 1 to LevelsNumber plus
        /// TestLevelsNumber. For example, with 20 regular and 3 test levels, 23 is accepted and 24
        /// throws.
        /// </summary>
        public static void LoadTempLevel(int levelNumber) {
            LevelObject levelObject = LevelObject.getLevelObject();
            if(levelObject == null) {
                return;
            }
            if(levelNumber > global::App.Collections.GameSettings.LevelsNumber() + global::App.Collections.GameSettings.TestLevelsNumber() || levelNumber < 1) {
                throw new ModuleConfigException("Level num must be between 1 and " + (global::App.Collections.GameSettings.LevelsNumber() + global::App.Collections.GameSettings.TestLevelsNumber()) + " but was " + levelNumber);
            }
            // Removes any earlier temporary level folder, with its contents, so the editor starts
            // without files from a previous session.
            String tempLevelPath = global::AppGlobals.Globals.PersistentDataPath() + "/editor/tempLevel";
            if(Directory.Exists(tempLevelPath)) {
                Directory.Delete(tempLevelPath, true);
            }

            // The editor has to exist before the load starts, because the load listener below
            // calls into levelEditor as soon as the level arrives.
            CreateKeyCheats();
            global::AppGlobals.Globals.LoadGameData(false);
            global::AppGlobals.Globals.IsPaused(true);
            // The number is zero-padded to three digits, so level 7 loads from
            // Data/Levels/level007.
            global::AppGlobals.Globals.Levels.loadLevelAsync(Str.create("Data/Levels/level" + levelNumber.ToString("D3")), 0);

            // Declared as null first so the lambda can capture the variable and unregister itself.
            // That limits the handler to the first LevelLoadedEvent after this call.
            IListenerHolder levelLoadListener = null;
            levelLoadListener = global::AppGlobals.Globals.Events.registerListener<LevelLoadedEvent>((LevelLoadedEvent loadedEvent)=>{
                levelLoadListener.unlisten();
                // After the level is in, game time is paused, the editor UI is toggled on, and a
                // snapshot of the freshly loaded level is saved to the temp level.
                global::EditorFactories.GameTime.SetPaused(true);
                global::EditorFactories.CheatController.levelEditor.ToggleEditor();
                global::EditorFactories.CheatController.levelEditor.SaveTempLevelSnapshot(false);
            }, false);
        }

        /// <summary>
        /// Builds a looping star burst. It emits 1000 particles per second from a near-point shape,
        /// with sizes growing over lifetime and colour going from white at the start to red at the
        /// halfway point at full opacity. Playback starts before the object is returned.
        /// </summary>
        public static ParticlesObject CreateStarParticles() {
            ParticlesObject particles = BaseObject.createObject<ParticlesObject>();
            particles.transform.localRotation = Quaternion.Euler(-90, 90, 0);
            particles.setTextureFromMA(Str.create("star0"), Str.create("idle0"), 0);
            // Unity only lets the main module's duration be changed while the system is stopped,
            // so playback is halted before the settings below and resumed at the end.
            particles.stop();
            ParticleSystem.MainModule main = particles.ParticleSystem.main;
            main.duration = 5f;
            main.gravityModifier = 0.4f;
            main.loop = true;
            main.startLifetime = 7f;
            main.startSize = 0.1f;
            main.startSpeed = 7f;
            // A very high cap keeps the particle limit from cutting off emission when
            // SpawnStarParticles keeps raising the rate.
            main.maxParticles = 1000000;
            ParticleSystem.EmissionModule emission = particles.ParticleSystem.emission;
            emission.rateOverTime = 1000f;
            ParticleSystem.ShapeModule shape = particles.ParticleSystem.shape;
            shape.radius = 0.0001f;
            ParticleSystem.SizeOverLifetimeModule sizeOverLifetime = particles.ParticleSystem.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(0, 4);
            ParticleSystem.ColorOverLifetimeModule colorOverLifetime = particles.ParticleSystem.colorOverLifetime;
            colorOverLifetime.enabled = true;
            float alpha = 1f;
            Gradient gradient = new Gradient();
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.red, 0.5f) }, new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0f), new GradientAlphaKey(alpha, 0.5f) });
            colorOverLifetime.color = gradient;
            particles.play();

            return particles;
        }

        public static void RegisterShortcuts() {
            // Binds the T key directly through a Shortcut object, unlike the id-based
            // registrations that follow, and runs SpawnStarParticles.
            global::AppGlobals.Globals.Shortcuts.addShortcut(new Shortcut(KeyCode.T, Str.create("editor.clone.left"), true, false, false, SpawnStarParticles, null, false, null));
            // Each registration pairs an action with a predicate. Upgrade-all-buildings and
            // return-zoom are allowed only while the global pause flag is on, and the others only
            // while it is off.
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutUpgradeAllBuildingsInLevel, UpgradeAllBuildings, CanUpgradeAllBuildings, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutTogglePause, TogglePause, CanTogglePause, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutToggleSlowTime, SlowDownTime, CanSlowDownTime, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutToggleFastTime, SpeedUpTime, CanSpeedUpTime, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutAddResources, OnAddResources, CanAddResources, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutAddGlobalFaithInGods, OnAddGlobalFaithInGods, CanAddGlobalFaithInGods, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutToggleUI, OnToggleUi, CanToggleUi, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutToggleBorder, ToggleBorder, CanToggleBorder, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutUnlockAllSpots, OnUnlockAllSpots, CanUnlockAllSpots, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutLvlComplete, OnCompleteLevel, CanCompleteLevel, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutOpenCheatWindow, OpenCheatWindow, CanOpenCheatWindow, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutWood, BoostWood, CanBoostWood, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutStone, BoostStone, CanBoostStone, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutRunSpeed, BoostRunSpeed, CanBoostRunSpeed, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutExpSpeed, BoostJobSpeed, CanBoostJobSpeed, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutLevelUpSpeed, BoostLevelUp, CanBoostLevelUp, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutGather, BoostGather, CanBoostGather, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutProduce, BoostProduce, CanBoostProduce, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutProdSpeed, BoostProductionSpeed, CanBoostProductionSpeed, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutWorkerRun, BoostWorkerRunSpeed, CanBoostWorkerRunSpeed, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutWorkerExp, BoostWorkerJobSpeed, CanBoostWorkerJobSpeed, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutWorkerAdd, BoostWorkerAdd, CanBoostWorkerAdd, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutOpenResourcesBalance, OpenResourcesBalance, CanOpenResourcesBalance, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutChangeCamSaturation, ChangeCameraSaturation, CanChangeCameraSaturation, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutReturnZoom, ReturnZoom, CanReturnZoom, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutTimeFaster, IncreaseTimeScale, CanIncreaseTimeScale, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutTimeSlower, DecreaseTimeScale, CanDecreaseTimeScale, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutOpenLevelEditor, OpenLevelEditor, CanOpenLevelEditor, false);
            global::AppGlobals.Globals.Shortcuts.registerShortcutAction(shortcutOpenMeshAnimatorEditor, OpenMeshAnimatorEditor, CanOpenMeshAnimatorEditor, false);
            // Window factories for the two editor windows are registered here so that the
            // openWindow calls made later by the editors can build them.
            global::AppGlobals.Globals.Windows.registerWindowFabric(global::EditorPanels.MeshAnimatorEditorWindow.WindowName, new EditorWindowFabric());
            global::AppGlobals.Globals.Windows.registerWindowFabric(global::EditorPanels.LevelEditorWindow.WindowName, new LevelEditorWindowFactory());
            // A single key listener serves both editors; see OnKeyDown for when keys are
            // forwarded.
            global::AppGlobals.Globals.Events.registerListener<KeyDownEvent>(OnKeyDown, false);
        }

        /// <summary>
        /// The first call creates the particles. Each later call adds 1000 to the constant emission
        /// rate, so rates go 1000, 2000, 3000 and so on, and restarts playback.
        /// </summary>
        private static void SpawnStarParticles() {
            if(StarParticles == null) {
                StarParticles = CreateStarParticles();
            } else {
                StarParticles.stop();
                var emission = StarParticles.ParticleSystem.emission;
                emission.rateOverTime = 1000f + emission.rateOverTime.constant;
                StarParticles.play();
            }
        }

        /// <summary>
        /// Upgrades buildings only when the current level is an EELevelObject. When the upgrade
        /// reports success, the level editor, if one exists, has canSave turned off.
        /// </summary>
        private static void UpgradeAllBuildings() {
            var lo = LevelObject.getLevelObject() as EELevelObject;
            if(lo != null) {
                bool yeah = lo.upgradeAllBuildings();
                if(yeah) {
                    var ui = GetKeyCheats();
                    if(ui != null) {
                        ui.canSave = false;
                    }
                }
            }
        }

        private static bool CanUpgradeAllBuildings() {
            return global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Flips the game-time pause, which is separate from the global pause flag that the
        /// predicates check.
        /// </summary>
        private static void TogglePause() {
            global::EditorFactories.GameTime.SetPaused(!global::EditorFactories.GameTime.Paused());
        }

        private static bool CanTogglePause() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Tweens the time scale from 1 toward 0 with an ease-out curve over a 1.5 span.
        /// ApplySlowTimeScale writes each tweened value to GameTime.
        /// </summary>
        private static void SlowDownTime() {
            global::EditorFactories.TweenManager.AddTween(new global::Events.FloatTween(1.5f, 1f, 0f, (slowTimeEase == null) ? (slowTimeEase = new FloatCombiner(global::EditorFactories.EaseCurves2.EaseOut)) : slowTimeEase, ApplySlowTimeScale, false));
        }

        private static bool CanSlowDownTime() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Works like SlowDownTime in reverse, tweening from 0 up to 1 with an ease-in curve.
        /// </summary>
        private static void SpeedUpTime() {
            global::EditorFactories.TweenManager.AddTween(new global::Events.FloatTween(1.5f, 0f, 1f, (fastTimeEase == null) ? (fastTimeEase = new FloatCombiner(global::EditorFactories.EaseCurves2.EaseIn)) : fastTimeEase, ApplyFastTimeScale, false));
        }

        private static bool CanSpeedUpTime() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OnAddResources() {
            AddResources();
        }

        private static bool CanAddResources() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OnAddGlobalFaithInGods() {
            AddGlobalFaithInGods();
        }

        private static bool CanAddGlobalFaithInGods() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OnToggleUi() {
            ToggleUi();
        }

        private static bool CanToggleUi() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void ToggleBorder() {
            global::AppGlobals.Globals.GetBootManager().toggleShowLevelBorder();
        }

        private static bool CanToggleBorder() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OnUnlockAllSpots() {
            UnlockAllSpots();
        }

        private static bool CanUnlockAllSpots() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OnCompleteLevel() {
            CompleteLevel();
        }

        private static bool CanCompleteLevel() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Opens the debug options window as a system window and keeps the reference, so repeated
        /// presses do not open a second window.
        /// </summary>
        private static void OpenCheatWindow() {
            if(debugOptionsWindow == null) {
                debugOptionsWindow = global::AppGlobals.Globals.Windows.openWindow<global::EditorPanels.DebugOptionsWindow>(str_openCheatWindow, WindowType.System);
            }
        }

        private static bool CanOpenCheatWindow() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// The booster actions only fire a BoosterEvent with a booster id; whatever listens for
        /// that event applies the effect.
        /// </summary>
        private static void BoostWood() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.wood")));
        }

        private static bool CanBoostWood() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostStone() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.stone")));
        }

        private static bool CanBoostStone() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostRunSpeed() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.runspeed")));
        }

        private static bool CanBoostRunSpeed() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostJobSpeed() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.jobspeed")));
        }

        private static bool CanBoostJobSpeed() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// This booster id keeps the .amulet suffix, unlike the ids fired by the other booster
        /// actions.
        /// </summary>
        private static void BoostLevelUp() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.levelup.amulet")));
        }

        private static bool CanBoostLevelUp() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostGather() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.gather")));
        }

        private static bool CanBoostGather() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostProduce() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.produce")));
        }

        private static bool CanBoostProduce() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostProductionSpeed() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.productionspeed")));
        }

        private static bool CanBoostProductionSpeed() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostWorkerRunSpeed() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.worker.runspeed")));
        }

        private static bool CanBoostWorkerRunSpeed() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostWorkerJobSpeed() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.worker.jobspeed")));
        }

        private static bool CanBoostWorkerJobSpeed() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void BoostWorkerAdd() {
            global::AppGlobals.Globals.Events.fireEvent<BoosterEvent>(new BoosterEvent(Str.create("booster.worker.add")));
        }

        private static bool CanBoostWorkerAdd() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void OpenResourcesBalance() {
            ShowResourcesBalance();
        }

        private static bool CanOpenResourcesBalance() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Cycles the main camera saturation in steps of 0.1 and wraps back to 0 once the value
        /// goes above 0.4, so starting from 0 it goes about 0.1, 0.2, 0.3, 0.4, then 0.
        /// </summary>
        private static void ChangeCameraSaturation() {
            float saturation = CameraUtils.getMainCameraSaturation();
            saturation += 0.1f;
            if(saturation > 0.4f) {
                saturation = 0f;
            }
            CameraUtils.setMainCameraSaturation(saturation);
        }

        private static bool CanChangeCameraSaturation() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        private static void ReturnZoom() {
            CameraUtils.adjustBetween_21x9_And_4x3(global::AppGlobals.Globals.MainCamera(), ReturnZoomRatio);
        }

        private static bool CanReturnZoom() {
            return global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Uses fine steps of 0.05 at or below 1 and coarse steps of 0.5 above it. Starting at 1
        /// gives 1.05, then 1.55, then 2.05.
        /// </summary>
        private static void IncreaseTimeScale() {
            var timeScale = global::EditorFactories.GameTime.GetTimeScale();
            if(timeScale <= 1) {
                global::EditorFactories.GameTime.SetTimeScale(timeScale + 0.05f);
            } else {
                global::EditorFactories.GameTime.SetTimeScale(timeScale + 0.5f);
            }
        }

        private static bool CanIncreaseTimeScale() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Applies the same step rule in reverse and then clamps at zero. For example, 1.55 becomes
        /// 1.05 and then 0.55, and 0.03 would become -0.02 and be set to 0.
        /// </summary>
        private static void DecreaseTimeScale() {
            var timeScale = global::EditorFactories.GameTime.GetTimeScale();
            if(timeScale <= 1) {
                global::EditorFactories.GameTime.SetTimeScale(timeScale - 0.05f);
            } else {
                global::EditorFactories.GameTime.SetTimeScale(timeScale - 0.5f);
            }
            timeScale = global::EditorFactories.GameTime.GetTimeScale();
            if(timeScale < 0f) {
                global::EditorFactories.GameTime.SetTimeScale(0f);
            }
        }

        private static bool CanDecreaseTimeScale() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Reloads the level currently being played into the editor. CanOpenLevelEditor makes sure
        /// a level object exists before getLevelObject is dereferenced here.
        /// </summary>
        private static void OpenLevelEditor() {
            LoadTempLevel(LevelObject.getLevelObject().getLevelNum());
        }

        private static bool CanOpenLevelEditor() {
            return !global::AppGlobals.Globals.IsPaused() && LevelObject.getLevelObject() != null;
        }

        /// <summary>
        /// Creates the mesh animator editor before setting the global pause, so that OnKeyDown
        /// starts forwarding keys to it. The editor window then opens as a HUD window.
        /// </summary>
        private static void OpenMeshAnimatorEditor() {
            CreateDebugCheats();
            global::AppGlobals.Globals.IsPaused(true);
            global::AppGlobals.Globals.Windows.openWindow<global::EditorPanels.MeshAnimatorEditorWindow>(global::EditorPanels.MeshAnimatorEditorWindow.WindowName, WindowType.HUD, default(Vector3), null);
        }

        private static bool CanOpenMeshAnimatorEditor() {
            return !global::AppGlobals.Globals.IsPaused();
        }

        /// <summary>
        /// Returns null until CreateKeyCheats or LoadTempLevel has run, and again after
        /// ClearKeyCheats; UpgradeAllBuildings checks for that case.
        /// </summary>
        public static global::AnimationEditor.LevelEditor GetKeyCheats() {
            return levelEditor;
        }

        public static global::AnimationEditor.MeshAnimatorEditor GetDebugCheats() {
            return meshAnimatorEditor;
        }

        /// <summary>
        /// Keeps a single balance panel. Any earlier one is destroyed first, with exceptions from
        /// that destroy ignored, and then a new one is created, aligned top-left and attached to
        /// the shared canvas.
        /// </summary>
        public static void ShowResourcesBalance() {
            var canvas = UIHelper.getOrCreateCanvas();
            if(resourcesBalancePanel != null) {
                try {
                    BaseObject.destroy(resourcesBalancePanel.gameObject);
                } catch(Exception) {
                }
            }
            resourcesBalancePanel = ResourcesBalancePanel.create();
            resourcesBalancePanel.setAlignment(AlignmentStd.TopLeft);
            global::App.Math.TransformUtils.AttachChild(canvas, resourcesBalancePanel.gameObject);
        }

        /// <summary>
        /// Adds 1000 to every logic variable in the resource category, so a resource at 250 becomes
        /// 1250.
        /// </summary>
        private static void AddResources() {
            var resources = global::AppGlobals.Globals.MainLogic.getVariables(SystemStrings.str_resource);
            foreach(var resource in resources) {
                resource.inc(1000);
            }
        }

        /// <summary>
        /// Faith is stored per game mode under the mode name followed by _GLOBAL_FAITH_IN_GODS.
        /// Each call adds 50, so 120 becomes 170, and saves the tracker right away.
        /// </summary>
        private static void AddGlobalFaithInGods() {
            int faith = global::AppGlobals.Globals.Tracker.GetInt(global::AppGlobals.Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS");
            global::AppGlobals.Globals.Tracker.SetInt(global::AppGlobals.Globals.GetCurrentMode() + "_GLOBAL_FAITH_IN_GODS", faith + 50);
            global::AppGlobals.Globals.Tracker.Save(false);
        }

        private static void ToggleUi() {
            global::AppGlobals.Globals.GetBootManager().toggleShowUI();
        }

        /// <summary>
        /// Fires the same trigger-completed event that a finished level trigger would, using the
        /// levelCompleted id.
        /// </summary>
        public static void CompleteLevel() {
            global::AppGlobals.Globals.Events.fireEvent<TriggerCompletedEvent>(new TriggerCompletedEvent("levelCompleted", null));
        }

        /// <summary>
        /// Works only on EELevelObject levels. It walks every spot entity by index and removes the
        /// blockers from that spot's data through its SpotReference component.
        /// </summary>
        private static void UnlockAllSpots() {
            var level = LevelObject.getLevelObject() as EELevelObject;
            if(level != null) {
                global::App.Collections.IIndexedCollection<global::App.Caching.Entity> spots = level.getSpots();
                for(int i = 0; i < spots.Count(); i++) {
                    spots.Get(i).GetComponentById<global::Events.SpotReference>(global::Events.SpotReference.TypeId).Spot.mySpotData.removeBlockers();
                }
            }
        }

        /// <summary>
        /// Keys reach the editors only while the global pause flag is on. When both editors exist,
        /// both receive the same key press.
        /// </summary>
        private static void OnKeyDown(KeyDownEvent keyEvent) {
            if(global::AppGlobals.Globals.IsPaused()) {
                if(levelEditor != null) {
                    levelEditor.HandleShortcutKey(keyEvent);
                }
                if(meshAnimatorEditor != null) {
                    meshAnimatorEditor.OnKeyDown(keyEvent);
                }
            }
        }

        /// <summary>
        /// The tween passes its value boxed as object, and the cast to float throws if the tween
        /// ever passes any other type.
        /// </summary>
        private static void ApplySlowTimeScale(object value) {
            global::EditorFactories.GameTime.SetTimeScale((float)value);
        }

        private static void ApplyFastTimeScale(object value) {
            global::EditorFactories.GameTime.SetTimeScale((float)value);
        }
    }
}
