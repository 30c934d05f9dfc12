/*
 * Moves an entity back and forth between two spots, optionally pausing at each end with idle
 * sequences. loadFromJson reads the speed, run and idle sequence names, optional per-idle
 * durations, the wait time and two dot names. bind resolves the dots to the nearest level spots
 * and walks the entity to spot A. From then on, two ticker listeners take turns: each waits for
 * the PathFollower to stop, paths to the opposite spot and hands control to the other listener.
 * The active listener, the wait job and the idle-sequence delay job are kept in the entity's
 * WorkBlackboard, so a rebind or unbind can remove them. setIdleSequence chains idle sequences,
 * advancing either after a delay or when each animation ends.
 */
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.algo.graph;
using ni.game.based;
using ni.game.spots;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.features
{
    public class PatrolFeature : FeatureBase
    {
        /// <summary>
        /// True only when "speed" was read; only then does bind override the ValueProvider getter.
        /// </summary>
        bool isSpeedChanged;
        float mySpeed;
        Str mySequenceRun;
        string[] myIdleSequences;
        /// <summary>
        /// Parallel to myIdleSequences. A value of -1 means no explicit duration, so the next idle
        /// sequence waits for the animation to end.
        /// </summary>
        int[] myIdleSequencesTime;
        int myWaitTime;
        Str myDotNameA;
        Str myDotNameB;
        static readonly Str str_SpotA = Str.create("SpotA");
        static readonly Str str_SpotB = Str.create("SpotB");
        /// <summary>
        /// Blackboard keys for the currently registered listener, the end-of-leg wait job and the
        /// idle chain delay job.
        /// </summary>
        static readonly Str str_listenerPatrol = Str.create("listenerPatrol");
        static readonly Str str_idleJobPatrol = Str.create("idleJobPatrol");
        static readonly Str str_idleSequenceDelayJobPatrol = Str.create("idleSequenceDelayJobPatrol");

        public PatrolFeature() : base()
        {
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            // The bool result decides whether bind installs a speed getter. mySpeed defaults to 0.
            isSpeedChanged = json._getFloat("speed", out mySpeed, .0f);

            mySequenceRun = json.getStr("sequenceRun");

            // Format is "name=time;name". For example, "idleA=2000;idleB" yields the names
            // ["idleA","idleB"] and the times [2000,-1].
            myIdleSequences = json.getString("sequenceIdle", string.Empty).Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            myIdleSequencesTime = new int[myIdleSequences.Length];
            for (int i = 0; i < myIdleSequences.Length; ++i)
            {
                string[] idleSequence = myIdleSequences[i].Split(new char[] { '=' });
                myIdleSequences[i] = idleSequence[0];
                myIdleSequencesTime[i] = -1;
                // An entry with no '=' or with more than one '=' keeps -1.
                if (idleSequence.Length == 2)
                {
                    NIMathUtils.TryParse(idleSequence[1], out myIdleSequencesTime[i]);
                }
            }

            // Delay passed to CreateJob at each end of a leg. Zero or less means the entity turns
            // around without idling.
            myWaitTime = json.getInt("waitTime", 0);

            myDotNameA = json.getStr("dotA");
            myDotNameB = json.getStr("dotB");
        }

        public override void bind(Entity entity)
        {
            base.bind(entity);

            // Each early return in bind leaves no patrol state on the blackboard, although
            // base.bind has already run.
            if (Str.isNullOrEmpty(myDotNameA) || Str.isNullOrEmpty(myDotNameB))
            {
                return;
            }

            Dot dotA = DotRegistry.FindFirstDot(entity, myDotNameA);
            Dot dotB = DotRegistry.FindFirstDot(entity, myDotNameB);

            if (dotA == null || dotB == null)
            {
                return;
            }

            Vector3 posA = DotRegistry.ComputeDotPosition(entity, dotA, null, false);
            Vector3 posB = DotRegistry.ComputeDotPosition(entity, dotB, null, false);

            EELevelObject lo = LevelObject.getLevelObject() as EELevelObject;
            Spot spotA = lo.findNearestSpot(posA);
            Spot spotB = lo.findNearestSpot(posB);

            // Both dots must map to different spots, otherwise there is nothing to patrol between.
            if (spotA == null || spotB == null || spotA == spotB)
            {
                return;
            }

            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
            MeshAnimation meshAnimatorComponent = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);

            if (isSpeedChanged)
            {
                ValueProvider speedComponent = entity.GetComponentById<ValueProvider>(ValueProvider.TypeId);
                // The blackboard is re-fetched on every call. Speed drops to 0 while the
                // disableMoving or acceptedForWork key is present; otherwise the configured speed
                // is returned.
                speedComponent.Getter = () =>
                {
                    WorkBlackboard bc = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);
                    if (bc != null)
                    {
                        if (bc.values.GetValue(SystemStrings.str_disableMoving) != null || bc.values.GetValue(SystemStrings.str_acceptedForWork) != null)
                            return 0;
                    }
                    return mySpeed;
                };
            }

            blackboardComponent.values.SetValue(str_SpotA, spotA);
            blackboardComponent.values.SetValue(str_SpotB, spotB);

            PathFollower pathFollowerComponent = entity.GetComponentById<PathFollower>(PathFollower.TypeId);

            // Removing the previously registered listener makes a second bind replace the running
            // loop rather than start a parallel one.
            FloatCallback taskToRemoveC = blackboardComponent.values.GetValue(str_listenerPatrol) as FloatCallback;

            if (taskToRemoveC != null)
            {
                Globals.SecondaryTicker.RemoveListener(taskToRemoveC);
            }

            // Shared by both listeners; it holds the most recently created wait job.
            Job idleJob = null;

            // Both listeners are declared before either is assigned so each lambda can reference
            // the other. The closures capture the variables, not their values at this point.
            FloatCallback listenerA = null;
            FloatCallback listenerB = null;

            // Polled on every secondary tick while the entity heads to A. When the follower stops,
            // the listener removes itself, computes the A→B path and then either idles for
            // myWaitTime before leaving or leaves at once, in both cases registering listenerB.
            listenerA = new FloatCallback((float elapsed) =>
            {
                if (!pathFollowerComponent.IsFollowing)
                {
                    Globals.SecondaryTicker.RemoveListener(listenerA);

                    // The path is computed on arrival, before the wait, so it reflects spot
                    // blocking at that moment.
                    System.Collections.Generic.List<Node<SpotNode>> path = getPathToSpot(lo, spotA, spotB);

                    if (myWaitTime > 0)
                    {
                        setIdleSequence(meshAnimatorComponent, blackboardComponent);
                        idleJob = Globals.SecondaryTicker.CreateJob(myWaitTime, new VoidAction(() =>
                        {
                            sendOnPath(pathFollowerComponent, path);
                            setRunSequence(meshAnimatorComponent);
                            // The listener is stored before being added so unbind can always find
                            // the one that is live.
                            blackboardComponent.values.SetValue(str_listenerPatrol, listenerB);
                            Globals.SecondaryTicker.AddListener(listenerB);
                        }), "idleJobPatrol");
                        blackboardComponent.values.SetValue(str_idleJobPatrol, idleJob);
                    }
                    else
                    {
                        sendOnPath(pathFollowerComponent, path);
                        setRunSequence(meshAnimatorComponent);
                        blackboardComponent.values.SetValue(str_listenerPatrol, listenerB);
                        Globals.SecondaryTicker.AddListener(listenerB);
                    }
                }
            });

            // Mirror of listenerA: waits for arrival at B, then paths B→A and hands control back
            // to listenerA.
            listenerB = new FloatCallback((float elapsed) =>
            {
                if (!pathFollowerComponent.IsFollowing)
                {
                    Globals.SecondaryTicker.RemoveListener(listenerB);

                    System.Collections.Generic.List<Node<SpotNode>> path = getPathToSpot(lo, spotB, spotA);

                    if (myWaitTime > 0)
                    {
                        setIdleSequence(meshAnimatorComponent, blackboardComponent);
                        idleJob = Globals.SecondaryTicker.CreateJob(myWaitTime, new VoidAction(() =>
                        {
                            sendOnPath(pathFollowerComponent, path);
                            setRunSequence(meshAnimatorComponent);
                            blackboardComponent.values.SetValue(str_listenerPatrol, listenerA);
                            Globals.SecondaryTicker.AddListener(listenerA);
                        }), "idleJobPatrol");
                        blackboardComponent.values.SetValue(str_idleJobPatrol, idleJob);
                    }
                    else
                    {
                        sendOnPath(pathFollowerComponent, path);
                        setRunSequence(meshAnimatorComponent);
                        blackboardComponent.values.SetValue(str_listenerPatrol, listenerA);
                        Globals.SecondaryTicker.AddListener(listenerA);
                    }
                }
            });
            TransformController pointComponent = entity.GetComponentById<TransformController>(TransformController.TypeId);
            // The first leg starts from the spot nearest the entity's current position and goes to
            // A. For example, the sequence is start→A, A→B, B→A, and so on.
            Spot startSpot = lo.findNearestSpot(pointComponent.GetPosition());

            System.Collections.Generic.List<Node<SpotNode>> pathToStart = getPathToSpot(lo, startSpot, spotA);
            sendOnPath(pathFollowerComponent, pathToStart);
            setRunSequence(meshAnimatorComponent);
            blackboardComponent.values.SetValue(str_listenerPatrol, listenerA);
            // listenerA fires once the first leg ends, which starts the alternation.
            Globals.SecondaryTicker.AddListener(listenerA);
        }

        /// <summary>
        /// Falls back to str_run0 when "sequenceRun" was not configured.
        /// </summary>
        private void setRunSequence(MeshAnimation meshAnimatorComponent)
        {
            if (Str.isNullOrEmpty(mySequenceRun))
            {
                meshAnimatorComponent.Animator.setSequence(SystemStrings.str_run0, false);
            }
            else
            {
                meshAnimatorComponent.Animator.setSequence(mySequenceRun, false);
            }
        }
        /// <summary>
        /// Plays idle sequence idleSequenceIndex. With a positive time it schedules the next index
        /// after that delay; otherwise it advances when the animation ends. For example,
        /// "idleA=2000;idleB" plays idleA, switches to idleB after 2000, and at the end of idleB
        /// asks for index 2, which does nothing, so idleB stays. An entry with an empty name also
        /// stops the chain. With no idle sequences configured, str_idle is played.
        /// </summary>
        private void setIdleSequence(MeshAnimation meshAnimatorComponent, WorkBlackboard blackboardComponent, int idleSequenceIndex = 0)
        {
            if (myIdleSequences.Length > 0)
            {
                if (idleSequenceIndex < myIdleSequences.Length)
                {
                    Str idleAnimation = Str.create(myIdleSequences[idleSequenceIndex]);
                    if (!Str.isNullOrEmpty(idleAnimation))
                    {
                        meshAnimatorComponent.Animator.setSequence(idleAnimation, false);
                        int delay = myIdleSequencesTime[idleSequenceIndex];
                        if (delay > 0)
                        {
                            // Replaces the delay job stored on the blackboard, so only one chain
                            // step is pending at a time.
                            Globals.SecondaryTicker.CancelJob(blackboardComponent.values.GetValue(str_idleSequenceDelayJobPatrol) as Job);

                            Job idleSequenceDelayJob = Globals.SecondaryTicker.CreateJob(delay, new VoidAction(() =>
                            {
                                setIdleSequence(meshAnimatorComponent, blackboardComponent, idleSequenceIndex + 1);
                            }), "SequenceDelayJob");
                            blackboardComponent.values.SetValue(str_idleSequenceDelayJobPatrol, idleSequenceDelayJob);
                        }
                        else
                        {
                            meshAnimatorComponent.Animator.setEndAnimationHook(() =>
                            {
                                setIdleSequence(meshAnimatorComponent, blackboardComponent, idleSequenceIndex + 1);
                            });
                        }
                    }

                }
            }
            else
            {
                meshAnimatorComponent.Animator.setSequence(SystemStrings.str_idle, false);
            }
        }
        /// <summary>
        /// Resets the follower, marks it as following and appends each node position as a waypoint.
        /// CurrentNode ends up as the last node on the path that has a non-null entity.
        /// </summary>
        private static void sendOnPath(PathFollower pathFollowerComponent, System.Collections.Generic.List<Node<SpotNode>> path)
        {
            pathFollowerComponent.Reset();
            pathFollowerComponent.IsFollowing = true;

            foreach (Node<SpotNode> spot in path)
            {
                pathFollowerComponent.Waypoints.Add(spot.getValue().myPosition);

                if (spot.getValue().myEntity != null)
                {
                    pathFollowerComponent.CurrentNode = spot.getValue();
                }
            }
        }
        private static System.Collections.Generic.List<Node<SpotNode>> getPathToSpot(EELevelObject lo, Spot startSpot, Spot finishSpot)
        {
            Graph<SpotNode> graph = lo.getSpotGraph();
            // The graph is shared by the level, so per-node state left by earlier searches is
            // cleared before searching.
            graph.clearNodeStates();

            System.Collections.Generic.List<Node<SpotNode>> path = WaveSearch<SpotNode>.findPath(graph.getNode(startSpot.mySpotData), graph.getNode(finishSpot.mySpotData), (SpotNode spot) =>
            {
                // A blocked spot costs 10000 instead of 1, so it is avoided when an unblocked
                // route exists but can still be crossed when none does.
                return (spot.isBlocked() ? 10000 : 1);
            });

            return path;
        }

        public override void unbind(Entity entity)
        {
            base.unbind(entity);

            WorkBlackboard blackboardComponent = entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId);

            // Stops the live listener, then cancels the wait job and the idle-sequence delay job,
            // clearing each blackboard key.
            FloatCallback taskToRemoveC = blackboardComponent.values.GetValue(str_listenerPatrol) as FloatCallback;
            if (taskToRemoveC != null)
            {
                Globals.SecondaryTicker.RemoveListener(taskToRemoveC);
            }
            blackboardComponent.values.Remove(str_listenerPatrol);

            Globals.SecondaryTicker.CancelJob(blackboardComponent.values.GetValue(str_idleJobPatrol) as Job);
            blackboardComponent.values.Remove(str_idleJobPatrol);

            Globals.SecondaryTicker.CancelJob(blackboardComponent.values.GetValue(str_idleSequenceDelayJobPatrol) as Job);
            blackboardComponent.values.Remove(str_idleSequenceDelayJobPatrol);
        }
    }
}
