/*
 * Does nothing per frame. When a level unloads, it takes each entity holding a
 * ConditionalModifier, applies the modifier found on that entity's tail to the tail, and destroys
 * the tail entity.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using AnimationEditor;
    using App.Caching;
    using App.Collections;
    using AppGlobals;

    public class LevelUnloadedPolicySystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(ConditionalModifier)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
        }

        protected override void onUnload()
        {
            // Works on a copy of the group, so destroying entities does not change the list being
            // walked.
            List<Entity> entities = myEntities.CopyTo(new List<Entity>());
            for (int i = 0; i < entities.Count; i++)
            {
                Events.Entity entity = (Events.Entity)entities[i].GetTail();
                ConditionalModifier modifier = entity.GetComponentById<ConditionalModifier>(ConditionalModifier.TypeId);
                if (modifier != null)
                {
                    modifier.apply(entity);
                }

                myWorld.DestroyEntity(entity);
            }
        }
    }
}
