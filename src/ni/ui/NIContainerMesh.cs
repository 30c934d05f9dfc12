/*
 * Mesh animator object that registers for updates once created and registers its hover collider
 * again after every mesh change, because each setMesh call can attach a different pooled animator
 * with its own collider. Collider size is loaded with a fallback between two key names.
 */
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
    public class NIContainerMesh : MeshAnimatorObject
    {
        public float myColliderWidth = 1;
        public float myColliderHeight = 1;

        public NIContainerMesh() : base()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            registerForUpdates();
        }

        public override void setMesh(Str resName)
        {
            base.setMesh(resName);
            registerHoverCollider(getCollider());
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            // The "myWindowWidth" key is read first, then "myColliderWidth", and finally 1 if
            // neither is present. Height follows the same order.
            myColliderWidth = serializer.getFloat("myWindowWidth",serializer.getFloat("myColliderWidth", 1));
            myColliderHeight = serializer.getFloat("myWindowHeight",serializer.getFloat("myColliderHeight", 1));

            if (callOnCreate)
            {
                onCreated();
            }
        }

        protected override void onApplyModifications()
        {
        }


        /// <summary>
        /// Lets editor code run the creation step directly.
        /// </summary>
        public void _editor_initialize_NIMeshContainer()
        {
            explicitOnCreated();
        }
    }
}
