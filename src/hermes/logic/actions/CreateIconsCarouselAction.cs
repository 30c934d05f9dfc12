/*
 * Shows a cycling icon above a building. Every few seconds it gathers the icons of menu features
 * whose return-to-base action changes a variable that some building's work cost needs more of than
 * its current global value. It then pops up a background with the current icon, fades both out and
 * moves on to the next icon. process wires five listeners that stop the cycle while the features
 * menu is open, while the entity works or while the game is paused, and restart it afterwards. A
 * shared destroy handler unregisters them and cancels the jobs. The show and hide steps are
 * chained jobs on Globals.SecondaryTicker, and the completion of the background hide restarts the
 * cycle.
 */
using AppGlobals;
using App.Collections;
using App.Data;
using EditorFactories;
using Events;
using ni.utils;
using ni.utils.str;
using ni.utils.math;
using ni.game.based;
using ni.events;
using ni.game.logic.features;
using System.Collections.Generic;
using UnityEngine;
using ni.game.logic.actions;
using ni.utils.calc;
using ni.game.logic;
using ni.game.logic.workqueue;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.logic.actions
{
    public class CreateIconsCarouselAction : ActionBase
    {
        private static readonly Str str_iconBackgroundResource = Str.create("messagebg4");
        private static readonly Vector3 myIconLocalPosition = new Vector3(0f, 0.08f, -0.01f);
        private static readonly Vector3 myIconLocalScale = new Vector3(1f, 1f, 1f);
        private static readonly Vector3 myIconBackgroundLocalPosition = new Vector3(0.4f, 0.8f, -400f);

        /// <summary>
        /// Index into myIconsToShow of the icon to show next; advanced when the background hide
        /// completes and reset to 0 once it runs past the list.
        /// </summary>
        private int myCurrentIndex = 0;
        private MeshAnimatorObject myIcon;
        private MeshAnimatorObject myIconBackground;
        /// <summary>
        /// Parallel to myMenuFeaturesResourceNames: the same index pairs a feature with the
        /// variable name it changes, or Str.Empty.
        /// </summary>
        private List<FeatureBase> myMenuFeatures;
        private List<Str> myMenuFeaturesResourceNames;
        /// <summary>
        /// Rebuilt before every show; holds distinct icon names in the order they are first needed.
        /// </summary>
        private List<Str> myIconsToShow = new List<Str>();

        /// <summary>
        /// Jobs are kept so cancelIconsShow can run pending hide steps early and cancelAllJobs can
        /// drop them on destroy.
        /// </summary>
        private Job myShowJob;
        private Job myHideBackJob;
        private Job myHideIconJob;

        /// <summary>
        /// Tweens are built lazily on first use and replayed afterwards; each is also registered on
        /// the building owner's tween component under a fixed key.
        /// </summary>
        private IDisposableHandle myShowIconTween;
        private IDisposableHandle myHideBackTween;
        private IDisposableHandle myHideIconTween;

        private static readonly ni.utils.str.Str str_buildingOwner = ni.utils.str.Str.create("buildingOwner");

        /// <summary>
        /// canBeShown combines both flags; either one being set blocks a new show.
        /// </summary>
        private bool myIsMenuOpen = false;
        private bool myIsUnderWork = false;

        public CreateIconsCarouselAction()
        {

        }

        public override ActionBase createInstance()
        {
            return new CreateIconsCarouselAction();
        }

        /// <summary>
        /// Scans every entity that has both MeshAnimation and NameBinding, skipping ones under
        /// construction or whose tail entity is marked, and compares each cost entry of its
        /// QueueForWorkFeature with the global variable of the same name. Example: a cost of 5 on
        /// variable X while the global X is 3 adds the icon of the menu feature mapped to X once,
        /// however many buildings need it.
        /// </summary>
        private void updateIconsToShowList()
        {
            myIconsToShow.Clear();

            IIndexedCollection<App.Caching.Entity> bldgs = Globals.Text.GetGroup(Globals.Text.AllOf(new System.Type[] { typeof(MeshAnimation), typeof(NameBinding) }).GetMatcher());
            for (int i = 0; i < bldgs.Count(); i++)
            {
                App.Caching.Entity building = bldgs.Get(i);

                if (!EntityUtils.isUnderConstruction(building) && !EntityUtils.isMarked((Entity)building.GetTail()))
                {
                    MeshAnimation meshAnimation = building.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                    if (meshAnimation != null)
                    {
                        QueueForWorkFeature posibleQueue = EntityUtils.getQueueForWorkFeature(building) as QueueForWorkFeature;
                        if (posibleQueue != null)
                        {
                            List<CalcVarBase> price = posibleQueue.getCost();

                            for (int j = 0; j < price.Count; j++)
                            {
                                var resource = price[j];
                                // IndexOf gives -1 when no menu feature changes this variable, so
                                // such cost entries are ignored.
                                int featureIndex = myMenuFeaturesResourceNames.IndexOf(resource.getName());
                                if (featureIndex >= 0)
                                {
                                    Str featureIconName = myMenuFeatures[featureIndex].getIconName();
                                    // The duplicate check runs before the value test, so a second
                                    // building needing the same resource does not re-read the
                                    // variable.
                                    if (!myIconsToShow.Contains(featureIconName))
                                    {
                                        Str varName = resource.getName();
                                        // An icon is needed only when the current value is
                                        // strictly below the cost; an equal value counts as
                                        // enough.
                                        if (TypeConvert.asFloat(Globals.MainLogic.getVariable(varName).getValue()) < TypeConvert.asFloat(resource.getValue()))
                                        {
                                            myIconsToShow.Add(featureIconName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the name list in the same order as myMenuFeatures, taking the first variable of
        /// the changeVariables action on each QueueForWorkFeature's return-to-base feature. A
        /// feature lacking any of these links gets Str.Empty, so the indices stay aligned.
        /// </summary>
        private void createMenuFeaturesResorceNames()
        {
            myMenuFeaturesResourceNames = new List<Str>(myMenuFeatures.Count);
            for (int i = 0; i < myMenuFeatures.Count; i++)
            {
                Str name = Str.Empty;
                QueueForWorkFeature qfw = myMenuFeatures[i] as QueueForWorkFeature;
                if (qfw != null)
                {
                    FeatureBase returnToBaseFeature = qfw.getReturnedToBaseFeature();
                    if (returnToBaseFeature != null)
                    {
                        var ab = returnToBaseFeature.getActionByType(SystemStrings.str_changeVariables);
                        if (ab != null)
                        {
                            var cvs = ((ChangeVariablesAction)ab).myVariables;
                            // Only the first variable is used; any further variables the action
                            // changes are not mapped to this feature.
                            name = cvs[0].getName();
                        }
                    }
                }

                myMenuFeaturesResourceNames.Add(name);
            }
        }

        /// <summary>
        /// Sets up only for a live entity whose blackboard holds a buildingOwner entity; otherwise
        /// it just completes. The listeners are registered before the menu feature is checked, so
        /// they exist even when no icon is created, and startIconsShow then returns early because
        /// myIcon is null.
        /// </summary>
        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (entity != null && entity.isAlive())
            {
                Entity buildingOwner = EntityUtils.getObjectFromBlackboard(entity, str_buildingOwner) as Entity;
                if (buildingOwner != null)
                {
                    // Each listener filters on the captured entity, except the pause listener,
                    // which reacts to every pause change.
                    var showFeaturesMenuListenerHolder = Globals.Events.registerListener<FeaturesMenuEvent>((evt) =>
                    {
                        if (evt.myEntity == entity)
                        {
                            // Opening the menu stops the cycle and runs any pending hide steps;
                            // closing it schedules a new show.
                            myIsMenuOpen = evt.myIsShow;
                            if (evt.myIsShow)
                            {
                                cancelIconsShow();
                            }
                            else
                            {
                                startIconsShow(buildingOwner);
                            }
                        }
                    }, false);

                    var startWorkOnItemEventListenerHolder = Globals.Events.registerListener<StartWorkOnItemEvent>((evt) =>
                    {
                        if (evt.myEntity == entity)
                        {
                            // The flag is set before cancelling, so a show job that fires later
                            // sees canBeShown as false.
                            myIsUnderWork = true;
                            cancelIconsShow();
                        }
                    }, false);

                    var finishWorkOnItemEventListenerHolder = Globals.Events.registerListener<FinishWorkOnItemEvent>((evt) =>
                    {
                        if (evt.myEntity == entity)
                        {
                            myIsUnderWork = false;
                            startIconsShow(buildingOwner);
                        }
                    }, false);

                    var cancelWorkOnItemEventListenerHolder = Globals.Events.registerListener<CancelWorkOnItemEvent>((evt) =>
                    {
                        if (evt.myEntity == entity)
                        {
                            myIsUnderWork = false;
                            startIconsShow(buildingOwner);
                        }
                    }, false);

                    var gameplayPauseEventListenerHolder = Globals.Events.registerListener<Events.PauseChangedEvent>((evt) =>
                    {
                        if (evt.Paused)
                        {
                            cancelIconsShow();
                        }
                        else
                        {
                            startIconsShow(buildingOwner);
                        }
                    }, false);

                    // The same handler is attached to the building animator, the background and
                    // the icon, so whichever is destroyed first unregisters the listeners and
                    // cancels the jobs.
                    var destroyHandler = new ni.events.HookHandler(() =>
                    {
                        showFeaturesMenuListenerHolder.unlisten();
                        startWorkOnItemEventListenerHolder.unlisten();
                        finishWorkOnItemEventListenerHolder.unlisten();
                        cancelWorkOnItemEventListenerHolder.unlisten();
                        gameplayPauseEventListenerHolder.unlisten();

                        cancelAllJobs();
                    });

                    // The owner is expected to have a MeshAnimation; its animator becomes the
                    // background's parent, so the icon moves with the building.
                    var parentBldgAnimator = buildingOwner.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
                    parentBldgAnimator.addDestroyHandler(destroyHandler);

                    FeatureCallbackRegistry featureRegistry = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);

                    // A null result from the cast skips all icon setup.
                    var menuFeature = (FeaturesMenuFeature)featureRegistry.descriptor.getFeature(SystemStrings.str_featuresMenu);
                    if (menuFeature != null)
                    {
                        myMenuFeatures = menuFeature.getValidFeatures();
                        // With no valid features there is nothing to cycle, so no objects are
                        // created.
                        if (myMenuFeatures.Count > 0)
                        {
                            createMenuFeaturesResorceNames();

                            myIconBackground = BaseObject.createObject<MeshAnimatorObject>(null, true);
                            myIconBackground.addDestroyHandler(destroyHandler);
                            myIconBackground.setMesh(str_iconBackgroundResource);
                            myIconBackground.name = "iconBackground";
                            parentBldgAnimator.addChild(myIconBackground);
                            // The background starts hidden; the show job activates it.
                            myIconBackground.setActive(false);
                            myIconBackground.transform.localPosition = myIconBackgroundLocalPosition;
                            myIconBackground.TransformDataComponent.SetPosition(myIconBackgroundLocalPosition);

                            myIcon = BaseObject.createObject<MeshAnimatorObject>(null, true);
                            myIcon.addDestroyHandler(destroyHandler);
                            myIcon.name = "icon";
                            // The icon is a child of the background, so scaling the background
                            // also scales the icon.
                            myIconBackground.addChild(myIcon);
                            myIcon.transform.localPosition = myIconLocalPosition;
                            myIcon.TransformDataComponent.SetPosition(myIconLocalPosition);
                            myIcon.transform.localScale = myIconLocalScale;
                            myIcon.TransformDataComponent.SetScale(myIconLocalScale.x, myIconLocalScale.y);


                            startIconsShow(buildingOwner);
                        }
                    }
                }
            }

            complete();
        }

        /// <summary>
        /// Only cancels the jobs; unlike cancelIconsShow, it does not run the pending hide steps,
        /// because it is reached from the destroy handler.
        /// </summary>
        private void cancelAllJobs()
        {
            Globals.SecondaryTicker.CancelJob(myShowJob);
            Globals.SecondaryTicker.CancelJob(myHideIconJob);
            Globals.SecondaryTicker.CancelJob(myHideBackJob);
        }

        /// <summary>
        /// Cancels the pending show, then runs each pending hide job at once before cancelling it,
        /// so a visible icon starts hiding instead of staying on screen. The hide fields are
        /// nulled, so a repeated call does nothing more.
        /// </summary>
        private void cancelIconsShow()
        {
            Globals.SecondaryTicker.CancelJob(myShowJob);

            if (myHideIconJob != null)
            {
                myHideIconJob.Run();
                Globals.SecondaryTicker.CancelJob(myHideIconJob);
                myHideIconJob = null;
            }

            if (myHideBackJob != null)
            {
                myHideBackJob.Run();
                Globals.SecondaryTicker.CancelJob(myHideBackJob);
                myHideBackJob = null;
            }
        }

        /// <summary>
        /// Pause is not part of this check; the pause listener alone handles it by cancelling and
        /// restarting the cycle.
        /// </summary>
        private bool canBeShown()
        {
            return !(myIsMenuOpen || myIsUnderWork);
        }

        /// <summary>
        /// Returns without scheduling while blocked or before process has created the icon.
        /// Otherwise it replaces any pending show with a job due after
        /// NIMathUtils.randomNormal(5000, 7000). If that job finds the cycle blocked or no icon
        /// needed, it retries through startIconsShow after 2000; otherwise it shows the icon and
        /// queues two hide jobs 3000 later.
        /// </summary>
        private void startIconsShow(Entity buildingOwner)
        {
            if (!canBeShown() || myIcon == null)
            {
                return;
            }

            Globals.SecondaryTicker.CancelJob(myShowJob);

            myShowJob = Globals.SecondaryTicker.CreateJob(NIMathUtils.randomNormal(5000, 7000),
            () =>
            {
                if (!canBeShown())
                {
                    // The state is checked again when the job fires because it may have changed
                    // during the wait; retrying through startIconsShow keeps the retry gated as
                    // well.
                    Globals.SecondaryTicker.CancelJob(myShowJob);
                    myShowJob = Globals.SecondaryTicker.CreateJob(2000,
                    () =>
                    {
                        startIconsShow(buildingOwner);
                    }, "StartIconsShowJob", false);
                    return;
                }

                // The list is rebuilt right before showing, so the icons reflect the current
                // variable values.
                updateIconsToShowList();
                if (myIconsToShow.Count == 0)
                {
                    Globals.SecondaryTicker.CancelJob(myShowJob);
                    myShowJob = Globals.SecondaryTicker.CreateJob(2000,
                    () =>
                    {
                        startIconsShow(buildingOwner);
                    }, "StartIconsShowJob", false);
                    return;
                }

                // Wraps when the list has shrunk or the index has run past it. Example: index 3
                // with two icons now needed resets to 0 and shows the first.
                if (myCurrentIndex >= myIconsToShow.Count)
                {
                    myCurrentIndex = 0;
                }

                myIcon.setMesh(myIconsToShow[myCurrentIndex]);

                // Alpha is reset to 1 on both objects, undoing the fade from the previous cycle.
                myIcon.myMeshAnimator.RendererHolder.setHSBA(new Vector4(0, 0, 0, 1));
                myIconBackground.myMeshAnimator.RendererHolder.setHSBA(new Vector4(0, 0, 0, 1));

                myIconBackground.setActive(true);

                // Built once and replayed with Play every cycle; AddTween hands it to the manager
                // again each time.
                if (myShowIconTween == null)
                {
                    myShowIconTween = TweenFactory.CreateTransformScaleSingleTween(myIconBackground.transform, true);
                    EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("showIconTween"), myShowIconTween, false);
                }

                myShowIconTween.Play();
                TweenManager.AddTween(myShowIconTween);

                // Both hide jobs are due 3000 after the show, so the icon fade and the background
                // hide run together.
                myHideIconJob = Globals.SecondaryTicker.CreateJob(3000,
                () =>
                {
                    if (myHideIconTween == null)
                    {
                        // Writes the tween value into the icon's alpha channel and keeps its other
                        // three components.
                        myHideIconTween = new FloatTween(0.5f, 1.0f, 0, EasingFunctions.Linear, (value) =>
                        { 
                            float v = (float)value;
                            Vector4 hsb = myIcon.myMeshAnimator.RendererHolder.getHSBA();
                            myIcon.myMeshAnimator.RendererHolder.setHSBA(new Vector4(hsb.x, hsb.y, hsb.z, v));
                        }, true);
                        EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("hideIconTween"), myHideIconTween, false);
                    }
                    myHideIconTween.Play();
                    TweenManager.AddTween(myHideIconTween);
                }, "HideIconJob", false);

                myHideBackJob = Globals.SecondaryTicker.CreateJob(3000,
                () =>
                {
                    if (myHideBackTween == null)
                    {
                        myHideBackTween = TweenFactory.CreateEntityScaleAlphaTween((App.Caching.Entity)myIconBackground.getEntity(), true);
                        EntityUtils.addTweenToTweenComponent(buildingOwner, Str.create("hideIconBackTween"), myHideBackTween, false);
                        // On completion the background is hidden, the index advances, the icon
                        // fade tween is removed and the next cycle is scheduled, so the carousel
                        // loops until something blocks it.
                        myHideBackTween.SetCompletedCallback(() =>
                        {
                            myIconBackground.setActive(false);
                            myCurrentIndex++;
                            TweenManager.RemoveTween(myHideIconTween);
                            startIconsShow(buildingOwner);
                        });
                    }
                    myHideBackTween.Play();
                    TweenManager.AddTween(myHideBackTween);
                }, "HideBackJob", false);
            }, "ShowJob", false);
        }
    }
}
