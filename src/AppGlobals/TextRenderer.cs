/*
 * Keeps a registry of entities, systems and cached entity groups, and keeps group membership in
 * step with it. Adding or removing an entity, or changing a component of an added entity,
 * refreshes every group. Update ticks each system with the updating flag set, which IsReady
 * reports as not ready, and then flushes the commands gathered by the command queue. Destroying an
 * entity also strips its components and bumps its version.
 */
namespace AppGlobals
{
    using System;
    using System.Collections.Generic;
    using App.Caching;
    using App.Collections;
    using App.Data;

    public class TextRenderer : IReadyCheck
    {
        private UnorderedList<Entity> myEntities;
        private UnorderedList<BaseSystem> mySystems;
        private Dictionary<string, EntityGroup> myGroups;
        private CommandQueue myCommandQueue;
        private int myComponentCapacity;
        /// <summary>
        /// True only while systems tick inside Update.
        /// </summary>
        private bool myUpdating;

        public TextRenderer(int entityCapacity, int componentCapacity)
        {
            myEntities = new UnorderedList<Entity>(entityCapacity);
            mySystems = new UnorderedList<BaseSystem>(8);
            myGroups = new Dictionary<string, EntityGroup>();
            myCommandQueue = new CommandQueue(this);
            myComponentCapacity = componentCapacity;
            myUpdating = false;
        }

        public bool IsReady()
        {
            return !myUpdating;
        }

        /// <summary>
        /// This does not register the entity. Its component callbacks change groups only after
        /// AddEntity marks it ready.
        /// </summary>
        public Events.Entity CreateEntity()
        {
            Events.Entity entity = new Events.Entity();
            entity.Listener = myCommandQueue;
            entity.OnAdded = onComponentsChanged;
            entity.OnRemoved = onComponentsChanged;
            return entity;
        }

        public T CreateComponent<T>() where T : Component2, new()
        {
            T component = new T();
            component.Initialize();
            return component;
        }

        public int GetTypeId<T>() where T : Component2
        {
            return TypeIdRegistry.GetIdForType(typeof(T));
        }

        public void AddEntity(Entity entity)
        {
            // Adding an entity a second time does nothing, so groups are not refreshed for it
            // again.
            if (myEntities.Contains(entity))
            {
                return;
            }

            myEntities.Add(entity);
            entity.IsReady = true;
            foreach (EntityGroup group in myGroups.Values)
            {
                group.Refresh(entity);
            }
        }

        public void RemoveEntity(Entity entity)
        {
            // Unknown entities are ignored. Otherwise IsReady is cleared, so later component
            // changes skip group refreshes.
            if (!myEntities.Remove(entity))
            {
                return;
            }

            entity.IsReady = false;
            foreach (EntityGroup group in myGroups.Values)
            {
                group.Remove(entity);
            }
        }

        public void DestroyEntity(Entity entity)
        {
            // For an added entity, RemoveEntity has already cleared IsReady, so the component
            // removals below refresh no group. An entity at version 3 ends at version 4.
            this.RemoveEntity(entity);
            entity.Listener = null;
            entity.RemoveAllComponents();
            // the root keeps the version that the entity had while alive: isAlive() compares it with the new one
            Entity root = new Entity();
            root.SetVersion(entity.GetVersion());
            entity.SetRoot(root);
            entity.SetVersion(entity.GetVersion() + 1);
        }

        public BaseSystem registerSystem(BaseSystem system)
        {
            // Systems tick in the order they were registered.
            mySystems.Add(system);
            system.initialize(this);
            return system;
        }

        public EntityCriteria AllOf(params Type[] types)
        {
            return new EntityCriteria(types);
        }

        public IIndexedCollection<Entity> GetGroup(EntityMatcher matcher)
        {
            EntityGroup group;
            // The first request for a key builds the group and fills it from every current entity.
            // Later requests with the same key return the same collection.
            if (!myGroups.TryGetValue(matcher.GetKey(), out group))
            {
                group = new EntityGroup(matcher, myComponentCapacity);
                for (int i = 0; i < myEntities.Count(); i++)
                {
                    group.Refresh(myEntities.Get(i));
                }

                myGroups.Add(matcher.GetKey(), group);
            }

            return group.GetEntities();
        }

        public void Update(float deltaTime)
        {
            myUpdating = true;
            // The finally block clears the flag even when a system throws, but the exception then
            // leaves Update before the flush.
            try
            {
                for (int i = 0; i < mySystems.Count(); i++)
                {
                    mySystems.Get(i).tick(deltaTime);
                }
            }
            finally
            {
                myUpdating = false;
            }

            if (myCommandQueue.HasPending())
            {
                myCommandQueue.Flush();
            }
        }

        private void onComponentsChanged(Entity entity, Component2 component)
        {
            if (!entity.IsReady)
            {
                return;
            }

            foreach (EntityGroup group in myGroups.Values)
            {
                group.Refresh(entity);
            }
        }
    }
}
