/*
 * Keeps the group of entities with an ObjectReference. Each frame it copies the group into a
 * reused buffer and calls _update on the target of each active reference. Entities whose reference
 * or target is null are skipped.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using AppGlobals;

    // Updates each frame the objects that registered for updates (their ObjectReference is active).
    public class SelectGameObjectSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(Events.ObjectReference)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                Events.ObjectReference reference = myBuffer[i].GetComponentById<Events.ObjectReference>(Events.ObjectReference.TypeId);
                if (reference != null && reference.IsActive && reference.Target != null)
                {
                    reference.Target._update();
                }
            }
        }

        /// <summary>
        /// Only the buffer is cleared on unload; the references themselves keep their state.
        /// </summary>
        protected override void onUnload()
        {
            myBuffer.Clear();
        }
    }
}
