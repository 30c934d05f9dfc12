/*
 * Boots and drives a Unity game. In Start, a MonoBehaviour subclass sets up global services, event
 * listeners and systems. When started() is called, it runs a chain of up to four timed splash
 * screens and then loads the start level. Update keeps an FPS counter, counts down the active
 * splash, ticks the global frame, tweens and scripts, and reapplies the resolution when the
 * camera's visible world rectangle changes. playLevel pads the level number and may load a
 * briefing scene first; processForeword and processAfterword chain comics and dialogs around a
 * level. ErrorManager stores exceptions and, in debug mode, mails each distinct one once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using ni.utils.log.ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using ni.events;
using ni.manuscript;
using ni.ui;
using ni.game.based;
using ni.game.logic;
using ni.serialization;
using ni.camera;
using ni.utils.str;
using ni.animation;
using System.Collections;
using ni.utils.debug;
using ni.game.logic.workqueue;
using ni.utils.mail;
using ni.game.briefings;
using System.Globalization;
using System.Diagnostics;
using ni.game.achievements;
using App.Collections;
using App.Caching;
using App.Math;
using App.Data;
using AppGlobals;
using AnimationEditor;
using EditorFactories;
using EditorPanels;
using Events;
using HsvColorPicker.Components;
using TweenManager = EditorFactories.TweenManager;

namespace ni.core
{
    /// <summary>
    /// Keeps exceptions in two lists: a "new" list that clearExceptions empties, and an "all" list
    /// that this class never clears. A set of string keys ensures each distinct exception is mailed
    /// at most once per instance.
    /// </summary>
    public class ErrorManager
    {
        /// <summary>
        /// Exceptions registered since the last clearExceptions call.
        /// </summary>
        private List<Exception> myNewExceptions;
        /// <summary>
        /// Every exception registered over the lifetime of this instance.
        /// </summary>
        private List<Exception> myAllExceptions;
        /// <summary>
        /// Keys of exceptions already mailed, built from message, stack trace and type.
        /// </summary>
        private HashSet<string> mySentExceptions;

        public ErrorManager()
        {
            myNewExceptions = new List<Exception>();
            myAllExceptions = new List<Exception>();
            mySentExceptions = new HashSet<string>();
        }

        /// <summary>
        /// Records the exception in both lists. In debug mode it also mails the exception unless an
        /// identical key has been sent before.
        /// </summary>
        public void registerException(Exception exception, string contextMessage = "")
        {
            myNewExceptions.Add(exception);
            myAllExceptions.Add(exception);

            if (GameSettings.DebugMode())
            {
                // Two exceptions with the same message, stack trace and type give the same key, so
                // an error that keeps recurring is mailed only once.
                string exceptionCode = exception.Message + "\n" + exception.StackTrace + "\n" + exception.GetType() + "\n";

                if (!mySentExceptions.Contains(exceptionCode))
                {
                    // The key is added only after the send call returns. If sending throws,
                    // nothing is recorded and the next occurrence tries to send again.
                    MailSender.sendExceptionToDevelopers(exceptionCode);

                    mySentExceptions.Add(exceptionCode);
                }
            }
        }

        /// <summary>
        /// Forwards the exception and its context to registerException.
        /// </summary>
        public void addException(Exception exception, string contextMessage, string solution)
        {
            registerException(exception, contextMessage);
        }

        /// <summary>
        /// Returns the live list itself rather than a copy, so a caller that changes it changes
        /// this manager's state.
        /// </summary>
        public List<Exception> getAllExceptions()
        {
            return myAllExceptions;
        }

        /// <summary>
        /// Also returns the live list. Callers read it and then call clearExceptions to mark those
        /// exceptions as handled.
        /// </summary>
        public List<Exception> getNewExceptions()
        {
            return myNewExceptions;
        }

        public void clearExceptions()
        {
            // Only the "new" list is emptied; getAllExceptions still returns the full history.
            myNewExceptions.Clear(); 
        }
    }

    public abstract class BaseBootManager : MonoBehaviour
    {
        public NILoggerAppWindow getNILoggerAppWindow()
        {
            return myLoggerUIWindow;
        }

        /// <summary>
        /// Stays true until initStartLevel runs. While it is true, Update counts down the splash
        /// timers.
        /// </summary>
        private bool myCheckSplashes = true;

        private NILoggerAppWindow myLoggerUIWindow;

        private BaseSystem myLevelUnloadedPolicySystem;

        /// <summary>
        /// Corners of the visible world area as last seen. Update compares them with the current
        /// corners to notice window or camera changes.
        /// </summary>
        private Vector3 myRightTopPoint;
        private Vector3 myLeftBottomPoint;

        /// <summary>
        /// Countdown in milliseconds for each splash. Each initSplash method zeroes the previous
        /// timer, so at most one is positive at a time, and Update counts down only the first
        /// positive one.
        /// </summary>
        private float splashTimer;
        private float splashTimer2;
        private float splashTimer3;
        private float splashTimer4;

        /// <summary>
        /// Set to 90% of the current splash timeout. A click can skip a splash only after the timer
        /// drops below this value. Example: a timeout of 3000 gives 2700, so clicks are ignored for
        /// the first 300 ms.
        /// </summary>
        private float splashTimerMin;

        Dialog myCurrentDialog;
        Comics myCurrentComics;

        /// <summary>
        /// Named mutex held while the process runs; a second instance uses it to detect the first
        /// one.
        /// </summary>
        Mutex myMutex;
        /// <summary>
        /// Static, so the single-instance check runs only once even if several boot managers start.
        /// </summary>
        private static bool myMutexWasTested = false;

        /// <summary>
        /// Frame count since the last FPS sample. Update resets it every UpdateInterval seconds.
        /// </summary>
        public static int Frames = 0;
        private static float UpdateInterval = 1;

        /// <summary>
        /// Last measured frames per second, read through the static field.
        /// </summary>
        public static float Fps;
        private static float LastInterval;
        /// <summary>
        /// Real time at which Update next recomputes Fps.
        /// </summary>
        public static float FutureInterval;

        private static DebugStats myDebugStats;
        private static readonly Str PROFILE_ERROR = Str.create("%PROFILE_ERROR%");

        private BaseObject myLandingPlace;

        /// <summary>
        /// Win32 interop used by setWindowTitle; it works only where user32.dll exists.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetWindowText(IntPtr hwnd, String lpString);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(String className, String windowName);

        /// <summary>
        /// Holds the continuation passed to loadAndRunBriefing while the briefing scene loads. It
        /// is protected and is not invoked anywhere in this class.
        /// </summary>
        protected VoidAction myBriefingCompletedDelegate;

        /// <summary>
        /// True while a pause caused by focus loss or application pause is in effect.
        /// </summary>
        private bool myPauseDueToBackgroundProcess;
        /// <summary>
        /// GameTime's paused state from before the background pause, restored on resume.
        /// </summary>
        private bool myTimeManagerPaused;

        /// <summary>
        /// Last pause value handled, used to ignore repeated notifications with the same value.
        /// </summary>
        private bool myApplicationPause;

        protected abstract Type getLevelType();

        protected abstract DataModel createDataModel();
        protected abstract void onProcessDataModel(DataModel model);

        private DataModel myDataModel;

        public static bool LowFPSDetected = false;

        protected BaseBootManager() { }

        /// <summary>
        /// First part of Start. It runs the single-instance check, creates the input event system
        /// and the logger window, and registers the locale and level-unload listeners.
        /// </summary>
        private void start()
        {
            UnitWorkQueue.init();

            myRightTopPoint = CameraUtils.getRightTopPoint();
            myLeftBottomPoint = CameraUtils.getLeftBottomPoint();

            // Outside debug mode, a named mutex keyed by source folder plus user name is created
            // already owned. If that name already exists, another instance owns it and this one
            // quits.
            if (!myMutexWasTested && !GameSettings.DebugMode())
            {
                bool mutexWasCreated;

                myMutex = new Mutex(true, GameSettings.SourceFolder() + Environment.UserName, out mutexWasCreated);

                if (!mutexWasCreated)
                {
                    // quit kills the process when not in the editor. In the editor it does
                    // nothing, so the return here is what skips the rest of setup.
                    quit();
                    return;
                }
            }

            myMutexWasTested = true;

            // Without an EventSystem and input module, UI elements receive no pointer or keyboard
            // input. The object is parented under this manager.
            GameObject eventSystemGameObject = new GameObject("EventSystem");
            eventSystemGameObject.transform.parent = transform;

            eventSystemGameObject.AddComponent<EventSystem>();
            eventSystemGameObject.AddComponent<StandaloneInputModule>();
            eventSystemGameObject.AddComponent<BaseInput>();

            GameObject bootManagerHolder = new GameObject("BootManager");
            bootManagerHolder.transform.SetParent(transform);

            Type type = Type.GetType("ni.utils.log.ui.NILoggerAppWindow");

            myLoggerUIWindow = (NILoggerAppWindow)bootManagerHolder.AddComponent(type);

            // When the logger is not writing synchronously, a recurring job is registered with
            // 1000 as its first argument; it flushes the logs asynchronously.
            if (!NILoggerAppWindow.mySyncWriting)
            {
                Globals.PrimaryHandler.AddJob(1000L, () =>
                    {
                        myLoggerUIWindow.asyncWriteLogsToFile();
                    }, "logging", true);
            }

            // Whenever the locale changes, the localized company and product names are recomputed
            // and the persistent data path is rebuilt.
            LocaleChangedEvent.Subscribe(new EventCallback<LocaleChangedEvent>((LocaleChangedEvent evt) =>
                {
                    Globals.CompanyName = Globals.Platform.LocalizeKey(Str.create(GameSettings.CompanyName()));
                    Globals.ProductName = Globals.Platform.LocalizeKey(Str.create(GameSettings.ProductName()));

                    // Backslashes are turned into forward slashes. Example: a roaming AppData path
                    // "C:\A\B" becomes "C:/A/B", and the saves suffix is then appended to it.
                    Globals.PersistentDataPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Replace('\\','/'));

                    // The path is set first and then read back, so the second call must follow the
                    // first. The edition decides which saves suffix is used.
                    string configName = Globals.PersistentDataPath();
                    string savesPath;

                    if (GameSettings.IsCollectorsEdition())
                    {
                        savesPath = GameSettings.SavesPathCollectorsWindows();
                    }
                    else
                    {
                        savesPath = GameSettings.SavesPathStandardWindows();
                    }

                    Globals.PersistentDataPath(configName + savesPath);
            }));

            // On level unload, achievements are saved, the tracker is marked inactive, scripts and
            // gameplay tweens are removed, and any running dialog is cancelled and destroyed.
            Globals.Events.registerListener<LevelUnLoadedEvent>(new EventCallback<LevelUnLoadedEvent>((LevelUnLoadedEvent evt) =>
                {
                    AchieveManager.save("achieve");

                    Globals.Tracker.setLevelActive(false);

                    ManuscriptEngine.removeAll();

                    TweenManager.destroyGameplayTweens();

                    if (myCurrentDialog != null)
                    {
                        myCurrentDialog.cancelJob();
                        myCurrentDialog.destroy();
                    }
                }),false);

            reportSystemInfo();
        }

        public static void reportSystemInfo()
        {
        }

        /// <summary>
        /// If no players exist, a job opens the create-player window. Otherwise the given player is
        /// selected and complete runs. A ModuleStateException instead shows a localized error
        /// naming the player, deletes that profile and retries with index 0 when the window closes.
        /// The retries stop once no players remain.
        /// </summary>
        public static void tryToChangePlayer(int playerIndex, VoidCallback complete = null)
        {
            if (Globals.Tracker.GetPlayerCount() == 0)
            {
                Globals.PrimaryTicker.CreateJob(100, () => 
                {
                    Globals.Windows.openWindow<CreatePlayerWindow>(Str.create(GameSettings.CreatePlayerWindowFirstPath()), WindowType.System);
                }, "OpenCreatePlayerWindowJob");
            }
            else
            {
                try
                {
                    Globals.Tracker.setCurrentPlayerIndex(playerIndex);

                    if (complete != null)
                    {
                        complete();
                    }
                }
                catch (ModuleStateException)
                {
                    Globals.PrimaryTicker.CreateJob(0, () =>
                    {
                        InfoWindow infoWindow = Globals.Windows.openWindow<InfoWindow>(Str.create(GameSettings.InfoWindowPath()), WindowType.System);
                        // The player's name is read before DeletePlayer, which is why these two
                        // calls are in this order.
                        infoWindow.setInfoText(string.Format(Globals.Platform.LocalizeKey(PROFILE_ERROR), Globals.Tracker.GetPlayerName(playerIndex)));
                        Globals.Tracker.DeletePlayer(playerIndex);
                        infoWindow.setClosedDelegate(() => { tryToChangePlayer(0); });
                    }, "OpenCreatePlayerWindowJob");
                }
            }
        }

        /// <summary>
        /// Ends the process immediately, without Unity's normal shutdown; outside the editor this
        /// is a hard kill.
        /// </summary>
        public static void quit()
        {
            if(!Application.isEditor)
            {
                Process currentProcess = Process.GetCurrentProcess();

                currentProcess.Kill();
            }
        }

        public virtual void onSetupEnumerations()
        {
        }

        /// <summary>
        /// Finds the top-level window whose title matches oldTitle exactly and renames it.
        /// </summary>
        public static void setWindowTitle(string oldTitle, string newTitle)
        {
            SetWindowText(FindWindow(null, oldTitle), newTitle);
        }

        protected virtual void onStartBeginProcess()
        {
        }

        protected virtual void onStartEndProcess()
        {
        }

        /// <summary>
        /// Unity entry point. The order matters: start() runs first because it may end the process
        /// and it sets up the listeners that later steps rely on. The subclass hooks wrap system
        /// registration, and level listeners are registered last.
        /// </summary>
        private void Start()
        {
            myLandingPlace = BaseObject.createObject<BaseObject>();

            // Forcing en-US on the main thread makes number and date formatting and parsing the
            // same on every system locale.
            CultureInfo cultureInfo = new CultureInfo("en-us");

            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;

            start();

            onStartBeginProcess();

            Globals.Text.registerSystem((BaseSystem)new ServiceLocator());

            Globals.Text.registerSystem((BaseSystem)new SelectGameObjectSystem());
            Globals.Text.registerSystem((BaseSystem)new FollowingCursorSystem());
            Globals.Text.registerSystem((BaseSystem)new RoleInputSystem());

            // This system is kept in a field because onLevelUnLoadedHandler calls unload on it.
            myLevelUnloadedPolicySystem = Globals.Text.registerSystem((BaseSystem)new LevelUnloadedPolicySystem());

            TransformController.LoadTransformData();

            ObjectSelector.loadRegistry();

            DotRegistry.LoadConfig();

            Globals.Text.registerSystem((BaseSystem)new AddMineSystem());
            Globals.Text.registerSystem((BaseSystem)new MeshAnimationSystem());
            Globals.Text.registerSystem((BaseSystem)new TransformSystem());

            if (GameSettings.DebugMode())
            {
                showDebugStats(GameSettings.ShowFps());
                DebugOptionsWindow.SetUnityLogEnabled(DebugConfig.getBool("EnableLogs", true));
            }

            // Resets the FPS baseline so the first sample covers exactly one UpdateInterval from
            // this point.
            Frames = 0;
            LastInterval = Time.realtimeSinceStartup;
            FutureInterval = LastInterval + UpdateInterval;

            Globals.SetBootManager(this);

            Globals.FrameUpdater.ApplyResolution(Screen.fullScreen);

            CameraUtils.setMainCameraSaturation(GameSettings.MainCameraSaturation());

            // The locale listener from start() is already subscribed when the locale is switched
            // here.
            Globals.Platform.SwitchLocale(Str.create(GameSettings.Locale()));

            // At this point the window title is Unity's product name. It is replaced with the
            // localized product name plus the edition postfix.
            string name = Application.productName;

            string str = Globals.Platform.LocalizeKey(Str.create(GameSettings.ProductName()));

            string _Type;

            if (GameSettings.IsCollectorsEdition())
            {
                _Type = GameSettings.CollectorsEditionPostfix();
            }
            else
            {
                _Type = GameSettings.StandardEditionPostfix();
            }

            setWindowTitle(name, str + _Type);

            // All scenes are unloaded and engine scripts are loaded before the splash scene is
            // created.
            Globals.Levels.unloadAllScenes();

            ManuscriptEngine.loadEngineScripts();

            string splashName = "MySplash";

            Globals.Levels.createScene(splashName);

            // The data model is built lazily, so this call forces it to load during boot.
            getGameDataModel();

            Globals.SetRootObject(myLandingPlace);

            Globals.PrimaryHandler.Start();
            Globals.SecondaryHandler.Start();

            // GameModeChangedEvent and IntPayloadEvent go to virtual handlers that subclasses can
            // override.
            Globals.Events.registerListener<GameModeChangedEvent>(new ni.events.EventCallback<GameModeChangedEvent>(onSetGameplayModeHandler), false);
            Globals.Events.registerListener<IntPayloadEvent>(new ni.events.EventCallback<IntPayloadEvent>(onChangePlayerHandler), false);

            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();

            Globals.Levels.setLevelObjectType(getLevelType());

            onStartEndProcess();

            // Registered after onStartEndProcess. LevelUnLoadedEvent now has two listeners: the
            // lambda from start() and onLevelUnLoadedHandler.
            Globals.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(onLevelLoadedHandler), false);
            Globals.Events.registerListener<LevelUnLoadedEvent>(new EventCallback<LevelUnLoadedEvent>(onLevelUnLoadedHandler), false);

            Globals.Objects.LoadRegistries();
        }

        /// <summary>
        /// Resets level time. It also arranges that when tutorial scripts complete, they are
        /// re-enabled according to the player's stored hint checkbox, defaulting to the settings
        /// value.
        /// </summary>
        protected virtual void onLevelLoadedHandler(LevelLoadedEvent anEvent)
        {
            Globals.ResetLevelTime();

            ManuscriptEngine.addCompletedDelegateForScriptsByType("tutorial", () => { ManuscriptEngine.enableScriptsForType("tutorial", Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints())); });
        }

        protected virtual void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
        {
            myLevelUnloadedPolicySystem.unload(0);

            // почистим роли
            Globals.Descriptors.removeAllRoles();
        }

        protected virtual void onSetGameplayModeHandler(GameModeChangedEvent evt)
        {
        }

        /// <summary>
        /// Applies the new player's preferences: tutorial scripts follow the hint checkbox, and the
        /// custom cursor is used unless that option is stored as false.
        /// </summary>
        protected virtual void onChangePlayerHandler(IntPayloadEvent evt)
        {
            ManuscriptEngine.enableScriptsForType("tutorial", Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints()));

            if (Globals.Tracker.GetBool("CUSTOM_CURSOR_CHECKBOX_STATE", true))
            {
                Globals.Cursor.setCursor(0);
            }
            else
            {
                Globals.Cursor.resetCursor();
            }
        }

        /// <summary>
        /// Adds or reuses a DebugStats component on this object, or destroys it when hiding.
        /// DebugStats is static, so Update can notify it at each FPS sample.
        /// </summary>
        public void showDebugStats(bool isVisible)
        {
            if (isVisible)
            {
                myDebugStats = TransformUtils.GetOrAddComponent<DebugStats>(gameObject);
            }
            else if (myDebugStats != null)
            {
                BaseObject.destroy(myDebugStats);
            }
        }

        public bool isDebugStatsShown()
        {
            return myDebugStats != null;
        }

        /// <summary>
        /// Registers the four splash window factories and starts the splash chain. Start does not
        /// call this method, so the chain begins only when it is invoked.
        /// </summary>
        protected void started()
        {
            Globals.Windows.registerWindowFabric(Str.create("Data/Windows/splash"), new SplashWindowFabric());
            Globals.Windows.registerWindowFabric(Str.create("Data/Windows/splash2"), new SplashWindowFabric());
            Globals.Windows.registerWindowFabric(Str.create("Data/Windows/splash3"), new SplashWindowFabric());
            Globals.Windows.registerWindowFabric(Str.create("Data/Windows/splash4"), new SplashWindowFabric());

            initSplash1();
        }

        public delegate System.Collections.IEnumerator IEnumeratorDelegate();

        /// <summary>
        /// Lets code without a MonoBehaviour run a coroutine on this object; the delegate is called
        /// at once to produce the enumerator.
        /// </summary>
        public void startCoroutine(IEnumeratorDelegate coroutine)
        {
            StartCoroutine(coroutine());
        }

        /// <summary>
        /// Replays the current level by number. It does nothing when no level object exists.
        /// </summary>
        public void replayLevel()
        {
            LevelObject level = LevelObject.getLevelObject();

            if (level != null)
            {
                int num = level.getLevelNum();

                playLevel(num.ToString());
            }
        }

        /// <summary>
        /// Loads the level after the current one. Example: level 7 becomes "8", which playLevel
        /// pads to "008".
        /// </summary>
        public void playNextLevel()
        {
            LevelObject level = LevelObject.getLevelObject();

            if (level != null)
            {
                int num = level.getLevelNum();

                num++;

                playLevel(num.ToString());
            }
        }

        /// <summary>
        /// Left-pads the number with zeros to at least three characters. Example: "7" becomes
        /// "007", giving "Data/Levels/level007"; "1234" stays unchanged.
        /// </summary>
        public void playLevel(string levelNum)
        {
            while (levelNum.Length < 3)
            {
                levelNum = "0" + levelNum;
            }

            // && binds tighter than ||. The level loads directly when the game is paused, or when
            // debug mode has comics and dialogs turned off; otherwise a briefing may come first.
            if (Globals.IsPaused() || GameSettings.DebugMode() && !DebugConfig.getBool("ShowComicsAndDialogs", true))
            {
                string levelFilepath = "Data/Levels/level" + levelNum;

                Globals.Levels.loadLevelAsync(Str.create(levelFilepath), 0);
            }
            else
            {
                loadAndRunBriefing(false, levelNum, () =>
                {
                    string levelFilepath = "Data/Levels/level" + levelNum;

                    Globals.Levels.loadLevelAsync(Str.create(levelFilepath), 0);
                });
            }
        }

        /// <summary>
        /// Checks for a Resources asset under the "Common/" prefix but loads the briefing by the
        /// shorter path. If the asset exists, completed is stored and the load is scheduled as a
        /// job; if not, completed runs synchronously.
        /// </summary>
        protected void loadAndRunBriefing(bool isFinal, string levelNum, VoidAction completed)
        {
            string briefingFilepath = "Data/Briefings/briefing" + levelNum;
            string briefingFullFilepath = "Common/Data/Briefings/briefing" + levelNum;

            if (Resources.Load(briefingFullFilepath) != null)
            {
                myBriefingCompletedDelegate = completed;

                Globals.PrimaryTicker.CreateJob(0, () =>
                {
                    Globals.Levels.loadLevelAsync(Str.create(briefingFilepath), 0);
                }, "Load briefing : " + briefingFilepath);
            }
            else
            {
                completed();
            }
        }

        public virtual void toggleShowUI()
        {
        }

        public virtual void toggleShowLevelBorder()
        {
        }

        public virtual void showUI(bool isShow)
        {
        }

        /// <summary>
        /// A splash is shown only when it is enabled, its level name is non-empty and its texture
        /// exists in Resources. Otherwise the chain moves straight on to the next step, so disabled
        /// splashes cost no time.
        /// </summary>
        private void initSplash1()
        {
            if (GameSettings.ShowFirstSplash())
            {
                if ((!string.IsNullOrEmpty(GameSettings.ActionDelegate())))
                {
                    if (Resources.Load<Texture2D>("Common/splash1") != null)
                    {
                        Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.ActionDelegate()), 0);

                        splashTimer = GameSettings.SplashTimeout();
                        splashTimerMin = splashTimer * 0.9f;

                        return;
                    }
                }
            }

            initSplash2();
        }

        /// <summary>
        /// Zeroes the first timer so Update's else-if chain moves on to this splash's timer.
        /// </summary>
        private void initSplash2()
        {
            splashTimer = 0;

            if (GameSettings.ShowSecondSplash())
            {
                if ((!string.IsNullOrEmpty(GameSettings.SecondSplashLevel())))
                {
                    if (Resources.Load<Texture2D>("Common/splash2") != null)
                    {
                        Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.SecondSplashLevel()), 0);

                        splashTimer2 = GameSettings.SplashTimeout();
                        splashTimerMin = splashTimer2 * 0.9f;

                        return;
                    }
                }
            }

            initSplash3();
        }

        /// <summary>
        /// Same pattern for the third splash: it clears the second timer, then shows the splash or
        /// falls through.
        /// </summary>
        private void initSplash3()
        {
            splashTimer2 = 0;

            if (GameSettings.ShowThirdSplash())
            {
                if ((!string.IsNullOrEmpty(GameSettings.ThirdSplashLevel())))
                {
                    if (Resources.Load<Texture2D>("Common/splash3") != null)
                    {
                        Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.ThirdSplashLevel()), 0);

                        splashTimer3 = GameSettings.SplashTimeout();
                        splashTimerMin = splashTimer3 * 0.9f;

                        return;
                    }
                }
            }

            initSplash4();
        }

        /// <summary>
        /// Same pattern for the fourth splash; falling through goes to the start level.
        /// </summary>
        private void initSplash4()
        {
            splashTimer3 = 0;

            if (GameSettings.ShowFourthSplash())
            {
                if ((!string.IsNullOrEmpty(GameSettings.FourthSplashLevel())))
                {
                    if (Resources.Load<Texture2D>("Common/splash4") != null)
                    {
                        Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.FourthSplashLevel()), 0);

                        splashTimer4 = GameSettings.SplashTimeout();
                        splashTimerMin = splashTimer4 * 0.9f;

                        return;
                    }
                }
            }

            initStartLevel();
        }

        /// <summary>
        /// Ends splash handling so Update stops checking timers. The Guard call checks that a start
        /// level is configured before it is loaded.
        /// </summary>
        private void initStartLevel()
        {
            splashTimer4 = 0;

            myCheckSplashes = false;

            Guard.NullLocalVariable(GameSettings.StartLevel(), "Please, setup startLevel scene in Assets/Resources/Common/Config/dataModel.txt file");

            loadStartLevel();
        }

        /// <summary>
        /// The collectors edition uses its own start level and passes 1 instead of 0 as the second
        /// argument.
        /// </summary>
        private void loadStartLevel()
        {
            if (GameSettings.IsCollectorsEdition())
            {
                Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.StartLevelCollectorsEdition()), 1);
            }
            else
            {
                Globals.Levels.loadLevelOrWindow(Str.create(GameSettings.StartLevel()), 0);
            }
        }

        public virtual void OnGUI()
        {
            Globals.DrawGui();
        }
        
        /// <summary>
        /// Fps is frames divided by the real time elapsed. Example: 50 frames over 1.02 s gives
        /// about 49.0. After each sample, the count restarts and the next sample is due one
        /// interval later.
        /// </summary>
        public virtual void Update()
        {
            Frames++;

            if (Time.realtimeSinceStartup > FutureInterval)
            {
                Fps = Frames / (Time.realtimeSinceStartup - LastInterval);
                Frames = 0;
                LastInterval = Time.realtimeSinceStartup;
                FutureInterval = Time.realtimeSinceStartup + UpdateInterval;

                if (myDebugStats != null)
                {
                    myDebugStats.onFutureIntervalUpdated();
                }
            }

            Trigger.syncCheckTriggers();

            if (myCheckSplashes)
            {
                if (splashTimer > 0)
                {
                    // deltaTime is in seconds, so it is multiplied by 1000 to count the splash
                    // timers in milliseconds.
                    splashTimer -= Time.deltaTime*1000;

                    // The splash advances when its time runs out, or on a click once the timer is
                    // below splashTimerMin.
                    if (splashTimer <= 0 || (splashTimer < splashTimerMin && Globals.Windows.isAnyClicked()))
                    {
                        initSplash2();
                    }
                }
                else if (splashTimer2 > 0)
                {
                    splashTimer2 -= Time.deltaTime * 1000;

                    if (splashTimer2 <= 0 || (splashTimer2 < splashTimerMin && Globals.Windows.isAnyClicked()))
                    {
                        initSplash3();
                    }
                }
                else if (splashTimer3 > 0)
                {
                    splashTimer3 -= Time.deltaTime * 1000;

                    if (splashTimer3 <= 0 || (splashTimer3 < splashTimerMin && Globals.Windows.isAnyClicked()))
                    {
                        initSplash4();
                    }
                }
                else if (splashTimer4 > 0)
                {
                    splashTimer4 -= Time.deltaTime * 1000;

                    if (splashTimer4 <= 0 || (splashTimer4 < splashTimerMin && Globals.Windows.isAnyClicked()))
                    {
                        initStartLevel();
                    }
                }
            }

            // The global frame update, tweens and scripts run once per frame after the splash
            // handling.
            Globals.UpdateFrame();

            TweenManager.UpdateTweens();

            ManuscriptEngine.update();

            // The visible world corners change when the window is resized or the camera moves or
            // zooms; any change reapplies the resolution.
            Vector3 currentRightTopPoint = Globals.MainCamera().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
            Vector3 currentLeftBottomPoint = Globals.MainCamera().ScreenToWorldPoint(Vector3.zero);

            if(currentRightTopPoint != myRightTopPoint || currentLeftBottomPoint != myLeftBottomPoint)
            {
                myRightTopPoint = currentRightTopPoint;
                myLeftBottomPoint = currentLeftBottomPoint;

                Globals.FrameUpdater.ApplyResolution(Screen.fullScreen);
            }
        }

        public void HandleException(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
            }
        }

        /// <summary>
        /// The pause event is fired on every call, even repeated ones; the state changes below run
        /// only when the value actually changes. On pause, GameTime's previous paused state is
        /// saved. On resume, unscaled time is resynced and that state is restored, so a game
        /// already paused by a menu stays paused.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            Globals.Events.fireEvent(new ApplicationPauseChangedEvent(pause));
           
            if (myApplicationPause == pause)
            {
                return;
            }

            myApplicationPause = pause;

            if (pause)
            {
                myTimeManagerPaused = GameTime.Paused();
                GameTime.SetPaused(true);

                myPauseDueToBackgroundProcess = true;
            }
            else
            {
                if (myPauseDueToBackgroundProcess)
                {
                    GameTime.SetUnscaledTime(Time.realtimeSinceStartup);

                    myPauseDueToBackgroundProcess = false;

                    GameTime.SetPaused(myTimeManagerPaused);
                }
            }
        }

        /// <summary>
        /// Losing focus is treated as a pause and also mutes every object; regaining focus unpauses
        /// and unmutes.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            OnApplicationPause(!hasFocus);

            Globals.Objects.SetAllMuted(!hasFocus);
        }

        /// <summary>
        /// Builds the model on first use and returns the same instance afterwards.
        /// </summary>
        public DataModel getGameDataModel()
        {
            if (myDataModel == null)
            {
                prepareGameResourcesInformation();
            }

            return myDataModel;
        }

        /// <summary>
        /// Creates the subclass's model, fills it from the "Config/dataModel" text through
        /// JsonSerializer, and then lets the subclass post-process it. Calling this method directly
        /// replaces any model already built.
        /// </summary>
        public void prepareGameResourcesInformation()
        {
            myDataModel = createDataModel();

            JsonSerializer.unSerializeAsText<DataModel>("Config/dataModel", myDataModel);

            onProcessDataModel(myDataModel);
        }

        /// <summary>
        /// Picks the afterword comics when isFinal is true and the foreword comics otherwise. If
        /// comics exist and are allowed, they run and completed is called when they finish, after
        /// closing the frame popup for afterwords. Otherwise completed runs synchronously.
        /// </summary>
        protected void processComics(LevelObject levelObject, bool isFinal, VoidAction completed)
        {
            if (isFinal)
            {
                myCurrentComics = levelObject.getAfterwordComics();
            }
            else
            {
                myCurrentComics = levelObject.getForewordComics();
            }

            if (!GameSettings.DebugMode() || DebugConfig.getBool("ShowComicsAndDialogs", true))
            {
                if (myCurrentComics != null)
                {
                    myCurrentComics.onComplete(()
                    =>
                    {
                        if (isFinal)
                        {
                            myCurrentComics.destroyFramePopup();
                        }

                        completed();
                    });

                    myCurrentComics.start();

                    return;
                }
            }
            
            completed();
        }

        /// <summary>
        /// Cancels and destroys any dialog still running, then stores the new one. With a null
        /// dialog, or with comics and dialogs turned off in debug mode, completed runs at once;
        /// otherwise it runs through a hook when the dialog finishes.
        /// </summary>
        public void processDialog(Dialog dialog, VoidAction completed)
        {
            if (myCurrentDialog != null)
            {
                myCurrentDialog.cancelJob();
                myCurrentDialog.destroy();
            }

            myCurrentDialog = dialog;

            if (!GameSettings.DebugMode() || DebugConfig.getBool("ShowComicsAndDialogs", true))
            {
                if (myCurrentDialog != null)
                {
                    myCurrentDialog.addHandler(new HookHandler(() =>
                    {
                        completed();
                    }));

                    myCurrentDialog.resetCurrentFrame();
                    myCurrentDialog.start();

                    return;
                }
            }

            completed();
        }

        /// <summary>
        /// While paused, completed runs at once. Otherwise the foreword comics play first, then the
        /// "forewordDialog" dialog, then completed.
        /// </summary>
        protected void processForeword (LevelObject levelObject, VoidAction completed)
        {
            if (Globals.IsPaused ())
            {
                completed ();
                return;
            }

            processComics(levelObject, false, () =>
                {
                    processDialog(levelObject.getDialog("forewordDialog"), () =>
                        {
                            completed();
                        });
                });
        }

        /// <summary>
        /// Runs in the reverse order of processForeword: the "afterwordDialog" dialog first, then
        /// the afterword comics, then completed. While paused, completed runs at once.
        /// </summary>
        protected void processAfterword(LevelObject levelObject, VoidAction completed)
        {
            if (Globals.IsPaused())
            {
                completed();
                return;
            }

            processDialog(levelObject.getDialog("afterwordDialog"), () =>
                {
                    processComics(levelObject, true, () =>
                        {
                            completed();
                        });
                });
        }
    }
}
