/*
 * Holds a level's placed objects in ordered layers, its spots with a graph linking them, and tasks
 * made from the level's triggers. Loading runs through _unSerializeImpl: objects are rebuilt from
 * the "objects" array and put in their saved layers, updateZOrder gives them depths, buildGraph
 * links the spots, onEntityLoaded binds each entity, and then tasks are made. Each entity's layer
 * number lives in its ResetCounter component and must match the list holding it; addEntity,
 * changeEntityLayer and swapLayers keep the two in step. Edits through addEntity, removeEntity or
 * the move methods recompute neither depths nor links, so updateZOrder and buildGraph must be
 * called afterwards.
 */
using System.Collections.Generic;
using ni.algo.graph;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.spots;
using ni.serialization;
using ni.utils.str;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using UnityEngine;

namespace ni.game.based
{
    public class EELevelObject : LevelObject
    {
        public static float myWorkerRunSpeedCoeff = 1f;
        public static float myWorkerJobSpeedCoeff = 1f;
        public static float myCharacterRunSpeedCoeff = 1f;
        public static float myCharacterJobSpeedCoeff = 1f;

        /// <summary>
        /// Triggers whose action starts with this become tasks, named by the rest of the action, so
        /// "levelTask.build" gives a task "build".
        /// </summary>
        private const string TASK_ACTION_PREFIX = "levelTask.";
        /// <summary>
        /// Value of an object's "type" key that marks a spot when loading, and the stem of the spot
        /// type names "spot0" to "spot2".
        /// </summary>
        private const string SPOT_TYPE = "spot";
        private const int SPOT_TYPES_COUNT = 3;
        /// <summary>
        /// Depth of each layer's z band; updateZOrder fits all of a layer's entities inside one
        /// band.
        /// </summary>
        private const float LAYER_Z_STEP = 10f;
        /// <summary>
        /// Multiplies the summed radii of two spots to give the distance within which buildGraph
        /// links them.
        /// </summary>
        private const float SPOT_LINK_RADIUS_FACTOR = 2f;

        private static readonly List<Str> mySpotTypeNames = createSpotTypeNames();
        private static readonly Str str_BlockedSpot = Str.create("BlockedSpot");

        /// <summary>
        /// The index is the layer number and the order inside a list is draw order, later entries
        /// nearer after updateZOrder. Each entity's ResetCounter value must equal the index of the
        /// list holding it.
        /// </summary>
        private List<List<Entity>> myLayers = new List<List<Entity>>();
        /// <summary>
        /// Every added entity that has a SpotReference, held once each; its indices are the ones
        /// findNearestSpotIndex returns.
        /// </summary>
        private UnorderedList<App.Caching.Entity> mySpots = new UnorderedList<App.Caching.Entity>();
        /// <summary>
        /// Replaced whole by buildGraph and prepareStructure, so a graph taken from getSpotGraph
        /// goes stale after a rebuild.
        /// </summary>
        private Graph<SpotNode> mySpotGraph = new Graph<SpotNode>();
        private List<Task> myTasks = new List<Task>();

        public EELevelObject()
            : base()
        {

        }

        private static List<Str> createSpotTypeNames()
        {
            List<Str> names = new List<Str>();
            for (int i = 0; i < SPOT_TYPES_COUNT; ++i)
            {
                names.Add(Str.create(SPOT_TYPE + i));
            }
            return names;
        }

        public static List<Str> getSpotTypeNames()
        {
            // A copy, so a caller changing the list leaves the shared static one intact.
            return new List<Str>(mySpotTypeNames);
        }

        protected override void prepareStructure(JsonSerializer serializer)
        {
            base.prepareStructure(serializer);

            myLayers.Clear();
            // Layers are sized to GameSettings.LayersNumber() here; addEntity and the other layer
            // methods index these lists, and a layer number beyond them throws.
            for (int i = 0; i < GameSettings.LayersNumber(); ++i)
            {
                myLayers.Add(new List<Entity>());
            }
            mySpots.Clear();
            mySpotGraph = new Graph<SpotNode>();
        }

        // one list of objects; each keeps its layer (the mesh animators' "layerNumber"; spots stand on layer 0)
        public override void serialize(JsonSerializer serializer)
        {
            // Objects are written layer by layer in list order, so loading them back through
            // addEntity restores both layers and draw order within each. An entity with no
            // SerializerReference or no serializer is left out of the file.
            JsonSerializer.Array objects = serializer.addArray("objects");
            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                List<Entity> entities = myLayers[layer];
                for (int i = 0; i < entities.Count; ++i)
                {
                    SerializerReference reference = entities[i].GetComponentById<SerializerReference>(SerializerReference.TypeId);
                    if (reference != null && reference.Serializer != null)
                    {
                        reference.Serializer.serialize(objects.addItem());
                    }
                }
            }

            base.serialize(serializer);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base gets false for callOnCreate; onCreated is called here instead, at the end,
            // once objects, graph and tasks are in place.
            base._unSerializeImpl(serializer, false);

            JsonSerializer.Array objects = serializer.getArray("objects");
            if (objects != null)
            {
                for (int i = 0; i < objects.size(); ++i)
                {
                    Entity entity = createEntity(objects.getItem(i));
                    // The saved layer is clamped to the current layer count: with 5 layers a saved
                    // 7 becomes 4 and a negative one 0, and addEntity then stores the clamped
                    // value.
                    int layer = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value;
                    addEntity(Mathf.Clamp(layer, 0, myLayers.Count - 1), entity);
                }
            }
            // Depths come from list order, so they are set only after every object is in its
            // layer.
            updateZOrder();
            // Must come before onEntityLoaded, since it gives each spot the SpotNode that spot
            // blockers are added to.
            buildGraph();

            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                // A copy, so changes an onEntityLoaded override makes to the layer don't disturb
                // this loop.
                List<Entity> entities = new List<Entity>(myLayers[layer]);
                for (int i = 0; i < entities.Count; ++i)
                {
                    onEntityLoaded(layer, entities[i]);
                }
            }

            createTasks();

            if (callOnCreate)
            {
                onCreated();
            }
        }

        private static Entity createEntity(JsonSerializer objectSerializer)
        {
            CommonSerializer entitySerializer;
            // An object whose "type" is "spot" is rebuilt by SpotSerializer from its int "t" (0
            // when missing); any other object goes to MeshAnimatorSerializer, which reads the
            // whole object. The entity is created first and then filled by unSerialize.
            if (objectSerializer.getString("type", string.Empty) == SPOT_TYPE)
            {
                entitySerializer = new SpotSerializer(objectSerializer.getInt("t", 0));
            }
            else
            {
                entitySerializer = new MeshAnimatorSerializer(objectSerializer);
            }

            Entity entity = entitySerializer.createEntity(null);
            entitySerializer.unSerialize(objectSerializer);
            return entity;
        }

        protected virtual void onEntityLoaded(int layer, App.Caching.Entity entity)
        {
            // While the game is paused, loaded entities are neither bound to descriptors nor
            // placed on spots.
            if (Globals.IsPaused())
            {
                return;
            }
            Globals.Descriptors.bindEntity((Entity)entity);

            // a spot blocker stands on its nearest spot until an unblockSpot action frees it
            GameObjectDescriptor descriptor = Globals.Descriptors.getGameObjectDescriptor((Entity)entity);
            if (descriptor != null && descriptor.isSpotBlocker())
            {
                // The nearest spot is judged in x and y; with no spots at all the blocker stays
                // unplaced. Its spot is also kept on the blocker's blackboard under "BlockedSpot".
                Spot spot = findNearestSpot(entity.GetComponentById<TransformController>(TransformController.TypeId).GetPosition());
                if (spot != null)
                {
                    spot.mySpotData.addBlocker((Entity)entity);
                    entity.GetComponentById<WorkBlackboard>(WorkBlackboard.BlackboardTypeId).values.SetValue(str_BlockedSpot, spot);
                }
            }
        }

        public List<Entity> getEntities(int layer)
        {
            // The live list, not a copy: changes go straight into the layer, bypassing the layer
            // number kept in ResetCounter.
            return myLayers[layer];
        }

        public void addEntity(int layer, Entity entity)
        {
            entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value = layer;
            // Appended last, so the entity is drawn on top of its layer once updateZOrder runs. A
            // spot entity enters mySpots only once, even if added again.
            myLayers[layer].Add(entity);

            if (entity.GetComponentById<SpotReference>(SpotReference.TypeId) != null && !mySpots.Contains(entity))
            {
                mySpots.Add(entity);
            }

            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            if (transformController != null && transformController.BaseObject != null)
            {
                getGridLayer().addChild(transformController.BaseObject, transformController.GetPosition());
            }
        }

        public void removeEntity(App.Caching.Entity entity)
        {
            ResetCounter layerComponent = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
            // If the entity isn't in the layer its ResetCounter names, every layer is searched and
            // it is removed wherever found. The spot graph keeps its node until buildGraph runs
            // again.
            if (!myLayers[layerComponent.Value].Remove((Entity)entity))
            {
                for (int layer = 0; layer < myLayers.Count; ++layer)
                {
                    myLayers[layer].Remove((Entity)entity);
                }
            }
            mySpots.Remove(entity);
        }

        public void changeEntityLayer(int layer, App.Caching.Entity entity)
        {
            ResetCounter layerComponent = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
            // The same layer changes nothing and keeps the entity's draw position; otherwise it
            // goes last in the new layer.
            if (layerComponent.Value == layer)
            {
                return;
            }
            myLayers[layerComponent.Value].Remove((Entity)entity);
            myLayers[layer].Add((Entity)entity);
            layerComponent.Value = layer;
        }

        public void swapLayers(int first, int second)
        {
            List<Entity> firstEntities = myLayers[first];
            myLayers[first] = myLayers[second];
            myLayers[second] = firstEntities;

            // Whole lists trade places, so each entity's stored layer number must be rewritten to
            // its new index.
            setEntitiesLayer(first);
            setEntitiesLayer(second);
        }

        private void setEntitiesLayer(int layer)
        {
            List<Entity> entities = myLayers[layer];
            for (int i = 0; i < entities.Count; ++i)
            {
                entities[i].GetComponentById<ResetCounter>(ResetCounter.TypeId).Value = layer;
            }
        }

        public void moveEntityUpOnLayer(App.Caching.Entity entity)
        {
            List<Entity> entities = myLayers[entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value];
            int index = entities.IndexOf((Entity)entity);
            // One step later in the list, one step nearer after updateZOrder; the last entity, or
            // one not found, stays put.
            if (index != -1 && index < entities.Count - 1)
            {
                entities[index] = entities[index + 1];
                entities[index + 1] = (Entity)entity;
            }
        }

        public void moveEntityDownOnLayer(App.Caching.Entity entity)
        {
            List<Entity> entities = myLayers[entity.GetComponentById<ResetCounter>(ResetCounter.TypeId).Value];
            int index = entities.IndexOf((Entity)entity);
            // One step earlier; the first entity stays, and one not found (index -1) fails the
            // check too.
            if (index > 0)
            {
                entities[index] = entities[index - 1];
                entities[index - 1] = (Entity)entity;
            }
        }

        public void moveEntitiesTopUpOnLayers(List<Entity> entities)
        {
            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                List<Entity> layerEntities = myLayers[layer];
                List<Entity> moved = new List<Entity>();
                // The listed entities are taken out of each layer and appended, keeping their
                // relative order: [a,b,c,d] with b and d listed becomes [a,c,b,d]. Scanning
                // backwards keeps indices valid while removing, and inserting at 0 restores the
                // order.
                for (int i = layerEntities.Count - 1; i >= 0; --i)
                {
                    if (entities.Contains(layerEntities[i]))
                    {
                        moved.Insert(0, layerEntities[i]);
                        layerEntities.RemoveAt(i);
                    }
                }
                layerEntities.AddRange(moved);
            }
        }

        public void moveEntitiesTopDownOnLayers(List<Entity> entities)
        {
            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                List<Entity> layerEntities = myLayers[layer];
                List<Entity> moved = new List<Entity>();
                // As in moveEntitiesTopUpOnLayers, but the listed entities go to the front:
                // [a,b,c,d] with b and d listed becomes [b,d,a,c].
                for (int i = layerEntities.Count - 1; i >= 0; --i)
                {
                    if (entities.Contains(layerEntities[i]))
                    {
                        moved.Insert(0, layerEntities[i]);
                        layerEntities.RemoveAt(i);
                    }
                }
                layerEntities.InsertRange(0, moved);
            }
        }

        public void updateZOrder()
        {
            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                updateZOrder(layer);
            }
        }

        // later layers and later entities of a layer stand nearer to the camera
        public void updateZOrder(int layer)
        {
            List<Entity> entities = myLayers[layer];
            // The band is split into Count+1 steps so no entity reaches its edges: layer 1 with 4
            // entities has step 2, giving z -12, -14, -16 and -18, all inside the band from -10 to
            // -20. An entity with no TransformController keeps its z but still takes a slot.
            float step = LAYER_Z_STEP / (entities.Count + 1);
            for (int i = 0; i < entities.Count; ++i)
            {
                TransformController transformController = entities[i].GetComponentById<TransformController>(TransformController.TypeId);
                if (transformController != null)
                {
                    transformController.PositionZ = -(layer * LAYER_Z_STEP + (i + 1) * step);
                }
            }
        }

        public IIndexedCollection<App.Caching.Entity> getSpots()
        {
            return mySpots;
        }

        public Graph<SpotNode> getSpotGraph()
        {
            return mySpotGraph;
        }

        public int findNearestSpotIndex(Vector3 position)
        {
            // Squared distances are compared in x and y only, since the Vector2 conversion drops
            // z. Gives -1 when there are no spots; on a tie the earlier spot in mySpots wins.
            int nearestIndex = -1;
            float minDistance = float.MaxValue;
            Vector2 point = position;
            for (int i = 0; i < mySpots.Count(); ++i)
            {
                TransformController transformController = mySpots.Get(i).GetComponentById<TransformController>(TransformController.TypeId);
                float distance = (transformController.GetPositionXY() - point).sqrMagnitude;
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestIndex = i;
                }
            }
            return nearestIndex;
        }

        public Spot findNearestSpot(Vector3 position)
        {
            int index = findNearestSpotIndex(position);
            if (index == -1)
            {
                return null;
            }
            return mySpots.Get(index).GetComponentById<SpotReference>(SpotReference.TypeId).Spot;
        }

        // spots link to the spots within twice their radii, and each spot at least to its nearest one
        public void buildGraph()
        {
            mySpotGraph = new Graph<SpotNode>();
            List<SpotNode> nodes = new List<SpotNode>();
            for (int i = 0; i < mySpots.Count(); ++i)
            {
                App.Caching.Entity entity = mySpots.Get(i);
                Spot spot = entity.GetComponentById<SpotReference>(SpotReference.TypeId).Spot;
                // A spot's node is reused while it still belongs to the same entity, with position
                // and type refreshed, so data already added to it, such as blockers, survives a
                // rebuild; otherwise a new SpotNode is made.
                if (spot.mySpotData == null || spot.mySpotData.myEntity != entity)
                {
                    spot.mySpotData = new SpotNode(entity);
                }
                else
                {
                    spot.mySpotData.myPosition = spot.mySpotData.myTransformData.GetPosition();
                    spot.mySpotData.myType = spot.myType;
                }
                mySpotGraph.addNode(spot.mySpotData);
                nodes.Add(spot.mySpotData);
            }

            for (int i = 0; i < nodes.Count; ++i)
            {
                SpotNode node = nodes[i];
                SpotNode nearest = null;
                float nearestDistance = float.MaxValue;
                for (int j = 0; j < nodes.Count; ++j)
                {
                    if (i == j)
                    {
                        continue;
                    }
                    SpotNode other = nodes[j];
                    float distance = ((Vector2)node.myPosition - (Vector2)other.myPosition).magnitude;
                    // Radii 1 and 2 link spots up to (1+2)*2 = 6 apart, measured in x and y only.
                    if (distance <= (node.myRadius + other.myRadius) * SPOT_LINK_RADIUS_FACTOR)
                    {
                        mySpotGraph.connect(node, other);
                    }
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = other;
                    }
                }
                // With at least two spots every spot gets a link, even one with no other spot in
                // range.
                if (nearest != null)
                {
                    mySpotGraph.connect(node, nearest);
                }
            }
        }

        private void createTasks()
        {
            myTasks.Clear();
            Trigger[] triggers = getTriggers();
            for (int i = 0; i < triggers.Length; ++i)
            {
                string action = triggers[i].getAction();
                if (!action.StartsWith(TASK_ACTION_PREFIX))
                {
                    continue;
                }
                Task task = BaseObject.createObject<Task>();
                task.init(action.Substring(TASK_ACTION_PREFIX.Length), triggers[i]);
                // tasks follow their triggers once the gameplay starts: see startTasksListening
                task.stopListening();
                myTasks.Add(task);
            }

            // The tasks made here are destroyed together with the level object.
            addDestroyHandler(delegate ()
            {
                for (int i = 0; i < myTasks.Count; ++i)
                {
                    myTasks[i].destroy();
                }
            }, null);
        }

        public void startTasksListening()
        {
            for (int i = 0; i < myTasks.Count; ++i)
            {
                myTasks[i].stopListening();
                myTasks[i].startListening();
            }
        }

        public int getTasksCount()
        {
            return myTasks.Count;
        }

        public Task getTask(int index)
        {
            return myTasks[index];
        }

        public int getTaskIndex(Task task)
        {
            return myTasks.IndexOf(task);
        }

        public void sortTasks()
        {
            // A stable split, with unfinished tasks first and finished ones after, each keeping
            // its order: [A done, B, C done, D] becomes [B, D, A, C].
            List<Task> sorted = new List<Task>(myTasks.Count);
            for (int i = 0; i < myTasks.Count; ++i)
            {
                if (!myTasks[i].isComplete())
                {
                    sorted.Add(myTasks[i]);
                }
            }
            for (int i = 0; i < myTasks.Count; ++i)
            {
                if (myTasks[i].isComplete())
                {
                    sorted.Add(myTasks[i]);
                }
            }
            myTasks.Clear();
            myTasks.AddRange(sorted);
        }

        public bool isAllTasksCompleted()
        {
            // A level with no tasks never counts as completed.
            if (myTasks.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < myTasks.Count; ++i)
            {
                if (!myTasks[i].isComplete())
                {
                    return false;
                }
            }
            return true;
        }

        public virtual bool upgradeAllBuildings()
        {
            // For each entity whose descriptor has a queueForWork feature with a work-completed
            // feature, that feature's actions run at once, as though the queued work had finished.
            // Each layer is copied so changes the actions make don't disturb the loop; the result
            // is true when any actions ran.
            bool upgraded = false;
            for (int layer = 0; layer < myLayers.Count; ++layer)
            {
                List<Entity> entities = new List<Entity>(myLayers[layer]);
                for (int i = 0; i < entities.Count; ++i)
                {
                    GameObjectDescriptor descriptor = Globals.Descriptors.getGameObjectDescriptor(entities[i]);
                    if (descriptor == null)
                    {
                        continue;
                    }
                    QueueForWorkFeature feature = descriptor.getFeature(SystemStrings.str_queueForWork) as QueueForWorkFeature;
                    if (feature == null)
                    {
                        continue;
                    }
                    FeatureBase completedFeature = feature.getWorkCompletedFeature();
                    if (completedFeature != null)
                    {
                        completedFeature.doActions(entities[i], null);
                        upgraded = true;
                    }
                }
            }
            return upgraded;
        }
    }
}
