/*
 * Small behaviour-tree nodes that read or change a unit's path-following and work-queue components
 * and report Success or Failure. The condition nodes check whether the unit has stopped following
 * a path, whether work exists for its role, whether it is still queued, and whether its current
 * work action ended with a given result. The action nodes park the unit at its base, send it back
 * to its base, or set its follow flag. Each node looks up its component on the entity on every
 * call and keeps at most one configuration value from its constructor.
 */
using App.Collections;
using ni.ai.b3;

namespace App.Data
{
    public class IfAtPlaceNode : Node
    {
        public IfAtPlaceNode() : base("IfAtPlace")
        {
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            PathFollower follower = blackboards.GetComponentById<PathFollower>(PathFollower.TypeId);
            // Succeeds once the follower's IsFollowing flag is false; while a path is being
            // followed it fails.
            if (!follower.IsFollowing)
            {
                return NodeResult.Success;
            }

            return NodeResult.Failure;
        }
    }

    public class IfThereIsWorkNode : Node
    {
        public IfThereIsWorkNode() : base("IfThereIsWork")
        {
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            FeatureCallbackRegistry registry = blackboards.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);

            // Asks the shared work queue using the role from the entity's descriptor. Nothing is
            // claimed or changed here.
            if (ni.game.logic.workqueue.UnitWorkQueue.isThereWork(registry.descriptor.getRole()))
            {
                return NodeResult.Success;
            }

            return NodeResult.Failure;
        }
    }

    public class IfWorkCancelledNode : Node
    {
        public IfWorkCancelledNode() : base("IfWorkCancelled")
        {
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            global::Events.WorkQueueFeature workQueue = blackboards.GetComponentById<global::Events.WorkQueueFeature>(global::Events.WorkQueueFeature.TypeId);

            // Succeeds while the work-queue component reports IsQueued and fails otherwise,
            // whatever the node's name suggests.
            if (workQueue.IsQueued)
            {
                return NodeResult.Success;
            }

            return NodeResult.Failure;
        }
    }

    public class IsWorkResultNode : Node
    {
        /// <summary>
        /// The result string this node tests for, fixed at construction.
        /// </summary>
        string expectedResult;

        public IsWorkResultNode(string result) : base("IsWorkResult")
        {
            expectedResult = result;
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            global::Events.WorkQueueFeature workQueue = blackboards.GetComponentById<global::Events.WorkQueueFeature>(global::Events.WorkQueueFeature.TypeId);

            // A null AddEntityEvent gives Failure rather than a null dereference on the next part
            // of the check.
            if (workQueue.AddEntityEvent != null && workQueue.AddEntityEvent.myQueueForWorkAction.myResult == expectedResult)
            {
                return NodeResult.Success;
            }

            return NodeResult.Failure;
        }
    }

    public class ParkAtBaseNode : Node
    {
      
        public ParkAtBaseNode() : base("ParkAtBaseNode")
        {
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            // Reports Success without checking anything parkWorkerAtBase does.
            ni.game.logic.workqueue.UnitWorkQueue.parkWorkerAtBase(blackboards);
            return NodeResult.Success;
        }
    }

    public class ReturnToBaseNode : Node
    {

        public ReturnToBaseNode() : base("ReturnToBaseNode")
        {

        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            global::Events.WorkQueueFeature workQueue = blackboards.GetComponentById<global::Events.WorkQueueFeature>(global::Events.WorkQueueFeature.TypeId);

            // Sends the unit to the base entity stored on its worker, passing the worker's myDot
            // wrapped by Str.create. It reports Success at once, without waiting for the unit to
            // arrive.
            ni.game.units.UnitsManager.sendCharacterToBase(blackboards, workQueue.Worker.myWorkerBaseEntity, ni.utils.str.Str.create(workQueue.Worker.myDot));

            return NodeResult.Success;
        }

    }

    public class SetFollowFlagNode : Node
    {
        bool follow;

        public SetFollowFlagNode(bool value) : base("SetFollowFlag")
        {
            this.follow = value;
        }

        public override NodeResult doJob(global::Events.Entity blackboards, Blackboard bb, NodeResult result = NodeResult.Running)
        {
            PathFollower follower = blackboards.GetComponentById<PathFollower>(PathFollower.TypeId);
            // Writes the flag that IfAtPlaceNode reads. SetFollowFlag(true) makes IfAtPlace fail
            // until something sets the flag back to false.
            follower.IsFollowing = this.follow;
            return NodeResult.Success;
        }

    }
}
