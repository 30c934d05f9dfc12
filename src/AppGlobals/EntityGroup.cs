/*
 * Holds the entities that satisfy a matcher. Callers pass an entity to Refresh after its
 * components change, and the group adds or drops it to match.
 */
namespace AppGlobals
{
    using App.Caching;
    using App.Collections;

    public class EntityGroup
    {
        private EntityMatcher myMatcher;
        private UnorderedList<Entity> myEntities;

        public EntityGroup(EntityMatcher matcher, int capacity)
        {
            myMatcher = matcher;
            myEntities = new UnorderedList<Entity>(capacity);
        }

        /// <summary>
        /// Adds only an entity that matches and is missing, and removes only one that no longer
        /// matches, so repeated calls never add an entity twice.
        /// </summary>
        public void Refresh(Entity entity)
        {
            bool contained = myEntities.Contains(entity);
            if (myMatcher.Matches(entity))
            {
                if (!contained)
                {
                    myEntities.Add(entity);
                }
            }
            else if (contained)
            {
                myEntities.Remove(entity);
            }
        }

        public void Remove(Entity entity)
        {
            myEntities.Remove(entity);
        }

        /// <summary>
        /// Returns the group's own list, not a copy, so it changes as Refresh and Remove run.
        /// </summary>
        public IIndexedCollection<Entity> GetEntities()
        {
            return myEntities;
        }
    }
}
