/*
 * Builds a mesh-animated entity from stored parameters and places it in the scene. unSerialize
 * reads the name, sequence, object name, camera, position, scale, rotation, colour adjustment,
 * tiling and bind flag, and fills in a default for each missing key. serialize writes them back
 * but skips any value equal to that default, so reading and then writing produces the same minimal
 * JSON. execute creates the entity through MeshAnimatorSerializer and then configures its name
 * binding, animator, transform, tiling and binding, all in one call.
 */
using UnityEngine;

using AppGlobals;

using A = ni.animation.mesh;
using B = App.Caching;
using C = App.Data;
using D = Events;
using S = ni.manuscript.expressions;
using U = ni.serialization;

namespace ni.manuscript.expressions.functions {
    public class CreateMeshAnimatorExpression : BaseFunctionExpression {
        private ni.utils.str.Str myName;
        private ni.utils.str.Str mySequence;
        private ni.utils.str.Str myObjName;
        private int myCamera;
        private float myX;
        private float myY;
        private float myZ;
        private float myScaleX;
        private float myScaleY;
        private float myAngle;
        private float myXZAngle;
        private bool myBind;
        /// <summary>
        /// The vector holds x hue, y saturation, z lightness and w alpha as floats. In JSON each is
        /// an integer that NumericConversions turns into a float on read and back into an integer
        /// on write.
        /// </summary>
        private Vector4 myHSBA;
        private bool myUseTiling;
        private float myTilingScaleX;
        private float myTilingScaleY;

        public CreateMeshAnimatorExpression() : base("createMeshAnimator") {}

        /// <summary>
        /// Every field of this class is copied onto the base clone. A new field must be added here
        /// and also to serialize and unSerialize, or clones and saved scripts will lose it.
        /// </summary>
        public override S.IManuscriptExpression clone() {
            CreateMeshAnimatorExpression f = (CreateMeshAnimatorExpression) base.clone();
            f.myName = myName;
            f.mySequence = mySequence;
            f.myObjName = myObjName;
            f.myCamera = myCamera;

            f.myX = myX;
            f.myY = myY;
            f.myZ = myZ;

            f.myScaleX = myScaleX;
            f.myScaleY = myScaleY;

            f.myAngle = myAngle;
            f.myXZAngle = myXZAngle;
            f.myBind = myBind;

            f.myHSBA = myHSBA;

            f.myUseTiling = myUseTiling;
            f.myTilingScaleX = myTilingScaleX;
            f.myTilingScaleY = myTilingScaleY;

            return f;
        }

        public override S.IManuscriptExpression create() {
            return new CreateMeshAnimatorExpression();
        }

        public override void serialize(U.JsonSerializer serializer) {
            base.serialize(serializer);

            // name is always written. Every other key is left out when it equals the default that
            // unSerialize applies, so the two methods must agree on defaults.
            serializer.add("name", myName.String);
            if(!ni.utils.str.Str.isNullOrEmpty(mySequence)) serializer.add("sequence", mySequence.String);
            if(!ni.utils.str.Str.isNullOrEmpty(myObjName)) serializer.add("objName", myObjName.String);

            if(myHSBA.x != 0.0f) serializer.add("hue", B.NumericConversions.RoundToInt(myHSBA.x));
            if(myHSBA.y != 0.0f) serializer.add("saturation", B.NumericConversions.RoundPercentToInt(myHSBA.y));
            if(myHSBA.z != 0.0f) serializer.add("lightness", B.NumericConversions.RoundHundredthsToInt(myHSBA.z));
            // Alpha defaults to full opacity, so it is written only when it is below 1 rather than
            // whenever it is nonzero.
            if(myHSBA.w < 1.0f) serializer.add("alpha", B.NumericConversions.RoundCentsToInt(myHSBA.w));

            // 6 is the camera default used by unSerialize, so that value is left out.
            if(myCamera != 6) serializer.add("camera", myCamera);

            if(myX != 0.0f) serializer.add("x", myX);
            if(myY != 0.0f) serializer.add("y", myY);
            if(myZ != 0.0f) serializer.add("z", myZ);

            if(myScaleX != 1.0f) serializer.add("scaleX", myScaleX);
            if(myScaleY != 1.0f) serializer.add("scaleY", myScaleY);

            if(myAngle != 0.0f) serializer.add("angle", myAngle);
            if(myXZAngle != 0.0f) serializer.add("xzAngle", myXZAngle);

            // The tiling scales are written only when tiling is on; on read they still default to
            // 1 when absent.
            if(myUseTiling) {
                serializer.add("useTiling", myUseTiling);

                if(myTilingScaleX != 1.0f) serializer.add("tilingScaleX", myTilingScaleX);
                if(myTilingScaleY != 1.0f) serializer.add("tilingScaleY", myTilingScaleY);
            }

            if(myBind) serializer.add("bind", myBind);
        }

        /// <summary>
        /// Own fields are read before base.unSerialize. Each default here must match the skip
        /// condition in serialize.
        /// </summary>
        public override void unSerialize(U.JsonSerializer serializer) {
            myName = serializer.getStr("name");
            mySequence = serializer.getStr("sequence");
            myObjName = serializer.getStr("objName");

            myCamera = serializer.getInt("camera", 6);

            myX = serializer.getFloat("x", 0);
            myY = serializer.getFloat("y", 0);
            myZ = serializer.getFloat("z", 0);

            myScaleX = serializer.getFloat("scaleX", 1.0f);
            myScaleY = serializer.getFloat("scaleY", 1.0f);

            myAngle = serializer.getFloat("angle", 0);
            myXZAngle = serializer.getFloat("xzAngle", 0);
            myBind = serializer.getBool("bind", false);
            
            // Each colour channel is stored as an integer and converted back with the inverse of
            // the rounding used in serialize, so precision is limited to one integer step in each
            // unit. A missing alpha reads as 100 before conversion.
            float hue = B.NumericConversions.IntToFloat(serializer.getInt("hue", 0));
            float saturation = B.NumericConversions.PercentToFloat(serializer.getInt("saturation", 0));
            float lightness = B.NumericConversions.HundredthsToFloat(serializer.getInt("lightness", 0));
            float alpha = B.NumericConversions.CentsToFloat(serializer.getInt("alpha", 100));
            myHSBA = new Vector4(hue, saturation, lightness, alpha);

            myUseTiling = serializer.getBool("useTiling", false);
            myTilingScaleX = serializer.getFloat("tilingScaleX", 1.0f);
            myTilingScaleY = serializer.getFloat("tilingScaleY", 1.0f);

            base.unSerialize(serializer);
        }

        public override bool execute(Manuscript script, float deltaTime) {
            // The entity is built from myName alone. The following lines assume it has
            // NameBinding, MeshAnimation and TransformController components.
            D.Entity e = new U.MeshAnimatorSerializer(myName).createEntity(null);

            var n = e.GetComponentById<C.NameBinding>(C.NameBinding.TypeId);
            // The entity is renamed only when an object name was given; otherwise it keeps the
            // name the serializer gave it.
            if(!ni.utils.str.Str.isNullOrEmpty(myObjName)) n.SetEntityName(e, myObjName);

            var ma = e.GetComponentById<C.MeshAnimation>(C.MeshAnimation.TypeId);
            A.MeshAnimator m = ma.Animator;
            m.setCameraIndex(myCamera);
            if(!ni.utils.str.Str.isNullOrEmpty(mySequence)) m.setSequence(mySequence, false);
            m.RendererHolder.setHSBA(myHSBA);

            var v = e.GetComponentById<D.TransformController>(D.TransformController.TypeId);
            v.PositionX = myX;
            v.PositionY = myY;
            v.PositionZ = myZ;
            // angle sets the Z rotation and xzAngle sets the Y rotation.
            v.SetZRotation(myAngle);
            v.SetYRotation(myXZAngle);
            v.SetScale(myScaleX, myScaleY);

            // Tiling is reached through a cast to MeshAnimatorImpl. Any other animator type makes
            // the cast throw.
            if(myUseTiling) ((A.MeshAnimatorImpl)ma.Animator).tiling(myTilingScaleX, myTilingScaleY);
            // When bind is set, the finished entity is passed to Globals.Descriptors.bindEntity.
            if(myBind) Globals.Descriptors.bindEntity(e);

            // All setup happens in this one call, so the expression always completes immediately.
            return true;
        }
    }
}
