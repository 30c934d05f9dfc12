/*
 * Behaviour-tree node through which a unit asks the work queue for work for its role. Requests are
 * throttled per role by a static map of last request times that every instance shares. If a
 * request passes, the worker is freed and then offered work, and the node succeeds only if that
 * work is accepted.
 */
using App.Collections;
using ni.ai.b3;
using ni.game.logic.workqueue;
using ni.utils.str;
using System.Runtime.CompilerServices;

namespace App.Data
{
	public class GetWorkNode : Node
	{
		private static HashMap<Str, float> LastWorkTimes = new HashMap<Str, float>();

		public GetWorkNode()
			: base("GetWork")
		{
		}

		public override NodeResult doJob(global::Events.Entity blackboards, ni.ai.b3.Blackboard bb, NodeResult result = NodeResult.Running)
		{
			global::Events.WorkQueueFeature workQueue = blackboards.GetComponentById<global::Events.WorkQueueFeature>(global::Events.WorkQueueFeature.TypeId);

			// A unit that is no longer queued and whose current work action ended with "bag" fails
			// straight away.
			if (workQueue.AddEntityEvent != null && !workQueue.IsQueued && workQueue.AddEntityEvent.myQueueForWorkAction.myResult == "bag")
			{
				return NodeResult.Failure;
			}

			FeatureCallbackRegistry registry = blackboards.GetComponentById<FeatureCallbackRegistry>(FeatureCallbackRegistry.TypeId);
			Str role = registry.descriptor.getRole();

			// With the last request at 10.0 and now at 10.2, the 0.2 gap is under 0.25, so the
			// node fails without updating the time.
			float cooldownValue = 0.25f;
			float currentTime  = global::EditorFactories.GameTime.ScaledTime();
			float lastTime  = LastWorkTimes.GetValue(role);

			if (currentTime - lastTime < cooldownValue)
			{
				return NodeResult.Failure;
			}

			LastWorkTimes.SetValue(role, currentTime);

			UnitWorkQueue.freeWorker(role, blackboards);
			if (UnitWorkQueue.acceptWork(role, blackboards))
			{
				return NodeResult.Success;
			}

			return NodeResult.Failure;
		}
	}
}
