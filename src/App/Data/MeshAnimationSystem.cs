/*
 * Keeps a group of the entities that carry a MeshAnimation. Each frame it copies that group into a
 * reused buffer and steps every animator that is set and active. The buffer is cleared on unload
 * so it holds no entities between levels.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using AppGlobals;
    using EditorFactories;

    // Plays the mesh animators of the active MeshAnimation components each frame: a gameplay-time animator takes
    // the game's (scaled) time, the others the unscaled time.
    public class MeshAnimationSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(MeshAnimation)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                MeshAnimation animation = myBuffer[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (animation.Animator != null && animation.IsActive)
                {
                    // The frame's deltaTime argument is not used here; both deltas come from
                    // GameTime, with false and true selecting its two time bases.
                    animation.Animator.update(GameTime.GetDelta(false), GameTime.GetDelta(true));
                }
            }
        }

        protected override void onUnload()
        {
            myBuffer.Clear();
        }
    }
}
