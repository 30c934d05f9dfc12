/*
 * Keeps dots in two places: a per-entity component list with an id set, and static caches loaded
 * from text configs. LoadConfig fills the static side from a list of dot types and an index of
 * per-dot files. CloneDot and DeleteDot change those caches and write each affected dot to its own
 * file, after which SaveGlobalDots rebuilds the index by scanning the dots directory. Static
 * helpers also read dots through an entity's SerializerReference and turn a dot into a world
 * position using the entity's TransformController scale, offset and Z rotation.
 */
using System.Collections.Generic;
using System.IO;
using App.Caching;
using App.Collections;
using EditorFactories;
using Events;
using ni.game.logic;
using ni.game.spots;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
using Entity = App.Caching.Entity;

namespace App.Data
{
    public class DotRegistry : Component2
    {
        public static int TypeId = TypeIdRegistry.GetForType(typeof(DotRegistry)).GetId();
        /// <summary>
        /// Per-instance dot list; GetDotList exposes it directly, and CopyDotsByData edits it on
        /// other entities' components.
        /// </summary>
        private UnorderedList<Dot> querryResults = new UnorderedList<Dot>(8);
        public HashSet<long> dotIds = new HashSet<long>();

        /// <summary>
        /// Static caches shared by every DotRegistry: touchedModels maps id to dot, nodeDots groups
        /// dots by owner, and touchedDotModelsBuffer holds them as a flat list for ForEachDot.
        /// registerTouchedDot and DeleteDot update all three together.
        /// </summary>
        private static HashMap<long, Dot> touchedModels = new HashMap<long, Dot>();
        private static HashMap<Str, UnorderedList<Dot>> nodeDots = new HashMap<Str, UnorderedList<Dot>>();
        private static UnorderedList<Dot> touchedDotModelsBuffer = new UnorderedList<Dot>(8);
        private static readonly List<Str> dotTypes = new List<Str>();
        private static readonly Str dotsConfig = Str.create("Config/dotsConfig");
        private static readonly Str doNotCommitMedotsConfig = Str.create("Config/do_not_commit_me_dotsConfig");
        private static string dotsConfigDir = "Assets/Resources/Common/Config/dots/";

        /// <summary>
        /// Clears only this instance's list and id set; the static caches stay as they are.
        /// </summary>
        public override void Reset()
        {
            querryResults.Clear();
            dotIds.Clear();
        }

        public IIndexedCollection<Dot> GetDotList() => querryResults;

        public override void Update()
        {
            base.Update();
        }

        public void RemoveId(long id) => dotIds.Remove(id);
        public void AddId(long id) => dotIds.Add(id);
        public bool ContainsId(long DOTid) => dotIds.Contains(DOTid);

        /// <summary>
        /// Linear scan comparing myData by reference, so a dot matches only when it holds the very
        /// same Str instance passed in; returns null when none does.
        /// </summary>
        public Dot FindDotByData(Str data)
        {
            for (int i = 0; i < querryResults.Count(); i++)
            {
                if ((object)querryResults.Get(i).myData == (object)data)
                {
                    return querryResults.Get(i);
                }
            }
            return null;
        }

        public void AddDot(Dot dot) => querryResults.Add(dot);

        /// <summary>
        /// If the static cache knows a dot with this id, DeleteDot drops it there and writes a
        /// deleted-flagged file; the dot is then removed from this instance's list whether or not
        /// it was cached.
        /// </summary>
        public void ReplaceDot(Dot dot)
        {
            if (Exists(dot))
            {
                DeleteDot(dot);
            }
            querryResults.Remove(dot);
        }

        /// <summary>
        /// Copies this component's dots into the given list through CopyTo and returns its result;
        /// querryResults itself is not changed.
        /// </summary>
        public List<Dot> AddDots(List<Dot> dots) => querryResults.CopyTo(dots);

        public Dot FindDotById(long id)
        {
            for (int i = 0; i < querryResults.Count(); i++)
            {
                if (querryResults.Get(i).myId == id)
                {
                    return querryResults.Get(i);
                }
            }
            return null;
        }

        public static List<Str> GetKnownDotTypes() => dotTypes;

        /// <summary>
        /// Visits the static dot list in index order and stops at the first dot for which the
        /// predicate returns false.
        /// </summary>
        public static void ForEachDot(DotPredicate p)
        {
            for (int i = 0; i < touchedDotModelsBuffer.Count(); i++)
            {
                Dot dot = touchedDotModelsBuffer.Get(i);
                if (!p(dot))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the live owner bucket built by registerTouchedDot, not a copy, so DeleteDot's
        /// removals show through it.
        /// </summary>
        public static IIndexedCollection<Dot> GetDotsByOwner(Str type)
        {
            return nodeDots.GetValue(type);
        }

        /// <summary>
        /// Clearing every static cache first means a second call rebuilds from disk instead of
        /// adding duplicates. A config file that fails to load yields null and that section is
        /// skipped.
        /// </summary>
        public static void LoadConfig()
        {
            dotTypes.Clear();
            touchedDotModelsBuffer.Clear();
            touchedModels.Clear();
            nodeDots.Clear();
            JsonSerializer dotsConfigDescr = JsonSerializer.createFromTextFile(dotsConfig, false);
            if (dotsConfigDescr != null)
            {
                JsonSerializer.Array dotsTypesGlobalArray = dotsConfigDescr.getArray("dotTypes");
                for (int i = 0; i < dotsTypesGlobalArray.size(); i++)
                {
                    Str typeName = dotsTypesGlobalArray.getItem(i).getStr("type");
                    DotRegistry.dotTypes.Add(typeName);
                }
            }
            dotsConfigDescr = JsonSerializer.createFromTextFile(doNotCommitMedotsConfig, false);
            if (dotsConfigDescr != null)
            {
                JsonSerializer.Array d = dotsConfigDescr.getArray("globalDots");
                for (int i = 0; i < d.size(); i++)
                {
                    Str path = d.getItem(i).getStr("path");
                    JsonSerializer dotConfigModify = JsonSerializer.createFromTextFile(path, false);
                    // Entries whose file fails to load or is flagged deleted are skipped, so a dot
                    // deleted through DeleteDot, whose file is rewritten with that flag, is not
                    // loaded again.
                    if (dotConfigModify == null) continue;
                    bool isModifyDeleted = dotConfigModify.getBool("deleted", false);
                    if (isModifyDeleted) continue;
                    // Absent fields fall back to id 0, position 0 on each axis and visible in
                    // editor.
                    long id = dotConfigModify.getLong("id", 0);
                    Dot dotModelFromFile = new Dot()
                    {
                        myId = id,
                        myData = dotConfigModify.getStr("data"),
                        myOwner = dotConfigModify.getStr("owner"),
                        myPosition = new Vector3(dotConfigModify.getFloat("x", 0),
                                 dotConfigModify.getFloat("y", 0),
                                 dotConfigModify.getFloat("z", 0)),
                        myIsVisibleInEditor = dotConfigModify.getBool("isVisibleInEditor", true)
                    };
                    registerTouchedDot(dotModelFromFile);
                }
            }
        }

        //Регистрация моделей спота в кэше
        private static void registerTouchedDot(Dot val)
        {
            // Nothing here checks for duplicates: registering the same id again appends another
            // entry to the flat list and to the owner bucket.
            touchedDotModelsBuffer.Add(val);
            touchedModels.SetValue(val.myId, val);
            UnorderedList<Dot> fastArray = nodeDots.GetValue(val.myOwner);
            if (fastArray == null)
            {
                fastArray = new UnorderedList<Dot>(8);
                nodeDots.SetValue(val.myOwner, fastArray);
            }
            fastArray.Add(val);

        }

        private static void saveDot(Dot toSave, bool deleted)
        {
            JsonSerializer s = new JsonSerializer();
            s.add("id", toSave.myId);
            s.add("data", toSave.myData.String);
            s.add("owner", toSave.myOwner.String);
            s.add("x", toSave.myPosition.x);
            s.add("y", toSave.myPosition.y);
            s.add("z", toSave.myPosition.z);
            // Visibility and the deleted flag are written only when they differ from the defaults
            // LoadConfig assumes, true and false.
            if (!toSave.myIsVisibleInEditor)
            {
                s.add("isVisibleInEditor", false);
            }
            if (deleted)
            {
                s.add("deleted", true);
            }
            // One file per dot, named by its id; the index file is then rebuilt from the whole
            // directory on every save.
            TextFileWriter saver = new TextFileWriter(dotsConfigDir + toSave.myId.ToString() + ".txt");
            saver.write(s.serialize());
            SaveGlobalDots();
        }

        /// <summary>
        /// Writes the dotTypes list in the same shape LoadConfig parses: a dotTypes array of
        /// objects, each with a type field.
        /// </summary>
        public static void SaveDotTypes()
        {
            JsonSerializer s = new JsonSerializer();
            JsonSerializer.Array dotTypesGlobalArray = s.addArray("dotTypes");

            foreach (Str dotType in DotRegistry.dotTypes)
            {
                JsonSerializer dotTypeJser = dotTypesGlobalArray.addItem();
                dotTypeJser.add("type", dotType.String);
            }
            string globalConfigPath = "Assets/Resources/Common/Config/dotsConfig.txt";
            TextFileWriter saver = new TextFileWriter(globalConfigPath);
            saver.write(s.serialize());
        }
        /// <summary>
        /// False for a dot whose id is not cached; otherwise compares positions with Unity's
        /// Vector3 ==, which tolerates tiny differences.
        /// </summary>
        public static bool IsMoved(Dot dotChanged)
        {
            Dot entityNodeOld = FindById(dotChanged.myId);
            return entityNodeOld != null && dotChanged.myPosition != entityNodeOld.myPosition;
        }
        public static bool Exists(Dot toCheck) => !(FindById(toCheck.myId) == null);

        public static Dot FindById(long id) => touchedModels.GetValue(id);

        /// <summary>
        /// Copies id, data, owner and position into a new Dot, caches it and saves its file.
        /// </summary>
        public static void CloneDot(Dot toTouch)
        {
            Dot copy = new Dot();
            copy.myId = toTouch.myId;
            copy.myData = toTouch.myData;
            copy.myOwner = toTouch.myOwner;
            copy.myPosition = toTouch.myPosition;
            DotRegistry.registerTouchedDot(copy);
            DotRegistry.saveDot(copy, false);
        }

        /// <summary>
        /// Removes the dot from the id map, drops this exact instance from its owner bucket, and
        /// removes every flat-list entry with the same id, saving each removed entry with the
        /// deleted flag. Both loops run backwards so RemoveAt never shifts an index still to be
        /// visited. If no flat-list entry has the id, no file is written.
        /// </summary>
        public static void DeleteDot(Dot toRetouch)
        {
            touchedModels.Remove(toRetouch.myId);
            UnorderedList<Dot> fastArray = nodeDots.GetValue(toRetouch.myOwner);
            if (fastArray != null)
            {
                for (int i = fastArray.Count() - 1; i >= 0; i--)
                {
                    if (fastArray.Get(i) == toRetouch)
                    {
                        fastArray.RemoveAt(i);
                    }
                }
            }
            for (int g = touchedDotModelsBuffer.Count() - 1; g >= 0; g--)
            {
                if (toRetouch.myId == touchedDotModelsBuffer.Get(g).myId)
                {
                    DotRegistry.saveDot(touchedDotModelsBuffer.RemoveAt(g), true);
                }
            }
        }


        /// <summary>
        /// Replaces, in addee's dot list, every dot whose myData is the same Str instance as type
        /// with shapesNode's dots of that data, sharing the Dot objects rather than copying them. A
        /// null or empty type does nothing; both entities are expected to carry a DotRegistry.
        /// </summary>
        public static void CopyDotsByData(Entity shapesNode, Entity addee, Str type)
        {
            if (!Str.isNullOrEmpty(type))
            {
                DotRegistry shapesNodeDotsConsumerComponent = shapesNode.GetComponentById<DotRegistry>(TypeId);
                DotRegistry addeeDotsConsumerComponent = addee.GetComponentById<DotRegistry>(TypeId);

                UnorderedList<Dot> addeeShapes = addeeDotsConsumerComponent.querryResults;
                for (int z = addeeShapes.Count() - 1; z >= 0; z--)
                {
                    if ((object)addeeShapes.Get(z).myData == (object)type)
                    {
                        addeeShapes.RemoveAt(z);
                    }
                }
                UnorderedList<Dot> shapesNodeShapes = shapesNodeDotsConsumerComponent.querryResults;
                for (int k = 0; k < shapesNodeShapes.Count(); k++)
                {
                    Dot dot = shapesNodeShapes.Get(k);
                    if ((object)dot.myData == (object)type)
                    {
                        addeeShapes.Add(dot);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the name is empty, the entity has no SerializerReference, or that
        /// holds no serializer; otherwise the serializer's lookup decides.
        /// </summary>
        public static Dot FindFirstDot(Entity currentCharacter, Str dotName)
        {
            if (!Str.isNullOrEmpty(dotName))
            {
                SerializerReference keyDescriptorComponent = currentCharacter.GetComponentById<SerializerReference>(SerializerReference.TypeId);
                if (keyDescriptorComponent != null && keyDescriptorComponent.Serializer != null)
                {
                    return keyDescriptorComponent.Serializer.getFirstDotByName(dotName);
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing under the same conditions as FindFirstDot; otherwise the serializer fills
        /// the buffer.
        /// </summary>
        public static void LoadDotsInto(Entity currentCharacter, Str dotName, UnorderedList<Dot> dotsNamesBuffer)
        {
            if (!Str.isNullOrEmpty(dotName))
            {
                SerializerReference keyDescriptorComponent = currentCharacter.GetComponentById<SerializerReference>(SerializerReference.TypeId);
                if (keyDescriptorComponent != null && keyDescriptorComponent.Serializer != null)
                {
                    keyDescriptorComponent.Serializer.loadDotsByName(dotName, dotsNamesBuffer);
                }
            }
        }
        public static void LoadDotsIntoList(Entity currentCharacter, Str dotName, List<Dot> dotsNamesBuffer)
        {
            if (!Str.isNullOrEmpty(dotName))
            {
                SerializerReference keyDescriptorComponent = currentCharacter.GetComponentById<SerializerReference>(SerializerReference.TypeId);
                if (keyDescriptorComponent != null && keyDescriptorComponent.Serializer != null)
                {
                    keyDescriptorComponent.Serializer.loadDotsByName(dotName, dotsNamesBuffer);
                }
            }
        }
        public static bool HasDot(Entity entityNode, Str dotName)
        {
            Dot result = FindFirstDot(entityNode, dotName);
            return !(result == null);
        }
        /// <summary>
        /// Fallbacks: a null entity or one without a TransformController gives Vector3.zero; an
        /// entity without the named dot gives its position minus Offset.
        /// </summary>
        public static Vector3 GetDotPosition(Entity nd, Str dotName)
        {
            if (nd == null)
            {
                return Vector3.zero;
            }
            Dot dot = FindFirstDot(nd, dotName);
            TransformController positionComponent = nd.GetComponentById<TransformController>(TransformController.TypeId);
            if (positionComponent == null)
            {
                return Vector3.zero;
            }
            if (dot != null)
            {
                return ComputeDotPosition(nd, dot, positionComponent, false);
            }
            return positionComponent.GetPosition() - positionComponent.Offset;
        }

        //смещение относительно хеллпера в позиции селектора
        public static Vector3 ComputeDotPosition(Entity nd,
                                           Dot selectorDot, TransformController positionComponent = null,
                                           bool asAbsValue = false)
        {
            if (positionComponent == null)
            {
                positionComponent = nd.GetComponentById<TransformController>(TransformController.TypeId);
            }
            // Without a dot the result is the raw position with Offset not subtracted, unlike
            // GetDotPosition's own fallback. With asAbsValue a negative (mirrored) scale is made
            // positive, so the dot is placed as if unflipped.
            if (selectorDot != null)
            {
                float scaleX = positionComponent.GetScaleX();
                float scaleY = positionComponent.GetScaleY();
                if (scaleX < 0.0f && asAbsValue)
                {
                    scaleX = -scaleX;
                }
                if (scaleY < 0.0f && asAbsValue)
                {
                    scaleY = -scaleY;
                }
                Vector3 pos;
                // The pivot dot is matched by Str reference and placed from the bare position; any
                // other dot is placed from position minus Offset. Both scale the dot's x and y but
                // not z, and pull z back by 0.001.
                if ((object)selectorDot.myData == (object)SystemStrings.str_pivot)
                {
                    pos = new Vector3(positionComponent.PositionX + scaleX * selectorDot.myPosition.x,
                        positionComponent.PositionY + scaleY * selectorDot.myPosition.y,
                        positionComponent.PositionZ + selectorDot.myPosition.z - 0.001f);
                }
                else
                {
                    pos = new Vector3(positionComponent.PositionX
                            - positionComponent.Offset.x
                            + scaleX * selectorDot.myPosition.x,
                        positionComponent.PositionY
                            - positionComponent.Offset.y
                            + scaleY * selectorDot.myPosition.y,
                        positionComponent.PositionZ
                            - positionComponent.Offset.z
                            + selectorDot.myPosition.z - 0.001f);
                }
                // Degrees to radians, then a counterclockwise rotation of the point about
                // (PositionX, PositionY). Example: position (10, 5), zero Offset, scale 1, dot at
                // (2, 0), rotation 90: pos is (12, 5), cos is 0 and sin is 1, so x = 10 and y = 5
                // + 2 = 7, giving (10, 7).
                float rotation = positionComponent.GetZRotation() * 0.017453292f;
                float cos = Mathf.Cos(rotation);
                float sin = Mathf.Sin(rotation);
                float x = positionComponent.PositionX + (pos.x - positionComponent.PositionX) * cos
                + (positionComponent.PositionY - pos.y) * sin;
                float y = positionComponent.PositionY + (pos.x - positionComponent.PositionX) * sin
                + (pos.y - positionComponent.PositionY) * cos;
                return new Vector3(x, y, pos.z);
            }
            return positionComponent.GetPosition();
        }
        /// <summary>
        /// Prefers the small selector dot and falls back to the big one; null if the entity has
        /// neither.
        /// </summary>
        public static Dot FindSelectorDot(Entity entity)
        {
            Dot selectorDot = FindFirstDot(entity, SystemStrings.str_smallSelector);
            if (selectorDot == null)
            {
                selectorDot = FindFirstDot(entity, SystemStrings.str_bigSelector);
            }
            return selectorDot;
        }

        /// <summary>
        /// Rebuilds the index from every .txt file under the dots directory, subfolders included,
        /// storing each as Config/dots/ plus the bare file name, so a subfolder's name is not kept.
        /// A missing directory gives an empty array.
        /// </summary>
        public static void SaveGlobalDots()
        {
            JsonSerializer s = new JsonSerializer();
            JsonSerializer.Array globalDotsArray = s.addArray("globalDots");
            string globalDotsConfigPath = "Assets/Resources/Common/Config/do_not_commit_me_dotsConfig.txt";
            string dotsDir = "Assets/Resources/Common/Config/dots/";
            if (Directory.Exists(dotsDir))
            {
                foreach (string file in Directory.GetFiles(dotsDir, "*.txt", SearchOption.AllDirectories))
                {
                    JsonSerializer item = globalDotsArray.addItem();
                    item.add("path", "Config/dots/" + Path.GetFileNameWithoutExtension(file));
                }
            }
            TextFileWriter saver = new TextFileWriter(globalDotsConfigPath);
            saver.write(s.serialize());
        }
    }
}
