/*
 * Keeps UI windows in eight stacked layers, turns mouse and keyboard input into hover, click and
 * key state, and opens windows with optional tweens and a blurred backdrop. A window goes into a
 * layer chosen by its WindowType, whose integer value indexes both the layer list and the z-base
 * table. Most layer-wide operations walk the layers from the last added to the first, so higher
 * layers are asked first. _tick must run every frame to refresh mouse buttons, raycast hover data
 * and the top hit. _onGUI must receive Unity GUI events to keep the held-key set that isKeyPressed
 * reads. A collider counts for hover only after registerCollider links it to a BaseObject, and
 * only while it is absent from the ignore list.
 */
namespace ni.ui {
    using System.Collections.Generic;
    using App.Collections;
    using App.Math;
    using AppGlobals;
    using EditorFactories;
    using Events;
    using ni.events;
    using ni.game.based;
    using ni.serialization;
    using ni.utils;
    using ni.utils.material;
    using ni.utils.mesh;
    using ni.utils.str;
    using UnityEngine;
    using TweenManager = EditorFactories.TweenManager;
    public class WindowManager {
        /// <summary>
        /// Builds a tween for a freshly opened window; openWindow adds the returned handle to the
        /// tween manager and destroys it with the window, and a null return means no tween.
        /// </summary>
        public delegate IDisposableHandle TweenFabricDelegate(BaseObject baseObject);
        /// <summary>
        /// Base z per layer, indexed by the WindowType integer value: index 0 gives 900 and index 7
        /// gives 10. Later layers get smaller z, which matches _tick choosing the hit with the
        /// smallest z as the top one. Only eight entries exist, so a WindowType value above 7
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static readonly float[] LayerZBase = new float[] {
            900f,
            500f,
            400f,
            300f,
            200f,
            100f,
            50f,
            10f
        };
        /// <summary>
        /// One layer per WindowType, filled in the constructor; list position must equal the enum's
        /// integer value because addWindow and the fixed indices 4 and 5 index the list directly.
        /// </summary>
        private readonly List<WindowsLayer> myLayers = new List<WindowsLayer>();
        /// <summary>
        /// Rebuilt on each _tick that is not blocked by the UI: the registered, non-ignored
        /// colliders under the mouse, each with its hit data.
        /// </summary>
        private readonly Dictionary<UnityEngine.Collider, RaycastHit> myHoveredColliders = new Dictionary<UnityEngine.Collider, RaycastHit>();
        private readonly HashSet<UnityEngine.Collider> myIgnoredColliders = new HashSet<UnityEngine.Collider>();
        /// <summary>
        /// Maps each collider to its owner; only colliders present here can become hovered in
        /// _tick.
        /// </summary>
        private readonly HashMap<UnityEngine.Collider, BaseObject> myColliders = new HashMap<UnityEngine.Collider, BaseObject>();
        private readonly Dictionary<Str, IBaseObjectFabric> myWindowFactories = new Dictionary<Str, IBaseObjectFabric>();
        /// <summary>
        /// Shared by every blur plane; createBlurScreen sets its main texture on each call.
        /// </summary>
        private readonly Material myFogShaderMaterial = MaterialUtils.allocMaterialHSBA("FogShaderMaterial");
        /// <summary>
        /// Keys seen as KeyDown in _onGUI and not yet released; cleared when the application pause
        /// state changes, so a key held across a pause is not reported as still down.
        /// </summary>
        private readonly HashSet<UnityEngine.KeyCode> myPressedKeys = new HashSet<UnityEngine.KeyCode>();
        private RaycastHit[] myRaycastHits;
        /// <summary>
        /// Hovered hit with the smallest world z from the last full _tick; default when nothing
        /// registered was hit.
        /// </summary>
        private RaycastHit myTopRaycastHit;
        /// <summary>
        /// Last window told it is on top; afterRemoveWindow compares against it so an unchanged top
        /// window is not notified again.
        /// </summary>
        private BaseObject myOnTopWindow;
        private float myScrollWheelInput;
        private bool myLBPressed;
        /// <summary>
        /// Set when a button goes down while the pointer is over an EventSystem object; cleared
        /// only after both buttons are up with the pointer elsewhere.
        /// </summary>
        private bool myMouseLockedByUI;
        private bool myRBPressed;
        private bool myLBClicked;
        private bool myRBClicked;
        /// <summary>
        /// When true, isKeyPressed reports false for every key unless Globals.IsPaused() is true.
        /// </summary>
        private bool myKeyBlock;
        private static readonly EventRouter staticEventRouter = Globals.Events;
        public WindowManager() {
            // Order matters: the Nth layer added serves the WindowType whose value is N.
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.Main), false, true));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.HUD), false, false));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.Form), false, false));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.Popup), true, false));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.Tooltip), false, false));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.System), true, true));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.SystemTop), true, false));
            this.myLayers.Add(new WindowsLayer(this, this.getLayerZBase(WindowType.SystemTopNoModal), false, false));
            // Window events from WindowEvent go through dispatchEvent, which offers them to the
            // layers top-down.
            WindowEvent.listen(dispatchEvent);
            // On an AssetFailedEvent the current fullscreen state is applied again through the
            // frame updater.
            staticEventRouter.registerListener<AssetFailedEvent>((evt) => {
                setFullscreen(Screen.fullScreen);
            }, false);
            staticEventRouter.registerListener<ApplicationPauseChangedEvent>((evt) => {
                this.myPressedKeys.Clear();
            }, false);
        }
        /// <summary>
        /// Creates an empty object named fogScreen and places it in the given layer, SystemTop by
        /// default; createBlurScreen renames it and destroys it when its fade finishes.
        /// </summary>
        public BaseObject createFogScreen(WindowType windowType = WindowType.SystemTop) {
            BaseObject fogObject = BaseObject.createObject<BaseObject>(null, true);
            fogObject.name = "fogScreen";
            this.addWindow(fogObject, windowType);
            return fogObject;
        }
        public BaseObject getRegisteredCollider(UnityEngine.Collider collider) {
            return this.myColliders.GetValue(collider);
        }
        public void registerCollider(UnityEngine.Collider collider, BaseObject baseObject) {
            this.myColliders.Put(collider, baseObject);
        }
        public void unRegisterCollider(UnityEngine.Collider collider) {
            this.myColliders.Remove(collider);
        }
        /// <summary>
        /// Restores layer updating first, then finds the top window in the highest non-empty layer.
        /// It sends onWindowOnTopEvent only when that window differs from the previous top, so
        /// repeated calls with no change send nothing. Scanning stops at that first non-empty
        /// layer.
        /// </summary>
        public void afterRemoveWindow() {
            this.resetUpdatingWindowsAfterSystemRemoved();
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                BaseObject windowOnTop = layer.getWindowOnTop();
                if (windowOnTop != null) {
                    if (windowOnTop != this.myOnTopWindow) {
                        this.myOnTopWindow = windowOnTop;
                        this.myOnTopWindow.onWindowOnTopEvent();
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Same top-down scan as afterRemoveWindow but without notifying; null when every layer is
        /// empty.
        /// </summary>
        public BaseObject getWindowOnTop() {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                BaseObject windowOnTop = layer.getWindowOnTop();
                if (windowOnTop != null) {
                    return windowOnTop;
                }
            }
            return null;
        }
        public float getLayerZBase(WindowType windowType) {
            return WindowManager.LayerZBase[(int)windowType];
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException if a fabric is already registered for the same
        /// path.
        /// </summary>
        public void registerWindowFabric(Str windowPath, IBaseObjectFabric windowFabric) {
            this.myWindowFactories.Add(windowPath, windowFabric);
        }
        /// <summary>
        /// Only UIWindowBaseObject instances are told their WindowType; any other BaseObject is
        /// just placed in the layer.
        /// </summary>
        public void addWindow(BaseObject window, WindowType windowType = WindowType.Form) {
            UIWindowBaseObject window2 = window as UIWindowBaseObject;
            if (window2 != null) {
                window2.setWindowType(windowType);
            }
            this.myLayers[(int)windowType].addWindow(window);
        }
        /// <summary>
        /// Every layer is asked to remove the window; nothing here checks which layer holds it.
        /// </summary>
        public void removeWindow(BaseObject window) {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                layer.removeWindow(window);
            }
        }
        /// <summary>
        /// Returns the first element of the children array, or null when the array is missing or
        /// empty.
        /// </summary>
        private JsonSerializer getFirstChildren(JsonSerializer serializer) {
            JsonSerializer.Array childrenArray = serializer.getArray("children");
            if (childrenArray != null) {
                if (childrenArray.size() > 0) {
                    return childrenArray.getItem(0);
                }
            }
            return null;
        }
        /// <summary>
        /// A registered fabric wins, and its instance is cast, which throws InvalidCastException if
        /// it is not a UIWindowBaseObject; otherwise an object of the given type is created. The
        /// result is not added to any layer.
        /// </summary>
        public UIWindowBaseObject addWindowAsComponent(Str windowFile, System.Type type) {
            IBaseObjectFabric fabric;
            this.myWindowFactories.TryGetValue(windowFile, out fabric);
            if (fabric != null) {
                BaseObject instance = fabric.createInstance();
                return (UIWindowBaseObject)instance;
            }
            return BaseObject.createObject<UIWindowBaseObject>(type, false);
        }
        /// <summary>
        /// Reads the file, takes the first child of the foreground object, builds a control of the
        /// type named by that child's class string, then unSerializes the child into it. The file
        /// must have a foreground object with at least one child.
        /// </summary>
        public TWindowControl loadWindowControl<TWindowControl>(string path) where TWindowControl : BaseObject {
            JsonSerializer jsonWindow = JsonSerializer.createFromTextFile(Str.create(path), true);
            JsonSerializer jsonForegroundObject = jsonWindow.getObject("foreground");
            JsonSerializer jsonChildrenObject = this.getFirstChildren(jsonForegroundObject);
            string className = jsonChildrenObject.getString("class", string.Empty);
            TWindowControl control = BaseObject.createObject<TWindowControl>(System.Type.GetType(className), false);
            control.unSerialize(jsonChildrenObject);
            return control;
        }
        /// <summary>
        /// Slashes in the name become underscores, so ui/shop/main gives ui_shop_main; the object
        /// is created but not placed in a layer.
        /// </summary>
        public TWindow createAsControl<TWindow>(string name) where TWindow : UIWindowBaseObject {
            string fileName = name.Replace('/', '_');
            TWindow instance = BaseObject.createObject<TWindow>(null, false);
            instance.name = fileName;
            return instance;
        }
        /// <summary>
        /// Names the window after the type's full name and adds it to the layer for windowType.
        /// </summary>
        public TWindow createWindow<TWindow>(WindowType windowType = WindowType.Form) where TWindow : UIWindowBaseObject {
            TWindow window = this.createAsControl<TWindow>(typeof(TWindow).FullName);
            this.addWindow(window, windowType);
            return window;
        }
        public void setFullscreen(bool isFullscreen) {
            Globals.FrameUpdater.ApplyResolution(isFullscreen);
        }
        /// <summary>
        /// Stops updating in the six layers at indices 0 to 5, which covers the System layer and
        /// every layer below it.
        /// </summary>
        private void stopUpdatingWindows() {
            for (int i = 5; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                layer.stopUpdatingWindows();
            }
        }
        /// <summary>
        /// Restarts only indices 0 to 4; the System layer at index 5 is handled separately by
        /// resetUpdatingWindowsAfterSystemRemoved.
        /// </summary>
        private void startUpdatingWindows() {
            for (int i = 4; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                layer.startUpdatingWindows();
            }
        }
        /// <summary>
        /// If the System layer reports true, the current fullscreen state is applied again and the
        /// lower layers stay stopped; otherwise layers 0 to 4 resume updating.
        /// </summary>
        private void resetUpdatingWindowsAfterSystemRemoved() {
            bool hasSystem = this.myLayers[5].resetUpdatingWindowsAfterSystemRemoved();
            if (hasSystem) {
                this.setFullscreen(Screen.fullScreen);
                return;
            }
            this.startUpdatingWindows();
        }
        /// <summary>
        /// Captures one frame from the main camera with the blur component on and bakes it into a
        /// texture. That texture is shown on a screen-sized plane with the fog material, and the
        /// plane's HSLA alpha is then tweened. When the tween completes, lower layers stop
        /// updating, the window is activated and the SystemTop fog object is destroyed. The
        /// returned plane owns the baked texture.
        /// </summary>
        private BaseObject createBlurScreen(BaseObject window) {
            BaseObject fogOctreeObject = this.createFogScreen(WindowType.SystemTop);
            fogOctreeObject.name = "fog: blurScreen";
            int width = Screen.width;
            int height = Screen.height;
            UnityEngine.Camera camera = Globals.MainCamera();
            // These blur settings serve this single capture; the component is disabled again once
            // the texture is assigned.
            EditorPanels.RapidBlurEffect blurEffect = TransformUtils.GetOrAddComponent<EditorPanels.RapidBlurEffect>(camera.gameObject);
            blurEffect.DownSampleNum = 3;
            blurEffect.BlurSpreadSize = 0.0f;
            blurEffect.BlurIterations = 4;
            blurEffect.enabled = true;
            UnityEngine.RenderTexture rt = new UnityEngine.RenderTexture(width, height, 24) {
                name = "createBlurScreen_rt"
            };
            // Rendering into the RenderTexture and making it active lets ReadPixels copy the
            // frame; both are reset to null afterwards so the camera draws to the screen again.
            camera.targetTexture = rt;
            UnityEngine.Texture2D screenShot = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGB24, false);
            rt.name = "createBlurScreen_screenShot";
            camera.Render();
            UnityEngine.RenderTexture.active = rt;
            screenShot.ReadPixels(new UnityEngine.Rect(0, 0, width, height), 0, 0);
            camera.targetTexture = null;
            UnityEngine.RenderTexture.active = null;
            BaseObject.destroy(rt, 0.0f);
            // The screenshot is encoded to PNG and loaded into a second texture, so the first can
            // be destroyed right away.
            byte[] bytes = screenShot.EncodeToPNG();
            UnityEngine.Texture2D texture = new UnityEngine.Texture2D(width, height, UnityEngine.TextureFormat.RGB24, false) {
                name = "createBlurScreen"
            };
            texture.LoadImage(bytes);
            BaseObject.destroy(screenShot, 0.0f);
            BaseObject primitive = BaseObject.createObject<BaseObject>(null, true);
            // The screen's top-right corner in world units gives the plane's width and height.
            Vector3 screenToWorldPoint = Globals.MainCamera().ScreenToWorldPoint(new Vector3(width, height));
            MeshUtils.createPlaneMesh(primitive, screenToWorldPoint.x, screenToWorldPoint.y);
            UnityEngine.MeshRenderer meshRenderer = primitive.GetComponent<UnityEngine.MeshRenderer>();
            meshRenderer.sharedMaterial = this.myFogShaderMaterial;
            // The texture is set on the shared material before renderer.material is read; Unity's
            // material getter then makes a per-renderer copy that inherits it, so the alpha tween
            // changes only this plane.
            meshRenderer.sharedMaterial.mainTexture = texture;
            blurEffect.enabled = false;
            meshRenderer.material.SetVector("_HSLAAdjust", new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
            // Drives the fourth component of _HSLAAdjust between 0 and 1; the other three stay
            // zero.
            FloatTween tween = new FloatTween(0.5f, 0.0f, 1, SmoothCurves.InOutSine, (value) => {
                float newV = (float)value;
                meshRenderer.material.SetVector("_HSLAAdjust", new Vector4(0.0f, 0.0f, 0.0f, newV));
            }, false);
            tween.SetCompletedCallback(() => {
                this.stopUpdatingWindows();
                window.setActive(true);
                fogOctreeObject.destroy();
            });
            TweenManager.AddTween(tween);
            // The baked texture is destroyed together with the plane.
            primitive.addDestroyHandler(() => { BaseObject.destroy(texture, 0.0f); }, null);
            primitive.name = "createBlurScreen";
            return primitive;
        }
        /// <summary>
        /// The popup is inactive while createBlurScreen renders, so it is absent from the captured
        /// frame. An older child with the plane's name is destroyed, the plane is placed one unit
        /// behind the popup in z, and the popup starts 0.3 below center. Its scale runs from 0.6 to
        /// 1.06, then settles to 1, while y returns from -0.3 to 0. After the scale sequence ends,
        /// the plane becomes the popup's child and completed runs.
        /// </summary>
        public void openWithFog<TWindow>(TWindow popupWindow, VoidCallback completed = null) where TWindow : UIWindowBaseObject {
            popupWindow.setActive(false);
            BaseObject fogScreen = this.createBlurScreen(popupWindow);
            BaseObject fogScreenOld = popupWindow.getChildByName(fogScreen.name);
            if (fogScreenOld != null) {
                fogScreenOld.destroy();
            }
            // Both the Unity transform and TransformDataComponent are written so the two stay in
            // step; the tween callbacks below do the same.
            fogScreen.transform.position = new Vector3(0.0f, 0.0f, popupWindow.transform.localPosition.z + 1f);
            fogScreen.TransformDataComponent.SetPositionXYZ(0.0f, 0.0f, popupWindow.transform.localPosition.z + 1);
            popupWindow.setActive(true);
            TransformUtils.SetLocalY(popupWindow.transform, -0.3f);
            popupWindow.TransformDataComponent.PositionY = -0.3f;
            IDisposableHandle[] tweenos1 = new IDisposableHandle[] {
                new FloatTween(0.5f, 0.6f, 1.06f, SmoothCurves.InOutSine, (value) => {
                    float newV = (float)value;
                    popupWindow.transform.localScale = new Vector3(newV, newV, 1);
                    popupWindow.TransformDataComponent.SetScale(newV, newV);
                }, false),
                new FloatTween(0.1f, 1.06f, 1, EasingFunctions.Sine, (value) => {
                    float newV = (float)value;
                    popupWindow.transform.localScale = new Vector3(newV, newV, 1);
                    popupWindow.TransformDataComponent.SetScale(newV, newV);
                }, false)
            };
            IDisposableHandle tween1 = TweenManager.AddTween(new TweenSequence(tweenos1, false));
            IDisposableHandle tween2 = TweenManager.AddTween(new FloatTween(0.5f, -0.3f, 0, null, (value => {
                popupWindow.transform.localPosition = new Vector3(0, (float)value, popupWindow.transform.localPosition.z);
                popupWindow.TransformDataComponent.SetPositionXY(0, (float)value);
            }), false));
            tween1.SetCompletedCallback(() => {
                popupWindow.addChild(fogScreen);
                if (completed != null) {
                    completed();
                }
            });
            // Destroying the popup also destroys the fog plane and both tweens, so no tween
            // callback touches a destroyed window.
            popupWindow.addDestroyHandler(() => {
                fogScreen.destroy();
                tween1.destroy(false);
                tween2.destroy(false);
            }, null);
            TweenManager.AddTween(tween1);
            TweenManager.AddTween(tween2);
        }
        /// <summary>
        /// Uses a registered fabric for windowFile when there is one, loading from the file only if
        /// the fabric asks for it; otherwise it creates a TWindow and loads it from the file. The
        /// instance is renamed with slashes turned into underscores. A System window with no
        /// tweenCreator opens with the blurred fog. A tweenCreator replaces that fog, and its tween
        /// is destroyed with the window.
        /// </summary>
        public TWindow openWindow<TWindow>(Str windowFile, WindowType windowType = WindowType.Form, Vector3 localPosition = default(Vector3), TweenFabricDelegate tweenCreator = null) where TWindow : UIWindowBaseObject {
            IBaseObjectFabric fabric = null;
            this.myWindowFactories.TryGetValue(windowFile, out fabric);
            TWindow window;
            if (fabric != null) {
                window = fabric.createInstance() as TWindow;
                this.addWindow(window, windowType);
                if (fabric.needLoadFromFile()) {
                    window.loadFromFile(windowFile);
                }
            } else {
                window = this.createWindow<TWindow>(windowType);
                window.loadFromFile(windowFile);
            }
            Str instanceName = windowFile.replace("/", "_");
            window.name = instanceName.String;
            if (windowType == WindowType.System && tweenCreator == null) {
                this.openWithFog<TWindow>(window, null);
            }
            if (tweenCreator != null) {
                IDisposableHandle tween = tweenCreator(window);
                if (tween != null) {
                    window.addDestroyHandler(() => { tween.destroy(false); }, null);
                    TweenManager.AddTween(tween);
                }
            }
            return window;
        }
        /// <summary>
        /// Every layer must allow the object; the first layer that refuses makes the result false.
        /// </summary>
        public bool isWindowAccessibleForEvents(BaseObject obj) {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                if (layer.isWindowAccessibleForEvents(obj) == false) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Layers are offered the event from the last added to the first, and the first one
        /// returning true consumes it.
        /// </summary>
        public void dispatchEvent(WindowEvent _event) {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                if (layer.dispatchEvent(_event)) {
                    return;
                }
            }
        }
        public void removeAllWindows() {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                layer.removeAllWindows();
            }
        }
        public void removeWindowsByName(string name) {
            for (int i = this.myLayers.Count - 1; i >= 0; --i) {
                WindowsLayer layer = this.myLayers[i];
                layer.removeWindowsByName(name);
            }
        }
        /// <summary>
        /// The null guard is needed because Dictionary.TryGetValue throws ArgumentNullException on
        /// a null key; a collider that is not hovered yields a default hit and false.
        /// </summary>
        public bool hasCollision(UnityEngine.Collider collider, out RaycastHit hit) {
            if (collider == null) {
                hit = new RaycastHit();
                return false;
            }
            return this.myHoveredColliders.TryGetValue(collider, out hit);
        }
        public RaycastHit getTopCollision() {
            return this.myTopRaycastHit;
        }
        /// <summary>
        /// A collider that is not hovered returns a default RaycastHit whose collider is null.
        /// </summary>
        public RaycastHit getCollision(UnityEngine.Collider collider) {
            RaycastHit hit;
            this.myHoveredColliders.TryGetValue(collider, out hit);
            return hit;
        }
        public bool isMouseLockedByUI() {
            return this.myMouseLockedByUI;
        }
        public bool isLBPressed() {
            return this.myLBPressed;
        }
        public bool isRBPressed() {
            return this.myRBPressed;
        }
        public bool isAnyPressed() {
            return this.isLBPressed() || this.isRBPressed();
        }
        public bool isLBClicked() {
            return this.myLBClicked;
        }
        public bool isRBClicked() {
            return this.myRBClicked;
        }
        public bool isAnyClicked() {
            return this.isLBClicked() || this.isRBClicked();
        }
        public Vector3 getMousePoint() {
            return Input.mousePosition;
        }
        public void addColliderToIgnoreList(UnityEngine.Collider collider) {
            this.myIgnoredColliders.Add(collider);
        }
        public void removeColliderFromIgnoreList(UnityEngine.Collider collider) {
            this.myIgnoredColliders.Remove(collider);
        }
        public bool isColliderInIgnoreList(UnityEngine.Collider collider) {
            return this.myIgnoredColliders.Contains(collider);
        }
        /// <summary>
        /// Null until _tick first reaches the raycast, which it skips while the pointer is over the
        /// UI.
        /// </summary>
        public bool isRaycastHitsEmpty() {
            return this.myRaycastHits == null || this.myRaycastHits.Length == 0;
        }
        public bool isHoveredCollidersEmpty() {
            return this.myHoveredColliders.Count == 0;
        }
        public float getScrollWheelInput() {
            return this.myScrollWheelInput;
        }
        /// <summary>
        /// Runs once per frame and always updates the scroll-wheel value. While the pointer is over
        /// an EventSystem object, it only records the UI lock and returns. In that case the
        /// pressed, clicked, hover and top-hit values keep what the last full tick set.
        /// </summary>
        public void _tick() {
            this.myScrollWheelInput = Input.GetAxis("Mouse ScrollWheel");
            bool newLBPressed = Input.GetMouseButton(0);
            bool newRBPressed = Input.GetMouseButton(1);
            if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
                if (newLBPressed || newRBPressed) {
                    this.myMouseLockedByUI = true;
                }
                return;
            }
            // The UI lock clears only once both buttons are released away from the UI; for
            // example, a drag started on a panel and moved over the scene stays locked until
            // release.
            if (this.myMouseLockedByUI) {
                if (!newLBPressed && !newRBPressed) {
                    this.myMouseLockedByUI = false;
                }
            }
            this.myLBPressed = newLBPressed;
            this.myRBPressed = newRBPressed;
            this.myLBClicked = Input.GetMouseButtonDown(0);
            this.myRBClicked = Input.GetMouseButtonDown(1);
            // Hover data is rebuilt from scratch on each full tick, so colliders no longer under
            // the mouse drop out.
            this.myHoveredColliders.Clear();
            Ray ray = Globals.MainCamera().ScreenPointToRay(this.getMousePoint());
            this.myRaycastHits = Physics.RaycastAll(ray, float.PositiveInfinity);
            if (this.myRaycastHits.Length > 0) {
                float minZ = float.PositiveInfinity;
                for (int i = 0; i < this.myRaycastHits.Length; ++i) {
                    RaycastHit raycastHit = this.myRaycastHits[i];
                    if (!this.myIgnoredColliders.Contains(raycastHit.collider)) {
                        BaseObject registeredCollider = this.myColliders.GetValue(raycastHit.collider);
                        if (registeredCollider != null) {
                            // A collider that opts into alpha testing is skipped when
                            // testAlphaForHit rejects the hit point.
                            if (registeredCollider.useAlphaWithCollider) {
                                if (!registeredCollider.testAlphaForHit(raycastHit)) {
                                    continue;
                                }
                            }
                        }
                        if (registeredCollider != null) {
                            this.myHoveredColliders.Add(raycastHit.collider, raycastHit);
                            // The hit with the smallest z wins; with hits at z 5 and z 2, the one
                            // at 2 becomes the top hit.
                            if (minZ > raycastHit.point.z) {
                                this.myTopRaycastHit = raycastHit;
                                minZ = raycastHit.point.z;
                            }
                        }
                    }
                }
            }
            // Without this reset, a top hit from an earlier tick would persist after the mouse
            // leaves every registered collider.
            if (this.myHoveredColliders.Count == 0) {
                this.myTopRaycastHit = default(RaycastHit);
            }
            // A left click takes precedence when both buttons go down in the same frame; the event
            // is queued as a PrimaryTicker job instead of being fired inline.
            if (this.myLBClicked) {
                Globals.PrimaryTicker.CreateJob(0, (VoidAction) (() => {
                    staticEventRouter.fireEvent<MouseClickEvent>(new MouseClickEvent(true));
                }), "FireMouseClickEvent", false, 0);
            } else if (this.myRBClicked) {
                Globals.PrimaryTicker.CreateJob(0, (VoidAction) (() => {
                    staticEventRouter.fireEvent<MouseClickEvent>(new MouseClickEvent(false));
                }), "FireMouseClickEvent", false, 0);
            }
        }
        public void blockKeyPressed(bool block) {
            this.myKeyBlock = block;
        }
        /// <summary>
        /// Keys come from the set built in _onGUI. When either shift key is absent from it, that
        /// key falls back to polling Input.GetKey; any other absent key reports false.
        /// </summary>
        public bool isKeyPressed(UnityEngine.KeyCode keyCode) {
            if (this.myKeyBlock) {
                if (!Globals.IsPaused()) {
                    return false;
                }
            }
            if (!this.myPressedKeys.Contains(keyCode)) {
                if (keyCode == UnityEngine.KeyCode.LeftShift) {
                    return Input.GetKey(UnityEngine.KeyCode.LeftShift);
                }
                if (keyCode == UnityEngine.KeyCode.RightShift) {
                    return Input.GetKey(UnityEngine.KeyCode.RightShift);
                }
                return false;
            }
            return true;
        }
        public bool isAnyShiftPressed() {
            return this.isKeyPressed(UnityEngine.KeyCode.LeftShift) || this.isKeyPressed(UnityEngine.KeyCode.RightShift);
        }
        public bool isAnyAltPressed() {
            return this.isKeyPressed(UnityEngine.KeyCode.LeftAlt) || this.isKeyPressed(UnityEngine.KeyCode.RightAlt);
        }
        public bool isAnyControlPressed() {
            return this.isKeyPressed(UnityEngine.KeyCode.LeftControl) || this.isKeyPressed(UnityEngine.KeyCode.RightControl);
        }
        /// <summary>
        /// Must receive Unity GUI events. A KeyDown adds the key and fires KeyDownEvent only when
        /// the key is not already held, so repeated KeyDown events for a held key fire once. A
        /// KeyUp always removes the key and fires KeyUpEvent.
        /// </summary>
        public void _onGUI() {
            UnityEngine.Event currentEvent = UnityEngine.Event.current;
            if (currentEvent.isKey) {
                UnityEngine.KeyCode keyCode = currentEvent.keyCode;
                // Key events whose keyCode is KeyCode.None are ignored.
                if (keyCode == UnityEngine.KeyCode.None) {
                    return;
                }
                UnityEngine.EventType eventType = currentEvent.type;
                if (eventType == UnityEngine.EventType.KeyDown) {
                    if (!this.myPressedKeys.Contains(keyCode)) {
                        this.myPressedKeys.Add(keyCode);
                        WindowManager.staticEventRouter.fireEvent<KeyDownEvent>(new KeyDownEvent(keyCode));
                    }
                } else if (eventType == UnityEngine.EventType.KeyUp) {
                    this.myPressedKeys.Remove(keyCode);
                    WindowManager.staticEventRouter.fireEvent<KeyUpEvent>(new KeyUpEvent(keyCode));
                }
            }
        }
    }
}
