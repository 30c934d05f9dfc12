/*
 * Builds the level HUD and keeps it running. onCreated creates the status, tasks, craft and faith
 * panels, the menu and info popups, and a pool of floating resource-count labels. It must run
 * before initialize, which adds to the listener list that onCreated allocates. initialize places
 * the panels against the camera edges and positions the worker-count tooltip over the first worker
 * base. It also subscribes to resource gains and losses; each resource in such an event gets a
 * "+n" or "-n" label that floats up, fades and returns to its pool. Hover events add or remove a
 * hover selector on entities. On level unload, all subscriptions, running tweens and busy labels
 * are released, and hover handling is set up again on the next load.
 */
using System.Collections.Generic;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.events;
using ni.game;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.workqueue;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using ni.camera;
using ni.ui;
using ni.utils.math;
using UnityEngine;
using System.Collections;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui {
    public class LevelMainUIWindow : UIWindowBase {
        private static Str str_LevelStatusPanelPath = Str.create("Data/Windows/LevelStatusPanel");
        private static Str str_LevelTasksPanelPath = Str.create("Data/Windows/LevelTasksPanel");
        private static Str str_LevelCraftPanelPath = Str.create("Data/Windows/LevelCraftPanel");
        
        private LevelStatusPanel myLevelStatusPanel;
        private LevelTasksPanel myLevelTasksPanel;
        private LevelCraftPanel myLevelCraftPanel;

        private LevelMenuPopup myLevelMenuPopup;
        private FaithInGodsPanel myLevelFaithInGodsPanel;

        public HermesLevelInfoPopup2 myHermesLevelInfoPopup;
        
        /// <summary>
        /// Null when the loaded level object is not a HermesLevel; initialize checks for this
        /// before reading the level name.
        /// </summary>
        private HermesLevel myLevelObject;

        private WorkerIconsTooltip myWorkerIconsTooltip;

        /// <summary>
        /// Subscriptions made through Globals.Events during initialize; unlike listenEvents
        /// subscriptions, unlistenAllEvents does not cover them, so they are unlistened one by one
        /// on level unload.
        /// </summary>
        private List<IListenerHolder> myGameplayListeners;
        /// <summary>
        /// Flying-label tweens started for this level, so they can be taken out of TweenManager on
        /// level unload.
        /// </summary>
        private List<IDisposableHandle> myGameplayTweens;

        private bool myShowUI = true;
        private bool myShowBorder = true;

        /// <summary>
        /// Idle labels, one stack per resource name, because each label shows the icon of a single
        /// resource and is reused only for that resource.
        /// </summary>
        private HashMap<Str, Stack<FlyingResourceCountWindow>> myFlyingResPool = new HashMap<Str, Stack<FlyingResourceCountWindow>>();
        /// <summary>
        /// Labels handed out and not yet returned, so an unload can send every label still in
        /// flight back to its pool.
        /// </summary>
        private readonly HashSet<FlyingResourceCountWindow> myBusyFlyingResources = new HashSet<FlyingResourceCountWindow>();
        
        public void initialize() {
            myLevelObject = LevelObject.getLevelObject() as HermesLevel;

            // The panels are placed here, and again on every screen size change, because their
            // positions depend on the camera bounds.
            setLevelStatusPanelPosition();
            if(myLevelFaithInGodsPanel != null) {
                myLevelFaithInGodsPanel.setPosition();
            }
            setLevelTasksPanelPosition();
            setLevelCraftPanelPosition();

            if(myLevelTasksPanel != null) {
                myLevelTasksPanel.initialize();
            }
            if(myLevelStatusPanel != null) {
                myLevelStatusPanel.initialize();
            }

            if(myLevelObject != null && myLevelStatusPanel != null) {
                myLevelStatusPanel.setLevelNumberText(myLevelObject.getLevelName(), false);
            }

            // The tooltip is looked up once and then reused on later level loads.
            if(myWorkerIconsTooltip == null) {
                myWorkerIconsTooltip = WorkerIconsTooltip.getWorkerIconsTooltip();
            }

            List<WorkerBaseFeature> worker = UnitWorkQueue.getWorkerBases(SystemStrings.str_worker);
            if(worker != null && worker.Count > 0) {
                Transform transfrom = worker[0].myWorkerBaseEntity.GetComponentById<TransformController>(TransformController.TypeId).BaseObject.transform;

                LevelObject lObj = LevelObject.getLevelObject();
                // A positive x scale means the base is not mirrored, and the tooltip then moves
                // 0.27 to the right; a mirrored base keeps the tooltip at its own x. In both cases
                // it sits 0.58 above the base, with z set 90 less than the grid layer's z.
                if(transfrom.localScale.x > 0) {
                    myWorkerIconsTooltip.transform.position = new Vector3(transfrom.position.x + 0.27f, transfrom.position.y + 0.58f, lObj.getGridLayer().transform.position.z - 90);
                } else {
                    myWorkerIconsTooltip.transform.position = new Vector3(transfrom.position.x, transfrom.position.y + 0.58f, lObj.getGridLayer().transform.position.z - 90);
                }

                myWorkerIconsTooltip.setWorkersAmount(UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker));
                myWorkerIconsTooltip.setActive(true);
                
                // Only changes for the worker role update the count; events for other roles are
                // ignored.
                myGameplayListeners.Add(Globals.Events.registerListener(delegate(WorkersAmountAtBaseChangedEvent evt) {
                    if(evt.ROLE == SystemStrings.str_worker) {
                        myWorkerIconsTooltip.setWorkersAmount(evt.AMOUNT);
                    }
                }));
            } else {
                myWorkerIconsTooltip.setActive(false);
            }
            
            // Gains and losses share one routine, which differs only in the sign prefix in the
            // label text.
            myGameplayListeners.Add(Globals.Events.registerListener(delegate(ResourcesAddedEvent evt) {
                createFlyingResources(evt.RESOURCES, evt.POSITION, "+");
            }));
            myGameplayListeners.Add(Globals.Events.registerListener(delegate(ResourcesRemovedEvent evt) {
                createFlyingResources(evt.RESOURCES, evt.POSITION, "-");
            }));
        }

        /// <summary>
        /// Labels start at targetPosition and are staggered by 300 × i on the secondary ticker, so
        /// a 3-resource event starts them at 0, 300 and 600. Each label stays hidden until its job
        /// runs.
        /// </summary>
        private void createFlyingResources(List<CalcVarBase> resources, Vector3 targetPosition, string textPrefix) {
            LevelObject lObj = LevelObject.getLevelObject();
            
            for (int i = 0; i < resources.Count; i++) {
                CalcVarBase resource = resources[i];
                
                FlyingResourceCountWindow tooltip = getFlyingResourceWindow(resource);
                tooltip.setResourceCount(textPrefix + StringUtils.formatAsInt(resource.getValue()));
                tooltip.transform.position = new Vector3(
                    targetPosition.x,
                    targetPosition.y,
                    lObj.getGridLayer().transform.position.z - 90 - tooltip.zIndex);
                tooltip.setActive(false);

                Globals.SecondaryTicker.CreateJob(300 * i, delegate {
                    tooltip.setActive(true);
                    tooltip.setAlpha(1);
                    // The move carries the label from its current height up to targetPosition.y +
                    // 1 over 0.8, and the FloatTween drives its alpha from 1 to 0 over 0.25.
                    IDisposableHandle seq = new TweenSequence(new IDisposableHandle[] {
                        TweenFactory.CreateMoveTween(tooltip.transform, TransformUtils.WithY(tooltip.transform.position, targetPosition.y + 1), true, 0.8f),
                        new FloatTween(0.25f, 1, 0, EasingFunctions.Linear, delegate(object value) {
                            tooltip.setAlpha((float)value);
                        }, false)
                    }, true);
                    // On completion the label returns to its resource's pool. The pool is looked
                    // up by name, so the label is stored in the same stack it was taken from.
                    seq.SetCompletedCallback(delegate {
                        freeFlyingResourceWindow(resource.getName(), tooltip);
                    });
                    // Recorded so listenLevelUnLoadedEvent can remove the tween if the level
                    // unloads while it is still running.
                    myGameplayTweens.Add(seq);
                    TweenManager.AddTween(seq);
                }, "FlyingResourceCountJob");
            }
        }
        
        /// <summary>
        /// Creates the stack for a resource the first time its name is seen, so callers never get
        /// null.
        /// </summary>
        private Stack<FlyingResourceCountWindow> getFlyingResourcePool(Str resName) {
            Stack<FlyingResourceCountWindow> pool = myFlyingResPool.GetValue(resName);
            if (pool == null) {
                pool = new Stack<FlyingResourceCountWindow>();
                myFlyingResPool.SetValue(resName, pool);
            }

            return pool;
        }
        
        /// <summary>
        /// Reuses an idle label when the pool has one; otherwise it creates a new label, so the
        /// pool grows when more labels are needed at once. In either case the label is marked busy.
        /// </summary>
        private FlyingResourceCountWindow getFlyingResourceWindow(CalcVarBase resource) {
            Stack<FlyingResourceCountWindow> pool = getFlyingResourcePool(resource.getName());
            FlyingResourceCountWindow window;
            if (pool.Count == 0) {
                window = createFlyingResourceWindow(resource);
            } else {
                window = pool.Pop();
            }
            myBusyFlyingResources.Add(window);
            return window;
        }
        
        /// <summary>
        /// Builds a hidden label under myFlyingResourcesHolder, so that holder must exist first.
        /// The icon is looked up in the game data model by the resource's name.
        /// </summary>
        private FlyingResourceCountWindow createFlyingResourceWindow(CalcVarBase resource) {
            FlyingResourceCountWindow rootWindow = BaseObject.createObject<FlyingResourceCountWindow>();
            rootWindow.setResourceName(resource.getName());
            rootWindow.setResourceIcon(Globals.GetBootManager().getGameDataModel().getResource(resource.getName()).getIcon());
            rootWindow.setResourceCount("0");
            rootWindow.setActive(false);
            myFlyingResourcesHolder.addChild(rootWindow);
            return rootWindow;
        }
        
        /// <summary>
        /// Hides the label, puts it back on its pool and clears its busy mark.
        /// </summary>
        private void freeFlyingResourceWindow(Str resourceName, FlyingResourceCountWindow window) {
            Stack<FlyingResourceCountWindow> pool = getFlyingResourcePool(resourceName);
            window.setActive(false);
            pool.Push(window);
            myBusyFlyingResources.Remove(window);
        }

        private BaseObject myFlyingResourcesHolder;
        
        protected override void onCreated() {
            base.onCreated();

            // The holder is created before the pool warm-up below, because every label created
            // there is added to it.
            myFlyingResourcesHolder = BaseObject.createObject<BaseObject>();
            myFlyingResourcesHolder.name = "FlyingResourcesHolder";
            Globals.RegisterObject(myFlyingResourcesHolder);

            List<CalcVarBase> resourceList = Globals.MainLogic.getVariables(SystemStrings.str_resource);
            for(int i = 0; i < resourceList.Count; i++) {
                CalcVarBase resource = resourceList[i];

                Stack<FlyingResourceCountWindow> pool = getFlyingResourcePool(resource.getName());
                // Creates ten labels for each resource up front, so the first events do not have
                // to create labels.
                for (int k = 0; k < 10; k++) {
                    FlyingResourceCountWindow rootWindow = createFlyingResourceWindow(resource);
                    pool.Push(rootWindow);
                }
            }

            myLevelStatusPanel = Globals.Windows.createAsControl<LevelStatusPanel>("LevelStatusPanel");
            myLevelStatusPanel.loadFromFile(str_LevelStatusPanelPath);
            addChild(myLevelStatusPanel, Vector2.zero, false);

            myLevelTasksPanel = Globals.Windows.createAsControl<LevelTasksPanel>("LevelTasksPanel");
            myLevelTasksPanel.loadFromFile(str_LevelTasksPanelPath);
            addChild(myLevelTasksPanel, Vector2.zero, false);

            myLevelCraftPanel = Globals.Windows.createAsControl<LevelCraftPanel>("LevelCraftPanel");
            myLevelCraftPanel.loadFromFile(str_LevelCraftPanelPath);
            addChild(myLevelCraftPanel, Vector2.zero, false);

            myLevelFaithInGodsPanel = Globals.Windows.createAsControl<FaithInGodsPanel>("LevelFaithInGodsPanel");
            myLevelFaithInGodsPanel.loadFromFile(HermesStrings.str_LevelFaithInGodsPanelPath);
            addChild(myLevelFaithInGodsPanel, Vector2.zero, false);
            myLevelFaithInGodsPanel.initListeners();

            // The menu popup is opened once as a HUD window and hidden at once; after that it is
            // only shown and hidden.
            myLevelMenuPopup = Globals.Windows.openWindow<LevelMenuPopup>(
                Str.create("Data/Windows/LevelMenuPopup"),
                WindowType.HUD,
                Vector2.zero,
                null
            );
            myLevelMenuPopup.hideNow();
            Globals.RegisterObject(myLevelMenuPopup);

            myHermesLevelInfoPopup = BaseObject.createObject<HermesLevelInfoPopup2>();
            myHermesLevelInfoPopup.hideNow();
            Globals.RegisterObject(myHermesLevelInfoPopup);

            // Both lists are created here, before initialize runs, because initialize adds to them
            // directly.
            myGameplayListeners = new List<IListenerHolder>();
            myGameplayTweens = new List<IDisposableHandle>();
            
            // While the game is paused, hover handling is not set up here;
            // listenLevelUnLoadedEvent can set it up on a later level load.
            if (!Globals.IsPaused()) {
                initListeners();
            }
            
            // Subscribes through listenEvents, so unlistenAllEvents in the handler also removes
            // this subscription.
            this.listenEvents<LevelUnLoadedEvent>(evt => {
                listenLevelUnLoadedEvent();
            });
            
            ProgressBarControl.growPool(10, "UnitWorkProgressBarControl");
        }
        
        private void listenLevelUnLoadedEvent() {
            // Drops every listenEvents subscription of this window, including the hover handlers
            // and this unload handler. The handler therefore subscribes itself again right away,
            // and sets up a load handler that restores hover handling.
            unlistenAllEvents();
            this.listenEvents<LevelUnLoadedEvent>(evt => {
                listenLevelUnLoadedEvent();
            });
            
            this.listenEvents<LevelLoadedEvent>(evt => {
                if (!Globals.IsPaused()) {
                    initListeners();
                }
            });
            
            // The busy set is copied first because freeFlyingResourceWindow removes from that set,
            // and changing a HashSet while enumerating it throws InvalidOperationException.
            var busyWindows = new List<FlyingResourceCountWindow>();
            var it = myBusyFlyingResources.GetEnumerator();
            while (it.MoveNext()) {
                busyWindows.Add(it.Current);
            }

            for (int i = 0; i < busyWindows.Count; i++) {
                FlyingResourceCountWindow window = busyWindows[i];
                freeFlyingResourceWindow(window.getResourceName(), window);
            }
            myBusyFlyingResources.Clear();

            for (int i = 0; i < myGameplayListeners.Count; i++) {
                if (myGameplayListeners[i] != null) {
                    myGameplayListeners[i].unlisten();
                }
            }
            myGameplayListeners.Clear();

            // Tweens are only taken out of TweenManager, so their completion callbacks do not
            // return labels; the loop above has already returned every busy label.
            for (int i = 0; i < myGameplayTweens.Count; i++) {
                if (myGameplayTweens[i] != null) {
                    TweenManager.RemoveTween(myGameplayTweens[i]);
                }
            }
            myGameplayTweens.Clear();

            WorkerIconsTooltip.getWorkerIconsTooltip().hideNow();
        }

        /// <summary>
        /// Each of these events uses the hover selector. Entering an entity adds it, and leaving
        /// it, hiding it, linking it or putting a check mark on it removes it. The linked and
        /// hidden cases act on the entity's GetTail result rather than on the entity itself.
        /// </summary>
        private void initListeners() {
            this.listenEvents<EntityHoverEnterEvent>(evt => {
                processEnterHover(evt.entity);
            });
            this.listenEvents<EntityHoverLeaveEvent>(evt => {
                processLeaveHover(evt.entity);
            });
            this.listenEvents<EntityLinkedEvent>(evt => {
                processLeaveHover((Entity)evt.myEntity.GetTail());
            });
            this.listenEvents<EntityShowHideEvent>(evt => {
                if (!evt.myIsShow) {
                    processLeaveHover((Entity)evt.myEntity.GetTail());
                }
            });
            this.listenEvents<CheckMarkEvent>(evt => {
                processLeaveHover(evt.targetEntity);
            });
        }
        
        public void toggleShowUI() {
            showUI(!myShowUI);
        }

        /// <summary>
        /// Switches all four panels and the HUD window registration together. Hiding also closes
        /// the info popup. showBorder and setActive follow the same flag.
        /// </summary>
        public void showUI(bool isShow) {
            myShowUI = isShow;

            if (myLevelStatusPanel != null) {
                myLevelStatusPanel.setActive(myShowUI);
            }
            if (myLevelTasksPanel != null) {
                myLevelTasksPanel.setActive(myShowUI);
            }
            if (myLevelCraftPanel != null) {
                myLevelCraftPanel.setActive(myShowUI);
            }
            if (myLevelFaithInGodsPanel != null) {
                myLevelFaithInGodsPanel.setActive(myShowUI);
            }

            if (isShow) {
                Globals.Windows.addWindow(this, WindowType.HUD);
            }
            else {
                myHermesLevelInfoPopup.hidePopup(true);
                Globals.Windows.removeWindow(this);
            }

            showBorder(isShow);
            setActive(isShow);
        }

        public void toggleShowBorder() {
            showBorder(!myShowBorder);
        }

        /// <summary>
        /// Only records the flag; nothing here draws or hides a border.
        /// </summary>
        public void showBorder(bool isShow) {
            myShowBorder = isShow;
        }

        /// <summary>
        /// Centers the status panel horizontally, with its top edge at the camera's top: for a max
        /// y of 5 and a height of 1.5, y = 5 − 0.75 = 4.25, truncated to two digits. The z it
        /// already has is kept.
        /// </summary>
        private void setLevelStatusPanelPosition() {
            if (myLevelStatusPanel != null) {
                Vector3 curPos = myLevelStatusPanel.transform.localPosition;
                myLevelStatusPanel.transform.localPosition = new Vector3(
                    0,
                    NIMathUtils.truncate2digits(CameraUtils.getMaxY() - myLevelStatusPanel.getWindowSize().y / 2),
                    curPos.z
                );
                myLevelStatusPanel.TransformDataComponent.SetPositionXYZ(
                    0,
                    NIMathUtils.truncate2digits(CameraUtils.getMaxY() - myLevelStatusPanel.getWindowSize().y / 2),
                    curPos.z
                );
            }
        }
        
        /// <summary>
        /// Places the tasks panel with its bottom edge at the camera's bottom: for a min y of −5
        /// and a height of 2, y = −5 + 1 = −4.
        /// </summary>
        private void setLevelTasksPanelPosition() {
            if (myLevelTasksPanel != null) {
                Vector3 curPos = myLevelTasksPanel.transform.localPosition;
                myLevelTasksPanel.transform.localPosition = new Vector3(
                    0,
                    NIMathUtils.truncate2digits(CameraUtils.getMinY() + myLevelTasksPanel.getWindowSize().y / 2),
                    curPos.z
                );
                myLevelTasksPanel.TransformDataComponent.SetPositionXYZ(
                    0,
                    NIMathUtils.truncate2digits(CameraUtils.getMinY() + myLevelTasksPanel.getWindowSize().y / 2),
                    curPos.z
                );
            }
        }

        /// <summary>
        /// Puts the craft panel at y 0 and at the x given by CameraUtils.getMaxX21x9, keeping its
        /// z. Like the other panels, it writes both the transform and TransformDataComponent.
        /// </summary>
        private void setLevelCraftPanelPosition() {
            if (myLevelCraftPanel != null) {
                Vector3 curPos = myLevelCraftPanel.transform.localPosition;
                myLevelCraftPanel.transform.localPosition = new Vector3(
                    CameraUtils.getMaxX21x9(),
                    0,
                    curPos.z
                );
                myLevelCraftPanel.TransformDataComponent.SetPositionXYZ(
                    CameraUtils.getMaxX21x9(),
                    0,
                    curPos.z
                );
            }
        }

        /// <summary>
        /// Repeats the placement done in initialize, because each position depends on the camera
        /// bounds at the new screen size.
        /// </summary>
        protected override void onChangeScreenSize(AssetLoadedEvent evt) {
            base.onChangeScreenSize(evt);
            
            setLevelStatusPanelPosition();
            if(myLevelFaithInGodsPanel != null) {
                myLevelFaithInGodsPanel.setPosition();
            }
            setLevelTasksPanelPosition();
            setLevelCraftPanelPosition();
        }
        
        private void processEnterHover(Entity entity) {
            // Entities that are already marked in the work queue or are under construction get no
            // hover selector.
            if (!UnitWorkQueue.isEntityMarked(entity) && !EntityUtils.isUnderConstruction(entity)) {
                ObjectSelector.addObjectSelector(SystemStrings.str_ObjectSelectorHover, entity, null);
            }
        }
        
        private void processLeaveHover(Entity entity) {
            ObjectSelector.removeObjectSelector(SystemStrings.str_ObjectSelectorHover, entity);
        }
    }
}
