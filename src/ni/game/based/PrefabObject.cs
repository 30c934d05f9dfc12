/*
 * Display object that wraps one instantiated prefab. The prefab is chosen by resource path and
 * placed at a stored local x/y offset. Loading instantiates the prefab immediately unless it is
 * marked deferred. In that case createPrefab or setFromResource must be called later. Saving
 * writes the path, the deferred flag and the instance's current offset.
 */
using ni.utils.debug;
using ni.utils.str;
using UnityEngine;
using AppGlobals;
using App.Caching;
using App.Math;
using EditorFactories;

namespace ni.game.based
{
    public class PrefabObject : DisplayObject
    {
        protected PrefabObject()
        {
        }

        public IdleChange PrefabActivator;
        /// <summary>
        /// Default prefab path, used until unSerialize or setFromResource changes it.
        /// </summary>
        public Str myResPath = Str.create("Prefabs/smoke");
        private GameObject myPrefabInstance;

        /// <summary>
        /// When true, unSerialize only reads the settings and does not instantiate the prefab.
        /// </summary>
        public bool myIsDeffered = false;
        /// <summary>
        /// Local offset of the instance. It is kept even while no instance exists.
        /// </summary>
        public float myObjectX = 0;
        public float myObjectY = 0;

        override protected void onCreated()
        {
            
        }

        public override void serialize(ni.serialization.JsonSerializer serializer)
        {
            serializer.add("class", GetType().ToString());

            serializer.add("resPath", myResPath);
            serializer.add("deffered", myIsDeffered);

            // The live instance's position overrides the stored offset, so moves made in the scene
            // are saved.
            if (myPrefabInstance != null)
            {
                myObjectX = myPrefabInstance.transform.localPosition.x;
                myObjectY = myPrefabInstance.transform.localPosition.y;
            }
            // Zero offsets are left out. unSerialize reads missing values back as 0.
            if (myObjectX != 0) serializer.add("objX", myObjectX);
            if (myObjectY != 0) serializer.add("objY", myObjectY);

            serializeTransformData(serializer);
        }

        public override void unSerialize(ni.serialization.JsonSerializer serializer)
        {
            myResPath = serializer.getStr("resPath");
            myIsDeffered = serializer.getBool("deffered", false);
            myObjectX = serializer.getFloat("objX", 0);
            myObjectY = serializer.getFloat("objY", 0);

            if (!myIsDeffered)
            {
                // Instantiation uses the offsets read just above.
                setFromResource(myResPath);
            }

            unSerializeTransformData(serializer);

            name = serializer.getString("name", string.Empty);
            if (name == "BaseObject")
            {
                name = "PrefabObject";
            }
        }

        [EditorButton]
        public void createPrefab()
        {
            setFromResource(myResPath);
        }

        public GameObject getPrefabInstance()
        {
            return myPrefabInstance;
        }

        public void destroyPrefabInstance()
        {
            // The field is cleared after destroying, so the next setFromResource does not destroy
            // the old instance a second time.
            BaseObject.destroy(myPrefabInstance);
            myPrefabInstance = null;
        }

        public TPrefabInstance getPrefabInstance<TPrefabInstance>()
        {
            // Requires a live instance. Deferred objects have none until setFromResource runs.
            return myPrefabInstance.GetComponent<TPrefabInstance>();
        }

        /// <summary>
        /// Replaces any current instance with a new copy of the prefab at resPath. The path is
        /// recorded even if the lookup then throws ModuleStateException.
        /// </summary>
        public void setFromResource(Str resPath)
        {
            if (myPrefabInstance != null)
            {
                BaseObject.destroy(myPrefabInstance);
                myPrefabInstance = null;
            }

            myResPath = resPath;
            
            CachedAsset<GameObject> prefabRes = Globals.Scene.TryGetAsset<GameObject>(resPath);
            if (prefabRes == null)
            {
                throw new ModuleStateException("Cannot find resource: " + resPath);
            }

            GameObject prefab = prefabRes.Asset();
            Guard.NullLocalVariable(prefab, "go");
            myPrefabInstance = Instantiate<GameObject>(prefab);
            myPrefabInstance.transform.SetParent(transform);
            // The copy is placed at the stored offset with z = 0 and unit scale relative to this
            // object.
            myPrefabInstance.transform.localPosition = new Vector3(myObjectX, myObjectY, 0);
            myPrefabInstance.transform.localScale = Vector3.one;
        }
    }
}
