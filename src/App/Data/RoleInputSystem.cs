/*
 * Drives the blackboards of entities holding a NodeBlackboardHolder. Each frame a buffered copy of
 * the group is walked and think is called on every blackboard that has a root task. On unload
 * every blackboard is reset and the buffer is emptied.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using AppGlobals;

    public class RoleInputSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(NodeBlackboardHolder)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                NodeBlackboardHolder holder = myBuffer[i].GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
                // Blackboards without a root task are skipped each frame, but they are still reset
                // on unload, since that loop only checks that the blackboard exists.
                if (holder != null && holder.blackboard != null && holder.blackboard.getRootTask() != null)
                {
                    holder.blackboard.think();
                }
            }
        }

        protected override void onUnload()
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                NodeBlackboardHolder holder = myBuffer[i].GetComponentById<NodeBlackboardHolder>(NodeBlackboardHolder.BlackboardTypeIdValue);
                if (holder != null && holder.blackboard != null)
                {
                    holder.blackboard.reset();
                }
            }

            myBuffer.Clear();
        }
    }
}
