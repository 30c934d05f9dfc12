/*
 * Hosts a SplineAnimator built from a named resource as a child of this object, and keeps the name
 * so it can be saved and rebuilt. Loading only stores the name, and onCreated builds the animator
 * when that name is not empty.
 */
using App.Caching;
using App.Data;
using AppGlobals;
using ni;
using ni.animation;
using ni.animation.mesh;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based.uimesh {

    public class SplineAnimatorObject : DisplayObject {

        public SplineAnimator mySplineAnimator;
        private Str myResName = Str.Empty;

        protected override void onCreated() {
            base.onCreated();

            // init if data specified in unserialize method
            if (!Str.isNullOrEmpty(myResName)) {
                initialize(myResName);
            }
        }

        public void initialize(Str resName) {
            // Re-initializing destroys the previous animator first, so the old one does not remain
            // as a child.
            if (mySplineAnimator != null) {
                mySplineAnimator.destroy();
            }

            myResName = resName;

            mySplineAnimator = AnimatorRegistry.createFromResource(myResName, false, false) as SplineAnimator;

            addChild(mySplineAnimator);

            // Scale is reset after parenting, and bounds are then recalculated at that scale.
            mySplineAnimator.transform.localScale = Vector3.one;
            mySplineAnimator.recalculateBounds();

            var entity = mySplineAnimator.getEntity();
            // The entity gets a MeshAnimation pointing at this animator, and its renderer
            // reference is set to the animator's renderer holder.
            var meshAnimation = entity.AddAndGetComponent<MeshAnimation>(Globals.Text.CreateComponent<MeshAnimation>());
            meshAnimation.Animator = mySplineAnimator;

            var rendererHolder = entity.GetComponentById<RendererReference>(RendererReference.TypeId);
            rendererHolder.Renderer = mySplineAnimator.RendererHolder;
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);

            serializer.add("resName", myResName);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            base._unSerializeImpl(serializer, false);

            // Only the name is read here; the animator is built when onCreated runs.
            myResName = serializer.getStr("resName");

            if (callOnCreate) {
                onCreated();
            }
        }
    }
}
