using System;
using System.Collections.Generic;
using AnimationEditor;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.game.spots;
using UnityEngine;
using Str = ni.utils.str.Str;

namespace ni.serialization
{

    /// <summary>
    /// Base serializer bound to one entity. It writes the shared fields (decor flag, tags, dots),
    /// and attaches itself to the entity it builds.
    /// </summary>
    public abstract class CommonSerializer : ISerializable
    {
        /// <summary>
        /// A single shared policy instance is added to every entity's ConditionalModifier.
        /// </summary>
        public static DestroyEntityPolicy _DestroyEntityPolicy = new DestroyEntityPolicy();

        private bool myIsDecor;
        protected Entity myEntity;

        public bool isDecor { get { return myIsDecor; } set { myIsDecor = value; } }


        public virtual void unSerialize(JsonSerializer serializer)
        {
            // createEntity (or an entity carrying LabelData) must come first, since myEntity is
            // used without a null check.
            myIsDecor = serializer.getBool("isDecor", false);

            LabelData labelData = myEntity.GetComponentById<LabelData>(LabelData.TypeId);
            labelData.Label = serializer.getString("tags", string.Empty);
        }

        public virtual void serialize(JsonSerializer serializer)
        {
            // Written only when true, because reading defaults to false.
            if (myIsDecor)
                serializer.add("isDecor", myIsDecor);

            LabelData labelData = myEntity.GetComponentById<LabelData>(LabelData.TypeId);

            // Empty tags are left out and read back as an empty string.
            if (!string.IsNullOrEmpty(labelData.Label))
            {
                serializer.add("tags", labelData.Label);
            }
        }
        public abstract void setClickDelegate(VoidCallback clickDelegate);
        public abstract string getInfo();
        /// <summary>
        /// Returns the first dot whose data equals the name, or null when there is no match or no
        /// DotRegistry.
        /// </summary>
        public Dot getFirstDotByName(Str name)
        {
            var dotsCA = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (dotsCA != null)
            {
                var dotsArray = dotsCA.GetDotList();
                for (var i = 0; i < dotsArray.Count(); ++i)
                {
                    var dot = dotsArray.Get(i);
                    if (dot.myData == name)
                        return dot;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to the list without clearing it, so repeated calls accumulate duplicates.
        /// </summary>
        public void loadDotsByName(Str name, UnorderedList<Dot> dotsResult)
        {
            var dotsCA = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (dotsCA != null)
            {
                var dotsArray = dotsCA.GetDotList();
                for (var i = 0; i < dotsArray.Count(); ++i)
                {
                    var dot = dotsArray.Get(i);
                    if (dot.myData == name)
                        dotsResult.Add(dot);
                }
            }
        }

        public void loadDotsByName(Str name, List<Dot> dotsResult)
        {
            var dotsCA = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (dotsCA != null)
            {
                var dotsArray = dotsCA.GetDotList();
                for (var i = 0; i < dotsArray.Count(); ++i)
                {
                    var dot = dotsArray.Get(i);
                    if (dot.myData == name)
                        dotsResult.Add(dot);
                }
            }
        }

        /// <summary>
        /// Adds clones of the dots registered for this object type, so edits to the entity's dots
        /// leave the shared ones unchanged. The entity must have a DotRegistry whenever global dots
        /// exist.
        /// </summary>
        public void addGlobalDots()
        {
            var type = getObjectType();
            var dotsCA = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            var globalDots = DotRegistry.GetDotsByOwner(type);
            if (globalDots != null)
            {
                for (int i = 0; i < globalDots.Count(); i++)
                {
                    dotsCA.AddDot(globalDots.Get(i).clone());
                }
            }
        }

        /// <summary>
        /// Writes only dots that differ from the global dot with the same id. The array is created
        /// lazily, so "dots" is absent when every dot matches.
        /// </summary>
        public virtual void serializeDots(JsonSerializer serializer)
        {
            var dotsCa = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (dotsCa != null && dotsCa.GetDotList().Count() > 0)
            {
                JsonSerializer.Array dotsJsonArray = null;
                for (int i = 0; i < dotsCa.GetDotList().Count(); ++i)
                {
                    var dot = dotsCa.GetDotList().Get(i);
                    var giDot = DotRegistry.FindById(dot.myId);
                    // Unity's Vector3 equality is approximate, so tiny offsets also count as
                    // unchanged and are not saved.
                    if (giDot != null && giDot.myPosition == dot.myPosition)
                        continue;
                    if (dotsJsonArray == null)
                        dotsJsonArray = serializer.addArray("dots");

                    var dotJsonObject = dotsJsonArray.addItem();
                    dotJsonObject.add("id", dot.myId);
                    dotJsonObject.add("data", dot.myData.String);
                    dotJsonObject.add("x", dot.myPosition.x);
                    dotJsonObject.add("y", dot.myPosition.y);
                    dotJsonObject.add("z", dot.myPosition.z);
                    
                    // Written only when false, matching the true default on read.
                    if (!dot.myIsVisibleInEditor)
                        dotJsonObject.add("isVisibleInEditor", dot.myIsVisibleInEditor);
                }
            }

        }

        /// <summary>
        /// A dot whose id already exists only gets its position replaced; its data and visibility
        /// keep their current values. Unknown ids create new dots owned by this object type.
        /// </summary>
        public virtual void unSerializeDots(JsonSerializer serializer)
        {
            var dotsCA = myEntity.GetComponentById<DotRegistry>(DotRegistry.TypeId);
            if (dotsCA != null)
            {
                var objType = getObjectType();
                JsonSerializer.Array dotsArray = serializer.getArray("dots");
                if (dotsArray != null)
                {
                    for (int i = 0; i < dotsArray.size(); ++i)
                    {
                        var dotObject = dotsArray.getItem(i);

                        long id = dotObject.getLong("id", -1L);
                        // Entries without an id (or with a negative one) are skipped.
                        if (id < 0)
                            continue;
                        var dot = dotsCA.FindDotById(id);
                        float x = dotObject.getFloat("x");
                        float y = dotObject.getFloat("y");
                        float z = dotObject.getFloat("z");

                        if (dot == null)
                        {
                            dot = new Dot();
                            dot.myId = id;
                            dot.myData = dotObject.getStr("data");
                            dot.myOwner = objType;
                            dot.myIsVisibleInEditor = dotObject.getBool("isVisibleInEditor", true);
                            dotsCA.AddDot(dot);
                        }

                        dot.myPosition = new Vector3(x, y, z);
                    }
                }
            }
        }

        /// <summary>
        /// A passed-in entity gets no TransformController added. The other components and the
        /// serializer reference are added on every call, so call this once per entity.
        /// </summary>
        public virtual Entity createEntity(Entity entity = null)
        {
            if (entity == null)
            {
                myEntity = (Entity)Globals.Text.CreateEntity();
                myEntity.AddComponent(Globals.Text.CreateComponent<TransformController>());
            }
            else
                myEntity = entity;

            myEntity.AddComponent(Globals.Text.CreateComponent<NameBinding>());
            myEntity.AddComponent(Globals.Text.CreateComponent<LabelData>());
            myEntity.AddComponent(Globals.Text.CreateComponent<GroupMembership>());
            myEntity.AddComponent(Globals.Text.CreateComponent<ResetCounter>());
            myEntity.AddComponent(Globals.Text.CreateComponent<WorkBlackboard>());
            myEntity.AddComponent(Globals.Text.CreateComponent<FlagData>());

            ConditionalModifier destroyModifier = myEntity.AddAndGetComponent<ConditionalModifier>(Globals.Text.CreateComponent<ConditionalModifier>());
            destroyModifier.Modifiers.Add(_DestroyEntityPolicy);

            SerializerReference serializerReference = myEntity.AddAndGetComponent<SerializerReference>(Globals.Text.CreateComponent<SerializerReference>());
            serializerReference.Serializer = this;
            return myEntity;
        }

        /// <summary>
        /// Copies the entity by round-tripping through JSON. A fresh serializer of the same type
        /// builds a new entity and reads what serialize wrote, so only those fields are copied.
        /// Dots are not included unless serialize writes them.
        /// </summary>
        public virtual global::App.Caching.Entity cloneEntity()
        {
            var serializer = new JsonSerializer();
            myEntity.GetComponentById<SerializerReference>(SerializerReference.TypeId).Serializer.serialize(serializer);

            var bladeEntityCloned = create().createEntity();
            bladeEntityCloned.GetComponentById<SerializerReference>(SerializerReference.TypeId).Serializer.unSerialize(serializer);
            return bladeEntityCloned;
        }

        /// <summary>
        /// Needs a public parameterless constructor. Any exception gives null instead, and
        /// cloneEntity does not check for null.
        /// </summary>
        public virtual CommonSerializer create()
        {
            try
            {
                return (CommonSerializer)Activator.CreateInstance(this.GetType());
            }
            catch (Exception)
            {
                return null;
            }
        }

        public virtual Str getObjectType()
        {
            // The NameBinding default name serves as the object type. It is also the owner key for
            // global dots.
            return myEntity.GetComponentById<NameBinding>(NameBinding.TypeId).DefaultName;
        }
    }

}
