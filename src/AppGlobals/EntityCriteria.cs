/*
 * Turns a list of component types into an EntityMatcher by mapping each type to its ID in
 * TypeIdRegistry.
 */
namespace AppGlobals
{
    using System;
    using App.Caching;

    public class EntityCriteria
    {
        private Type[] myTypes;

        public EntityCriteria(Type[] types)
        {
            myTypes = types;
        }

        /// <summary>
        /// IDs are looked up on every call, so each matcher reflects the registry as it is at that
        /// moment.
        /// </summary>
        public EntityMatcher GetMatcher()
        {
            int[] typeIds = new int[myTypes.Length];
            for (int i = 0; i < myTypes.Length; i++)
            {
                typeIds[i] = TypeIdRegistry.GetIdForType(myTypes[i]);
            }

            return new EntityMatcher(typeIds);
        }
    }
}
