/*
 * Holds the configuration for queueing an entity for work: action lists run on the worker and on
 * the target before work, an action list for when queueing is impossible, nested features for the
 * work-completed and returned-to-base stages, and a progress-bar flag. loadFromJson builds these
 * through ActionFabric and FeatureFabric, and other code reads them through the getters and the
 * doActions methods. bind acts only on entities whose mesh animator name is one of the selector
 * names and that have a queueForWork action. For those it creates a highlight-update job,
 * deferring it until ActionEvents show that checkPath succeeds, and registers a callback that
 * releases both the job and the listener.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using ni.animation.mesh;
using ni.events;
using ni.game.gameresources;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using ni.game.logic.workqueue;

namespace ni.game.logic.features
{
    public class QueueForWorkFeature : FeatureBase
    {
        private FeatureBase myWorkCompletedWorkerFeature;

        private FeatureBase myWorkCompletedFeature;

        private bool myShowProgressBar;

        private FeatureBase myReturnedToBaseFeature;

        /// <summary>
        /// Each list keeps the JSON array order, so it is passed to processAllActions in that
        /// order.
        /// </summary>
        private UnorderedList<ActionBase> myActionsBeforeWorkWorker = new UnorderedList<ActionBase>(8);

        private UnorderedList<ActionBase> myActionsBeforeWorkTarget = new UnorderedList<ActionBase>(8);

        private UnorderedList<ActionBase> myCannotQueueActions = new UnorderedList<ActionBase>(8);

        public QueueForWorkFeature()
        {
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);

            JsonSerializer.Array jsonArrayActionsBeforeWorkWorker = json.getArray("actionsBeforeWorkWorker");
            if (jsonArrayActionsBeforeWorkWorker != null)
            {
                int count = jsonArrayActionsBeforeWorkWorker.size();
                for (int i = 0; i < count; i++)
                {
                    JsonSerializer actionJson = jsonArrayActionsBeforeWorkWorker.getItem(i);
                    myActionsBeforeWorkWorker.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            JsonSerializer.Array jsonArrayActionsBeforeWorkTarget = json.getArray("actionsBeforeWorkTarget");
            if (jsonArrayActionsBeforeWorkTarget != null)
            {
                int count = jsonArrayActionsBeforeWorkTarget.size();
                for (int i = 0; i < count; i++)
                {
                    JsonSerializer actionJson = jsonArrayActionsBeforeWorkTarget.getItem(i);
                    myActionsBeforeWorkTarget.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            JsonSerializer.Array jsonArrayCannotQueueActions = json.getArray("cannotQueueActions");
            if (jsonArrayCannotQueueActions != null)
            {
                int count = jsonArrayCannotQueueActions.size();
                for (int i = 0; i < count; i++)
                {
                    JsonSerializer actionJson = jsonArrayCannotQueueActions.getItem(i);
                    myCannotQueueActions.Add(ActionFabric.loadFromJson(actionJson));
                }
            }

            // The JSON stores the inverse. When "hideProgressBar" is absent, the bar is shown.
            myShowProgressBar = !json.getBool("hideProgressBar", false);

            // Each nested feature is optional, so its getter returns null when the key was absent.
            JsonSerializer workCompletedWorkerJSon = json.getObject("workCompletedWorker");
            if (workCompletedWorkerJSon != null)
            {
                myWorkCompletedWorkerFeature = FeatureFabric.loadFromJson(workCompletedWorkerJSon);
            }

            JsonSerializer workCompletedJSon = json.getObject("workCompleted");
            if (workCompletedJSon != null)
            {
                myWorkCompletedFeature = FeatureFabric.loadFromJson(workCompletedJSon);
            }

            JsonSerializer returnedToBaseJSon = json.getObject("returnedToBase");
            if (returnedToBaseJSon != null)
            {
                myReturnedToBaseFeature = FeatureFabric.loadFromJson(returnedToBaseJSon);
            }
        }

        public FeatureBase getWorkCompletedWorkerFeature()
        {
            return myWorkCompletedWorkerFeature;
        }

        public FeatureBase getWorkCompletedFeature()
        {
            return myWorkCompletedFeature;
        }

        public FeatureBase getReturnedToBaseFeature()
        {
            return myReturnedToBaseFeature;
        }

        /// <summary>
        /// Linear search that returns the first target action whose type matches, or null when none
        /// does.
        /// </summary>
        public ActionBase getActionBeforeWorkTargetByType(Str actionType)
        {
            int count = myActionsBeforeWorkTarget.Count();
            for (int i = 0; i < count; i++)
            {
                if (myActionsBeforeWorkTarget.Get(i).getType() == actionType)
                {
                    return myActionsBeforeWorkTarget.Get(i);
                }
            }

            return null;
        }

        public bool isProgressBarVisible()
        {
            return myShowProgressBar;
        }

        public override void bind(Events.Entity entity)
        {
            base.bind(entity);

            MeshAnimator entityMeshAnimator = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator;
            Str animName = entityMeshAnimator.getName();

            // Without a queueForWork action, bind does nothing beyond base.bind.
            QueueForWorkAction action = getActionByType(SystemStrings.str_queueForWork) as QueueForWorkAction;
            if (action != null)
            {
                // Only entities that use one of the two selector mesh animators get the highlight
                // job.
                if (animName == SystemStrings.str_selectorMAName || animName == SystemStrings.str_selectorSmallMAName)
                {
                    FeatureCallbackRegistry featureListComponent = entity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);

                    // Both locals are captured by the closures below and assigned later. The
                    // cleanup callback reads their values at the moment it runs, so if it runs
                    // before a path became available, job is still null and only the listener is
                    // dropped.
                    Job job = null;
                    IListenerHolder selectorUpdateListener = null;

                    // When checkPath fails now, the feature waits for a "SpotUnblocked" or
                    // "registerWorkerRole" ActionEvent and checks again. On the first success it
                    // creates the job and unlistens, so the job is not created twice.
                    if (!checkPath(entity, action))
                    {
                        selectorUpdateListener = Globals.Events.registerListener<ActionEvent>((ActionEvent evt) =>
                        {
                            if (evt.ACTION.Equals("SpotUnblocked") ||
                            evt.ACTION.Equals("registerWorkerRole"))
                            {
                                if (checkPath(entity, action))
                                {
                                    // The job calls updateHighlight with str_idle0 and str_idle2
                                    // after a 250 delay.
                                    job = Globals.SecondaryTicker.CreateJob(250, new VoidAction(() =>
                                    {
                                        updateHighlight(entity, entityMeshAnimator, SystemStrings.str_idle0, SystemStrings.str_idle2);
                                    }), "updateSelectorSequence", true, 0);
                                    if (selectorUpdateListener != null)
                                    {
                                        selectorUpdateListener.unlisten();
                                    }
                                }
                            }
                        }, false);
                    }
                    else
                    {
                        job = Globals.SecondaryTicker.CreateJob(250, new VoidAction(() =>
                        {
                            updateHighlight(entity, entityMeshAnimator, SystemStrings.str_idle0, SystemStrings.str_idle2);
                        }), "updateSelectorSequence", true, 0);
                    }
                    // The callback is registered with the entity's FeatureCallbackRegistry under
                    // this feature. unbind below adds no cleanup of its own.
                    featureListComponent.AddCallback(this, () =>
                    {
                        if (selectorUpdateListener != null)
                        {
                            selectorUpdateListener.unlisten();
                        }
                        Globals.SecondaryTicker.CancelJob(job);
                    });
                }
            }
        }

        public override void unbind(Events.Entity entity)
        {            
            base.unbind(entity);
        }


        /// <summary>
        /// Runs the worker's pre-work actions with an empty completion, so the caller gets no
        /// notification.
        /// </summary>
        public void doActionsBeforeWorkWorker(Events.Entity entity)
        {
            ActionBase.processAllActions(this, myActionsBeforeWorkWorker, entity, () =>
            {
            });
        }

        /// <summary>
        /// complete is optional and is replaced with a no-op, so processAllActions always receives
        /// a callback.
        /// </summary>
        public void doActionsBeforeWorkTarget(Events.Entity entity, VoidCallback complete = null)
        {
            if (complete == null)
            {
                complete = () =>
                {
                };
            }

            ActionBase.processAllActions(this, myActionsBeforeWorkTarget, entity, complete);
        }

        /// <summary>
        /// Runs the cannotQueueActions list with an empty completion.
        /// </summary>
        public void doActionsWhenCannotQueueForFork(Events.Entity entity)
        {
            ActionBase.processAllActions(this, myCannotQueueActions, entity, () =>
            {
            });
        }
    }
}
