/*
 * Keeps the group of entities with a TransformController. Each frame it copies the group into a
 * reused buffer and calls ApplyTransform on each enabled controller; disabled ones are left as
 * they are. FollowingCursorSystem also applies a moved entity's transform itself, so such an
 * entity can be applied twice in a frame.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using AppGlobals;

    // Puts each frame the enabled TransformControllers' positions, rotations and scales on their objects.
    public class TransformSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(Events.TransformController)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                Events.TransformController transform = myBuffer[i].GetComponentById<Events.TransformController>(Events.TransformController.TypeId);
                if (transform.Enabled)
                {
                    transform.ApplyTransform();
                }
            }
        }

        protected override void onUnload()
        {
            myBuffer.Clear();
        }
    }
}
