/*
 * Display object that owns a Unity ParticleSystem. It renders with a pooled HSBA material whose
 * texture and UV bounds come from one frame of an animation atlas. onCreated must run before
 * texturing or playback, because it creates the system and material, and onDestroyEvent returns
 * the material to the pool.
 */
using UnityEngine;
using ni.animation;
using ni.animation.mesh;
using ni.utils.material;
using ni.serialization;
using AppGlobals;
using EditorFactories;

namespace ni.game.based
{
    public class ParticlesObject : DisplayObject
    {
        private ParticleSystem myParticleSystem;
        private ParticleSystemRenderer myRenderer;
        private Material myMaterial;

        public ParticlesObject()
        {

        }

        override protected void onCreated()
        {
            myParticleSystem = addComponent<ParticleSystem>();

            myRenderer = myParticleSystem.GetComponent<ParticleSystemRenderer>();
            // The material comes from MaterialUtils' HSBA allocation and is released in
            // onDestroyEvent.
            myMaterial = MaterialUtils.allocMaterialHSBA("ParticleSystem");
            myRenderer.material = myMaterial;
            myMaterial.shader = MaterialUtils.shaderUVParticles;            
        }

        /// <summary>
        /// Uses the named animation's atlas as the texture and limits the shader to one frame's UV
        /// rectangle. For example, UV (0.25, 0.5) with size (0.25, 0.25) gives X0 = 0.25, Y0 = 0.5,
        /// X1 = 0.5 and Y1 = 0.75.
        /// </summary>
        public void setTextureFromMA(ni.utils.str.Str maName, ni.utils.str.Str sequence, int frameIndex)
        {
            JsonSerializer data = AnimatorRegistry.getJson(maName);
            ni.utils.str.Str atlas = data.getStr("atlas");
            CachedAsset<Texture> texRes = Globals.Scene.TryGetAsset<Texture>(atlas);
            myMaterial.mainTexture = texRes.Asset();

            JsonSerializer mySequenceSerializer = AnimatorRegistry.getSequenceSerializer(data, sequence);
            Frame myFrame = AnimatorRegistry.readFrame(mySequenceSerializer.getArray("frames"), frameIndex);

            myMaterial.SetFloat("_UVX0", myFrame.myUV.x);
            myMaterial.SetFloat("_UVY0", myFrame.myUV.y);
            myMaterial.SetFloat("_UVX1", myFrame.myUV.x + myFrame.myUVSize.x);
            myMaterial.SetFloat("_UVY1", myFrame.myUV.y + myFrame.myUVSize.y);
        }

        public void play()
        {
            myParticleSystem.Play();
        }

        public void stop()
        {
            myParticleSystem.Stop();
        }


        public ParticleSystem ParticleSystem
        {
            get
            {
                return myParticleSystem;
            }
        }

        /// <summary>
        /// Only the class and transform are saved. Texture and emission settings are not written,
        /// so they must be set up again after loading.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("class", GetType().ToString());

            serializeTransformData(serializer);
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            unSerializeTransformData(serializer);

            name = serializer.getString("name", string.Empty);
            // The generic "BaseObject" name is replaced with a more specific default.
            if (name == "BaseObject")
            {
                name = "ParticlesObject";
            }
        }

        override protected void onDestroyEvent()
        {
            MaterialUtils.freeMaterialHSBA(myMaterial);

            base.onDestroyEvent();
        }
    }
    //ParticlesObject
}
