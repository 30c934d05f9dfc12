/*
 * Manages the level lifecycle. It tracks the loaded scenes, plays a black tint fade over the
 * screen and swaps the current content for a level or a window. A load runs in this order: an
 * optional shading fade, a LevelUnLoadedEvent, a delayed ticker job that unloads every tracked
 * scene and creates a fresh one, and then the level or window is built in that scene. The static
 * InLevel flag follows the LevelLoadedEvent and LevelUnLoadedEvent pairs, and myStates records
 * each loaded path.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ni.camera;
using ni.events;
using ni.ui;
using ni.game.logic;
using ni.game.tutorial;
using ni.utils.math;
using UnityEngine;
using UnityEngine.SceneManagement;
using ni.utils.calc;
using ni.utils.str;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using EditorPanels;
using Events;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.based
{
    public class LevelManager
    {
        /// <summary>
        /// Scenes this manager considers its own. It starts with every scene open at construction
        /// and grows with each created or loaded scene. unloadAllScenes unloads and forgets all of
        /// them.
        /// </summary>
        private List<Scene> myScenes = new List<Scene>();
        private UIWindowBaseObject myShadeWindow;
        private Type myLevelObjectType = typeof(LevelObject);
        /// <summary>
        /// History of loaded level and window paths, bounded to 100 entries.
        /// </summary>
        private BoundedLinkedList<Str> myStates = new BoundedLinkedList<Str>(100);
        /// <summary>
        /// Last positive level number parsed from a path. Paths containing "tempLevel" reuse it. It
        /// starts at -1.
        /// </summary>
        private int myPrevLevelNum = -1;
        private static bool myInLevel = false;

        public LevelManager()
        {
            for (int j = 0; j < SceneManager.sceneCount; ++j)
            {
                Scene scene = SceneManager.GetSceneAt(j);
                myScenes.Add(scene);
            }

            Globals.Events.registerListener<LevelLoadedEvent>(onLevelLoadedHandler);
            Globals.Events.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedHandler);
        }

        private void onLevelLoadedHandler(LevelLoadedEvent anEvent)
        {
            // InLevel turns true only 500 ms after the level reports loaded, not at the moment of
            // the event.
            Globals.PrimaryTicker.CreateJob(500, delegate()
            {
                myInLevel = true;
            }, "test");
        }

        private void onLevelUnLoadedHandler(LevelUnLoadedEvent anEvent)
        {
            // The unload event arrives before the delayed load job runs, so InLevel is false for
            // the whole transition.
            myInLevel = false;
        }

        public static bool InLevel
        {
            set
            {
                myInLevel = value;
            }
            get
            {
                return myInLevel;
            }
        }

        public Str getPreviousStatePath()
        {
            return myStates.PeekPrevious();
        }

        public void setLevelObjectType(Type levelObjectType)
        {
            myLevelObjectType = levelObjectType;
        }

        /// <summary>
        /// When false, shading and unshading skip the tint animation. Completion callbacks still
        /// run right away. Nothing here resets it once fadingOn sets it.
        /// </summary>
        private bool myFading;

        public void fadingOn()
        {
            myFading = true;
        }

        private int sceneCounter;
        private Tint2Effect myTint;

        /// <summary>
        /// Lazily builds the shade overlay. It is a window holding a 200x200 offscreen camera
        /// texture with a black Tint2Effect, so later calls only need to drive myTint.Intensity.
        /// </summary>
        public UIWindowBaseObject getShadeWindow()
        {
            if (myShadeWindow == null)
            {
                myShadeWindow = BaseObject.createObject<UIWindowBaseObject>();
                myShadeWindow.name = "ShadeWindow";

                OffscreenCameraTexture offscreen = BaseObject.createObject<OffscreenCameraTexture>();
                myShadeWindow.addChild(offscreen);
                offscreen.myTextureSizeX = 200;
                offscreen.myTextureSizeY = 200;
                offscreen._onCreated();
                // A mask of -1 renders every layer. The excludeLayer calls below then remove the
                // offscreen and UI interaction layers, so the overlay does not capture itself.
                offscreen.getCamera().cullingMask = -1;

                myTint = offscreen.AddComponent<Tint2Effect>();
                myTint.Tint = Color.black;
                myTint.Intensity = 0.5f;
                myTint.updateShader();

                CameraUtils.excludeLayer(offscreen.getCamera(), "Offscreen");
                CameraUtils.excludeLayer(offscreen.getCamera(), "Offscreen1");
                CameraUtils.excludeLayer(offscreen.getCamera(), "CompoundButton");
                CameraUtils.excludeLayer(offscreen.getCamera(), "SlideArea");

                // The overlay stays hidden until a shading tween shows it.
                myShadeWindow.setActive(false);

                Globals.RegisterObject(myShadeWindow);
            }
            return myShadeWindow;
        }

        public void unloadAllScenes()
        {
            Globals.Windows.removeAllWindows();
            Globals.Objects.StopAllSounds();
            Globals.Objects.StopMusic(true);

            GameObject levelObjects = GameObject.Find("LevelObjects");
            if (levelObjects != null)
            {
                // The old level root loses its "LevelObjects" name. New level and window roots
                // take that name, so a later GameObject.Find by name cannot return the object
                // being unloaded.
                levelObjects.name = string.Empty;
            }

            foreach (Scene scene in myScenes)
            {
                // Unloading is asynchronous. The list is cleared right after the requests are
                // issued, not after the scenes finish unloading.
                SceneManager.UnloadSceneAsync(scene);
            }
            myScenes.Clear();

            Globals.Scene.UnloadUnusedAssets();
        }

        /// <summary>
        /// Each call returns a new name: "scene1", then "scene2", and so on. The counter is never
        /// reset.
        /// </summary>
        public string sceneName()
        {
            ++sceneCounter;
            return "scene" + sceneCounter;
        }

        public Scene createScene(string sceneName)
        {
            Scene levelScene = SceneManager.CreateScene(sceneName);
            // The new scene becomes the active one, so objects created afterwards land in it
            // rather than in a scene that is being unloaded.
            SceneManager.SetActiveScene(levelScene);
            myScenes.Add(levelScene);

            return levelScene;
        }

        public void loadScene(string sceneName)
        {
            // Single mode replaces all open scenes. The scene is then looked up by name and
            // tracked for the next unloadAllScenes.
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
            myScenes.Add(SceneManager.GetSceneByName(sceneName));
        }

        public void loadSceneAsync(string sceneName, int timeoutInMilliSeconds)
        {
            Globals.PrimaryTicker.CreateJob(timeoutInMilliSeconds, delegate()
            {
                Globals.Levels.unloadAllScenes();
                loadScene(sceneName);
            }, "Transfer Scene : " + sceneName);
        }

        public static int getLevelNumFromPath(string path)
        {
            // Keeps only the digits and concatenates them. For example, "Levels/level12.json"
            // gives "12", so the result is 12, and "w2/level5" gives 25. The result when no digits
            // remain depends on NIMathUtils.TryParse.
            string newPath = Regex.Replace(path, "[^0-9]", string.Empty);
            int result = -1;
            NIMathUtils.TryParse(newPath, out result);

            return result;
        }

        /// <summary>
        /// Destroys the current shading tween, if any. Because of this, at most one shading or
        /// unshading tween is alive at a time.
        /// </summary>
        private void destroyTween()
        {
            if (myShadingTween != null)
            {
                myShadingTween.destroy();
                myShadingTween = null;
            }
        }

        private FloatTween myShadingTween;
        /// <summary>
        /// True while an unshading tween is running. It blocks a second unshade, and it stops a
        /// shading tween from changing the tint during that time.
        /// </summary>
        private bool myShadingOut;

        /// <summary>
        /// Fades the tint from 0 to 1 over 0.5 s with a sine ease, then calls tweenCompleted.
        /// Without fading enabled, tweenCompleted runs immediately. The overlay is shown at the
        /// origin in both cases.
        /// </summary>
        public void createShadingTween(ClearAction tweenCompleted = null)
        {
            getShadeWindow().setActive(true);
            getShadeWindow().transform.localPosition = Vector3.zero;

            destroyTween();
            if (myFading)
            {
                if (!myShadingOut)
                {
                    // Starts from fully clear so the fade-in does not jump, unless an unshade
                    // currently owns the intensity.
                    myTint.Intensity = 0.0f;
                    myTint.updateShader();
                }

                myShadingTween = new FloatTween(0.5f, 0, 1, EasingFunctions.Sine, delegate (object value)
                {
                    if (!myShadingOut)
                    {
                        myTint.Intensity = (float)value;
                        myTint.updateShader();
                    }
                });
                myShadingTween.SetCompletedCallback(delegate ()
                {
                    if (tweenCompleted != null)
                        tweenCompleted();

                    // The tween destroys itself after the caller's callback. If that callback
                    // starts a new tween, the new tween is the one destroyTween removes.
                    destroyTween();
                });

                TweenManager.AddTween(myShadingTween);
            }
            else
            {
                if (tweenCompleted != null)
                    tweenCompleted();
            }
        }

        /// <summary>
        /// Fades the overlay from opaque to clear over shadingTime, using InSine, then hides it.
        /// Repeat calls while a fade-out is running return early.
        /// </summary>
        public void createUnshadingTween( float shadingTime = 0.5f)
        {
            if (!myShadingOut)
            {
                myShadingOut = true;
            }
            else
            {
                return;
            }

            if (myFading)
            {
                getShadeWindow().setActive(true);
                myTint.Intensity = 1.0f;
                myTint.updateShader();

                getShadeWindow().transform.localPosition = Vector3.zero;
                destroyTween();

                myShadingTween = new FloatTween(shadingTime, 1, 0, SmoothCurves.InSine, delegate (object value)
                {
                    myTint.Intensity = (float)value;
                    myTint.updateShader();
                });
                myShadingTween.SetCompletedCallback(delegate ()
                {
                    destroyTween();
                    getShadeWindow().setActive(false);

                    myShadingOut = false;
                });

                TweenManager.AddTween(myShadingTween);
            }
            else
            {
                // Without fading there is no tween to clear the flag later, so it is reset here at
                // once.
                myShadingOut = false;
            }
        }

        /// <summary>
        /// Fires the unload event now, then after the timeout hides the overlay, unloads all
        /// scenes, opens a new active scene and builds the level in it.
        /// </summary>
        private void _loadLevelAsync(Str levelPath, int timeoutInMilliSeconds, bool directFile)
        {
            Globals.Events.fireEvent<LevelUnLoadedEvent>(new LevelUnLoadedEvent());
            Globals.PrimaryTicker.CreateJob(timeoutInMilliSeconds, delegate () {
                getShadeWindow().setActive(false);

                Globals.Levels.unloadAllScenes();
                createScene(sceneName());
                __system_loadLevel(levelPath, directFile);
            }, "Load level : " + levelPath);
        }
        
        /// <summary>
        /// Clears gameplay tweens and pending secondary ticker jobs first, so nothing from the old
        /// level runs during the transition. With shading, the actual load starts only after the
        /// fade-in completes.
        /// </summary>
        public void loadLevelAsync(Str levelPath, int timeoutInMilliSeconds, bool withShading = true, bool directFile = false)
        {
            TweenManager.destroyGameplayTweens();
            Globals.SecondaryTicker.Clear();
            if (withShading)
            {
                createShadingTween(delegate () {
                    _loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile);
                });
            }
            else
            {
                _loadLevelAsync(levelPath, timeoutInMilliSeconds, directFile);
            }
        }

        /// <summary>
        /// Same transition as loadLevelAsync, but the shading fade is always used and the new scene
        /// receives a window instead of a level.
        /// </summary>
        public void loadWindowAsync<T>(Str windowPath, int timeoutInMilliSeconds, bool loadFromFile = true) where T : UIWindowBaseObject
        {
            TweenManager.destroyGameplayTweens();
            Globals.SecondaryTicker.Clear();
            createShadingTween(delegate ()
            {
                Globals.Events.fireEvent<LevelUnLoadedEvent>(new LevelUnLoadedEvent());

                Globals.PrimaryTicker.CreateJob(timeoutInMilliSeconds, delegate ()
                {
                    getShadeWindow().setActive(false);

                    Globals.Levels.unloadAllScenes();
                    createScene(sceneName());

                    loadWindow<T>(windowPath, loadFromFile);
                }, "Load window : " + windowPath);
            });
        }

        /// <summary>
        /// The window takes the level root's name and z-depth of 900, and it is added as the main
        /// window. To the rest of the code it stands in the place of a level.
        /// </summary>
        private T loadWindow<T>(Str windowPath, bool loadFromFile = true) where T : UIWindowBaseObject
        {
            UIWindowBaseObject window;
            myStates.AddBounded(windowPath);
            window = Globals.Windows.addWindowAsComponent(windowPath, typeof(T));
            window.name = "LevelObjects";

            if (loadFromFile)
            {
                window.loadFromFile(windowPath);
            }

            // Z is set both on the Unity transform and on TransformDataComponent so the two stay
            // in agreement.
            TransformUtils.SetPositionZ(window.transform, 900.0f);
            window.TransformDataComponent.PositionZ = 900.0f;
            Globals.Windows.addWindow(window, WindowType.Main);

            Globals.Events.fireEvent<UIWindowLoadedEvent>(new UIWindowLoadedEvent(windowPath, window));

            return window as T;
        }

        /// <summary>
        /// Builds a level synchronously into the active scene. It resets all logic variables to
        /// their defaults, numbers the level, loads its file, applies z placement and hooks, resets
        /// variables tagged "clearAfterLevelLoading" again, and finally registers the level and
        /// announces it.
        /// </summary>
        public LevelObject __system_loadLevel(Str levelPath, bool directFile)
        {
            myStates.AddBounded(levelPath);
            List<CalcVarBase> tpVars = Globals.MainLogic.getVariables();
            for (int i = 0; i < tpVars.Count; ++i)
            {
                CalcVarBase tpVar = tpVars[i];
                tpVar.setDefaultValue();
            }

            LevelObject levelObject = LevelObject.createLevelObject(myLevelObjectType);

            // Paths containing "tempLevel" reuse the last parsed number. setLevelNum throws on
            // values <= 0, so this path needs a numbered level to have been loaded before, because
            // myPrevLevelNum starts at -1. Numbered paths only apply numbers greater than 0.
            if (!levelPath.String.Contains("tempLevel"))
            {
                int newLevelNum = getLevelNumFromPath(levelPath.String);
                if (newLevelNum > 0)
                {
                    myPrevLevelNum = newLevelNum;
                    levelObject.setLevelNum(newLevelNum);
                }
            }
            else
            {
                levelObject.setLevelNum(myPrevLevelNum);
            }

            Globals.Events.fireEvent<LevelPreLoadEvent>(new LevelPreLoadEvent());

            // Load failures are recorded, not rethrown. The partly loaded level is still
            // positioned, added and announced.
            try
            {
                if (directFile)
                {
                    levelObject.loadFromDirectFile(levelPath);
                }
                else
                {
                    levelObject.loadFromFile(levelPath);
                }
            }
            catch (Exception exception)
            {
                Globals.Errors.registerException(exception, string.Empty);
            }

            TransformUtils.SetPositionZ(levelObject.transform, 900.0f);
            levelObject.TransformDataComponent.PositionZ = 900.0f;

            // Spaces the background, gridground and foreground layers 150 units apart in z: 0,
            // -150 and -300.
            levelObject.setScaleForZ(150.0f);

            levelObject.onLoaded();

            // This second reset runs after loading. Variables with this tag return to their
            // defaults even if the level's start conditions set them.
            tpVars = Globals.MainLogic.getVariables(Str.create("clearAfterLevelLoading"));
            for (int i = 0; i < tpVars.Count; ++i)
            {
                CalcVarBase tpVar = tpVars[i];
                tpVar.setDefaultValue();
            }

            Globals.Windows.addWindow(levelObject, WindowType.Main);

            // Listeners, including this manager's InLevel job, see the level only after it has
            // been added as the main window.
            Globals.Events.fireEvent<LevelLoadedEvent>(new LevelLoadedEvent(levelObject));

            return levelObject;
        }

        /// <summary>
        /// Any path containing "Windows" (case-sensitive) loads as a window. All other paths load
        /// as a level, with shading.
        /// </summary>
        public void loadLevelOrWindow(Str startLevel, int timeout = 0)
        {
            if (startLevel.String.IndexOf("Windows") != -1)
            {
                loadWindowAsync<UIWindowBaseObject>(startLevel, timeout, true);
            }
            else
            {
                loadLevelAsync(startLevel, timeout, true);
            }
        }

    }//LevelManager
}
