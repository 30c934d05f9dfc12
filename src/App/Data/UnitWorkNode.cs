/*
 * Runs one worker's part of a shared job at a workplace as a tick-driven node. Workers check in,
 * the job starts once the required number has arrived, progress is timed on the workplace's
 * blackboard, and the last worker to arrive finishes the job. Per-worker state lives on the stack
 * entry (arrival number) and the worker's WorkBlackboard (phase, saved animation FPS); job state
 * lives on the workplace's WorkBlackboard (percentage, time snapshot, progress bar). Live progress
 * bars sit in a static set so a static cleaner can pool them when a level completes or unloads.
 */
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using EditorFactories;
using Events;
using ni.ai.b3;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.ui;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;
using Entity = Events.Entity;

namespace App.Data
{
    public class UnitWorkNode : Node
    {
        private static ProgressBarCleaner progressBarCache = new ProgressBarCleaner();
        private static readonly HashSet<ProgressBarControl> liveProgressBarSet = new HashSet<ProgressBarControl>();
        private static readonly Str WorkingProcess = Str.create("workingProcess");
        private static readonly Str OriginalWorkFPS = Str.create("originalWorkFPS");
        private static readonly Str WorkProgressBar = Str.create("workProgressBar");
        private static readonly Str LastTimeSnapshot = Str.create("lastTimeSnapshot");
        private static readonly Str ActorBagOnFinish = Str.create("actorBagOnFinish");
        private static readonly Str star0 = Str.create("star0");
        private static readonly Str idle0 = Str.create("idle0");
        private readonly UnorderedList<Dot> dotsInsideShapesBuff = new UnorderedList<Dot>(8);

        public UnitWorkNode() : base("UnitWorkNode")
        {
        }

        /// <summary>
        /// Turns toRotate towards the centre of target's animation bounding box, shifted by
        /// target's position; max - (max - min) / 2 is the midpoint, so bounds 2 to 6 on x give 4
        /// before the shift.
        /// </summary>
        private void rotateEntityTo(App.Caching.Entity toRotate, App.Caching.Entity target)
        {
            MeshAnimation targetActorContainer = target.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            Bounds targetOccupiedBounds = targetActorContainer.Animator.getAABB();
            float minx = targetOccupiedBounds.min.x;
            float maxx = targetOccupiedBounds.max.x;
            float miny = targetOccupiedBounds.min.y;
            float maxy = targetOccupiedBounds.max.y;
            TransformController targetPositionComponent = target.GetComponentById<TransformController>(TransformController.TypeId);
            Vector2 point = new Vector2(maxx - (maxx - minx) / 2 + targetPositionComponent.PositionX,
                                        maxy - (maxy - miny) / 2 + targetPositionComponent.PositionY);
            EntityUtils.rotateEntityToPoint(toRotate, point);
        }

        /// <summary>
        /// Without an actor-to-target dot the actor faces the target's box centre, and the target
        /// may face the actor's; with one, the actor faces that dot on the target. A
        /// target-to-actor dot is applied afterwards, so it overrides the box-based turn of the
        /// target.
        /// </summary>
        private void rotateEntityToDot(Entity entity, Entity target, QueueForWorkAction queueForWorkAction)
        {
            if (Str.isNullOrEmpty(queueForWorkAction.myRotateActorToTargetDot))
            {
                rotateEntityTo(entity, target);
                if (queueForWorkAction.myRotateTargetToActor)
                {
                    rotateEntityTo(target, entity);
                }
            }
            else
            {
                EntityUtils.rotateEntityToPoint(entity, DotRegistry.GetDotPosition(target, queueForWorkAction.myRotateActorToTargetDot));
            }

            if (!Str.isNullOrEmpty(queueForWorkAction.myRotateTargetToActorDot))
            {
                EntityUtils.rotateEntityToPoint(target, DotRegistry.GetDotPosition(entity, queueForWorkAction.myRotateTargetToActorDot));
            }
        }

        public override NodeResult doJob(Entity entity, Blackboard bb,
                                                  NodeResult defaultReturnCode = NodeResult.Running)
        {
            // se.myInt is 0 on the first tick for this worker and afterwards holds its arrival
            // number, which the later phases compare with the required worker count.
            Blackboard.StackEntry se = bb.getCurrentNode();
            WorkBlackboard workingProcess = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            WorkQueueFeature worldTimeComponent = entity.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
            AddEntityToQueueEvent e = worldTimeComponent.AddEntityEvent;
            Entity targetWorkPlace = e.myEntity;
            QueueForWorkFeature myQueueForWorkFeature = e.myQueueForWorkFeature;
            WorkBlackboard workerWorkingProcess = targetWorkPlace.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            MeshAnimation actorContainer = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            QueueForWorkAction queueForWorkAction = e.myQueueForWorkAction;
            // Recomputed on every tick from the current ValueGetter, e.g. work time 5000 with
            // ValueGetter 0.5 gives 2.5; progress is kept as a fraction, so a change in that
            // factor rescales what remains.
            float animationDuration = queueForWorkAction.myWorkTime * worldTimeComponent.ValueGetter() / 1000f;

            // Пришел воркер
            if (se.myInt == 0)
            {
                int workersAtWorkplace;
                // Arrival bookkeeping runs once per worker; the workplace-wide start steps below
                // run only for the first worker and for the arriving worker that completes the
                // count.
                se.myInt = workersAtWorkplace = ++e.myWorkersAtWorkPlace;
                // Первый воркер
                if (workersAtWorkplace == 1)
                {
                    UnitWorkQueue.removeCheckMark(targetWorkPlace, false);
                    EntityUtils.setUnderConstruction(targetWorkPlace);
                }

                if (workersAtWorkplace == e.myQueueForWorkFeature.getWorkersAmount())
                {
                    // The start snapshot and a zero percentage must be set here, before any tick
                    // reaches the timing code, which casts the snapshot without a null check.
                    workerWorkingProcess.values.SetValue(LastTimeSnapshot, GameTime.GetTime(true));
                    workerWorkingProcess.values.SetValue(SystemStrings.str_workPercentage, 0f);

                    Globals.Events.fireEvent(new StartWorkOnItemEvent(queueForWorkAction, targetWorkPlace));

                    myQueueForWorkFeature.doActionsBeforeWorkWorker(entity);
                    // Действия перед началом изготовления.
                    myQueueForWorkFeature.doActionsBeforeWorkTarget(targetWorkPlace, null);
                    if (animationDuration > 0f && myQueueForWorkFeature.isProgressBarVisible())
                    {
                        createProgressBar(entity, workerWorkingProcess, actorContainer);
                    }
                }

                actorContainer.Animator.setSequence(queueForWorkAction.myActorSequence, false);

                // Фпс анимации сохраняем, для последующего возвращения назад
                float originalFPS = actorContainer.Animator.getCurrentSequenceFPS();
                //Увеличиваем фпс анимации работы в соответствии с ускореением мира
                actorContainer.Animator.setCurrentSequenceFPS((int)(originalFPS / worldTimeComponent.ValueGetter()));
                // Clearing the phase key lets this worker start fresh even if a previous job left
                // it at stopped or stopping.
                workingProcess.values.Remove(WorkingProcess);
                // The FPS read before the change is stored so the stop callback can restore it;
                // the new rate is original / ValueGetter cast to int, e.g. 24 with 0.5 gives 48.
                workingProcess.values.SetValue(OriginalWorkFPS, originalFPS);

                rotateEntityToDot(entity, targetWorkPlace, queueForWorkAction);

                bb.setStringVar(SystemStrings.str_actorSequenceOnFinish, queueForWorkAction.myActorSequenceOnFinish.String);
                bb.setBoolVar(ActorBagOnFinish, queueForWorkAction.myResult == "bag");

                if (!string.IsNullOrEmpty(queueForWorkAction.soundPath))
                {
                    if (queueForWorkAction.mySoundDuringAction)
                    {
                        // стартует с момента появленя юнита на верстаке и круговые повторения пока идет задача
                        PlaySoundAction.processAudioSource(entity, queueForWorkAction.soundPath, 0, queueForWorkAction.mySoundDelayBetweenSounds, queueForWorkAction.mySoundLabel);
                    }
                    else
                    {
                        // Запускается после того как выполнилась задача
                        PlaySoundAction.processAudioSource(entity, queueForWorkAction.soundPath, queueForWorkAction.mySoundCount, queueForWorkAction.mySoundDelayBetweenSounds, queueForWorkAction.mySoundLabel);
                    }
                }
            }


            // Если еще не все воркеры пришли.
            if (e.myWorkersAtWorkPlace != e.myQueueForWorkFeature.getWorkersAmount())
            {
                // Every worker waits here until the shared counter reaches the required count.
                return NodeResult.Running;
            }

            // The worker's phase key: absent while working, stopping while the finish animation is
            // pending, stopped once the Animator.stop callback has run.
            string currentProcess = (string)workingProcess.values.GetValue(WorkingProcess);
            if (currentProcess == "stopping")
            {
                return NodeResult.Running;
            }
            if (currentProcess == "stopped")
            {
                // Only the worker whose arrival number equals the required count runs the
                // completion steps; every other worker simply succeeds.
                if (se.myInt != e.myQueueForWorkFeature.getWorkersAmount())
                {
                    return NodeResult.Success;
                }
                workerWorkingProcess.values.Remove(SystemStrings.str_acceptedForWork);
                resetProgressBar(workerWorkingProcess);
                FeatureBase workCompletedWorkerFeature = myQueueForWorkFeature.getWorkCompletedWorkerFeature();
                if (workCompletedWorkerFeature != null)
                {
                    workCompletedWorkerFeature.doActions(entity);
                }
                FeatureBase feature = myQueueForWorkFeature.getWorkCompletedFeature();
                // The workplace must carry a FeatureCallbackRegistry with a descriptor when the
                // QueueForWorkFeature supplies no completion or returned-to-base feature, since
                // both fallbacks read from it.
                FeatureCallbackRegistry featureCallbackRegistry = targetWorkPlace.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
                if (feature == null)
                {
                    feature = featureCallbackRegistry.descriptor.getFeature(SystemStrings.str_workCompleted);
                }
                if (feature != null)
                {
                    // Interaction dots of the workplace are removed from its DotRegistry id set
                    // before the completion feature runs.
                    dotsInsideShapesBuff.Clear();
                    DotRegistry.LoadDotsInto(targetWorkPlace, SystemStrings.str_interaction, dotsInsideShapesBuff);
                    DotRegistry interactionComponent = targetWorkPlace.GetComponentById<DotRegistry>(DotRegistry.TypeId);
                    for (int i = 0; i < dotsInsideShapesBuff.Count(); i++)
                    {
                        interactionComponent.RemoveId(dotsInsideShapesBuff.Get(i).myId);
                    }
                    // The callback clears the workplace's under-construction flag and plays the
                    // completion particles, restarting registered ones or making an upward spray,
                    // placed at the workplace's position with z lowered by 300.
                    feature.doActions(targetWorkPlace, () =>
                    {
                        workerWorkingProcess.values.Remove(SystemStrings.str_EntityUnderConstruction);
                        TransformController transformController = targetWorkPlace.GetComponentById<TransformController>(TransformController.TypeId);
                        ParticleRegistry particleRegistry = targetWorkPlace.GetComponentById<ParticleRegistry>(ParticleRegistry.TypeId);
                        if (particleRegistry != null)
                        {
                            ParticlesObject particles = particleRegistry.GetParticles(SystemStrings.str_workCompleted);
                            if (particles == null)
                            {
                                particles = ParticlesEffects.upwardSpray(star0, idle0);
                            }
                            else
                            {
                                particles.stop();
                                particles.play();
                            }
                            Vector3 position = transformController.BaseObject.transform.position;
                            particles.transform.position = new Vector3(position.x, position.y, position.z - 300f);
                        }
                    });
                }
                FeatureBase returnedToBaseFeature = myQueueForWorkFeature.getReturnedToBaseFeature();
                if (returnedToBaseFeature == null)
                {
                    returnedToBaseFeature = featureCallbackRegistry.descriptor.getFeature(SystemStrings.str_returnedToBase);
                }
                if (returnedToBaseFeature != null)
                {
                    // Stored on the worker's blackboard under the returnedToBase key; this node
                    // does not read it back.
                    workingProcess.values.Put(SystemStrings.str_returnedToBase, returnedToBaseFeature);
                }
                // Removes workPercentage from the worker's blackboard; the workplace's copy is
                // left as is.
                workingProcess.values.Remove(SystemStrings.str_workPercentage);
                Globals.Events.fireEvent(new FinishWorkOnItemEvent(queueForWorkAction, targetWorkPlace));
                return NodeResult.Success;
            }
           
            object elapsedTimeObj = workerWorkingProcess.values.GetValue(SystemStrings.str_workPercentage);
            object timeSnapshotObj = workerWorkingProcess.values.GetValue(LastTimeSnapshot);
            float lastPercentage = elapsedTimeObj == null ? 0.0f : (float) elapsedTimeObj;
            // The snapshot is cast without a null check; it was set when the last worker arrived.
            float lastTimeSnapshotValue = (float)timeSnapshotObj;

            float currentTimeSnapshot = GameTime.GetTime(true);
            // Remaining time is the duration times the unfinished fraction, minus the time since
            // the last snapshot. Example: duration 10, stored 0.3, snapshot 100, now 102: rest = 7
            // - 2 = 5, so the new fraction is 1 - 5/10 = 0.5 and the snapshot moves to 102. A zero
            // duration gives rest at most 0, so the division is never reached.
            float animationDurationRest = animationDuration * (1f - lastPercentage)  - (currentTimeSnapshot - lastTimeSnapshotValue);
            if (animationDurationRest > 0)
            {
                // Only the last-arrived worker writes progress and moves the snapshot, so elapsed
                // time is counted once per tick rather than once per worker.
                if (se.myInt == e.myQueueForWorkFeature.getWorkersAmount())
                {
                    float value = 1f - (animationDurationRest / animationDuration);
                    workerWorkingProcess.values.SetValue(SystemStrings.str_workPercentage, value);
                    workerWorkingProcess.values.SetValue(LastTimeSnapshot, currentTimeSnapshot);
                    updateProgressBar(workerWorkingProcess, value);
                }
                return NodeResult.Running;
            }


            // Marking stopping first keeps later ticks from re-entering the finish path while the
            // animation stops.
            workingProcess.values.SetValue(WorkingProcess, "stopping");
            // Выключаем звук юнита в работе, сразу как закончились все циклы работы юнита
            if (queueForWorkAction.mySoundDuringAction)
            {
                // по ключу выключаем только один конкреный звук
                PlaySoundAction.stopAudioSource(entity, queueForWorkAction.mySoundLabel);
            }

            MeshAnimation workActorContainer = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            // The stop callback restores the saved FPS, plays the finish sequence and only then
            // marks the worker stopped, which releases the completion branch on a later tick.
            workActorContainer.Animator.stop(() =>
            {
                if (workingProcess.values.ContainsKey(OriginalWorkFPS))
                {
                    actorContainer.Animator.setCurrentSequenceFPS(TypeConvert.asInt(workingProcess.values.GetValue(OriginalWorkFPS)));
                    workingProcess.values.Remove(OriginalWorkFPS);
                }
                workActorContainer.Animator.setSequence(queueForWorkAction.myActorSequenceOnFinish, false);
                workActorContainer.Animator.play();
                workingProcess.values.SetValue(WorkingProcess, "stopped");
            });
            return NodeResult.Running;
        }

        /// <summary>
        /// Removing the bar from the live set before pooling it keeps the cleaner from pooling it a
        /// second time.
        /// </summary>
        private static void resetProgressBar(WorkBlackboard workerWorkingProcess)
        {
            ProgressBarControl progressBar = workerWorkingProcess.values.GetValue(WorkProgressBar) as ProgressBarControl;
            if (progressBar != null)
            {
                liveProgressBarSet.Remove(progressBar);
                progressBar.setActive(false);
                ProgressBarControl.pushToPool(progressBar);
                workerWorkingProcess.values.Remove(WorkProgressBar);
            }
        }

        private static void updateProgressBar(WorkBlackboard workerWorkingProcess, float value)
        {
            ProgressBarControl progressBar = workerWorkingProcess.values.GetValue(WorkProgressBar) as ProgressBarControl;
            if (progressBar != null)
            {
                progressBar.setValue(value, false);
            }
        }

        /// <summary>
        /// Takes a bar from the pool, registers it as live and stores it on the workplace
        /// blackboard; it sits 0.08 above the worker's frame top minus Offset.y, with x and y
        /// rounded to two decimals and z set from the grid layer's z.
        /// </summary>
        private static void createProgressBar(Entity entity, WorkBlackboard workerWorkingProcess, MeshAnimation actorContainer)
        {
            ProgressBarControl progressBar = ProgressBarControl.getFromPool("UnitWorkProgressBarControl");
            liveProgressBarSet.Add(progressBar);
            progressBar.setActive(true);
            workerWorkingProcess.values.SetValue(WorkProgressBar, progressBar);
            TransformController positionComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
            float framey = actorContainer.Animator.getFrameTopY(positionComponent) - positionComponent.Offset.y + 0.08f;
            LevelObject lv = LevelObject.getLevelObject();
            progressBar.transform.position = new Vector3(NIMathUtils.roundXdigits(positionComponent.PositionX, 2),
                    NIMathUtils.roundXdigits(framey, 2), lv.getGridLayer().transform.position.z - 90 - progressBar.zIndex);
        }

        /// <summary>
        /// A single static instance is built with the class and registers its listeners; the events
        /// it listens for return all live bars to the pool.
        /// </summary>
        private class ProgressBarCleaner
        {
            public ProgressBarCleaner()
            {
                Globals.Events.registerListener<TriggerCompletedEvent>(onTriggerCompletedEvent, false);
                Globals.Events.registerListener<LevelUnLoadedEvent>(onLevelUnLoadedEvent, false);
            }


            private void deactivateLiveProgressBar()
            {
                // Uses the struct enumerator directly and clears the set only after the loop,
                // since the set must not change during enumeration.
                HashSet<ProgressBarControl>.Enumerator progressBarsIterator = liveProgressBarSet.GetEnumerator();
                while (progressBarsIterator.MoveNext())
                {
                    progressBarsIterator.Current.setActive(false);
                    ProgressBarControl.pushToPool(progressBarsIterator.Current);
                }
                liveProgressBarSet.Clear();
            }


            private void onTriggerCompletedEvent(TriggerCompletedEvent e)
            {
                // Only a levelCompleted trigger clears the bars; other trigger actions are
                // ignored.
                switch (e.TRIGGER_ACTION) {
                case "levelCompleted":
                    this.deactivateLiveProgressBar();
                    break;
                }
            }



            private void onLevelUnLoadedEvent(LevelUnLoadedEvent e)
            {
                this.deactivateLiveProgressBar();
            }
        }
    }
}
