/*
 * Holds process-wide game state and services as static members that the static constructor builds
 * once, before the class is first used. Per-frame work runs through UpdateFrame and DrawGui, and
 * errors from tickers, handlers and GUI drawing go to Errors. Gameplay modes are kept as parallel
 * name and flag lists. The current mode index is stored as a variable in ModeLogic and the mode
 * name is persisted through Tracker. It also tracks registered objects under a root object, a
 * level timer variable in MainLogic, the pause flag, keyed string lists and a lazily cached data
 * path and camera.
 */
namespace AppGlobals;

using EditorFactories;
using App.Data;
using App.Collections;
using Events;
using System;
using System.Collections.Generic;
using ni.animation;
using ni.core;
using ni.events;
using ni.game.based;
using ni.game.logic;
using global::ni.serialization;
using ni.ui;
using ni.ui.cursor;
using ni.ui.shortcuts;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;

using UnityEngine;

public static class Globals
{
    /// <summary>
    /// Float variable registered in MainLogic by the static constructor; UpdateFrame adds to it and
    /// ResetLevelTime sets it to zero.
    /// </summary>
    private static CalcVarBase levelTime;
    public static readonly string BuildVersion;
    public static bool IsStarted;
    /// <summary>
    /// Objects added through RegisterObject, kept in a set so IsRegistered is a constant-time
    /// lookup.
    /// </summary>
    private static HashSet<BaseObject> registeredObjects;
    /// <summary>
    /// Keyed string lists; a key gains an empty list the first time AddListEntry or GetStringList
    /// sees it.
    /// </summary>
    private static Dictionary<string, List<string>> stringLists;
    public static bool IsDevBuild;
    public static string CompanyName;
    public static string ProductName;
    private static string persistentDataPath;

    /// <summary>
    /// Resolves Unity's path on the first call and caches it; passing null to the setter makes the
    /// next call resolve it again.
    /// </summary>
    public static string PersistentDataPath()
    {
        if (Globals.persistentDataPath == null)
        {
            Globals.persistentDataPath = Application.persistentDataPath;
        }

        return Globals.persistentDataPath;
    }

    public static void PersistentDataPath(string path)
    {
        Globals.persistentDataPath = path;
    }

    public static readonly EventRouter Events = new EventRouter();
    public static readonly TextRenderer Text = new TextRenderer(256, 64);
    public static readonly JobProcessor PrimaryTicker;
    public static readonly JobProcessor SecondaryTicker;
    public static readonly Handler PrimaryHandler;
    public static readonly Handler SecondaryHandler;
    public static readonly AudioManager Objects = new AudioManager();
    public static readonly AssetManager Scene = new AssetManager();
    public static readonly LevelManager Levels = new LevelManager();
    public static readonly IWorldQuery Platform;
    public static readonly LogicManager MainLogic;
    public static readonly LogicManager ModeLogic;
    public static readonly WindowManager Windows;
    public static readonly ProfileStorage Tracker;
    public static readonly ErrorManager Errors;
    public static readonly PoolRegistry Interactions;
    public static readonly WindowController FrameUpdater;
    public static readonly CursorManager Cursor;
    public static readonly ShortcutManager Shortcuts;
    public static readonly GameObjectDescriptorManager Descriptors;

    private static string ReadBuildVersion()
    {
        var jsonSerializer = JsonSerializer.createFromTextFile(Str.create("Config/build.version"), false);

        // A valid file without the key yields "<no info>", while a missing or invalid file yields
        // "no info".
        if ((jsonSerializer != null) && jsonSerializer.validate())
        {
            return jsonSerializer.getString("build.version", "<no info>");
        }

        return "no info";
    }

    private static BaseBootManager bootManager;
    private static bool isPaused;
    /// <summary>
    /// Parallel to modeFlags: entry i in both lists describes the same mode, so SetModeEntry adds
    /// to both together.
    /// </summary>
    private static UnorderedList<Str> modeNames;
    private static UnorderedList<bool> modeFlags;
    public static readonly FontSettingsCollection FontStyleSet;
    /// <summary>
    /// Name of the ModeLogic variable that holds the current mode index.
    /// </summary>
    private static readonly Str modeIndexKey;

    public static void SetBootManager(BaseBootManager manager)
    {
        Globals.bootManager = manager;
    }

    public static BaseBootManager GetBootManager()
    {
        return Globals.bootManager;
    }

    private static FontSettingsCollection LoadFontStyles()
    {
        var jsonSerializer = JsonSerializer.unSerializeAsText<FontSettingsCollection>("Config/fontStyles", new FontSettingsCollection());

        return jsonSerializer;
    }

    public static void SetModeEntry(Str str, bool handled)
    {
        Globals.modeNames.Add(str);
        Globals.modeFlags.Add(handled);
    }

    public static Str GetModeName(int index)
    {
        return Globals.modeNames.Get(index);
    }

    public static bool GetModeFlag(int index)
    {
        return Globals.modeFlags.Get(index);
    }

    public static int GetModeCount()
    {
        return Globals.modeNames.Count();
    }

    /// <summary>
    /// Relies on the stored index being valid for modeFlags, so at least one mode must be
    /// registered first.
    /// </summary>
    public static bool IsCurrentModeFlagged()
    {
        return Globals.modeFlags.Get(Globals.GetCurrentModeIndex());
    }

    public static int GetCurrentModeIndex()
    {
        return TypeConvert.asInt(ModeLogic.getVariableValue(Globals.modeIndexKey));
    }

    public static void SetGameplayMode(Str mode)
    {
        for (int i = 0; i < GetModeCount(); i++)
        {
            // Matching is by reference, so mode must be the same Str instance passed to
            // SetModeEntry; an unmatched mode changes nothing, saves nothing and fires no event.
            if (ReferenceEquals(Globals.GetModeName(i), mode))
            {
                // The index is stored before the event fires, so listeners calling GetCurrentMode
                // already see the new mode.
                ModeLogic.setVariableValue(modeIndexKey, i);
                // The chosen name is also written to Tracker and saved immediately.
                Tracker.SetString("gameplayMode", mode.String);
                Tracker.Save(true);
                Events.fireEvent(new GameModeChangedEvent(mode));

                return;
            }
        }
    }

    public static Str GetCurrentMode()
    {
        return Globals.GetModeName(Globals.GetCurrentModeIndex());
    }

    public static long GetElapsedNanoseconds()
    {
        // Counts from the epoch field; for example, 1.5 seconds past it gives 1,500,000,000.
        var totalSeconds = (DateTime.UtcNow - Globals.epoch).TotalSeconds;
        var nanosecondsFromStart = totalSeconds * 1000 * 1000 * 1000;
        return Convert.ToInt64(nanosecondsFromStart);
    }

    private static void HandleError(System.Exception exception)
    {
        // Errors is read only when the callback runs, so the delegate can be created in the static
        // constructor before Errors is assigned.
        Errors.registerException(exception);
    }

    public static void RegisterObject(BaseObject baseObject)
    {
        // Requires SetRootObject to have been called; the object is parented under the root and
        // then recorded for IsRegistered.
        Globals.rootObject.addChild(baseObject);
        registeredObjects.Add(baseObject);
    }

    public static bool IsRegistered(BaseObject baseObject)
    {
        return registeredObjects.Contains(baseObject);
    }

    public static void SetRootObject(BaseObject baseObject)
    {
        Globals.rootObject = baseObject;
    }

    public static BaseObject GetRootObject()
    {
        return Globals.rootObject;
    }

    public static float GetLevelTime()
    {
        return TypeConvert.asFloat(Globals.levelTime.getValue());
    }

    public static void ResetLevelTime()
    {
        Globals.levelTime.setValue(0);
    }

    public static void UpdateFrame()
    {
        // Time must advance first so every later step in this frame reads the same fresh delta.
        GameTime.Advance(Time.realtimeSinceStartup);
        // The delta is scaled by 1000 before it is added; a delta of 0.016 adds 16.
        Globals.levelTime.inc(GameTime.GetDelta(true) * 1000);
        Globals.Windows._tick();
        Globals.PrimaryTicker.Update();
        Globals.SecondaryTicker.Update();
        Globals.Text.Update(GameTime.GetDelta(true));
        Globals.FrameUpdater.CheckScreenChanged();
    }

    public static void DrawGui()
    {
        try
        {
            // Exceptions from window GUI drawing are recorded in Errors instead of escaping the
            // GUI callback.
            Globals.Windows._onGUI();
        }
        catch (System.Exception ex)
        {
            Errors.registerException(ex);
        }
    }

    public static void LoadGameData(bool loadRegistry = true)
    {
        // Passing false skips only the two animator registry loads; the other three loads always
        // run.
        if (loadRegistry)
        {
            AnimatorRegistry.loadRegistry();
            AnimatorRegistry.loadObjectsData();
        }

        DotRegistry.LoadConfig();
        TransformController.LoadTransformData();
        ObjectSelector.loadRegistry();
    }

    private static Camera mainCamera;
    private static BaseObject rootObject;
    private static DateTime epoch = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
    private static ErrorCallback primaryTickerErrorCallback;
    private static ErrorCallback secondaryTickerErrorCallback;
    private static ErrorCallback primaryHandlerErrorCallback;
    private static ErrorCallback secondaryHandlerErrorCallback;

    public static Camera MainCamera()
    {
        // Unity's overloaded null check also treats a destroyed camera as null, so the cache
        // fetches Camera.main again in that case.
        if (Globals.mainCamera == null)
        {
            Globals.mainCamera = Camera.main;
        }

        return Globals.mainCamera;
    }

    /// <summary>
    /// Runs after the field initializers such as Events, Text and epoch; the order matters because
    /// later steps use MainLogic and keys created earlier in this body.
    /// </summary>
    static Globals()
    {
        Globals.BuildVersion = Globals.ReadBuildVersion();
        Globals.IsStarted = false;
        Globals.registeredObjects = new HashSet<BaseObject>();
        Globals.stringLists = new Dictionary<string, List<string>>();
        Globals.IsDevBuild = false;
        Globals.CompanyName = "COMPANY_NAME";
        Globals.ProductName = "PRODUCT_NAME";

        var isMouse = false;

        // Each of the four callbacks is still null here, so every ticker and handler reports its
        // errors through HandleError.
        if (Globals.primaryTickerErrorCallback == null)
        {
            Globals.primaryTickerErrorCallback = Globals.HandleError;
        }

        Globals.PrimaryTicker = new JobProcessor(isMouse, Globals.primaryTickerErrorCallback);
        var isTouch = true;

        if (Globals.secondaryTickerErrorCallback == null)
        {
            Globals.secondaryTickerErrorCallback = Globals.HandleError;
        }

        Globals.SecondaryTicker = new JobProcessor(isTouch, Globals.secondaryTickerErrorCallback);

        if (Globals.primaryHandlerErrorCallback == null)
        {
            Globals.primaryHandlerErrorCallback = Globals.HandleError;
        }

        Globals.PrimaryHandler = new Handler(Globals.primaryHandlerErrorCallback);

        if (Globals.secondaryHandlerErrorCallback == null)
        {
            Globals.secondaryHandlerErrorCallback = Globals.HandleError;
        }

        Globals.SecondaryHandler = new Handler(Globals.secondaryHandlerErrorCallback);
        Globals.Platform = Globals.CreateLocaleProvider();
        Globals.MainLogic = new LogicManager();
        Globals.ModeLogic = new LogicManager();
        Globals.Windows = new WindowManager();
        Globals.Tracker = new ProfileStorage();
        Globals.Errors = new ErrorManager();
        Globals.Interactions = new PoolRegistry();
        Globals.FrameUpdater = new WindowController();
        Globals.Cursor = new CursorManager();
        Globals.Shortcuts = new ShortcutManager();
        Globals.Descriptors = new GameObjectDescriptorManager();
        Globals.isPaused = false;
        Globals.modeNames = new UnorderedList<Str>(4);
        Globals.modeFlags = new UnorderedList<bool>(4);
        Globals.FontStyleSet = Globals.LoadFontStyles();
        Globals.modeIndexKey = Str.create("gameplayModeIndex");

        // Any exception from these calls is discarded so the rest of the static constructor still
        // runs.
        try
        {
            GameSettings.CheatMode();
            GameSettings.CheatMode();
        }
        catch (System.Exception)
        {}

        // Must follow MainLogic's creation; GetLevelTime, ResetLevelTime and UpdateFrame all use
        // this variable.
        Globals.levelTime = Globals.MainLogic.addVariableFloat(Str.create("levelTime"), Str.create("time"), 0f);
        // Registers an integer tutorial variable in MainLogic, starting at 0.
        Globals.MainLogic.addVariableInt(SystemStrings.str_IsTutorialActive, Str.create("tutorial"), 0);
    }

    private static IWorldQuery CreateLocaleProvider()
    {
        return new LocalizationManager();
    }

    public static bool IsPaused()
    {
        return Globals.isPaused;
    }

    public static void IsPaused(bool paused)
    {
        // The event fires only on a real change, so setting true twice fires once; it carries no
        // value, so listeners read IsPaused().
        var wasPaused = Globals.isPaused;
        Globals.isPaused = paused;

        if (paused != wasPaused)
        {
            Globals.Events.fireEvent(new App.Data.PauseChangedEvent());
        }
    }

    public static void AddListEntry(string key, string value)
    {
        // A missing key leaves temp null, which creates and stores a new list; duplicate values
        // are kept.
        Globals.stringLists.TryGetValue(key, out var temp);

        if (temp == null)
        {
            temp = new List<string>();
            Globals.stringLists.Add(key, temp);
        }

        temp.Add(value);
    }

    public static List<string> GetStringList(string key)
    {
        Globals.stringLists.TryGetValue(key, out var temp);

        if (temp == null)
        {
            temp = new List<string>();
            Globals.stringLists.Add(key, temp);
        }

        // Returns a copy, so callers cannot change the stored list through it.
        return new List<string>(temp);
    }
}
