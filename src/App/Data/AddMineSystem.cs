/*
 * Tells each mesh animator which direction sector its entity faces, but only when that sector
 * changes. The system walks the entities that hold both a DirectionSector and a MeshAnimation and
 * skips those without an animator or not active. It compares the current sector with the one
 * remembered per entity in myLastSectors. The group is copied into a reused buffer each frame, and
 * both collections are emptied on unload.
 */
namespace App.Data
{
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using AppGlobals;

    public class AddMineSystem : BaseSystem
    {
        private IIndexedCollection<Entity> myEntities;
        private List<Entity> myBuffer = new List<Entity>();
        private Dictionary<Entity, int> myLastSectors = new Dictionary<Entity, int>();

        public override void initialize(TextRenderer world)
        {
            base.initialize(world);
            myEntities = world.GetGroup(world.AllOf(typeof(DirectionSector), typeof(MeshAnimation)).GetMatcher());
        }

        protected override void update(float deltaTime)
        {
            myBuffer.Clear();
            myEntities.CopyTo(myBuffer);
            for (int i = 0; i < myBuffer.Count; i++)
            {
                MeshAnimation animation = myBuffer[i].GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (animation.Animator == null || !animation.IsActive)
                {
                    continue;
                }

                int sector = myBuffer[i].GetComponentById<DirectionSector>(DirectionSector.TypeId).GetSector();
                int lastSector;
                // The first sighting only records the sector, and the animator is not told until a
                // later frame differs: sectors 3 then 5 call setCameraIndex(5).
                if (!myLastSectors.TryGetValue(myBuffer[i], out lastSector))
                {
                    myLastSectors[myBuffer[i]] = sector;
                }
                else if (lastSector != sector)
                {
                    myLastSectors[myBuffer[i]] = sector;
                    animation.Animator.setCameraIndex(sector);
                }
            }
        }

        protected override void onUnload()
        {
            myBuffer.Clear();
            myLastSectors.Clear();
        }
    }
}
