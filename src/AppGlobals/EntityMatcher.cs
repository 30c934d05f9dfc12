/*
 * Matches an entity that has a component for every ID in the set.
 */
namespace AppGlobals
{
    using System;
    using App.Caching;

    public class EntityMatcher
    {
        private int[] myTypeIds;
        private string myKey;

        public EntityMatcher(int[] typeIds)
        {
            // The IDs are copied and sorted, so the same set in any order gives the same key; for
            // example, {5, 2, 9} gives "2,5,9".
            myTypeIds = (int[])typeIds.Clone();
            Array.Sort(myTypeIds);
            myKey = string.Join(",", myTypeIds);
        }

        public string GetKey()
        {
            return myKey;
        }

        /// <summary>
        /// An empty ID set matches every entity.
        /// </summary>
        public bool Matches(Entity entity)
        {
            for (int i = 0; i < myTypeIds.Length; i++)
            {
                if (!entity.HasComponentById(myTypeIds[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
