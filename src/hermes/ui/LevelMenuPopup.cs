/*
 * Shows a ring of feature buttons around a clicked level entity and hides it again after a left
 * click. A FeaturesMenuEvent that asks to show rebuilds the buttons from the event's feature list,
 * moves the popup to the entity and plays a scale-in tween. A left click schedules a delayed close
 * through myCloseJob. Buttons are pooled per icon name in a static dictionary. They are parented
 * under a shared holder while unused, lent to the popup by loadButtons, and returned by
 * freeMenuButtons. While the popup targets an entity, that entity's animator collider is removed,
 * and freeTargetEntity puts it back.
 */
using System.Collections.Generic;
using AnimationEditor;
using App.Collections;
using App.Data;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.game.logic;
using ni.game.logic.features;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.ui
{
    /// <summary>
    /// Popup that lays out MenuButtonComponent children on a circle around the target entity and
    /// forwards button presses to each feature's actions.
    /// </summary>
    public class LevelMenuPopup : UIWindowBase
    {
        /// <summary>
        /// Entity the menu is open for; its animator collider stays removed until freeTargetEntity
        /// restores it.
        /// </summary>
        private Entity myTargetEntity;
        /// <summary>
        /// Buttons borrowed from the pool for the current showing, in layout order; they are
        /// emptied back into the holder by freeMenuButtons.
        /// </summary>
        private List<MenuButtonComponent> myMenuButtons;

        /// <summary>
        /// Pending delayed-close job; it is non-null only between a left click and the moment the
        /// job runs or is cancelled, which stops a second click from scheduling another close.
        /// </summary>
        private Job myCloseJob;

        public LevelMenuPopup()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            myMenuButtons = new List<MenuButtonComponent>();
            listenEvents((FeaturesMenuEvent evt) =>
            {
                // Hide requests are dropped here, including the one _hide fires, so only show
                // requests rebuild the menu.
                if (!evt.myIsShow)
                {
                    return;
                }

                // A menu that is already open is closed first; _hide still sees the old
                // myTargetEntity and reports it in its event, so it must run before
                // freeTargetEntity.
                if (isActiveDeeply())
                {
                    _hide();
                }

                freeTargetEntity();
                freeMenuButtons();

                // If no feature passes the level and switch checks, the popup stays hidden and no
                // target is stored.
                if (!loadButtons(evt))
                {
                    return;
                }

                if (evt.myEntity != null)
                {
                    myTargetEntity = evt.myEntity;
                    // Places the popup at the entity's rounded local position, so the button
                    // circle is centred on it.
                    transform.position = myTargetEntity.GetComponentById<TransformController>(TransformController.TypeId).GetRoundedLocalPosition();

                    MeshAnimation meshAnimation = myTargetEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                    if (meshAnimation != null && meshAnimation.Animator != null)
                    {
                        // The target's collider is removed while the menu is open and added back
                        // in freeTargetEntity.
                        meshAnimation.Animator.removeCollider();
                    }
                }
                
                showNow();

                // Scale-in tween for the popup; it is created fresh on each showing and handed to
                // TweenManager to run.
                IDisposableHandle tween = TweenFactory.CreateTransformScaleSingleTween(transform, false);
                tween.Play(true);
                TweenManager.AddTween(tween);
            });

            listenEvents((MouseClickEvent evt) =>
            {
                if (!evt.isLeftButtonClick)
                {
                    return;
                }
                
                // Any left click while the menu is visible starts the close, including a click on
                // a menu button. The close runs after a delay of 400 on the primary ticker, so a
                // pressed button's actions have time to run first.
                if (myCloseJob == null && isActiveDeeply())
                {
                    myCloseJob = Globals.PrimaryTicker.CreateJob(400, () =>
                    {
                        // Hides, then releases the target and buttons in the same order as the
                        // show path.
                        _hide();

                        freeTargetEntity();
                        freeMenuButtons();
                    }, "HideMenuPopupJob", false);
                }
            });
        }

        /// <summary>
        /// Cancels a pending close, hides the popup and announces the hide with a FeaturesMenuEvent
        /// that carries the current target and a false show flag.
        /// </summary>
        private void _hide()
        {
            // Also clears myCloseJob, so the next left click can schedule a new close.
            cancelHideMenuPopupJob();

            hideNow();
            Globals.Events.fireEvent(new FeaturesMenuEvent(null, myTargetEntity, false));
        }

        /// <summary>
        /// Restores the collider removed when the entity was targeted, then forgets the entity; it
        /// does nothing when no target is set.
        /// </summary>
        private void freeTargetEntity()
        {
            if (myTargetEntity != null)
            {
                MeshAnimation meshAnimation = myTargetEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (meshAnimation != null && meshAnimation.Animator != null)
                {
                    meshAnimation.Animator.addCollider();
                }

                myTargetEntity = null;
            }
        }

        /// <summary>
        /// Returns every borrowed button to the shared holder (see MenuButtonComponent.free) and
        /// empties the list, so the pooled components survive for the next showing.
        /// </summary>
        private void freeMenuButtons()
        {
            for (int i = 0; i < myMenuButtons.Count; i++)
            {
                myMenuButtons[i].free();
            }

            myMenuButtons.Clear();
        }

        /// <summary>
        /// Public so other code can stop a scheduled close; it is safe to call when none is
        /// pending.
        /// </summary>
        public void cancelHideMenuPopupJob()
        {
            if (myCloseJob != null)
            {
                Globals.PrimaryTicker.CancelJob(myCloseJob);
                myCloseJob = null;
            }
        }

        /// <summary>
        /// Builds buttons for the event's features and returns whether at least one was created.
        /// Features are visited from the last index down, so they are laid out in reverse list
        /// order. A feature is skipped when its minimum level is above the current level number or
        /// its switch variable check fails.
        /// </summary>
        private bool loadButtons(FeaturesMenuEvent showFeaturesMenuEvent)
        {
            UnorderedList<FeatureBase> featuresInMenu = showFeaturesMenuEvent.myFeaturesMenuFeature.getFeaturesInMenu();
            for (int i = featuresInMenu.Count() - 1; i >= 0; i--)
            {
                FeatureBase feature = featuresInMenu.Get(i);
                if (feature.getMinLevel() > LevelObject.getLevelObject().getLevelNum() || !feature.checkSwitchVar())
                {
                    continue;
                }

                MenuButtonComponent menuButtonComponent = MenuButtonComponent.getOrCreate(feature);
                // setListener replaces any listener left on the pooled button from an earlier
                // showing.
                menuButtonComponent.setListener((NIButtonBaseMesh btn) =>
                {
                    // The first press strips the listener, so further presses before the close job
                    // runs do nothing.
                    menuButtonComponent.removeAllListeners();

                    HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.setPopupType();
                    HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.requeueUpdate();

                    // When the info popup reports missing resources and workers, it is hidden with
                    // the configured delay so the message stays briefly; otherwise it is hidden at
                    // once.
                    if (HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.myType == HermesLevelInfoPopup2.LevelInfoPopupType.NotEnoughResourcesAndWorkers) 
                    {
                        HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.hidePopup(false, AppConfig.MenuButtonInfoPopupHideTimeout());
                    }
                    else
                    {
                        HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.hidePopup(false, 0);
                    }

                    // The feature acts on the entity the menu was opened for, not on the button's
                    // own entity.
                    feature.doActions(showFeaturesMenuEvent.myEntity);
                });

                menuButtonComponent.setActive(true);
                // Activation comes before initialize, because initialize reads transform.position
                // and starts the resource updater.
                menuButtonComponent.initialize(feature, showFeaturesMenuEvent.myEntity);
                
                myMenuButtons.Add(menuButtonComponent);
            }
            
            float radius = 1.2f;
            // The buttons fan out symmetrically around straight up, with 0 degrees pointing along
            // Vector3.up and each button 45 degrees further. For 1 button the angle is 0, so it
            // sits at (0, 1.2). For 3 buttons the start is -44, so the angles are -44, 1 and 46.
            float baseStartAngle = -22 * (myMenuButtons.Count - 1);
            float buttonAngleStep = 45f;

            for (int i = 0; i < myMenuButtons.Count; i++)
            {
                MenuButtonComponent child = myMenuButtons[i];
                Quaternion rotation = Quaternion.AngleAxis(i * buttonAngleStep + baseStartAngle, Vector3.forward);
                // Rotating Vector3.up about the Z axis by the angle gives a point on a circle of
                // radius 1.2 around the popup's origin.
                Vector3 pos = rotation * Vector3.up * radius;
                
                // Coordinates are rounded to two decimals; addChild moves the pooled button from
                // the holder into the popup.
                addChild(child, new Vector3(NIMathUtils.roundXdigits(pos.x, 2), NIMathUtils.roundXdigits(pos.y, 2), 0f), false);
            }

            return myMenuButtons.Count > 0;
        }
        
        protected override void onShow()
        {
            // Opening the menu closes any feature info popup immediately.
            HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.hidePopup(true, -1);
        }

        protected override void onHide()
        {
        }

        /// <summary>
        /// Layout file each newly created pooled button is loaded from.
        /// </summary>
        private static readonly Str strMenuButtonComponentPath = Str.create("Data/Windows/LevelMenuPopupButton");

        /// <summary>
        /// One button of the menu, pooled per feature icon name. Its own entity is given a mesh
        /// animation, a renderer reference, a transform controller and a feature descriptor, so the
        /// info popup can treat the button like a game object. Its background mesh shows whether
        /// the feature can currently act.
        /// </summary>
        private class MenuButtonComponent : UIWindowBase
        {
            /// <summary>
            /// Pool keyed by icon name string; each entry is created once by getOrCreate and reused
            /// for every later showing.
            /// </summary>
            private static readonly Dictionary<string, MenuButtonComponent>
                myMenuButtonComponentsDictionary =
                    new Dictionary<string, MenuButtonComponent>();

            private static readonly Str str_gmbtn0 = Str.create("gmbtn0");
            private static readonly Str str_gmbtn1 = Str.create("gmbtn1");
            private static readonly Str str_gmbtn2 = Str.create("gmbtn2");
            private static readonly Str str_gmbtn3 = Str.create("gmbtn3");

            private static readonly Str str_gmico5 = Str.create("gmico5");
            private static readonly Str str_gmico6 = Str.create("gmico6");

            /// <summary>
            /// Shared parent for all pooled buttons while they are not in the popup; it is created
            /// on the first getOrCreate.
            /// </summary>
            private static BaseObject myMenuButtonComponentsHolder;
            private NIButtonMesh myButtonMesh;

            private MeshAnimatorObject myButtonIcon;

            private FeatureBase myFeature;

            private const int maxResourcesInLineCount = 6;
            private readonly MeshAnimatorObject[] myResIcons = new MeshAnimatorObject[maxResourcesInLineCount];
            private readonly TextObjectTMP[] myResMults = new TextObjectTMP[maxResourcesInLineCount];
            private readonly TextObjectTMP[] myResCounts = new TextObjectTMP[maxResourcesInLineCount];
            private Job myButtonResUpdater;
            /// <summary>
            /// False for the gmico5 and gmico6 icons, which keep a fixed background mesh and get no
            /// periodic update.
            /// </summary>
            private bool myIsNeedButtonResUpdate = true;

            public MenuButtonComponent()
            {
            }

            protected override void onCreated()
            {
                myButtonMesh = getChildByName<NIButtonMesh>("Button");
                myButtonIcon = getChildByName<MeshAnimatorObject>("ButtonIcon");

                for (int i = 0; i < maxResourcesInLineCount; i++)
                {
                    // The child names are built with an index suffix, so the layout file must
                    // provide ResIcon0 to ResIcon5, ResMultText0 to ResMultText5 and ResCount0 to
                    // ResCount5.
                    myResIcons[i] = getChildByName<MeshAnimatorObject>("ResIcon" + i);
                    myResMults[i] = getChildByName<TextObjectTMP>("ResMultText" + i);
                    myResCounts[i] = getChildByName<TextObjectTMP>("ResCount" + i);
                }

                getEntity().AddComponent(Globals.Text.CreateComponent<NameBinding>());

                MeshAnimation meshAnimation = getEntity().AddAndGetComponent<MeshAnimation>(Globals.Text.CreateComponent<MeshAnimation>());
                // Binds the entity's animation and renderer to the icon, so anything reading this
                // entity's appearance uses the button icon.
                meshAnimation.Animator = myButtonIcon.myMeshAnimator;

                RendererReference rendererReference = getEntity().GetComponentById<RendererReference>(RendererReference.TypeId);
                rendererReference.Renderer = meshAnimation.Animator.RendererHolder;

                FeatureCallbackRegistry callbackRegistry = getEntity().AddAndGetComponent<FeatureCallbackRegistry>(Globals.Text.CreateComponent<FeatureCallbackRegistry>());
                // Every button starts with an empty descriptor; initialize fills it from the
                // feature.
                callbackRegistry.descriptor = new GameObjectDescriptor();

                TransformController transformController = getEntity().GetComponentById<TransformController>(TransformController.TypeId);
                transformController.BaseObject = myButtonIcon.myMeshAnimator;

                if (myButtonMesh != null)
                {
                    // Each button state change re-applies the icon brightness, which gives hover
                    // its highlight.
                    myButtonMesh.addOnSetStateDelegate((NIButtonStates previousState, NIButtonStates currentState) =>
                    {
                        updateButtonIcon();
                    });

                    myButtonMesh.addOnHoverEnterDelegate(() =>
                    {
                        // Hovering shows the info popup for this button's entity at the button's
                        // world position after the configured show delay.
                        HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.showPopup(getEntity(), myButtonMesh.transform.position, AppConfig.MenuButtonInfoPopupShowTimeout());
                        ServiceLocator.createButtonDownSound();
                    });

                    myButtonMesh.addOnHoverLeaveDelegate(() =>
                    {
                        HermesBootManager.myLevelMainUIWindow.myHermesLevelInfoPopup.hidePopup(false, AppConfig.MenuButtonInfoPopupHideTimeout());
                    });
                }
            }

            /// <summary>
            /// Returns the pooled button for the feature's icon name, or creates one. A new button
            /// gets its layout and a background mesh chosen by icon: gmbtn1 for gmico5, gmbtn0
            /// otherwise. It is stored in the pool and parented to the holder, which is created
            /// lazily. Two features with the same icon name get the same instance.
            /// </summary>
            public static MenuButtonComponent getOrCreate(FeatureBase feature)
            {
                MenuButtonComponent childComponent;

                Str iconName = feature.getIconName();
                if (myMenuButtonComponentsDictionary.ContainsKey(iconName.String))
                {
                    childComponent = myMenuButtonComponentsDictionary[iconName.String];
                }
                else
                {
                    childComponent = Globals.Windows.createAsControl<MenuButtonComponent>("MenuButtonComponent");
                    childComponent.loadFromFile(strMenuButtonComponentPath);

                    if (iconName == str_gmico5)
                    {
                        childComponent.getChildByName<NIButtonMesh>("Button").setMesh(str_gmbtn1);
                        childComponent.myIsNeedButtonResUpdate = false;
                    }
                    else if (iconName == str_gmico6)
                    {
                        childComponent.getChildByName<NIButtonMesh>("Button").setMesh(str_gmbtn0);
                        childComponent.myIsNeedButtonResUpdate = false;
                    }
                    else
                    {
                        childComponent.getChildByName<NIButtonMesh>("Button").setMesh(str_gmbtn0);
                    }

                    // The icon mesh is set only at creation; that is valid because the pool key is
                    // this same icon name.
                    childComponent.myButtonIcon.setMesh(iconName);
                    myMenuButtonComponentsDictionary.Add(iconName.String, childComponent);

                    if (myMenuButtonComponentsHolder == null)
                    {
                        myMenuButtonComponentsHolder = BaseObject.createObject<BaseObject>(null, true);
                        myMenuButtonComponentsHolder.name = "MenuButtonComponentsHolder";

                        Globals.RegisterObject(myMenuButtonComponentsHolder);
                    }
                    
                    myMenuButtonComponentsHolder.addChild(childComponent, Vector3.zero, ignoreResize: false);
                }

                return childComponent;
            }

            /// <summary>
            /// Stops the per-second resource updater and returns the button to the holder,
            /// inactive, ready for the next getOrCreate.
            /// </summary>
            public void free()
            {
                Globals.SecondaryTicker.CancelJob(myButtonResUpdater);
                
                myMenuButtonComponentsHolder.addChild(this, Vector3.zero, ignoreResize: false);
                setActive(false);
            }

            /// <summary>
            /// Prepares a borrowed button for the current target. It must be called after the popup
            /// has positioned the button, because it copies transform.position into the entity. It
            /// names the descriptor after the target's animator when one exists and, for buttons
            /// that need it, starts a repeating resource check every 1000 on the secondary ticker.
            /// </summary>
            public void initialize(FeatureBase feature, Entity targetEntity)
            {
                myFeature = feature;
                
                App.Caching.Entity entity = getEntity();
                entity.GetComponentById<TransformController>(TransformController.TypeId).SetPosition(transform.position);

                GameObjectDescriptor featureDesc = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId).descriptor;
                featureDesc.addFeature(feature);

                entity.GetComponentById<TransformController>(TransformController.TypeId).SetPosition(transform.position);

                MeshAnimation meshAnimation = targetEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (meshAnimation != null)
                {
                    featureDesc.setName(meshAnimation.Animator.getName());
                }

                featureDesc.setLocalizedName(feature.getPresentationName());

                updateButtonIcon();

                if (myIsNeedButtonResUpdate)
                {
                    // The first update runs now so the background is correct before the first
                    // tick.
                    updateButtonRes();
                    myButtonResUpdater = Globals.SecondaryTicker.CreateJob(1000, () =>
                    {
                        updateButtonRes();
                    }, "ButtonResUpdaterJob", true);
                }
            }

            /// <summary>
            /// Shows gmbtn2 while the feature can act and gmbtn3 otherwise; the mesh is reset only
            /// when it differs, so an unchanged state costs no mesh load each tick.
            /// </summary>
            private void updateButtonRes()
            {
                if (myFeature.canDoActions())
                {
                    if (myButtonMesh.getResName() != str_gmbtn2)
                    {
                        myButtonMesh.setMesh(str_gmbtn2);
                    }
                }
                else
                {
                    if (myButtonMesh.getResName() != str_gmbtn3)
                    {
                        myButtonMesh.setMesh(str_gmbtn3);
                    }
                }
            }

            /// <summary>
            /// Brightens the icon while the button is hovered (third HSBA component 0.3) and resets
            /// it otherwise; it does nothing when the button is missing or inactive.
            /// </summary>
            private void updateButtonIcon()
            {
                if (myButtonIcon != null && myButtonMesh != null && myButtonMesh.isActive())
                {
                    if (myButtonMesh.getCurrentState() == NIButtonStates.hover)
                    {
                        myButtonIcon.myMeshAnimator.RendererHolder.setHSBA(new Vector4(0f, 0f, 0.3f, 1f));
                    }
                    else
                    {
                        myButtonIcon.myMeshAnimator.RendererHolder.setHSBA(new Vector4(0f, 0f, 0f, 1f));
                    }
                }
            }

            /// <summary>
            /// Clears earlier listeners before adding, so a reused button never runs a previous
            /// showing's action.
            /// </summary>
            public void setListener(NIButtonBaseMesh.onButtonPressed listener)
            {
                myButtonMesh.removeAllListeners();
                myButtonMesh.addListener(listener);
            }

            public void removeAllListeners()
            {
                myButtonMesh.removeAllListeners();
            }
        }
    }
}
