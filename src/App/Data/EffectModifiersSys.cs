/*
 * Defines a small entity-component store and the component types that carry per-entity game data.
 * TypeIdRegistry gives each component class a sequential integer id. Entity uses that id both as
 * the slot in its by-id list and as the bit in its presence mask, so adding, finding and removing
 * a component are index lookups. Most component classes keep their id in a static TypeId field and
 * restore their defaults in Reset. GroupMembership, NameBinding and TransformController also keep
 * static lookup tables shared by every instance, so an entity leaves them only through Reset or
 * the matching remove call.
 */
using System.Collections.Generic;
using EditorFactories;
using App.Data;
using Events;
using ni.ai.steering;
using ni.serialization;
using ni.utils.str;

namespace App.Caching {
    /// <summary>
    /// Base for every component stored on an Entity. Subclasses must supply Reset to restore their
    /// fields to their construction defaults; Initialize and Update are optional hooks that do
    /// nothing here.
    /// </summary>
    public abstract class Component2 {
        protected Component2() {
        }

        public virtual void Initialize() {
        }

        public abstract void Reset();

        public virtual void Update() {
        }
    }

    /// <summary>
    /// Maps each System.Type to one entry holding an integer id. Ids come from the static counter
    /// starting at 0, so an id depends on the order in which types are first requested: the first
    /// three distinct types asked for get 0, 1 and 2.
    /// </summary>
    public class TypeIdRegistry {
        private int value;

        /// <summary>
        /// Private, so entries are made only by GetForType; each construction uses up the next
        /// counter value.
        /// </summary>
        private TypeIdRegistry() {
            value = valueCounter++;
        }

        public int GetId() {
            return value;
        }

        /// <summary>
        /// Looks the type up and on a miss creates and stores a new entry, so repeated calls for
        /// one type return the same entry and id. This lookup is the only place new ids are issued.
        /// </summary>
        public static TypeIdRegistry GetForType(System.Type type) {
            TypeIdRegistry result;
            registry.TryGetValue(type, out result);
            if (result == null) {
                result = new TypeIdRegistry();
                registry.Add(type, result);
            }

            return result;
        }

        public static int GetIdForType(System.Type type) {
            return GetForType(type).GetId();
        }

        /// <summary>
        /// Builds a bit set with the bit at each type's id set: types with ids 0 and 3 give bits 0
        /// and 3. A type not seen before is registered as a side effect, and a duplicate type just
        /// sets the same bit again.
        /// </summary>
        public static ni.utils.bits.Bits GetBitsForTypes(System.Type[] types) {
            ni.utils.bits.Bits bits = new ni.utils.bits.Bits();
            int num = types.Length;
            for (int i = 0; i < num; i++) {
                bits.@set(GetIdForType(types[i]));
            }

            return bits;
        }

        /// <summary>
        /// Static state shared by every caller; the counter only grows, so an id is never handed to
        /// a second type.
        /// </summary>
        private static Dictionary<System.Type, TypeIdRegistry> registry = new Dictionary<System.Type, TypeIdRegistry>();
        private static int valueCounter = 0;
    }

    /// <summary>
    /// Holds components indexed by type id. The root and tail links both point to the entity itself
    /// after construction. Several lookups read root's collections rather than this instance's, and
    /// the version is read through tail.
    /// </summary>
    public class Entity {
        public delegate void ComponentAddedHandler(Entity entity, Component2 component);

        public delegate void ComponentRemovedHandler(Entity entity, Component2 component);

        public long Mask;
        public bool IsLocked;
        public bool IsReady;
        /// <summary>
        /// One slot per type id, holding the component of that exact runtime type or null. The
        /// components list below holds the same instances without gaps, for counting and iteration.
        /// </summary>
        private global::App.Collections.UnorderedList<Component2> componentsById;
        private global::App.Collections.UnorderedList<Component2> components;
        /// <summary>
        /// Bit n is set while a component with type id n is stored; the HasComponent checks read
        /// only these bits.
        /// </summary>
        private ni.utils.bits.Bits presentBits;
        private ni.utils.bits.Bits changedBits;
        public ComponentAddedHandler OnAdded;
        public ComponentRemovedHandler OnRemoved;
        /// <summary>
        /// When set, add and remove notifications go to this queue instead of the OnAdded and
        /// OnRemoved delegates.
        /// </summary>
        public CommandQueue Listener;
        private long version;
        private Entity root;
        private Entity tail;
        /// <summary>
        /// Points root and tail at this entity and builds the empty collections through Initialize.
        /// </summary>
        public Entity() {
            root = this;
            tail = this;
            this.Initialize();
        }

        /// <summary>
        /// Sets the version but does not call Initialize, so the component collections stay null
        /// until Initialize runs; adding or removing components before then would throw on the null
        /// collections.
        /// </summary>
        protected Entity(long version) {
            root = this;
            tail = this;
            this.version = version;
        }

        public virtual Entity Self() {
            return this;
        }

        public void SetVersion(long version) {
            this.version = version;
        }

        /// <summary>
        /// Reads the version from the tail entity, not from this one.
        /// </summary>
        public long GetVersion() {
            return this.GetTail().version;
        }

        public void SetRoot(Entity entity) {
            root = entity;
        }

        public Entity GetRoot() {
            return root;
        }

        public void SetTail(Entity entity) {
            tail = entity;
        }

        public Entity GetTail() {
            return tail;
        }

        /// <summary>
        /// An entity counts as alive while its tail and root carry the same version; a fresh entity
        /// compares against itself, so it is alive whatever its version.
        /// </summary>
        public bool isAlive() {
            return tail.version == root.version;
        }

        /// <summary>
        /// Replaces the collections with new empty ones and clears both delegates; components held
        /// before get no Reset and no removal callback.
        /// </summary>
        public virtual void Initialize() {
            Mask = 0L;
            IsLocked = false;
            IsReady = false;
            componentsById = new global::App.Collections.UnorderedList<Component2>(8);
            components = new global::App.Collections.UnorderedList<Component2>(8);
            presentBits = new ni.utils.bits.Bits();
            changedBits = new ni.utils.bits.Bits();
            OnAdded = null;
            OnRemoved = null;
        }

        public virtual int GetComponentCount() {
            return components.Count();
        }

        /// <summary>
        /// Returns the root's list, so on a linked entity this can differ from the list
        /// GetComponentCount counts.
        /// </summary>
        public global::App.Collections.IIndexedCollection<Component2> GetComponentList() {
            return root.components;
        }

        /// <summary>
        /// Both Raise methods pass a null component, so handlers must accept null.
        /// </summary>
        public void RaiseAdded() {
            OnAdded?.Invoke(this, null);
        }

        public void RaiseRemoved() {
            OnRemoved?.Invoke(this, null);
        }

        /// <summary>
        /// TryAddComponent returns false only when this exact instance is already stored, and then
        /// no notification is sent. Otherwise the entity is queued on Listener when one is set, or
        /// else OnAdded is invoked with the new component. Returns this for chaining.
        /// </summary>
        public virtual Entity AddComponent(Component2 component) {
            if (this.TryAddComponent(component)) {
                if (Listener != null) {
                    Listener.QueueForward(this);
                } else {
                    OnAdded?.Invoke(this, component);
                }
            }

            return this;
        }

        public virtual Component2 AddAndGetComponent(Component2 component) {
            this.AddComponent(component);
            return component;
        }

        /// <summary>
        /// Adds through root rather than through this instance, then casts the same instance to T.
        /// A component that is not a T throws InvalidCastException after it has already been added.
        /// </summary>
        public T AddAndGetComponent<T>(Component2 component) where T : Component2 {
            root.AddComponent(component);
            return (T)((object)component);
        }

        /// <summary>
        /// Resolves the type's id, registering the type if it is new. If the id is within the by-id
        /// list's capacity, whatever sits in that slot is returned; when it was non-null it is
        /// removed first, and the remove notification goes to Listener or OnRemoved. Returns null
        /// when the id is beyond capacity or the slot is empty.
        /// </summary>
        public virtual Component2 RemoveComponent(System.Type type) {
            TypeIdRegistry registryEntry = TypeIdRegistry.GetForType(type);
            int id = registryEntry.GetId();
            if (componentsById.IsWithinCapacity(id)) {
                Component2 component = componentsById.Get(id);
                if (component != null && this.RemoveComponentById(id)) {
                    if (Listener != null) {
                        Listener.QueueReverse(this);
                    } else {
                        OnRemoved?.Invoke(this, component);
                    }
                }

                return component;
            }

            return null;
        }

        /// <summary>
        /// Walks from the last index down, so each removal takes the current last element and the
        /// remaining indices stay valid.
        /// </summary>
        public virtual void RemoveAllComponents() {
            for (int i = components.Count() - 1; i >= 0; i--) {
                this.RemoveComponent(components.Get(i).GetType());
            }
        }

        /// <summary>
        /// Reads root's slot directly, with no capacity check, unlike FindComponent.
        /// </summary>
        public T GetComponentById<T>(int id) where T : Component2 {
            return (T)((object)root.componentsById.Get(id));
        }

        public T GetComponent<T>(System.Type type) where T : Component2 {
            return root.FindComponent<T>(TypeIdRegistry.GetForType(type));
        }

        /// <summary>
        /// Returns null for ids at or above the list capacity instead of reading past it.
        /// </summary>
        private T FindComponent<T>(TypeIdRegistry registryEntry) where T : Component2 {
            int id = registryEntry.GetId();
            return id >= componentsById.Capacity() ? null : (T)((object)componentsById.Get(registryEntry.GetId()));
        }

        public virtual bool HasComponent(System.Type type) {
            return this.HasComponentOfType(TypeIdRegistry.GetForType(type));
        }

        public virtual bool HasComponentOfType(TypeIdRegistry registryEntry) {
            return presentBits.@get(registryEntry.GetId());
        }

        public virtual bool HasComponentById(int id) {
            return presentBits.@get(id);
        }

        public virtual ni.utils.bits.Bits GetPresentBits() {
            return presentBits;
        }

        public virtual ni.utils.bits.Bits GetChangedBits() {
            return changedBits;
        }

        /// <summary>
        /// Checks the slot for the component's runtime type through GetComponent, which reads root.
        /// Adding the same instance again does nothing and returns false. A different instance of
        /// the same type is removed first through RemoveComponentById, which calls
        /// OnComponentRemoved but raises no OnRemoved or Listener notification. The new instance
        /// then takes the slot and its bit is set. Keying is by exact runtime type, so a subclass
        /// instance gets its own slot.
        /// </summary>
        protected bool TryAddComponent(Component2 component) {
            System.Type type = component.GetType();
            Component2 existing = this.GetComponent<Component2>(type);
            if (component == existing) {
                return false;
            }

            int id = TypeIdRegistry.GetIdForType(type);
            if (existing != null) {
                this.RemoveComponentById(id);
            }

            components.Add(component);
            componentsById.SetAt(id, component);
            presentBits.@set(id);
            return true;
        }

        /// <summary>
        /// Hook for subclasses, called after the component's slot, list entry and bit have been
        /// cleared.
        /// </summary>
        protected virtual void OnComponentRemoved(Component2 component) {
        }

        /// <summary>
        /// Clears the list entry, the slot and the presence bit together so the three stay
        /// consistent. Returns false and changes nothing when the slot is already empty.
        /// </summary>
        protected bool RemoveComponentById(int id) {
            Component2 component = componentsById.Get(id);
            if (component != null) {
                components.Remove(component);
                componentsById.SetAt(id, (Component2)null);
                presentBits.clear(id);
                this.OnComponentRemoved(component);
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Per-name scale and angle record used by TransformController's registry. A new or Reset
    /// record has both scales at 1 and both angles at 0, which is exactly what IsDefault tests,
    /// using exact comparisons.
    /// </summary>
    public class TransformData {
        public float Angle;
        public float XzAngle;
        public float ScaleX = 1f;
        public float ScaleY = 1f;

        public bool IsDefault() {
            return ScaleX == 1f && ScaleY == 1f && this.Angle == 0f && this.XzAngle == 0f;
        }

        public void Reset() {
            ScaleX = 1f;
            ScaleY = 1f;
            this.Angle = 0f;
            this.XzAngle = 0f;
        }
    }
}

namespace App.Data {
    /// <summary>
    /// Tracks which named groups one entity belongs to. The static groups map, shared by all
    /// instances, holds each group's member list. Names mirrors the groups this instance has joined
    /// so that they can be left again.
    /// </summary>
    public class GroupMembership : global::App.Caching.Component2 {
        private global::Events.Entity owner;
        public global::App.Collections.VoidCallback Changed;
        public List<ni.utils.str.Str> Names = new List<ni.utils.str.Str>();
        private float scaleX = 1f;
        private float scaleY = 1f;
        /// <summary>
        /// Computed when the class is first initialized, which registers the type in TypeIdRegistry
        /// at that point.
        /// </summary>
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(GroupMembership)).GetId();
        private static global::App.Collections.HashMap<ni.utils.str.Str, List<global::Events.Entity>> groups = new global::App.Collections.HashMap<ni.utils.str.Str, List<global::Events.Entity>>();

        /// <summary>
        /// Leaves every group recorded in Names before forgetting the owner, so the static lists do
        /// not keep the entity after the component is recycled.
        /// </summary>
        public override void Reset() {
            this.scaleX = 1f;
            this.scaleY = 1f;
            if (this.owner != null && this.Names.Count > 0) {
                RemoveFromAllGroups(owner);
            }

            this.owner = null;
            this.Names.Clear();
        }

        /// <summary>
        /// Creates and stores an empty list for an unknown name, so lookups such as IsInGroup and
        /// GetFirstEntity also add map entries.
        /// </summary>
        public static List<global::Events.Entity> GetOrCreateGroup(ni.utils.str.Str name) {
            List<global::Events.Entity> result = groups.GetValue(name);
            if (result == null) {
                result = new List<global::Events.Entity>();
                groups.SetValue(name, result);
            }

            return result;
        }

        /// <summary>
        /// The first call binds the owner; a later call with another entity throws
        /// ModuleConfigException. Null or empty names are ignored, and so are groups already in
        /// Names, so this method adds an entity at most once per group.
        /// </summary>
        public void AddToGroup(global::Events.Entity entity, ni.utils.str.Str name) {
            if (owner == null) {
                owner = entity;
            } else if (owner != entity) {
                throw new global::EditorFactories.ModuleConfigException("Entity parameter is not same as previously set");
            }

            if (!ni.utils.str.Str.isNullOrEmpty(name) && !Names.Contains(name)) {
                List<global::Events.Entity> list = GetOrCreateGroup(name);
                list.Add(entity);
                Names.Add(name);
            }
        }

        /// <summary>
        /// Mirrors AddToGroup: it binds or checks the owner, then removes the entity only when the
        /// name is in Names. List.Remove drops just the first matching entry.
        /// </summary>
        public void RemoveFromGroup(global::Events.Entity entity, ni.utils.str.Str name) {
            if (owner == null) {
                owner = entity;
            } else if (owner != entity) {
                throw new global::EditorFactories.ModuleConfigException("Entity parameter is not same as previously set");
            }

            if (!ni.utils.str.Str.isNullOrEmpty(name) && Names.Contains(name)) {
                List<global::Events.Entity> list = GetOrCreateGroup(name);
                list.Remove(entity);
                Names.Remove(name);
            }
        }

        /// <summary>
        /// Returns the earliest-added member still in the group, or null when the group is empty or
        /// new.
        /// </summary>
        public static global::App.Caching.Entity GetFirstEntity(ni.utils.str.Str name) {
            List<global::Events.Entity> list = GetOrCreateGroup(name);
            return list.Count == 0 ? (global::App.Caching.Entity)null : list[0];
        }

        public float GetScaleX() {
            return scaleX;
        }

        public float GetScaleY() {
            return scaleY;
        }

        /// <summary>
        /// Each scale setter stores the value and then invokes Changed when a subscriber is set.
        /// </summary>
        public void SetScaleX(float value) {
            scaleX = value;
            Changed?.Invoke();
        }

        public void SetScaleY(float value) {
            scaleY = value;
            Changed?.Invoke();
        }

        /// <summary>
        /// Linear scan comparing with ==, so its cost grows with the size of the group.
        /// </summary>
        public static bool IsInGroup(global::Events.Entity entity, ni.utils.str.Str name) {
            List<global::Events.Entity> list = GetOrCreateGroup(name);
            int num = 0;
            int count = list.Count;
            while (num < count) {
                if (entity == list[num]) {
                    return true;
                }

                num++;
            }

            return false;
        }

        /// <summary>
        /// Finds the membership through the entity's by-id slot, then removes the entity's tail
        /// from every group listed in Names. Names itself is not cleared here; Reset clears it
        /// afterwards. Does nothing when the entity has no membership component.
        /// </summary>
        public static void RemoveFromAllGroups(global::Events.Entity entity) {
            GroupMembership membership = entity.GetComponentById<GroupMembership>(TypeId);
            if (membership != null) {
                List<ni.utils.str.Str> list = membership.Names;
                int num = 0;
                int count = list.Count;
                while (num < count) {
                    ni.utils.str.Str key = list[num];
                    List<global::Events.Entity> groupEntities = GetOrCreateGroup(key);
                    groupEntities.Remove((global::Events.Entity)entity.GetTail());
                    num++;
                }
            }
        }
    }
}

namespace AnimationEditor {
    /// <summary>
    /// A ModifierList whose apply can be switched off; while CanApply is false the modifiers are
    /// skipped entirely.
    /// </summary>
    public class ConditionalModifier : global::App.Data.ModifierList {
        public bool CanApply = true;
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(ConditionalModifier)).GetId();

        public ConditionalModifier() {
        }

        public override void apply(global::Events.Entity entity) {
            if (this.CanApply) {
                base.apply(entity);
            }
        }

        /// <summary>
        /// Clears the modifier list through the base Reset, then enables application again.
        /// </summary>
        public override void Reset() {
            base.Reset();
            this.CanApply = true;
        }
    }

}

namespace App.Data {
    /// <summary>
    /// Reset restores the active flag and drops the animator reference.
    /// </summary>
    public class MeshAnimation : global::App.Caching.Component2 {
        public ni.animation.mesh.MeshAnimator Animator;
        public bool IsActive = true;
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(MeshAnimation)).GetId();

        public override void Reset() {
            this.IsActive = true;
            this.Animator = null;
        }
    }

    /// <summary>
    /// Binds one entity to a name in the static entitiesByName map, which all instances share, so
    /// entities can be found by name. PendingName, IsEnabled and DefaultName are plain stored
    /// values; DefaultName starts as the shared newObject string.
    /// </summary>
    public class NameBinding : global::App.Caching.Component2 {
        private static global::App.Collections.HashMap<ni.utils.str.Str, List<global::Events.Entity>> entitiesByName = new global::App.Collections.HashMap<ni.utils.str.Str, List<global::Events.Entity>>();
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(NameBinding)).GetId();
        private ni.utils.str.Str boundName = ni.utils.str.Str.Empty;
        private ni.utils.str.Str pendingName = ni.utils.str.Str.Empty;
        private static readonly ni.utils.str.Str NewObjectName = ni.utils.str.Str.create("newObject");
        private ni.utils.str.Str defaultName = NewObjectName;
        private bool isEnabled;
        private global::Events.Entity owner;

        /// <summary>
        /// Removes the owner from the list for its current name before clearing, so the shared map
        /// does not keep a recycled entity.
        /// </summary>
        public override void Reset() {
            if (this.owner != null) {
                RemoveFromName(boundName, this.owner);
            }

            this.owner = null;
            this.boundName = ni.utils.str.Str.Empty;
            this.pendingName = ni.utils.str.Str.Empty;
            this.isEnabled = false;
            this.defaultName = NewObjectName;
        }

        public ni.utils.str.Str BoundName {
            get {
                return this.boundName;
            }
        }

        public ni.utils.str.Str PendingName {
            get {
                return pendingName;
            }
            set {
                pendingName = value;
            }
        }

        public bool IsEnabled {
            get {
                return isEnabled;
            }
            set {
                isEnabled = value;
            }
        }

        public ni.utils.str.Str DefaultName {
            get {
                return defaultName;
            }
            set {
                defaultName = value;
            }
        }

        /// <summary>
        /// A null name throws ModuleConfigException. An unknown name gets a new empty list stored
        /// in the map, so read-only lookups also create entries.
        /// </summary>
        private static List<global::Events.Entity> GetOrCreateList(ni.utils.str.Str name) {
            if (name == null) {
                throw new global::EditorFactories.ModuleConfigException("name cannot be null");
            }

            List<global::Events.Entity> list = entitiesByName.GetValue(name);
            if (list == null) {
                list = new List<global::Events.Entity>();
                entitiesByName.SetValue(name, list);
            }

            return list;
        }

        /// <summary>
        /// Binds the owner on first use and rejects another entity with ModuleConfigException. When
        /// the name changes, the entity leaves the old name's list (skipped while no name is bound)
        /// and joins the new one; a null name makes GetOrCreateList throw.
        /// </summary>
        public void SetEntityName(global::Events.Entity entity, ni.utils.str.Str name) {
            if (this.owner == null) {
                this.owner = entity;
            } else if (this.owner != entity) {
                throw new global::EditorFactories.ModuleConfigException("Entity parameter is not same as previously set");
            }

            if (name != this.boundName) {
                if (!ni.utils.str.Str.isNullOrEmpty(boundName)) {
                    List<global::Events.Entity> list = GetOrCreateList(this.boundName);
                    list.Remove(entity);
                }

                boundName = name;
                List<global::Events.Entity> list2 = GetOrCreateList(boundName);
                list2.Add(entity);
            }
        }

        /// <summary>
        /// Returns the live shared list, so a caller that modifies it changes the registry.
        /// </summary>
        public static List<global::Events.Entity> GetEntitiesByName(ni.utils.str.Str name) {
            return GetOrCreateList(name);
        }

        public static global::Events.Entity GetFirstEntityByName(ni.utils.str.Str name) {
            List<global::Events.Entity> list = GetOrCreateList(name);
            return list.Count == 0 ? null : list[0];
        }

        /// <summary>
        /// Removes the first matching entry; for an entity not in the list, the list stays
        /// unchanged.
        /// </summary>
        public static void RemoveFromName(ni.utils.str.Str name, global::Events.Entity entity) {
            List<global::Events.Entity> list = GetOrCreateList(name);
            list.Remove(entity);
        }
    }

    /// <summary>
    /// Stores an orientation angle and converts between it and one of eight sector numbers, 0 to 7.
    /// The Reset orientation of -1 maps to sector 7.
    /// </summary>
    public class DirectionSector : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(DirectionSector)).GetId();
        private static float SectorOffset = 3.5342917f;
        private static float SectorScale = 1.2732395f;
        private float orientation = -1f;

        public override void Reset() {
            this.orientation = -1f;
        }

        public void SetSector(int sector) {
            this.orientation = SectorToOrientation(sector);
        }

        public void SetOrientationFromVector(UnityEngine.Vector3 direction) {
            this.orientation = SteeringVelocityUtils.vectorToOrientation(direction);
        }

        /// <summary>
        /// Delta is from minus to, so the orientation comes from the vector pointing from `to`
        /// toward `from`.
        /// </summary>
        public void SetOrientationFromPoints(UnityEngine.Vector3 from, UnityEngine.Vector3 to) {
            UnityEngine.Vector3 delta = from - to;
            this.orientation = SteeringVelocityUtils.vectorToOrientation(delta);
        }

        public int GetSector() {
            return OrientationToSector(this.orientation);
        }

        /// <summary>
        /// Shifts the angle by SectorOffset, scales it, truncates toward zero and remaps the
        /// bucket. For angle 0: (0 + 3.5342917) * 1.2732395 is about 4.5, which gives bucket 4 and
        /// sector 0. For angle -1: 2.5342917 * 1.2732395 is about 3.23, which gives bucket 3 and
        /// sector 7. Bucket 0, bucket 8 and anything else outside 1 to 7, negatives included, give
        /// sector 4.
        /// </summary>
        public static int OrientationToSector(float angle) {
            angle += SectorOffset;
            switch ((int)(angle * SectorScale)) {
                case 1:
                    return 5;
                case 2:
                    return 6;
                case 3:
                    return 7;
                case 4:
                    return 0;
                case 5:
                    return 1;
                case 6:
                    return 2;
                case 7:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Gives a representative angle for each sector that OrientationToSector maps back to the
        /// same sector. For example, sector 1 gives 0.9, and (0.9 + 3.5342917) * 1.2732395 is about
        /// 5.65, which gives bucket 5 and sector 1. Values outside 1 to 7, including 0, give 0.2.
        /// </summary>
        public static float SectorToOrientation(int sector) {
            switch (sector) {
                case 1:
                    return 0.9f;
                case 2:
                    return 1.6f;
                case 3:
                    return 2.3f;
                case 4:
                    return 3f;
                case 5:
                    return -2.6f;
                case 6:
                    return -1.2f;
                case 7:
                    return -0.5f;
                default:
                    return 0.2f;
            }
        }
    }

    /// <summary>
    /// UpdateState derives CurrentState from Angle, and CommitState copies it to PreviousState.
    /// Comparing the two after an update shows whether the facing changed since the last commit.
    /// </summary>
    public class FacingState : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(FacingState)).GetId();
        public float Angle = -1f;
        public int PreviousState = -1;
        public int CurrentState = 1;

        public override void Reset() {
            this.Angle = -1f;
            this.PreviousState = -1;
            this.CurrentState = 1;
        }

        public void CommitState() {
            this.PreviousState = CurrentState;
        }

        public void UpdateState() {
            CurrentState = ComputeState();
        }

        /// <summary>
        /// Buckets the angle by its sign and by the 1.5 threshold: 1.0 gives 1, 2.0 gives 3, -1.0
        /// gives 7 and -2.0 gives 5. The default Angle of -1 gives 7.
        /// </summary>
        private int ComputeState() {
            if (this.Angle > 0f && this.Angle < 1.5) {
                return 1;
            } else if (this.Angle > 0f && this.Angle > 1.5) {
                return 3;
            } else if (this.Angle < 0f && this.Angle > -1.5) {
                return 7;
            } else {
                return 5;
            }
        }
    }

    /// <summary>
    /// Particle objects stored by key; the map is created on the first write.
    /// </summary>
    public class ParticleRegistry : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(ParticleRegistry)).GetId();
        private global::App.Collections.HashMap<ni.utils.str.Str, ni.game.based.ParticlesObject> particles;

        private global::App.Collections.HashMap<ni.utils.str.Str, ni.game.based.ParticlesObject> GetMap() {
            if (particles == null) {
                particles = new global::App.Collections.HashMap<ni.utils.str.Str, ni.game.based.ParticlesObject>();
            }

            return particles;
        }

        /// <summary>
        /// Returns null when nothing has been stored yet, without creating the map.
        /// </summary>
        public ni.game.based.ParticlesObject GetParticles(ni.utils.str.Str key) {
            return particles?.GetValue(key);
        }

        /// <summary>
        /// Destroys any object already stored under the key before replacing it, so each key holds
        /// at most one live object.
        /// </summary>
        public void SetParticles(ni.utils.str.Str key, ni.game.based.ParticlesObject value) {
            ni.game.based.ParticlesObject particlesObject = this.GetMap().GetValue(key);
            if (particlesObject != null) {
                particlesObject.destroy();
            }

            this.GetMap().SetValue(key, value);
        }

        /// <summary>
        /// Drops the map reference; the stored objects are not destroyed here.
        /// </summary>
        public override void Reset() {
            particles = null;
        }
    }

    public class PathFollower : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(PathFollower)).GetId();
        public List<UnityEngine.Vector3> Waypoints = new List<UnityEngine.Vector3>();
        public bool IsFollowing;
        public int NodeIndex;
        public ni.game.spots.SpotNode CurrentNode;
        public global::App.Collections.BoolCallback Target;
        public global::App.Collections.VoidCallback Reached;

        /// <summary>
        /// Clears the callbacks, the current node, the progress index and the waypoints.
        /// </summary>
        public override void Reset() {
            Target = null;
            Reached = null;
            CurrentNode = null;
            IsFollowing = false;
            NodeIndex = 0;
            Waypoints.Clear();
        }

        public override void Update() {
            int num = 0;
            int count = this.Waypoints.Count;
            while (num < count) {
                UnityEngine.Vector3 vector = this.Waypoints[num];
                num++;
            }
        }
    }

    /// <summary>
    /// apply runs each EntityModifier on the given entity in list index order, reading Count on
    /// every pass.
    /// </summary>
    public class ModifierList : global::App.Caching.Component2 {
        public global::App.Collections.UnorderedList<global::EditorFactories.EntityModifier> Modifiers = new global::App.Collections.UnorderedList<global::EditorFactories.EntityModifier>(8);

        public virtual void apply(global::Events.Entity entity) {
            for (int i = 0; i < Modifiers.Count(); i++) {
                Modifiers.Get(i).apply(entity);
            }
        }

        public override void Reset() {
            Modifiers.Clear();
        }
    }

    public class RendererReference : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(RendererReference)).GetId();
        public ni.animation.RendererHolder Renderer;

        public override void Reset() {
            Renderer = null;
        }
    }

    public class SerializerReference : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(SerializerReference)).GetId();
        public ni.serialization.CommonSerializer Serializer;

        public override void Reset() {
            Serializer = null;
        }
    }

}

namespace Events {
    /// <summary>
    /// Getter starts as a shared delegate returning 0, and Reset switches it to a different shared
    /// delegate that also returns 0. Each delegate is created once, lazily, and reused by every
    /// instance.
    /// </summary>
    public class ValueProvider : global::App.Caching.Component2 {
        private static float ResetValue() {
            return 0f;
        }

        private static float DefaultValue() {
            return 0f;
        }

        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(ValueProvider)).GetId();
        public global::App.Collections.FloatProvider Getter;
        private static global::App.Collections.FloatProvider resetGetter;
        private static global::App.Collections.FloatProvider defaultGetter;

        public ValueProvider() {
            if (defaultGetter == null) {
                defaultGetter = new global::App.Collections.FloatProvider(DefaultValue);
            }

            this.Getter = defaultGetter;
        }

        public override void Reset() {
            if (resetGetter == null) {
                resetGetter = new global::App.Collections.FloatProvider(ResetValue);
            }

            Getter = resetGetter;
        }
    }

    public class SpotReference : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(SpotReference)).GetId();
        public ni.game.based.Spot Spot;

        public override void Reset() {
            Spot = null;
        }
    }

    public class LabelData : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(LabelData)).GetId();
        public string Label;

        /// <summary>
        /// Label is null on a new instance, but Reset sets it to an empty string.
        /// </summary>
        public override void Reset() {
            this.Label = string.Empty;
        }
    }

    public class PositionData : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(PositionData)).GetId();
        public UnityEngine.Vector3 Position;

        public override void Reset() {
            this.Position = UnityEngine.Vector3.zero;
        }
    }

    public class FlagData : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(FlagData)).GetId();
        public bool Flag;

        public override void Reset() {
            this.Flag = false;
        }
    }

    /// <summary>
    /// Holds position, rotation and scale for a BaseObject and pushes them to its Unity transform
    /// in ApplyTransform. Rotation and scale carry dirty flags so they are written only after a
    /// change, while position is written on every call. The static methods keep a name-keyed
    /// TransformData registry that is loaded from and saved to a JSON text file.
    /// </summary>
    public class TransformController : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(TransformController)).GetId();
        public string Name = string.Empty;
        private float zRotation;
        private bool zRotationDirty;
        private float yRotation;
        private bool yRotationDirty;
        private float scaleX = 1f;
        private float scaleY = 1f;
        private bool scaleDirty;
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public UnityEngine.Vector3 Offset = UnityEngine.Vector3.zero;
        public bool Enabled = true;
        public bool UseLocalSpace = true;
        /// <summary>
        /// The position written by the previous ApplyTransform, used to tell whether the position
        /// has changed since.
        /// </summary>
        private float lastX;
        private float lastY;
        private float lastZ;
        private static Dictionary<ni.utils.str.Str, global::App.Caching.TransformData> transformRegistry = new Dictionary<ni.utils.str.Str, global::App.Caching.TransformData>();
        private static readonly ni.utils.str.Str RegistryPath = ni.utils.str.Str.create("Config/transformDataRegistry");
        private ni.game.based.BaseObject baseObject;

        public ni.game.based.BaseObject BaseObject {
            get {
                return this.baseObject;
            }
            set {
                this.baseObject = value;
            }
        }

        public void SetPosition(UnityEngine.Vector3 position) {
            PositionX = position.x;
            PositionY = position.y;
            PositionZ = position.z;
        }

        public void SetPositionXY(float x, float y) {
            PositionX = x;
            PositionY = y;
        }

        public void SetPositionXYZ(float x, float y, float z) {
            PositionX = x;
            PositionY = y;
            PositionZ = z;
        }

        /// <summary>
        /// Marks rotation and scale dirty so the next ApplyTransform writes the reset values even
        /// though they equal the defaults.
        /// </summary>
        public override void Reset() {
            this.zRotation = 0f;
            this.zRotationDirty = true;
            this.yRotation = 0f;
            this.yRotationDirty = true;
            this.scaleX = 1f;
            this.scaleY = 1f;
            this.scaleDirty = true;
            this.PositionX = 0f;
            this.PositionY = 0f;
            this.PositionZ = 0f;
            this.Offset = UnityEngine.Vector3.zero;
            this.Enabled = true;
            this.UseLocalSpace = true;
            this.BaseObject = null;
        }

        public void SetZRotation(float angle) {
            this.zRotation = angle;
            this.zRotationDirty = true;
        }

        public void SetYRotation(float angle) {
            this.yRotation = angle;
            this.yRotationDirty = true;
        }

        public float GetZRotation() {
            return this.zRotation;
        }

        public float GetYRotation() {
            return this.yRotation;
        }

        /// <summary>
        /// Each scale setter marks scale dirty so that the next ApplyTransform writes localScale.
        /// </summary>
        public void SetScale(float x, float y) {
            this.scaleX = x;
            this.scaleY = y;
            this.scaleDirty = true;
        }

        public void SetScaleX(float x) {
            this.scaleX = x;
            this.scaleDirty = true;
        }

        public void SetScaleY(float y) {
            this.scaleY = y;
            this.scaleDirty = true;
        }

        public float GetScaleX() {
            return this.scaleX;
        }

        public float GetScaleY() {
            return this.scaleY;
        }

        public bool IsScaleDirty() {
            return this.scaleDirty;
        }

        public UnityEngine.Vector3 GetScale() {
            return new UnityEngine.Vector3(this.scaleX, this.scaleY, 1f);
        }

        /// <summary>
        /// Drops pending rotation and scale writes without touching the transform.
        /// </summary>
        public void ClearDirty() {
            this.zRotationDirty = false;
            this.yRotationDirty = false;
            this.scaleDirty = false;
        }

        public UnityEngine.Vector3 GetPosition() {
            return new UnityEngine.Vector3(PositionX, PositionY, PositionZ);
        }

        public UnityEngine.Vector2 GetPositionXY() {
            return new UnityEngine.Vector2(PositionX, PositionY);
        }

        /// <summary>
        /// Rounds x and y to two digits through NIMathUtils.roundXdigits and leaves z as it is.
        /// </summary>
        public UnityEngine.Vector3 GetRoundedPosition() {
            return new UnityEngine.Vector3(ni.utils.math.NIMathUtils.roundXdigits(this.PositionX, 2), ni.utils.math.NIMathUtils.roundXdigits(this.PositionY, 2), this.PositionZ);
        }

        /// <summary>
        /// Same as GetLocalPosition but with x and y rounded to two digits. Offset is subtracted
        /// only from x and y.
        /// </summary>
        public UnityEngine.Vector3 GetRoundedLocalPosition() {
            return new UnityEngine.Vector3(ni.utils.math.NIMathUtils.roundXdigits(this.PositionX - this.Offset.x, 2), ni.utils.math.NIMathUtils.roundXdigits(this.PositionY - this.Offset.y, 2), this.PositionZ);
        }

        public UnityEngine.Vector3 GetLocalPosition() {
            return new UnityEngine.Vector3(this.PositionX - this.Offset.x, this.PositionY - this.Offset.y, this.PositionZ);
        }

        /// <summary>
        /// Does nothing without a BaseObject. When the position equals the one applied last time,
        /// the rounded, Offset-adjusted position is written; otherwise the unrounded one is. Both
        /// branches use the Offset-subtracted position, and UseLocalSpace only chooses whether
        /// localPosition or position receives it. Rotation is rebuilt as Euler(0, y, z) when either
        /// angle is dirty, and localScale is set from GetScale, with z at 1, when scale is dirty.
        /// </summary>
        public void ApplyTransform() {
            if (this.baseObject == null) {
            } else {
                if (this.PositionX == this.lastX && this.PositionY == this.lastY && this.PositionZ == this.lastZ) {
                    if (this.UseLocalSpace) {
                        this.baseObject.transform.localPosition = this.GetRoundedLocalPosition();
                    } else {
                        this.baseObject.transform.position = this.GetRoundedLocalPosition();
                    }
                } else if (this.UseLocalSpace) {
                    this.baseObject.transform.localPosition = this.GetLocalPosition();
                } else {
                    this.baseObject.transform.position = this.GetLocalPosition();
                }

                this.lastX = this.PositionX;
                this.lastY = this.PositionY;
                this.lastZ = this.PositionZ;
                if (this.zRotationDirty || this.yRotationDirty) {
                    this.baseObject.transform.rotation = UnityEngine.Quaternion.Euler(0f, this.yRotation, this.zRotation);
                    this.zRotationDirty = false;
                    this.yRotationDirty = false;
                }

                if (this.scaleDirty) {
                    this.baseObject.transform.localScale = this.GetScale();
                    this.scaleDirty = false;
                }
            }
        }

        /// <summary>
        /// Folds angles into degrees from 0 upward. 725 gives 725 - 2 * 360 = 5, and 370.5 gives
        /// 10.5. -30 gives 360 - 30 = 330, by normalizing the positive value and mirroring it.
        /// </summary>
        public static float NormalizeAngle(float angle) {
            if (angle >= 360f) {
                angle -= (int)angle / 360 * 360;
            } else if (angle < 0f) {
                angle = (360f - NormalizeAngle(-angle));
            }

            return angle;
        }

        /// <summary>
        /// Clears the registry, then reads objectsGlobalTransformData from the text file at
        /// RegistryPath. Missing scales default to 1 and missing angles to 0, angles are read as
        /// integers, items with empty names are skipped, and a repeated name overwrites the earlier
        /// values. When createFromTextFile returns null, the registry stays empty.
        /// </summary>
        public static void LoadTransformData() {
            transformRegistry.Clear();
            ni.serialization.JsonSerializer jsonSerializer = ni.serialization.JsonSerializer.createFromTextFile(RegistryPath, false);
            if (jsonSerializer != null) {
                ni.serialization.JsonSerializer.Array array = jsonSerializer.getArray("objectsGlobalTransformData");
                int num = 0;
                int num2 = array.size();
                while (num < num2) {
                    ni.utils.str.Str name = array.getItem(num).getStr("name");
                    float scaleX = array.getItem(num).getFloat("scaleX", 1f);
                    float scaleY = array.getItem(num).getFloat("scaleY", 1f);
                    int angle = array.getItem(num).getInt("angle", 0);
                    int xzAngle = array.getItem(num).getInt("xzAngle", 0);
                    if (!ni.utils.str.Str.isNullOrEmpty(name)) {
                        global::App.Caching.TransformData data = GetOrCreateTransformData(name);
                        data.ScaleX = scaleX;
                        data.ScaleY = scaleY;
                        data.Angle = angle;
                        data.XzAngle = xzAngle;
                    }

                    num++;
                }
            }
        }

        /// <summary>
        /// Writes the records in sorted name order, which keeps the output order stable. It leaves
        /// out default records and default fields, matching the defaults LoadTransformData applies,
        /// so missing fields load back as the same defaults. The JSON goes to a fixed path under
        /// Assets/Resources through TextFileWriter.
        /// </summary>
        public static void SaveTransformData() {
            ni.serialization.JsonSerializer jsonSerializer = new ni.serialization.JsonSerializer();
            ni.serialization.JsonSerializer.Array array = jsonSerializer.addArray("objectsGlobalTransformData", null);
            List<ni.utils.str.Str> list = new List<ni.utils.str.Str>(transformRegistry.Keys);
            list.Sort();
            foreach (ni.utils.str.Str current in list) {
                global::App.Caching.TransformData data = GetOrCreateTransformData(current);
                if (!data.IsDefault()) {
                    ni.serialization.JsonSerializer jsonSerializer2 = array.addItem();
                    jsonSerializer2.@add("name", current);
                    if (data.ScaleX != 1f) {
                        jsonSerializer2.@add("scaleX", data.ScaleX);
                    }

                    if (data.ScaleY != 1f) {
                        jsonSerializer2.@add("scaleY", data.ScaleY);
                    }

                    if (data.Angle != 0f) {
                        jsonSerializer2.@add("angle", data.Angle);
                    }

                    if (data.XzAngle != 0f) {
                        jsonSerializer2.@add("xzAngle", data.XzAngle);
                    }
                }
            }

            string filePath = "Assets/Resources/Common/Config/transformDataRegistry.txt";
            global::EditorFactories.TextFileWriter writer = new global::EditorFactories.TextFileWriter(filePath);
            writer.write(jsonSerializer.serialize());
        }

        /// <summary>
        /// On a miss, stores and returns a new default record, so callers always get a record they
        /// can edit in place.
        /// </summary>
        public static global::App.Caching.TransformData GetOrCreateTransformData(ni.utils.str.Str name) {
            global::App.Caching.TransformData data;
            transformRegistry.TryGetValue(name, out data);
            if (data == null) {
                data = new global::App.Caching.TransformData();
                transformRegistry.Add(name, data);
            }

            return data;
        }
    }

    /// <summary>
    /// Owns tweens for one component: keyed tweens in a red-black tree ordered by KeyComparer, one
    /// per key, and unkeyed tweens in a list. Replacing, destroying or resetting stops and destroys
    /// the tweens affected.
    /// </summary>
    public class TweenManager : global::App.Caching.Component2 {
        private global::App.Collections.RedBlackTree tweensByKey = new global::App.Collections.RedBlackTree(keyComparer);
        private List<global::EditorFactories.IDisposableHandle> unkeyedTweens = new List<global::EditorFactories.IDisposableHandle>();

        /// <summary>
        /// Stops and destroys every tween, passing true. Keyed nodes are removed one at a time from
        /// the minimum, and the minimum is fetched again after each removal because a removal can
        /// restructure the tree.
        /// </summary>
        public override void Reset() {
            for (int i = 0; i < this.unkeyedTweens.Count; i++) {
                global::EditorFactories.IDisposableHandle tween = this.unkeyedTweens[i];
                tween.Stop(true);
                tween.destroy(true);
            }

            global::App.Collections.HeapNode node = this.tweensByKey.MinEntry();
            while (node != null) {
                global::EditorFactories.IDisposableHandle keyedTween = (global::EditorFactories.IDisposableHandle)node.Value;
                keyedTween.Stop(true);
                keyedTween.destroy(true);
                this.tweensByKey.RemoveNode(node);
                node = this.tweensByKey.MinEntry();
            }

            this.tweensByKey.Clear();
            this.unkeyedTweens.Clear();
        }

        public override void Update() {
            global::App.Collections.HeapNode node = this.tweensByKey.MinEntry();
            while (node != null) {
                node = this.tweensByKey.Successor(node);
            }
        }

        /// <summary>
        /// A null key appends to the unkeyed list with no duplicate check. Otherwise the key is
        /// written onto the tween before the search, because the comparer orders by each tween's
        /// own key. If a tween with that key exists, it is stopped and destroyed with false and the
        /// new tween takes over the same node; the key is equal, so the tree order stays valid.
        /// </summary>
        public void AddTween(ni.utils.str.Str key, global::EditorFactories.IDisposableHandle tween) {
            if (key == null) {
                this.unkeyedTweens.Add(tween);
                return;
            }

            tween.SetKey(key);
            global::App.Collections.HeapNode node = this.tweensByKey.Find(tween);
            if (node != null) {
                global::EditorFactories.IDisposableHandle existing = (global::EditorFactories.IDisposableHandle)node.Value;
                existing.Stop(false);
                existing.destroy(false);
                node.Value = tween;
                return;
            }

            this.tweensByKey.Add(tween);
        }

        /// <summary>
        /// Searches with the shared static NullTween as a probe carrying the key, so a lookup needs
        /// no allocation; the one probe is shared by every TweenManager.
        /// </summary>
        public global::EditorFactories.IDisposableHandle GetTween(ni.utils.str.Str key) {
            searchKey.SetKey(key);
            global::App.Collections.HeapNode node = this.tweensByKey.Find(searchKey);
            if (node != null) {
                return (global::EditorFactories.IDisposableHandle)node.Value;
            }

            return null;
        }

        /// <summary>
        /// Stops, destroys and removes the tween for the key; an unknown key does nothing.
        /// </summary>
        public void destroyTween(ni.utils.str.Str key) {
            searchKey.SetKey(key);
            global::App.Collections.HeapNode node = this.tweensByKey.Find(searchKey);
            if (node != null) {
                global::EditorFactories.IDisposableHandle tween = (global::EditorFactories.IDisposableHandle)node.Value;
                tween.Stop(false);
                tween.destroy(false);
                this.tweensByKey.RemoveNode(node);
            }
        }

        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(TweenManager)).GetId();

        private static KeyComparer keyComparer = new KeyComparer();

        private static NullTween searchKey = new NullTween();

        /// <summary>
        /// Orders by Str.CompareTo, with null keys sorted after all non-null keys and two null keys
        /// treated as equal.
        /// </summary>
        private class KeyComparer : System.Collections.IComparer {
            public int Compare(object first, object second) {
                ni.utils.str.Str firstKey = ((global::EditorFactories.IDisposableHandle)first).GetKey();
                ni.utils.str.Str secondKey = ((global::EditorFactories.IDisposableHandle)second).GetKey();
                if (firstKey == null && secondKey == null) {
                    return 0;
                }

                if (firstKey == null) {
                    return 1;
                }

                if (secondKey == null) {
                    return -1;
                }

                return firstKey.CompareTo(secondKey);
            }
        }

        /// <summary>
        /// Handle that does nothing, used only to carry a key for tree searches.
        /// </summary>
        private class NullTween : global::EditorFactories.IDisposableHandle {
            private ni.utils.str.Str key;

            public global::EditorFactories.IDisposableHandle SetLoop(bool value) {
                return null;
            }

            public bool IsRunning() {
                return false;
            }

            public void SetDelay(float value) {
            }

            public void SetCompletedCallback(global::EditorFactories.ClearAction action) {
            }

            public global::EditorFactories.IDisposableHandle Animate(float value, object target, global::EditorFactories.FloatCombiner combiner, global::EditorFactories.ObjectAction action) {
                return null;
            }

            public void destroy(bool suppressCompletedDelegate = false) {
            }

            public void Stop(bool value = false) {
            }

            public void Play(bool value = false) {
            }

            public float GetProgress() {
                return 0f;
            }

            public bool IsCompleted() {
                return false;
            }

            public void Start() {
            }

            public void SetKey(ni.utils.str.Str value) {
                this.key = value;
            }

            public ni.utils.str.Str GetKey() {
                return this.key;
            }
        }
    }

    /// <summary>
    /// ValueGetter starts as a shared delegate made from When, and Reset switches it to one made
    /// from What. Both return 1, and each is created once and shared by all instances. Reset also
    /// clears the queue references through Initialize.
    /// </summary>
    public class WorkQueueFeature : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(WorkQueueFeature)).GetId();
        public ni.game.logic.workqueue.AddEntityToQueueEvent AddEntityEvent;
        public ni.game.logic.workqueue.WorkerBaseFeature Worker;
        public global::App.Data.FeatureCallbackRegistry Queue;
        public bool IsQueued;
        public global::App.Collections.FloatProvider ValueGetter;
        private static global::App.Collections.FloatProvider resetGetter;
        private static global::App.Collections.FloatProvider defaultGetter;

        public WorkQueueFeature() {
            if (defaultGetter == null) {
                defaultGetter = new global::App.Collections.FloatProvider(When);
            }

            this.ValueGetter = defaultGetter;
        }

        public override void Initialize() {
            this.AddEntityEvent = null;
            this.Worker = null;
            this.IsQueued = false;
            this.Queue = null;
        }

        public override void Reset() {
            this.Initialize();
            if (resetGetter == null) {
                resetGetter = new global::App.Collections.FloatProvider(What);
            }

            ValueGetter = resetGetter;
        }

        private static float What() {
            return 1f;
        }

        private static float When() {
            return 1f;
        }
    }

    public class ObjectReference : global::App.Caching.Component2 {
        public static int TypeId = global::App.Caching.TypeIdRegistry.GetForType(typeof(ObjectReference)).GetId();
        public ni.game.based.BaseObject Target;
        public bool IsActive;

        /// <summary>
        /// Drops the target and marks the reference inactive.
        /// </summary>
        public override void Reset() {
            this.Target = null;
            this.IsActive = false;
        }
    }
}
