/*
 * Wraps a pooled mesh animator as a display object whose resource, sequence, frame, playback,
 * camera, color and tiling settings can be saved to JSON and restored from it. On load,
 * _unSerializeImpl fills the fields first. onCreated then adds the entity components and, when a
 * resource name is set, runs setMesh and applyConfig: setMesh takes an animator from
 * MeshAnimatorPool and returns any previous one, and applyConfig pushes the stored fields onto it.
 * On destroy the animator loses its darkening and color settings and goes back to the pool under
 * its resource name, so a pooled instance comes back with neutral colors.
 */
using System;
using App.Caching;
using App.Collections;
using App.Data;
using AppGlobals;
using ni.animation.mesh;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    public class MeshAnimatorObject : DisplayObject
    {
        #region Fields

        /// <summary>
        /// Resource name of the current animator. It is also the pool key used when the animator is
        /// pushed back, so it must match the name the animator was popped with.
        /// </summary>
        private Str myResName = Str.Empty;
        
        /// <summary>
        /// Numeric sequence index, where -1 means unset. applyConfig skips it and serialize leaves
        /// it out while it is negative.
        /// </summary>
        private int sequence = -1;

        /// <summary>
        /// Named sequence. When it is non-empty, applyConfig uses it in preference to the numeric
        /// index.
        /// </summary>
        private Str sequenceName = Str.Empty;
        
        /// <summary>
        /// Camera index passed to the animator by applyConfig. The default 6 is not written by
        /// serialize and is also the fallback on load, so it round-trips.
        /// </summary>
        private int cameraIndex = 6;

        private int frameIndex = 0;

        /// <summary>
        /// When true, applyConfig starts playback at myFps, or at 30 fps when myFps is zero or
        /// negative.
        /// </summary>
        private bool playAnimation = false;
     
        /// <summary>
        /// When true, applyConfig registers for updates and registers the animator's collider for
        /// hover.
        /// </summary>
        private bool myIsHoverable = false;

        private int myFps;

        /// <summary>
        /// Neutral color: x, y and z are zero and w is one. Being a struct, it is copied into each
        /// instance's myHSBA, so changing one object's color never touches this default.
        /// </summary>
        private static Vector4 DefaultHSBA = new Vector4(0f, 0f, 0f, 1f);

        /// <summary>
        /// Neutral tint: x, y and z are one and w is zero. serialize writes only the tint
        /// components that differ from these.
        /// </summary>
        private static Vector4 DefaultRGBT = new Vector4(1, 1, 1, 0);

        private Vector4 myHSBA = DefaultHSBA;

        private Vector4 myRGBT = DefaultRGBT;
  
        /// <summary>
        /// When true, applyConfig passes the object's own x and y scale to the animator and then
        /// applies tilingScaleX and tilingScaleY.
        /// </summary>
        private bool useTiling = false;

        private float tilingScaleX = 1f;

        private float tilingScaleY = 1f;
        
        #endregion

        #region MeshAnimator
        /// <summary>
        /// Animator currently attached as a child. It stays null until setMesh runs, and
        /// getAABBSize, getBoundsSize, getCollider and applyConfig use it without a null check, so
        /// they need setMesh to have run first.
        /// </summary>
        public MeshAnimatorImpl myMeshAnimator;
        #endregion

        /// <summary>
        /// Created in onCreated with this object passed in, so it is rebuilt each time onCreated
        /// runs.
        /// </summary>
        public MeshAnimatorChange MeshAnimatorObjectApplier;
        
        #region MeshAnimator Constructor

        public MeshAnimatorObject() : base()
        {
        }
        
        #endregion

        /// <summary>
        /// onCreated only takes an animator and applies the config when resName is non-empty. An
        /// empty name still adds the entity components.
        /// </summary>
        public void loadFromResource(Str resName)
        {
            myResName = resName;
            onCreated();
        }

        protected override void onCreated()
        {
            base.onCreated();
            // These components are added on every onCreated call. The name binding copies the
            // object's current name, so set the name before onCreated runs.
            var entity = getEntity();
            entity.AddComponent(Globals.Text.CreateComponent<MeshAnimation>());
            entity.AddComponent(Globals.Text.CreateComponent<WorkBlackboard>());
            entity.AddComponent(Globals.Text.CreateComponent<GroupMembership>());

            var nameBinding = entity.AddAndGetComponent<NameBinding>(Globals.Text.CreateComponent<NameBinding>());
            nameBinding.SetEntityName(entity, Str.create(name));

            // Without a resource name, no animator is taken and myMeshAnimator keeps whatever it
            // held before.
            if (!Str.isNullOrEmpty(myResName))
            {
                setMesh(myResName);
                applyConfig();
            }
            
            MeshAnimatorObjectApplier = new MeshAnimatorChange(this);
            
            // The animator is returned only if one exists and a resource name is set. Colors and
            // darkening are reset first so the next object popping this instance starts neutral.
            addDestroyHandler(new HookHandler(() =>
            {
                if (myMeshAnimator != null && myResName != Str.Empty)
                {
                    EntityUtils.removeDarken(getEntity());
                    
                    myMeshAnimator.RendererHolder.setHSBA(DefaultHSBA);
                    myMeshAnimator.RendererHolder.setRGBT(DefaultRGBT);
                    myMeshAnimator.RendererHolder.setEffectHSBA(DefaultHSBA);
                    myMeshAnimator.RendererHolder.setEffectRGBT(DefaultRGBT);
                        
                    MeshAnimatorPool.pushMeshAnimator(myResName, myMeshAnimator);
                }
            }));
        }

        public EnumDropDownList myAnimationObjectName;
        
        /// <summary>
        /// Creates the dropdown lazily, so both applyMesh and _unSerializeImpl can use it before
        /// anything else has touched it.
        /// </summary>
        private EnumDropDownList getAnimationObjectNameDropDownList()
        {
            if (myAnimationObjectName == null)
            {
                myAnimationObjectName = new EnumDropDownList("MeshAnimatorsNameEnum");
            }
            return myAnimationObjectName;
        }

        /// <summary>
        /// The stored index is the one the animator returns for the name. Empty names, or a call
        /// made with no animator, change nothing.
        /// </summary>
        public void setSequence(Str sequence)
        {
            if (myMeshAnimator != null && !Str.isNullOrEmpty(sequence))
            {
                this.sequence = myMeshAnimator.setSequence(sequence);
            }
        }

        /// <summary>
        /// Stores the given index without checking it. Nothing happens if no animator is attached
        /// yet.
        /// </summary>
        public void setSequence(int sequence)
        {
            if (myMeshAnimator != null)
            {
                myMeshAnimator.setSequence(sequence);
                this.sequence = sequence;
            }
        }

        /// <summary>
        /// The stored frame is updated only when an animator exists, so getFrame reports the last
        /// frame that was actually applied.
        /// </summary>
        public void setFrame(int frameIndex)
        {
            if (myMeshAnimator != null)
            {
                myMeshAnimator.setFrame(frameIndex);
                this.frameIndex = frameIndex;
            }
        }

        public int getFrame()
        {
            return frameIndex;
        }

        /// <summary>
        /// Takes the resource name from the editor dropdown. An empty value skips setMesh and
        /// applyConfig, leaving the current animator attached.
        /// </summary>
        public void applyMesh()
        {
            myResName = Str.create(getAnimationObjectNameDropDownList().Value);
            if (!Str.isNullOrEmpty(myResName))
            {
                setMesh(myResName);
                applyConfig();
            }
        }

        public Vector3 getAABBSize()
        {
            return myMeshAnimator.getAABBSize();
        }

        public Vector3 getBoundsSize()
        {
            return myMeshAnimator.getBoundsSize();
        }

        public void setDarken()
        {
            ni.game.tutorial.TutorialManager.setDarkenHSBA(getEntity());
        }

        /// <summary>
        /// Brings a newly popped or reused animator back to a known start: default sequence, unit
        /// scale, identity rotation, stopped, and on the Default layer. Bounds are recalculated
        /// after the scale and rotation change so they match the new transform.
        /// </summary>
        private void resetMyMeshAnimator()
        {
            myMeshAnimator.setSequence(myMeshAnimator.getDefaultSequence());
            myMeshAnimator.transform.localScale = Vector3.one;
            myMeshAnimator.transform.localRotation = Quaternion.identity;

            myMeshAnimator.TransformDataComponent.SetScale(1, 1);
            myMeshAnimator.TransformDataComponent.SetZRotation(0);
            myMeshAnimator.TransformDataComponent.SetYRotation(0);

            myMeshAnimator.recalculateBounds();
            
            myMeshAnimator.setPlaying(false);

            myMeshAnimator.gameObject.layer = LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Asking for the current name only resets the existing animator, with no pool traffic. For
        /// example, with "a" loaded, setMesh("a") resets in place, while setMesh("b") pushes the
        /// "a" animator back under "a" and pops one for "b". It does not apply the config;
        /// onCreated and applyMesh call applyConfig after it.
        /// </summary>
        public virtual void setMesh(Str resName)
        {
            var entity = getEntity();

            if (myMeshAnimator != null && myResName != Str.Empty)
            {
                if (resName == myResName)
                {
                    resetMyMeshAnimator();
                    return;
                } 
                
                EntityUtils.removeDarken(entity);
                
                myMeshAnimator.RendererHolder.setHSBA(DefaultHSBA);
                myMeshAnimator.RendererHolder.setRGBT(DefaultRGBT);
                myMeshAnimator.RendererHolder.setEffectHSBA(DefaultHSBA);
                myMeshAnimator.RendererHolder.setEffectRGBT(DefaultRGBT);
                    
                MeshAnimatorPool.pushMeshAnimator(myResName, myMeshAnimator);
            }
            
            // The name is updated before popping, so later pushes and the destroy handler use the
            // key of the animator now held.
            myResName = resName;

            myMeshAnimator = MeshAnimatorPool.popMeshAnimator(resName, false);

            // Parents the animator under this object.
            addChild(myMeshAnimator, default, false);

            // Setting up components
            entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId).Animator = myMeshAnimator;
            // The MeshAnimation and RendererReference components are pointed at the new animator
            // so code reading them sees the current instance.
            entity.GetComponentById<RendererReference>(RendererReference.TypeId).Renderer = myMeshAnimator.RendererHolder;

            resetMyMeshAnimator();
            return;
        }

        /// <summary>
        /// A sequence name takes precedence over a numeric index. With neither set, the animator
        /// keeps the default sequence chosen by resetMyMeshAnimator. The stored frame is applied in
        /// every case.
        /// </summary>
        public void applyConfig()
        {
            if (myIsHoverable)
            {
                registerForUpdates();
                registerHoverCollider(getCollider());
            }

            if (!Str.isNullOrEmpty(sequenceName))
            {
                myMeshAnimator.setSequence(sequenceName);
            }else if (sequence >= 0)
            {
                myMeshAnimator.setSequence(sequence);
            } 

            myMeshAnimator.setFrame(frameIndex);

            if (playAnimation)
            {
                if (myFps > 0)
                {
                    myMeshAnimator.setCurrentSequenceFPS(myFps);
                }
                else
                {
                    myMeshAnimator.setCurrentSequenceFPS(30);
                }
                myMeshAnimator.play();
            }
            else
            {
                myMeshAnimator.setPlaying(false);
            }

            myMeshAnimator.setCameraIndex(cameraIndex);

            // Only the base color and tint are set here. The effect color channels stay at the
            // neutral values given when the animator was reset or returned.
            myMeshAnimator.RendererHolder.setHSBA(myHSBA);
            myMeshAnimator.RendererHolder.setRGBT(myRGBT);

            if (useTiling)
            {
                // The tiling step sends the object's own x and y scale to the animator's transform
                // data before applying the tiling factors.
                myMeshAnimator.TransformDataComponent.SetScale(transform.localScale.x, transform.localScale.y);
                myMeshAnimator.tiling(tilingScaleX, tilingScaleY);
            }
        }

        public Str getResName()
        {
            return myResName;
        }

        public Collider getCollider()
        {
            return myMeshAnimator.getCollider();
        }

        /// <summary>
        /// Material access is a no-op here; colors in this class are applied through the animator's
        /// RendererHolder.
        /// </summary>
        protected override void setMaterial(Material material)
        {
        }

        protected override Material getMaterial()
        {
            return null;
        }

        protected override void setMaterialSettings(ni.utils.material.MaterialSettings settings)
        {
        }

        /// <summary>
        /// resName and frameIndex are always written. Every other value is written only when it
        /// differs from the fallback used in _unSerializeImpl, so leaving a key out restores the
        /// same value.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializeTransformData(serializer);
            serializer.add("resName", myResName);

            if (sequence >= 0)
            {
                serializer.add("sequence", sequence);
            }

            if (!Str.isNullOrEmpty(sequenceName))
            {
                serializer.add("sequenceName", sequenceName);
            }

            if (useTiling)
            {
                serializer.add("useTiling", useTiling);
            }
            
            if (NIMathUtils.notEqual(tilingScaleX, 1))
            {
                serializer.add("tilingScaleX", tilingScaleX);
            }
            
            if (NIMathUtils.notEqual(tilingScaleY, 1))
            {
                serializer.add("tilingScaleY", tilingScaleY);
            }

            serializer.add("frameIndex", frameIndex);

            if (playAnimation)
            {
                serializer.add("playAnimation", playAnimation);
            }

            if (myIsHoverable)
            {
                serializer.add("isHoverable", myIsHoverable);
            }

            if (myFps > 0)
            {
                serializer.add("fps", myFps);
            }

            if (cameraIndex != 6)
            {
                serializer.add("camera", cameraIndex);
            }

            // Color channels are stored as integers through NumericConversions, and loading reads
            // them back with the matching ToFloat helpers. Tints are stored as plain floats.
            if (myHSBA.x != 0)
            {
                serializer.add("hue", NumericConversions.RoundToInt(myHSBA.x));
            }

            if (myHSBA.y != 0)
            {
                serializer.add("saturation", NumericConversions.RoundPercentToInt(myHSBA.y));
            }

            if (myHSBA.z != 0)
            {
                serializer.add("lightness", NumericConversions.RoundHundredthsToInt(myHSBA.z));
            }

            // Alpha is written only below 1. When the key is absent, loading passes 100 through
            // CentsToFloat.
            if (myHSBA.w < 1)
            {
                serializer.add("alpha", NumericConversions.RoundCentsToInt(myHSBA.w));
            }

            if (myRGBT.x != 1)
            {
                serializer.add("redTint", myRGBT.x);
            }

            if (myRGBT.y != 1)
            {
                serializer.add("greenTint", myRGBT.y);
            }

            if (myRGBT.z != 1)
            {
                serializer.add("blueTint", myRGBT.z);
            }

            if (myRGBT.w != 0)
            {
                serializer.add("alphaTint", myRGBT.w);
            }
        }

        /// <summary>
        /// Passes false to the base so onCreated runs only once, at the end, after every field
        /// below has been read.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);
            unSerializeTransformData(serializer);

            myResName = serializer.getStr("resName");

            // Keeps the editor dropdown in step with the loaded resource name, so a later
            // applyMesh reloads the same mesh.
            getAnimationObjectNameDropDownList().Value = myResName.String;

            // An object with no name takes its resource name as its name.
            if (string.IsNullOrEmpty(name))
            {
                name = myResName.String;
            }

            sequenceName = serializer.getStr("sequenceName");

            sequence = serializer.getInt("sequence", -1);

            cameraIndex = serializer.getInt("camera", 6);

            frameIndex = serializer.getInt("frameIndex", 0);

            playAnimation = serializer.getBool("playAnimation", false);

            myIsHoverable = serializer.getBool("isHoverable", false);

            myFps = serializer.getInt("fps", 0);

            #region Colors

            var hue = NumericConversions.IntToFloat(serializer.getInt("hue", 0));
            var saturation = NumericConversions.PercentToFloat(serializer.getInt("saturation", 0));
            var lightness = NumericConversions.HundredthsToFloat(serializer.getInt("lightness", 0));
            var alpha = NumericConversions.CentsToFloat(serializer.getInt("alpha", 100));

            myHSBA = new Vector4(hue, saturation, lightness, alpha);

            var redTint = serializer.getFloat("redTint", 1);
            var greenTint = serializer.getFloat("greenTint", 1);
            var blueTint = serializer.getFloat("blueTint", 1);
            var alphaTint = serializer.getFloat("alphaTint", 0);

            myRGBT = new Vector4(redTint, greenTint, blueTint, alphaTint);
            #endregion

            useTiling = serializer.getBool("useTiling", false);

            tilingScaleX = serializer.getFloat("tilingScaleX", 1);

            tilingScaleY = serializer.getFloat("tilingScaleY", 1);

            if (callOnCreate)
            {
                onCreated();
            }
        }
    }
}
