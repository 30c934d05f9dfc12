/*
 * Keeps per-role work queues and worker rosters for units that carry out queued jobs on entities.
 * A queue request is checked in _tryAddToQueue; if it passes, it pays its cost, gets a floating
 * check-mark entity and enters the role's red-black tree. acceptWork later hands the tree's
 * minimum entry to free workers until the request has as many as its feature asks for. Workers
 * move between four sets per role: at base, out of base, and the free subset of each.
 * parkWorkerAtBase/incWorker, acceptWork/decWorker/busyWorker and freeWorker drive these moves.
 * All state is static and shared, each role's collections are created lazily, and clearQueue wipes
 * them when a level unloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ni.animation.mesh;
using ni.ai.b3;
using ni.game.based;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.units;
using ni.game.spots;
using ni.algo.graph;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.utils.calc;
using ni.events;
using ni.serialization;
using App.Collections;
using App.Data;
using AnimationEditor;
using AppGlobals;
using EditorFactories;
using Events;
using TweenManager = EditorFactories.TweenManager;

namespace ni.game.logic.workqueue
{
    /// <summary>
    /// Fired by parkWorkerAtBase only when a returning worker is counted back in at base, not when
    /// an owed removal destroys it instead.
    /// </summary>
    public class WorkerParkedEvent : AbstractEvent
    {
        public Str myWorkerRole;

        public WorkerParkedEvent(Str workerRole)
        {
            myWorkerRole = workerRole;
        }
    }

    /// <summary>
    /// isAdded is true when addCheckMark creates a mark and false when removeCheckMark destroys
    /// one; isCanceled is set when the removal is flagged as a cancellation, as cancelWorkOnItem
    /// does when a queued job existed.
    /// </summary>
    public class CheckMarkEvent : AbstractEvent
    {
        public Entity targetEntity;
        public bool isAdded;
        public bool isCanceled;

        public CheckMarkEvent(Entity targetEntity, bool isAdded, bool isCanceled = false)
        {
            this.isAdded = isAdded;
            this.targetEntity = targetEntity;
            this.isCanceled = isCanceled;
        }
    }

    public static partial class UnitWorkQueue
    {
        /// <summary>
        /// Maps each target entity to the check-mark entity floating above it; isEntityMarked and
        /// getMarkersCount read only this map.
        /// </summary>
        private static HashMap<Entity, Entity> mapCheckMarks = new HashMap<Entity, Entity>();
        /// <summary>
        /// Maps each target entity to the request that queued it. _tryAddToQueue uses it to treat a
        /// repeat request as already queued, and cancelWorkOnItem uses it to find the job to undo.
        /// </summary>
        private static HashMap<Entity, AddEntityToQueueEvent> mapJobs = new HashMap<Entity, AddEntityToQueueEvent>();
        /// <summary>
        /// Maps each role to its registered worker-base features; acceptWork and
        /// registerWorkersAmount only ever use the first entry.
        /// </summary>
        private static HashMap<Str, List<WorkerBaseFeature>> myWorkerAcceptors = new HashMap<Str, List<WorkerBaseFeature>>();
        /// <summary>
        /// Maps each role to its pending requests, ordered by QueueEntryComparer; acceptWork serves
        /// the minimum entry.
        /// </summary>
        private static HashMap<Str, RedBlackTree> myWorkQueue = new HashMap<Str, RedBlackTree>();
        /// <summary>
        /// Counts removals still owed per role: unRegisterWorkersAmount adds one when no parked
        /// worker can be destroyed, and parkWorkerAtBase settles one by destroying the next worker
        /// that returns.
        /// </summary>
        private static HashMap<Str, int> myWorkersRemove = new HashMap<Str, int>();
        /// <summary>
        /// Workers parked at base; incWorker adds them and decWorker moves them to
        /// myWorkersOutOfBase.
        /// </summary>
        private static HashMap<Str, HashSet<Entity>> myWorkersAtBase = new HashMap<Str, HashSet<Entity>>();
        /// <summary>
        /// Workers that left base for a job; canGetWork lets any of these take further work.
        /// </summary>
        private static HashMap<Str, HashSet<Entity>> myWorkersOutOfBase = new HashMap<Str, HashSet<Entity>>();
        /// <summary>
        /// These two sets hold the workers with no job, split by location. busyWorker clears a
        /// worker from both, and freeWorker puts it back into the one that matches its roster.
        /// </summary>
        private static HashMap<Str, HashSet<Entity>> myFreeWorkersAtBase = new HashMap<Str, HashSet<Entity>>();
        private static HashMap<Str, HashSet<Entity>> myFreeWorkersOutOfBase = new HashMap<Str, HashSet<Entity>>();
        /// <summary>
        /// Scratch buffer for cancelWorkOnItem, cleared before each fill.
        /// </summary>
        private static UnorderedList<Dot> myDotsResult = new UnorderedList<Dot>(8);
        /// <summary>
        /// Animation name passed to MeshAnimatorSerializer when addCheckMark builds a mark.
        /// </summary>
        private static readonly Str str_arrowapply = Str.create("arrowapply");

        /// <summary>
        /// Runs once, on the first use of the class, and subscribes handlers for trigger
        /// completion, level unload, queue requests and cancel requests.
        /// </summary>
        static UnitWorkQueue()
        {
            Globals.Events.registerListener<TriggerCompletedEvent>(new ni.events.EventCallback<TriggerCompletedEvent>(onTriggerCompleted), false);
            Globals.Events.registerListener<ni.game.based.LevelUnLoadedEvent>(new ni.events.EventCallback<ni.game.based.LevelUnLoadedEvent>(onLevelUnLoaded), false);
            Globals.Events.registerListener<AddEntityToQueueEvent>(new ni.events.EventCallback<AddEntityToQueueEvent>(tryAddToQueue), false);
            Globals.Events.registerListener<CancelWorkOnItemEvent>(new ni.events.EventCallback<CancelWorkOnItemEvent>(tryCancelWorkOnItem), false);
        }

        /// <summary>
        /// Empty, but calling it runs the static constructor if it has not yet run, so the
        /// listeners get registered.
        /// </summary>
        public static void init()
        {
        }

        /// <summary>
        /// Creates and stores the set on first request so callers never get null; the next three
        /// getters follow the same pattern for the other rosters.
        /// </summary>
        private static HashSet<Entity> getFreeWorkersAtBaseSet(Str role)
        {
            HashSet<Entity> baseSet = myFreeWorkersAtBase.GetValue(role);
            
            if (baseSet == null)
            {
                baseSet = new HashSet<Entity>();
                myFreeWorkersAtBase.SetValue(role, baseSet);
            }
            
            return baseSet;
        }

        private static HashSet<Entity> getFreeWorkersOutOfBaseSet(Str role)
        {
            HashSet<Entity> baseSet = myFreeWorkersOutOfBase.GetValue(role);
            
            if (baseSet == null)
            {
                baseSet = new HashSet<Entity>();
                myFreeWorkersOutOfBase.SetValue(role, baseSet);
            }
            
            return baseSet;
        }

        private static HashSet<Entity> getWorkersAtBaseSet(Str role)
        {
            HashSet<Entity> baseSet = myWorkersAtBase.GetValue(role);
            
            if (baseSet == null)
            {
                baseSet = new HashSet<Entity>();
                myWorkersAtBase.SetValue(role, baseSet);
            }
            
            return baseSet;
        }

        private static HashSet<Entity> getWorkersOutOfBaseSet(Str role)
        {
            HashSet<Entity> baseSet = myWorkersOutOfBase.GetValue(role);
            
            if (baseSet == null)
            {
                baseSet = new HashSet<Entity>();
                myWorkersOutOfBase.SetValue(role, baseSet);
            }
            
            return baseSet;
        }

        /// <summary>
        /// A worker already out of base may always take work. A parked worker gets work only when
        /// no free worker is out in the field. Example: one free out-of-base worker exists, so a
        /// parked worker gets false.
        /// </summary>
        public static bool canGetWork(Str role, Entity worker)
        {
            HashSet<Entity> baseSet1 = UnitWorkQueue.getWorkersOutOfBaseSet(role);
            
            if ((baseSet1.Contains(worker)))
            {
                return true;
            }
            
            HashSet<Entity> baseSet2 = UnitWorkQueue.getFreeWorkersOutOfBaseSet(role);
            return baseSet2.Count == 0;
        }

        /// <summary>
        /// Creates up to count workers for the role, places each at the first registered base's
        /// dot, parks it and gives it the idle behaviour tree. A failed creation ends the loop, so
        /// fewer than count may appear.
        /// </summary>
        public static void registerWorkersAmount(Str role, int count)
        {
            for (int index = 0; index < count; ++index)
            {
                Entity entity = Globals.Descriptors.createAndBindEntity(role, true);
                
                if ((entity != null))
                {
                    MeshAnimation montageComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                    // The worker starts hidden; parkWorkerAtBase may hide it again but never shows
                    // it.
                    montageComponent.Animator.setActive(false);
                    List<WorkerBaseFeature> workerBases = UnitWorkQueue.getWorkerBases(role);
                    
                    if ((workerBases != null) && (workerBases.Count > 0))
                    {
                        WorkerBaseFeature workerBaseFeature = workerBases[0];
                        // With no base registered, this placement is skipped and the worker keeps
                        // its creation position.
                        UnitsManager.placeEntityAtDot(entity, Str.create(workerBaseFeature.myDot), workerBaseFeature.myWorkerBaseEntity, false, 0.0f, 0.0f, 0.0f);
                        TransformController transformComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
                        // The transform offset is added on top of the dot placement before it is
                        // applied.
                        transformComponent.PositionX += transformComponent.Offset.x;
                        transformComponent.PositionY += transformComponent.Offset.y;
                        transformComponent.ApplyTransform();
                    }
                    
                    // Parking must come after placement: on a first park, the current pose is
                    // stored as the worker's home pose.
                    UnitWorkQueue.parkWorkerAtBase(entity);
                    NodeBlackboardHolder bTreeComponent = entity.GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
                    bTreeComponent.blackboard.setRootTask(AIEngine.getBTree(SystemStrings.str_idle));
                }
                else
                {
                    // A null entity ends the loop; later iterations are not attempted.
                    break;
                }
            }
        }

        /// <summary>
        /// Saves direction sector, position and animation sequence in the blackboard so
        /// parkWorkerAtBase can restore them on every later park.
        /// </summary>
        public static void storeInitialCameraAndPosition(WorkBlackboard blackboardComponent, int cameraIndex, Vector3 position, int sequenceIndex)
        {
            blackboardComponent.values.SetValue(SystemStrings.str_workerParkedCamera, (object) cameraIndex);
            blackboardComponent.values.SetValue(SystemStrings.str_workerParkedPosition, (object) position);
            blackboardComponent.values.SetValue(SystemStrings.str_workerParkedSequence, (object) sequenceIndex);
        }

        /// <summary>
        /// Returns a worker to its home pose and delivers any carried bag, then resets its work
        /// state. After that, the worker is either destroyed to settle an owed removal or counted
        /// as free at base.
        /// </summary>
        public static void parkWorkerAtBase(Entity worker)
        {
            WorkQueueFeature applyActionComponent = worker.GetComponentById<WorkQueueFeature>(WorkQueueFeature.TypeId);
            WorkBlackboard serializableComponent = worker.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            serializableComponent.values.SetValue(SystemStrings.str_worker_parked, (object) true);
            DirectionSector cameraAnimationComponent = worker.GetComponentById<DirectionSector>(DirectionSector.TypeId);
            TransformController transformComponent = worker.GetComponentById<TransformController>(TransformController.TypeId);
            MeshAnimation montageComponent = worker.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            
            // A saved pose is restored, but only X and Y; Z keeps its current value. The first
            // park records the pose instead.
            if (serializableComponent.values.ContainsKey(SystemStrings.str_workerParkedCamera))
            {
                cameraAnimationComponent.SetSector((int) serializableComponent.values.GetValue(SystemStrings.str_workerParkedCamera));
                Vector3 vector3 = (Vector3) serializableComponent.values.GetValue(SystemStrings.str_workerParkedPosition);
                transformComponent.PositionX = vector3.x;
                transformComponent.PositionY = vector3.y;
                montageComponent.Animator.setSequence((int) serializableComponent.values.GetValue(SystemStrings.str_workerParkedSequence), false);
            }
            else
            {
                UnitWorkQueue.storeInitialCameraAndPosition(serializableComponent, cameraAnimationComponent.GetSector(), transformComponent.GetPosition(), montageComponent.Animator.getCurrentSequenceIndex());
            }
            
            // A bag is delivered only when the worker's job result is "bag" and the worker is not
            // queued. The stored returned-to-base feature then runs its actions on the worker, and
            // its change-variables amounts are reported at the worker base's position.
            if ((applyActionComponent.AddEntityEvent != null) && (!applyActionComponent.IsQueued && applyActionComponent.AddEntityEvent.myQueueForWorkAction.myResult == "bag"))
            {
                FeatureBase featureBase = serializableComponent.values.GetValue(SystemStrings.str_returnedToBase) as FeatureBase;
                
                if ((featureBase != null))
                {
                    featureBase.doActions(worker, null);
                    ActionBase actionByType = featureBase.getActionByType(SystemStrings.str_changeVariables);
                    
                    if ((actionByType != null))
                    {
                        List<CalcVarBase> variables = (actionByType as ChangeVariablesAction).myVariables;
                        
                        if (variables.Count > 0)
                        {
                            Globals.Events.fireEvent<ResourcesAddedEvent>(new ResourcesAddedEvent(variables, applyActionComponent.Worker.myWorkerBaseEntity.GetComponentById<TransformController>(TransformController.TypeId).BaseObject.transform.position));
                        }
                    }
                    
                    // Clearing the key keeps the same delivery from repeating on a later park.
                    serializableComponent.values.Remove(SystemStrings.str_returnedToBase);
                }
            }
            
            // Initialize runs only after the delivery check, which reads AddEntityEvent and
            // IsQueued.
            applyActionComponent.Initialize();
            FeatureCallbackRegistry unitWorkComponent = worker.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            Str role = unitWorkComponent.descriptor.getRole();
            int workersToRemove = UnitWorkQueue.getWorkersToRemove(role);
            
            // An owed removal takes this worker: it is dropped from the out-of-base and free sets
            // and destroyed, and the debt falls by one. Example: debt 2 gives one destroyed worker
            // and debt 1.
            if (workersToRemove > 0)
            {
                UnitWorkQueue.getWorkersOutOfBaseSet(role).Remove(worker);
                UnitWorkQueue.busyWorker(role, worker);
                UnitWorkQueue.removeWorker(worker);
                UnitWorkQueue.setWorkersToRemove(role, workersToRemove - 1);
            }
            else
            {
                UnitWorkQueue.incWorker(unitWorkComponent.descriptor.getRole(), worker);
                WorkerBaseFeature workerBaseFeature = unitWorkComponent.descriptor.getFeature(SystemStrings.str_workerBase) as WorkerBaseFeature;
                
                // Hidden unless the worker has a worker-base feature that is self-based and not
                // marked invisible at base.
                if ((workerBaseFeature == null) || ((!workerBaseFeature.mySelfBased) || workerBaseFeature.myInvisibleAtBase))
                {
                    montageComponent.Animator.setActive(false);
                }
                
                Globals.Events.fireEvent<WorkerParkedEvent>(new WorkerParkedEvent(role));
            }
        }

        /// <summary>
        /// Marks a worker idle in the free set that matches its roster. A worker in the out-of-base
        /// roster goes to free-out-of-base; any other worker goes to free-at-base, even if it is
        /// not in the at-base roster.
        /// </summary>
        public static void freeWorker(Str role, Entity worker)
        {
            HashSet<Entity> baseSet = UnitWorkQueue.getWorkersOutOfBaseSet(role);
            
            if ((baseSet.Contains(worker)))
            {
                UnitWorkQueue.getFreeWorkersOutOfBaseSet(role).Add(worker);
            }
            else
            {
                UnitWorkQueue.getFreeWorkersAtBaseSet(role).Add(worker);
            }
        }

        /// <summary>
        /// Clears only the free flags; membership in the at-base and out-of-base rosters stays.
        /// </summary>
        public static void busyWorker(Str role, Entity worker)
        {
            UnitWorkQueue.getFreeWorkersAtBaseSet(role).Remove(worker);
            UnitWorkQueue.getFreeWorkersOutOfBaseSet(role).Remove(worker);
        }

        /// <summary>
        /// Sum of both free sets, which acceptWork compares against the workers a request still
        /// needs.
        /// </summary>
        public static int freeWorkersCount(Str role)
        {
            return UnitWorkQueue.getFreeWorkersAtBaseSet(role).Count + UnitWorkQueue.getFreeWorkersOutOfBaseSet(role).Count;
        }

        public static int getTotalWorkersCount(Str role)
        {
            return UnitWorkQueue.getWorkersAtBaseCount(role) + UnitWorkQueue.getWorkersOutOfBaseCount(role);
        }

        /// <summary>
        /// Puts the worker in the at-base and free-at-base sets and takes it out of both
        /// out-of-base sets. The HashSet add and remove calls make a repeat call harmless.
        /// Listeners then get the new at-base count.
        /// </summary>
        public static void incWorker(Str workerRole, Entity worker)
        {
            HashSet<Entity> baseSet1 = UnitWorkQueue.getWorkersAtBaseSet(workerRole);
            baseSet1.Add(worker);
            HashSet<Entity> baseSet2 = UnitWorkQueue.getWorkersOutOfBaseSet(workerRole);
            baseSet2.Remove(worker);
            
            HashSet<Entity> baseSet3 = UnitWorkQueue.getFreeWorkersAtBaseSet(workerRole);
            baseSet3.Add(worker);
            
            HashSet<Entity> baseSet4 = UnitWorkQueue.getFreeWorkersOutOfBaseSet(workerRole);
            baseSet4.Remove(worker);
            
            Globals.Events.fireEvent<WorkersAmountAtBaseChangedEvent>(new WorkersAmountAtBaseChangedEvent(workerRole, UnitWorkQueue.getWorkersAtBaseCount(workerRole)));
        }

        /// <summary>
        /// Moves the worker from the at-base roster to the out-of-base roster only while its parked
        /// flag is set, then clears the flag, so a second call changes no roster. The count event
        /// fires either way. Free sets are not touched; acceptWork calls busyWorker right after.
        /// </summary>
        public static void decWorker(Str workerRole, Entity worker)
        {
            WorkBlackboard serializableComponent = worker.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            
            if ((serializableComponent.values.ContainsKey(SystemStrings.str_worker_parked)))
            {
                HashSet<Entity> baseSet1 = UnitWorkQueue.getWorkersAtBaseSet(workerRole);
                baseSet1.Remove(worker);
                HashSet<Entity> baseSet2 = UnitWorkQueue.getWorkersOutOfBaseSet(workerRole);
                baseSet2.Add(worker);
                serializableComponent.values.Remove(SystemStrings.str_worker_parked);
            }
            
            Globals.Events.fireEvent<WorkersAmountAtBaseChangedEvent>(new WorkersAmountAtBaseChangedEvent(workerRole, UnitWorkQueue.getWorkersAtBaseCount(workerRole)));
        }

        public static int getWorkersAtBaseCount(Str role)
        {
            HashSet<Entity> baseSet = UnitWorkQueue.getWorkersAtBaseSet(role);
            return baseSet.Count;
        }

        public static int getWorkersOutOfBaseCount(Str role)
        {
            HashSet<Entity> baseSet = UnitWorkQueue.getWorkersOutOfBaseSet(role);
            return baseSet.Count;
        }

        public static int getWorkersToRemove(Str role)
        {
            return myWorkersRemove.GetValue(role);
        }

        public static void setWorkersToRemove(Str role, int counter)
        {
            myWorkersRemove.SetValue(role, counter);
        }

        /// <summary>
        /// Each iteration destroys one parked worker if any exists, otherwise adds one owed removal
        /// for parkWorkerAtBase to settle later. Example: count 3 with one parked worker destroys
        /// one now and adds 2 to the debt.
        /// </summary>
        public static void unRegisterWorkersAmount(Str role, int count)
        {
            for (int index = 0; index < count; ++index)
            {
                HashSet<Entity> baseSet1 = UnitWorkQueue.getWorkersAtBaseSet(role);
                
                if ((baseSet1.Count > 0))
                {
                    Entity current = null;
                    // Takes whichever element the enumerator yields first, since a HashSet has no
                    // order.
                    using (IEnumerator<Entity> enumerator = baseSet1.GetEnumerator())
                    {
                        if (enumerator.MoveNext())
                        {
                            current = enumerator.Current;
                        }
                    }
                    
                    if ((current != null))
                    {
                        HashSet<Entity> baseSet2 = UnitWorkQueue.getWorkersAtBaseSet(role);
                        baseSet2.Remove(current);
                        UnitWorkQueue.getFreeWorkersAtBaseSet(role).Remove(current);
                        UnitWorkQueue.removeWorker(current);
                        // continue skips the debt increment below, because this removal happened
                        // at once.
                        continue;
                    }
                }
                
                myWorkersRemove.SetValue(role, myWorkersRemove.GetValue(role) + 1);
            }
        }

        /// <summary>
        /// Destroys the entity only; callers take it out of the roster sets first.
        /// </summary>
        public static void removeWorker(Entity entity)
        {
            EntityUtils.destroyEntity(entity);
        }

        /// <summary>
        /// getQueue creates an empty tree for an unknown role, so this reads 0 rather than failing.
        /// </summary>
        public static bool isThereWork(Str role)
        {
            return UnitWorkQueue.getQueue(role).Count > 0;
        }

        /// <summary>
        /// Offers the worker the minimum request in its role's queue. The call fails with no change
        /// if the queue is empty, no base is registered, too few free workers exist to staff the
        /// request, or no path reaches the target. On success, the worker joins the request and the
        /// base processes it, and the worker leaves base and becomes busy.
        /// </summary>
        public static bool acceptWork(Str role, Entity worker)
        {
            RedBlackTree list = UnitWorkQueue.getQueue(role);
            
            if ((list == null) || (0 == list.Count))
            {
                return false;
            }
            
            List<WorkerBaseFeature> workerBaseList = UnitWorkQueue.myWorkerAcceptors.GetValue(role);
            
            if ((workerBaseList != null) && (workerBaseList.Count > 0))
            {
                HeapNode sortedListEnumerator = list.MinEntry();
                AddEntityToQueueEvent addEntityToQueueEvent = (AddEntityToQueueEvent) sortedListEnumerator.Value;
                QueueForWorkFeature queueForWorkFeature = addEntityToQueueEvent.myQueueForWorkFeature;
                // Workers the request still needs. Example: the feature wants 3 and 1 is assigned,
                // so 2 are needed; with only 1 free worker, the request waits rather than being
                // partly staffed.
                int num = queueForWorkFeature.getWorkersAmount() - addEntityToQueueEvent.getWorkersCount();
                if (num > UnitWorkQueue.freeWorkersCount(role))
                {
                    return false;
                }
                
                WorkerBaseFeature workerBaseFeature = workerBaseList[0];
                App.Caching.Entity entity = addEntityToQueueEvent.myEntity;
                List<Node<SpotNode>> nodes = WorkerBaseFeature.findPath(worker, entity, true, false);
                
                if (nodes == null)
                {
                    return false;
                }
                
                // The worker joins before the staffing check, so the request stays queued until
                // its last worker joins.
                addEntityToQueueEvent.addWorker(worker);
                
                if (addEntityToQueueEvent.getWorkersCount() == queueForWorkFeature.getWorkersAmount())
                {
                    // A fully staffed request leaves the queue, but its mapJobs entry and check
                    // mark remain.
                    list.RemoveNode(sortedListEnumerator);
                }
                
                workerBaseFeature.processWorkRequest(addEntityToQueueEvent, nodes, worker);
                // The roster move comes first, then the free flags are cleared.
                UnitWorkQueue.decWorker(role, worker);
                UnitWorkQueue.busyWorker(role, worker);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Puts a request back into its role's queue, where the comparer places it among the
        /// others.
        /// </summary>
        public static void rejectWork(Str role, AddEntityToQueueEvent work)
        {
            RedBlackTree list = UnitWorkQueue.getQueue(role);
            list.Add(work);
        }

        public static List<WorkerBaseFeature> getWorkerBases(Str role)
        {
            return UnitWorkQueue.myWorkerAcceptors.GetValue(role);
        }

        /// <summary>
        /// Appends with no duplicate check; order matters, because only the first base is used when
        /// workers are placed or dispatched.
        /// </summary>
        public static void registerWorkerRole(Str role, WorkerBaseFeature workerBaseFeature)
        {
            List<WorkerBaseFeature> workerBaseFeatureList = UnitWorkQueue.myWorkerAcceptors.GetValue(role);
            
            if ((workerBaseFeatureList == null))
            {
                workerBaseFeatureList = new List<WorkerBaseFeature>();
                UnitWorkQueue.myWorkerAcceptors.SetValue(role, workerBaseFeatureList);
            }
            
            workerBaseFeatureList.Add(workerBaseFeature);
        }

        public static void unRegisterWorkerRole(Str role, WorkerBaseFeature workerBaseFeature)
        {
            List<WorkerBaseFeature> workerBaseFeatureList = UnitWorkQueue.myWorkerAcceptors.GetValue(role);
            
            if ((workerBaseFeatureList != null))
            {
                workerBaseFeatureList.Remove(workerBaseFeature);
            }
        }

        /// <summary>
        /// Applies the mark's conditional modifier, if it has one, before the mark entity is
        /// destroyed.
        /// </summary>
        private static void _destroyCheckMark(Entity checkMark)
        {
            ConditionalModifier add = checkMark.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
            
            if ((add != null))
            {
                add.apply(checkMark);
            }
            
            Globals.Text.DestroyEntity((App.Caching.Entity) checkMark);
        }

        /// <summary>
        /// Always drops the job mapping, even when there is no mark. Returns true and fires
        /// CheckMarkEvent only when a mark was actually destroyed.
        /// </summary>
        public static bool removeCheckMark(Entity entity, bool workCancel = false)
        {
            mapJobs.Remove(entity);
            Entity key = UnitWorkQueue.mapCheckMarks.GetValue(entity);
            
            if ((key != null))
            {
                mapCheckMarks.Remove(entity);
                _destroyCheckMark(key);
                Globals.Events.fireEvent<CheckMarkEvent>(new CheckMarkEvent(entity, false, workCancel));
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Any failed request runs the feature's cannot-queue actions, because every path that sets
        /// markChanged also succeeds. A request that was already queued succeeds without a mark and
        /// runs nothing.
        /// </summary>
        private static void tryAddToQueue(AddEntityToQueueEvent evt)
        {
            bool markChanged;
            bool success = UnitWorkQueue._tryAddToQueue(evt, out markChanged);
            
            if ((!markChanged) && (!success))
            {
                QueueForWorkFeature queueForWorkFeature = EntityUtils.getQueueForWorkFeature(evt.myEntity) as QueueForWorkFeature;
                if ((queueForWorkFeature != null))
                {
                    queueForWorkFeature.doActionsWhenCannotQueueForFork(evt.myEntity);
                }
            }
        }

        private static void tryCancelWorkOnItem(CancelWorkOnItemEvent evt)
        {
            Str myActor = evt.myQueueForWorkAction.myActor;
            Entity entity = (Entity) evt.myEntity;
            UnitWorkQueue.cancelWorkOnItem(entity, myActor);
        }

        /// <summary>
        /// Undoes a queued job unless a worker has already reached the work place. It removes the
        /// mark, strips the entity's interaction dots, cancels the request, drops it from the
        /// role's queue, refunds and reports the cost, and clears acceptedForWork. Returns true
        /// only when a job was undone; with no job, any mark is still removed but false is
        /// returned.
        /// </summary>
        public static bool cancelWorkOnItem(Entity entity, Str role)
        {
            AddEntityToQueueEvent eventInfoTmp = mapJobs.GetValue(entity);
            // A non-zero myWorkersAtWorkPlace means work is under way, so nothing changes and the
            // method returns false.
            if ((eventInfoTmp != null) && (0 != eventInfoTmp.myWorkersAtWorkPlace))
            {
                return false;
            }
            
            UnitWorkQueue.removeCheckMark(entity, eventInfoTmp != null);
            
            if ((eventInfoTmp != null))
            {
                myDotsResult.Clear();
                DotRegistry.LoadDotsInto((App.Caching.Entity) entity, SystemStrings.str_interaction, myDotsResult);
                DotRegistry interactionComponent = entity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
                
                for (int index = 0; index < myDotsResult.Count(); ++index)
                {
                    interactionComponent.RemoveId(myDotsResult.Get(index).myId);
                }
                
                eventInfoTmp.cancelWork();
                RedBlackTree queue = UnitWorkQueue.getQueue(role);
                queue.Remove(eventInfoTmp);
                // removeCheckMark has already dropped this mapping, so this second removal changes
                // nothing.
                mapJobs.Remove(entity);
                FeatureBase queueForWorkFeature = eventInfoTmp.myQueueForWorkFeature;
                if (queueForWorkFeature != null)
                {
                    queueForWorkFeature.refundCost();
                    // Both events fire only when the refunded cost list is not empty.
                    if (queueForWorkFeature.getCost().Count > 0)
                    {
                        Globals.Events.fireEvent<ResourcesAddedEvent>(new ResourcesAddedEvent(queueForWorkFeature.getCost(), entity.GetComponentById<TransformController>(TransformController.TypeId).BaseObject.transform.position));
                        Globals.Events.fireEvent<RefundCostEvent>(new RefundCostEvent(queueForWorkFeature.getCost()));
                    }
                }
                
                WorkBlackboard serializableComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                serializableComponent.values.SetValue(SystemStrings.str_acceptedForWork, (object) null);
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Creates the role's tree on first use, ordered by QueueEntryComparer.
        /// </summary>
        private static RedBlackTree getQueue(Str role)
        {
            RedBlackTree list = UnitWorkQueue.myWorkQueue.GetValue(role);
            
            if ((list == null))
            {
                list = new RedBlackTree((IComparer) new UnitWorkQueue.QueueEntryComparer());
                UnitWorkQueue.myWorkQueue.SetValue(role, list);
            }
            
            return list;
        }

        /// <summary>
        /// Checks a request in this order: the target is neither destroyed nor under construction,
        /// the queued feature still belongs to the entity (unless it has a features menu), the
        /// entity is not already queued, the path is passable, the feature can pay, and a base was
        /// found. Only after all checks pass is the request queued and marked, and only then is
        /// markChanged true.
        /// </summary>
        private static bool _tryAddToQueue(AddEntityToQueueEvent evt, out bool markChanged)
        {
            markChanged = false;
            
            if (EntityUtils.isMarkedAsDestroyed(evt.myEntity))
            {
                return false;
            }
            
            if (EntityUtils.isUnderConstruction(evt.myEntity))
            {
                return false;
            }
            
            FeatureCallbackRegistry unitWorkComponent = evt.myEntity.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
            
            // Rejects a stale request whose feature object is no longer the one the descriptor
            // holds under that name, unless the entity has a features menu; the comparison is by
            // reference.
            if (unitWorkComponent != null && (object) unitWorkComponent.descriptor.getFeature(evt.myQueueForWorkFeature.getName()) != (object) evt.myQueueForWorkFeature && unitWorkComponent.descriptor.getFeature(SystemStrings.str_featuresMenu) == null)
            {
                return false;
            }
            
            Str myActor = evt.myQueueForWorkAction.myActor;
            AddEntityToQueueEvent eventInfoByEntity = UnitWorkQueue.mapJobs.GetValue(evt.myEntity);
            
            // A repeat request counts as success, so no second mark is made and no second cost is
            // spent.
            if ((eventInfoByEntity != null))
            {
                return true;
            }
            
            WorkerBaseFeature closestWorkerBase = null;
            List<Node<SpotNode>> nodes = WorkerBaseFeature.findPathTo(evt.myEntity, out closestWorkerBase, myActor);
            
            // The impassable check and the cannot-pay check both fire CantDoActionsEvent. A
            // missing base is tested last and fails silently, so a request with no base and an
            // unaffordable cost still fires the event.
            if ((nodes != null) && WorkerBaseFeature.showImpassablePath(nodes, closestWorkerBase))
            {
                Globals.Events.fireEvent<CantDoActionsEvent>(new CantDoActionsEvent());
                return false;
            }
            
            FeatureBase queueForWorkFeature = evt.myQueueForWorkFeature;
            if ((queueForWorkFeature != null) && !queueForWorkFeature.canDoActions())
            {
                Globals.Events.fireEvent<CantDoActionsEvent>(new CantDoActionsEvent());
                return false;
            }
            
            if (closestWorkerBase == null)
            {
                return false;
            }
            
            // Queued before addCheckMark, which spends the cost and records the job.
            RedBlackTree objList = UnitWorkQueue.getQueue(myActor);
            objList.Add(evt);
            UnitWorkQueue.addCheckMark(queueForWorkFeature, evt);
            markChanged = true;
            return true;
        }

        /// <summary>
        /// Pays the cost and builds the check-mark animation on the grid layer beside the target's
        /// selector dot. It then records the mark and job, flags the target acceptedForWork,
        /// announces the change and fades the mark in over 0.25 seconds.
        /// </summary>
        private static void addCheckMark(FeatureBase queueForWork, AddEntityToQueueEvent evt)
        {
            TransformController transformComponent1 = evt.myEntity.GetComponentById<TransformController>(TransformController.TypeId);
            // The cost is spent here; cancelWorkOnItem gives it back through refundCost.
            queueForWork.canDoActionsAndSpend();
            List<CalcVarBase> cost = queueForWork.getCost();
            
            if (cost.Count > 0)
            {
                Globals.Events.fireEvent<ResourcesRemovedEvent>(new ResourcesRemovedEvent(cost, transformComponent1.BaseObject.transform.position));
            }
            
            MeshAnimatorSerializer animatorSerializer = new MeshAnimatorSerializer(UnitWorkQueue.str_arrowapply, SystemStrings.str_idle0);
            Entity entity1 = animatorSerializer.createEntity(null);
            MeshAnimation montageComponent1 = entity1.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator meshAnimator = montageComponent1.Animator;
            LevelObject levelObject = LevelObject.getLevelObject();
            DisplayObject gridLayer = levelObject.getGridLayer();
            DisplayObject displayObject = gridLayer;
            MeshAnimator child = meshAnimator;
            Vector3 position = new Vector3();
            // Added at the origin; the real position is set once the bounds are known.
            displayObject.addChild(child, position, false);
            Dot dot = DotRegistry.FindSelectorDot((App.Caching.Entity) evt.myEntity);
            Vector3 vector3_1 = DotRegistry.ComputeDotPosition((App.Caching.Entity) evt.myEntity, dot, transformComponent1, false);
            Bounds bounds = meshAnimator.recalculateBounds();
            TransformController transformComponent2 = entity1.GetComponentById<TransformController>(TransformController.TypeId);
            // X shifts right by a sixth of the mark's width and Y drops by the target's offset,
            // both rounded to 2 digits. Z is the grid layer's local Z minus 90 minus the dot's Z.
            // Example: dot x 10 and width 6 give x 11.
            position = new Vector3(NIMathUtils.roundXdigits(vector3_1.x + (bounds.max.x - bounds.min.x) / 6f, 2), NIMathUtils.roundXdigits(vector3_1.y - transformComponent1.Offset.y, 2), gridLayer.transform.localPosition.z - 90f - vector3_1.z);
            transformComponent2.SetPosition(position);
            transformComponent2.SetScale(GameSettings.CheckMarkScale(), GameSettings.CheckMarkScale());
            transformComponent2.ApplyTransform();
            mapCheckMarks.SetValue(evt.myEntity, entity1);
            mapJobs.SetValue(evt.myEntity, evt);
            WorkBlackboard serializableComponent = evt.myEntity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            serializableComponent.values.SetValue(SystemStrings.str_acceptedForWork, (object) SystemStrings.str_acceptedForWork);
            Str role = evt.myQueueForWorkAction.myActor;
            Globals.Events.fireEvent<MessageEvent>(new MessageEvent(role));
            // Fired even though the at-base count does not change here, so listeners refresh for
            // the newly queued job.
            Globals.Events.fireEvent<WorkersAmountAtBaseChangedEvent>(new WorkersAmountAtBaseChangedEvent(role, UnitWorkQueue.getWorkersAtBaseCount(role)));
            IDisposableHandle tween = TweenFactory.CreateRendererAlphaTween(meshAnimator.RendererHolder, true, 0.0f, 1f, 0.25f, (FloatCombiner) EasingFunctions.Linear);
            TweenManager.AddTween(tween);
            // If the mark is destroyed first, the fade tween is stopped and freed with it.
            meshAnimator.addDestroyHandler(new HookHandler(() =>
            {
                tween.Stop(false);
                tween.destroy(false);
            }), null);
            Globals.Events.fireEvent<CheckMarkEvent>(new CheckMarkEvent(evt.myEntity, true, false));
        }

        public static int getMarkersCount()
        {
            return UnitWorkQueue.mapCheckMarks.Count;
        }

        public static bool isEntityMarked(Entity entity)
        {
            return UnitWorkQueue.mapCheckMarks.GetValue(entity) != null;
        }

        /// <summary>
        /// Resets rosters, removal debts, marks, jobs and queues; the worker-base registrations in
        /// myWorkerAcceptors are kept.
        /// </summary>
        public static void clearQueue()
        {
            UnitWorkQueue.myWorkersRemove.Clear();
            UnitWorkQueue.myWorkersAtBase.Clear();
            UnitWorkQueue.myWorkersOutOfBase.Clear();
            UnitWorkQueue.myFreeWorkersAtBase.Clear();
            UnitWorkQueue.myFreeWorkersOutOfBase.Clear();
            mapCheckMarks.Clear();
            UnitWorkQueue.mapJobs.Clear();
            UnitWorkQueue.myWorkQueue.Clear();
        }

        private static void onLevelUnLoaded(ni.game.based.LevelUnLoadedEvent evt)
        {
            clearQueue();
        }

        /// <summary>
        /// Defers ordering to AddEntityToQueueEvent.CompareTo; the tree's minimum under this order
        /// is what acceptWork serves first.
        /// </summary>
        private class QueueEntryComparer : IComparer
        {
            public QueueEntryComparer()
            {
            }

            public int Compare(object x, object y)
            {
                AddEntityToQueueEvent first = (AddEntityToQueueEvent) x;
                AddEntityToQueueEvent second = (AddEntityToQueueEvent) y;
                return first.CompareTo(second);
            }
        }

        public delegate void WorkerAcceptor();
    }
}
