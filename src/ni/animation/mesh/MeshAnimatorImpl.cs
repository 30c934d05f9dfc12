/*
 * Plays frame-by-frame animations on one shared mesh. Each frame swaps in new vertices and UVs,
 * and in composite mode the animator drives child part animators through keyframes instead.
 * `_unSerialize` builds the state from JSON: sequences (including per-camera `name/N` variants and
 * In/Out transition sequences), mesh, material, renderer and parts, and it links each transition
 * to its main sequence. `setSequence` goes through `_setSequence`, which picks the camera variant,
 * may first play an in-sequence, forwards the switch to parts and resets frame timing. `update`
 * and `_update` then count down frame time, advance or wrap the frame index, or fire a one-shot
 * end-of-animation delegate; composite updates step one frame at a time so `processKeyFrame` can
 * run tweens and commands. `mySequences`, `mySequencesNames` and `mySequencesMap` share the same
 * sequence index, and during loading `mySequenceIndexDuringSerialization` hands out those indices.
 */
using System;
using System.Collections.Generic;
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.logic;
using ni.serialization;
using ni.utils;
using ni.utils.material;
using ni.utils.math;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;

namespace ni.animation.mesh
{
    public class MeshAnimatorImpl : MeshAnimator
    {
        /// <summary>
        /// Asset path of the texture that `createErrorAnimator` puts on its placeholder material.
        /// </summary>
        private static readonly Str str_Textures_temp_spots = Str.create("Textures/temp/spots");

        /// <summary>
        /// Non-null but empty frame array given to placeholder main sequences created in
        /// `_unSerialize`. `_setSequence` then skips the mesh update, since the length is 0, but
        /// still passes the `frames != null` check when enabling the renderer.
        /// </summary>
        private static Frame[] NO_FRAMES = new Frame[]{};

        /// <summary>
        /// Sequence actually being played. When the chosen sequence has camera variants, this holds
        /// the variant rather than the sequence stored in `mySequences`.
        /// </summary>
        private Sequence myCurrentSequence;
        /// <summary>
        /// Sequence picked by index in `_setSequence` before camera resolution.
        /// `setCurrentSequenceFPS` uses it to reach all camera variants of the playing sequence.
        /// </summary>
        private Sequence myBaseSequence;
        /// <summary>
        /// Index of the frame currently shown; in composite mode it is the keyframe position.
        /// </summary>
        private int myCurFrameIndex;
        /// <summary>
        /// Seconds per frame, set to 1 / FPS in `_setSequence` and `setCurrentSequenceFPS`;
        /// `_update` uses it to convert overshoot into whole frames.
        /// </summary>
        private float mySequenceFrameTime;
        /// <summary>
        /// Time left before the next frame; `_update` counts it down and refills it from
        /// `mySequenceFrameTime`.
        /// </summary>
        private float myCurFrameTime;

        /// <summary>
        /// Mesh whose vertices and uv arrays are overwritten with the current frame's data; it is
        /// freed in `onDestroyEvent`.
        /// </summary>
        private Mesh myMesh;
        /// <summary>
        /// Set by `addPart` for the shadow part type; if several shadow parts are added, the last
        /// one wins. `_sys_setEnabled` enables or disables it together with this animator.
        /// </summary>
        private MeshAnimator myShadow;

        /// <summary>
        /// Registered sequences by index. `registerSequence`, `_sys_addSequence` and
        /// `_sys_removeSequence` keep this list, `mySequencesNames` and `mySequencesMap` in step.
        /// </summary>
        private readonly UnorderedList<Sequence> mySequences = new UnorderedList<Sequence>(8);

        private readonly UnorderedList<Str> mySequencesNames = new UnorderedList<Str>(8);

        /// <summary>
        /// Name-to-sequence lookup used by `setSequence(Str)`, `getSequenceIndex` and the
        /// camera-variant grouping in `processSequence`.
        /// </summary>
        private readonly HashMap<Str, Sequence> mySequencesMap = new HashMap<Str, Sequence>();

        /// <summary>
        /// Child animators in the order `addPart` added them. Keyframes, collider setup, enabling
        /// and sequence switches are forwarded to them.
        /// </summary>
        private readonly List<SequencePart> myParts = new List<SequencePart>();

        /// <summary>
        /// Invoked by `_setSequence` whenever a switch is actually applied; it is not invoked on
        /// the call that defers to an in-sequence.
        /// </summary>
        private VoidCallback myChangedSequenceDelegate = null;

        private bool myHasBase = false;

        /// <summary>
        /// True while an out-sequence plays on the way to stopping; further `stop` calls are
        /// ignored until the out-sequence's end delegate clears it.
        /// </summary>
        private bool isStopping = false;

        /// <summary>
        /// Run once after an in-sequence has finished and the target sequence has been applied,
        /// then cleared.
        /// </summary>
        private VoidCallback myInAnimationHook = null;

        /// <summary>
        /// Frame index last passed to `processKeyFrame`, so the same frame's keyframes are not
        /// processed twice in a row. `_setSequence` resets it to -1 so frame 0 of the new sequence
        /// is processed.
        /// </summary>
        private int lastProcessedFrame = -1;
        /// <summary>
        /// Counts applied `_setSequence` calls on a live object; only the first one may start the
        /// idle sequence at a random frame.
        /// </summary>
        private int mySequenceChangesCount = 0;
        
        /// <summary>
        /// Transition sequences collected by `processPart` during loading and linked to their main
        /// sequences at the end of `_unSerialize`; `myOutSequences` below plays the same role for
        /// out transitions.
        /// </summary>
        private List<Sequence> myInSequences = new List<Sequence>();
        private List<Sequence> myOutSequences = new List<Sequence>();
        /// <summary>
        /// Next free sequence index while loading; `registerSequence` consumes it and increments
        /// it.
        /// </summary>
        private int mySequenceIndexDuringSerialization;
        /// <summary>
        /// Parts added with the up part type; after loading, keyframes addressed to them have their
        /// Z parameter removed.
        /// </summary>
        private List<SequencePart> myUpParts;
        
        public MeshAnimatorImpl()
        {
        }

        // ------------------------------------ PROPERTIES ------------------------------------
        int CurFrameIndex { get => myCurFrameIndex; set => myCurFrameIndex = value; }

        /// <summary>
        /// Remaining time of the current frame; distinct from `SequenceFrameTime`, which is the
        /// full length of one frame.
        /// </summary>
        float CurFrameTime { get => myCurFrameTime; set => myCurFrameTime = value; }

        public float SequenceFrameTime { get => mySequenceFrameTime; set => mySequenceFrameTime = value; }

        // ------------------------------------ INITIALIZE ------------------------------------
        public static MeshAnimator createErrorAnimator()
        {
            // Same placeholder animator as the overload below, with an empty object name.
            return createErrorAnimator(Str.Empty);
        }

        public static MeshAnimator createErrorAnimator(Str objectName)
        {
            // Builds a standalone placeholder: a small circle mesh with a tinted error material.
            // It holds a single one-frame sequence registered as `idle0` at index 0 and used as
            // both the default and idle sequence.
            MeshAnimatorImpl animator = BaseObject.createObject<MeshAnimatorImpl>(null, true);
            animator.myMesh = MeshUtils.createCircleMesh(4, 0.15f);
            animator.myName = Str.create(objectName.String);

            CachedAsset<Texture> texture = Globals.Scene.TryGetAsset<Texture>(str_Textures_temp_spots);

            MeshRenderer meshRenderer = animator.addComponent<MeshRenderer>();
            meshRenderer.material = MaterialUtils.allocMaterialComplexTint("Error - "+objectName.String);
            meshRenderer.material.mainTexture = texture.Asset();
            meshRenderer.material.color = new Color(1f, 1f, 1f, 1f);
            meshRenderer.material.shader = MaterialUtils.shaderHSBA;

            // The renderer holder receives this animator's `foreachPart` iterator and a predicate
            // that is true unless the part type is a technical one per `AnimatorRegistry`.
            animator.myRendererHolder = new RendererHolder(meshRenderer, animator.TransformDataComponent, animator.foreachPart, delegate
             {
                 return !AnimatorRegistry.isTechPartType(animator.myPartType);
             });
            animator.myRendererHolder.Renderer.sharedMaterial = meshRenderer.material;

            MeshFilter meshFilter = animator.addComponent<MeshFilter>();
            meshFilter.mesh = animator.myMesh;

            Sequence sequence = new Sequence {myIndex = 0};
            sequence.myFPS = 1;

            // The only frame reuses the mesh's own vertices and UVs, so applying it leaves the
            // circle mesh unchanged.
            Frame frame = new Frame {myPivot = Vector2.zero, mySize = Vector2.one, uv = animator.myMesh.uv, vertices = animator.myMesh.vertices, myUVSize = Vector2.one, myRotated = false};

            sequence.myFrames = new Frame[] {frame};

            // Index, name list and map all point at the same sequence, matching what
            // `registerSequence` does for loaded animators.
            animator.mySequences.SetItem(0, sequence);
            animator.mySequencesNames.SetItem(0, SystemStrings.str_idle0);

            animator.mySequencesMap.SetValue(SystemStrings.str_idle0, sequence);
            animator.myDefaultSequence = 0;
            animator.myIdleSequence = 0;
            animator.myCurrentSequence = sequence;
            // Not playing, so `_update` returns immediately and the error animator stays on its
            // single frame.
            animator.myPlaying = false;
            return animator;
        }

        public void setChangedSequenceDelegate(VoidCallback changedSequenceDelegate)
        {
            myChangedSequenceDelegate = changedSequenceDelegate;
        }

        private MeshRenderer getRenderer()
        {
            // Assumes the renderer holder was created by `_unSerialize` or `createErrorAnimator`
            // before any caller reaches here.
            return myRendererHolder.Renderer;
        }

        // ------------------------------------ METHODS ------------------------------------
        public override Str getAnimatorType()
        {
            return str_meshAnimator;
        }

        public override Bounds recalculateBounds()
        {
            // Bounds follow the vertices of the frame currently applied, so the result changes
            // with the frame; the value is also cached in `myBounds`.
            myMesh.RecalculateBounds();
            myBounds = myMesh.bounds;
            return myBounds;
        }

        public override bool testAlphaForHit(RaycastHit hit)
        {
            // Checks this renderer first, then each part recursively, and returns true on the
            // first hit.
            if (BaseObject.testAlphaForHit(hit, myRendererHolder.Renderer))
            {
                return true;
            }

            foreach (var part in myParts)
            {
                var meshAnimator = part.mySequencePart;
                if (meshAnimator.testAlphaForHit(hit))
                {
                    return true;
                }
            }
            return false;
        }

        public override void setCameraIndex(int cameraIndex)
        {
            // Only reacts to a real change. It re-applies the current sequence index with
            // `forceSwitching` so the matching camera variant is chosen without replaying an
            // in-sequence, then forwards the camera to every part.
            if (myCurrentCamera != cameraIndex)
            {
                myCurrentCamera = cameraIndex;
                // A camera variant carries its parent's index (see `processSequence`), so this
                // re-selects the parent sequence and resolves the variant anew.
                setSequence(myCurrentSequence.myIndex, true);
                foreach (var part in myParts)
                {
                    var meshAnimator = part.mySequencePart;
                    meshAnimator.setCameraIndex(cameraIndex);
                }
            }
        }

        public override int getCameraIndex()
        {
            return myCurrentCamera;
        }

        public override Str getSequenceName(int sequenceIndex)
        {
            // Index-based lookup into the name list, which shares indices with `mySequences`.
            return mySequencesNames.Get(sequenceIndex);
        }

        public override Sequence getSequence(Str sequenceName)
		{
			return mySequencesMap.GetValue(sequenceName);
		}

		public override UnorderedList<Str> getSequences()
        {
            return mySequencesNames;
        }

        public override int setSequence(Str sequenceName, bool forceSwitching=false)
        {
            // An unknown name falls back to the default sequence, and the returned value is then
            // the default's index rather than -1. For example, with idle0 at index 0,
            // `setSequence("missing")` plays idle0 and returns 0.
            Sequence sequence = mySequencesMap.GetValue(sequenceName);
            if (sequence == null)
            {
                setSequence(getDefaultSequence(), forceSwitching);
                return getDefaultSequence();
            }
            else
            {
                setSequence(sequence.myIndex, forceSwitching);
                return sequence.myIndex;
            }
        }

        public override void setSequence(int sequenceIndex, bool forceSwitching=false)
        {
            // `checkIn` is true here, so a sequence with an in-sequence plays that transition
            // first unless `forceSwitching` is set.
            _setSequence(sequenceIndex, true, forceSwitching);
        }

        public override void stop(VoidCallback endOfAnimation = null)
        {
            
            // An out-sequence is already playing toward a stop; the new callback is dropped.
            if (isStopping)
            {
                return;
            }
            
            _stopFinalization(endOfAnimation);
        }

        private void _stopFinalization(VoidCallback endOfAnimation)
        {
            // With an out-sequence, stopping is deferred: the out-sequence plays and its end
            // delegate performs `base.stop` and calls the callback. Otherwise the animator stops
            // now and the callback runs immediately.
            if (myCurrentSequence != null && myCurrentSequence.outSequence != null)
            {
                isStopping = true;
                createOutAnimation(myCurrentSequence, endOfAnimation);
            }
            else
            {
                base.stop();
                
                if (endOfAnimation != null)
                {
                    isStopping = false;
                    endOfAnimation();
                }
            }
        }

        public override void setEndAnimationHook(VoidCallback endOfAnimation)
        {
            // Replaces any end delegate already on the current sequence. `_update` calls it once
            // and then clears it, so the hook fires at most once per assignment.
            myCurrentSequence.endOfAnimationDelegate = delegate
            {
                endOfAnimation();
                return false;
            };
        }

        private void createOutAnimation(Sequence sequence, VoidCallback endOfAnimation)
        {
            // Deferred part of stopping: stop the base animator, allow `stop` again, then report
            // to the caller.
            VoidCallback ret = delegate
            {
                base.stop();
                isStopping = false;
                if (endOfAnimation != null)
                {
                    endOfAnimation();
                }
            };
            
            // Switched with `checkIn` false and `forceSwitching` true, so the out-sequence itself
            // never triggers an in-sequence.
            _setSequence(sequence.outSequence.myIndex, false, true);
            // The delegate is attached to the out-sequence object and fires from `_update` when
            // that sequence reaches its last frame, or on the next update if it has a single
            // frame.
            sequence.outSequence.endOfAnimationDelegate = delegate
            {
                ret();
                return true;
            };
        }

        private void createInAnimation(Sequence sequence, int sequenceIndex)
        {
            // Runs when the in-sequence ends: switches to the originally requested index with
            // `checkIn` false so the in-sequence is not replayed, then runs and clears
            // `myInAnimationHook`.
            VoidCallback ret = delegate
            {
                _setSequence(sequenceIndex, false, true);
                if (myInAnimationHook != null)
                {
                    myInAnimationHook();
                    myInAnimationHook = null;
                }
            };

            // The registered sequence at the in-sequence's index is looked up so the end delegate
            // lands on the object stored in `mySequences`.
            Sequence inSequence = mySequences.Get(sequence.inSequence.myIndex);
            if (inSequence != null)
            {
                inSequence.endOfAnimationDelegate = delegate
                {
                    ret();
                    return false;
                };
            }

            // The in-sequence is started last, after its end delegate is in place.
            _setSequence(sequence.inSequence.myIndex, false, true);
        }

        private int calculateSequenceFramesCountForComposite()
        {
            // A non-zero `compositeFrameCount` from JSON wins. Otherwise, with more than one
            // keyframe, the length is the frame count of the first independent part (at least 1),
            // and in every other case it is 1. For example, with no stored count, three keyframes
            // and a first independent part with 12 frames, the result is 12.
            if (myCurrentSequence.myFramesCountForComposite == 0)
            {
                UnorderedList<KeyFrame> keyFrames = myCurrentSequence.myKeyFrames;
                if (keyFrames != null && keyFrames.Count() > 1)
                {
                    for (int i = 0, n = myParts.Count; i < n; i++)
                    {
                        SequencePart part = myParts[i];
                        if (part.myIndependent)
                        {
                            int frameCount = part.mySequencePart.SequenceFrameCount;
                            if (frameCount == 0)
                            {
                                return 1;
                            }
                            
                            return frameCount;
                        }
                    }
                }
                
                return 1;
            }
            
            return myCurrentSequence.myFramesCountForComposite;
        }

        private void _setSequence(int sequenceIndex, bool checkIn, bool forceSwitching)
        {
            // Destroyed or dead objects ignore sequence switches entirely, including the counters
            // below.
            if (!isAlive())
            {
                return;
            }
            
            mySequenceChangesCount++;
            lastProcessedFrame = -1;

            // An index with no sequence falls back to the default sequence.
            Sequence sequence = mySequences.Get(sequenceIndex);
            if (sequence == null)
            {
                sequence = mySequences.Get(myDefaultSequence);
            }
            myBaseSequence = sequence;

            // Camera resolution order: the variant for the current camera, then the variant at
            // camera index 6, then the first non-null variant in the list.
            if (sequence.myCameras != null && !sequence.myCameras.IsEmpty())
            {
                //trying to get specific sequence for camera
                if (sequence.myCameras.Get(myCurrentCamera) != null)
                {
                    myCurrentSequence = sequence.myCameras.Get(myCurrentCamera);
                }
                else if (sequence.myCameras.Get(6) != null)
                {
                    myCurrentSequence = sequence.myCameras.Get(6);
                }
                else
                {
                    //sequence not found, so just get any of them
                    for (int i = 0; i < sequence.myCameras.Count(); i++)
                    {
                        if (sequence.myCameras.Get(i) != null)
                        {
                            myCurrentSequence = sequence.myCameras.Get(i);
                            break;
                        }
                    }
                }
            }
            else
            {
                myCurrentSequence = sequence;
            }

            // `myCurrentSequence` already points at the target here. `createInAnimation`
            // immediately switches again to the in-sequence, so the changed-sequence delegate,
            // part updates and timing below run in that nested call instead.
            if (checkIn && !forceSwitching && sequence.inSequence != null)
            {
                createInAnimation(sequence, sequenceIndex);
                return;
            }

            if (myChangedSequenceDelegate != null)
            {
                myChangedSequenceDelegate();
            }

            //update parts
            foreach (SequencePart sequencePart in myParts)
            {
                // Independent parts are switched by sequence name because their own index order
                // can differ; dependent parts receive the same numeric index, which assumes their
                // sequences share this animator's ordering.
                var meshAnimator = sequencePart.mySequencePart;

                if (sequencePart.myIndependent)
                {
                    sequencePart.mySequencePart.setSequence(mySequencesNames.Get(sequenceIndex), forceSwitching);
                }
                else
                {
                    meshAnimator.setSequence(sequenceIndex, forceSwitching);
                }
            }

            var frames = myCurrentSequence.myFrames;
            if (frames!=null && frames.Length>0)
            {
                if (isComposite())
                {
                    // Composite animators animate parts rather than their own frames, so their
                    // length comes from the composite count, not the frame array.
                    SequenceFrameCount = calculateSequenceFramesCountForComposite();
                }
                else
                {
                    SequenceFrameCount = frames.Length;
                }

                // The random start frame applies only to the first applied switch in an unpaused
                // game, when the target is the idle sequence and has more than one frame. In every
                // other case playback starts at frame 0.
                if (Globals.IsPaused() || mySequenceChangesCount != 1 || myIdleSequence != myCurrentSequence.myIndex || frames.Length <= 1)
                {
                    CurFrameIndex = 0;
                }
                else
                {
                    // `setFrame` is called for every index from 0 up to the random value; the last
                    // call leaves `CurFrameIndex` at that value, and in composite mode each call
                    // replays keyframes from the start.
                    var randomFrame = NIMathUtils.randomNormal(0, frames.Length - 1);
                    for (var i = 0; i <= randomFrame; i++)
                    {
                        setFrame(i);
                    }
                }

                // For example, 30 FPS gives about 0.0333 s per frame, and the current frame starts
                // with its full duration.
                SequenceFrameTime = 1f / myCurrentSequence.myFPS;

                CurFrameTime = SequenceFrameTime;

                // Applies the starting frame's geometry immediately instead of waiting for the
                // first `update`.
                Frame frame = frames[CurFrameIndex];
                myMesh.vertices = frame.vertices;
                myMesh.uv = frame.uv;
                updateCollider();
            }

            // Enabled only if the sequence has a frame array, and either the game is paused or
            // `enableAtRuntime` is set.
            setEnabled(frames != null && (Globals.IsPaused() || enableAtRuntime));

            //resolve keyframes
            if (isComposite())
            {
                // `lastProcessedFrame` was reset to -1 above, so frame 0's keyframes always run
                // here after a switch.
                processKeyFrame(0);
            }

            GetComponent<MeshFilter>().sharedMesh.RecalculateBounds();
        }

        void addPartCollider(BaseObjectHolder baseObjectHolder, MeshAnimator part)
        {
            // The part creates its collider reporting to the holder; window events are routed to
            // the holder, and the part becomes the holder's subordinate.
            part.addCollider(baseObjectHolder);
            BaseObjectHolder partColliderHolder = part;
            partColliderHolder.setWindowEventsHandler(baseObjectHolder);
            baseObjectHolder.addSubordinate(partColliderHolder);
        }

        public override void addCollider(BaseObject listener=null)
        {
            // Nothing is added while this renderer is disabled.
            if (!getRenderer().enabled)
            {
                return;
            }
            
            if (isComposite())
            {
                // The caller's listener becomes the holder if given; otherwise this animator acts
                // as holder and registers for updates.
                BaseObjectHolder baseObjectHolder;
                if (listener != null)
                {
                    baseObjectHolder = (BaseObjectHolder) listener;
                }
                else
                {
                    baseObjectHolder = this;
                    baseObjectHolder.registerForUpdates();
                }

                bool anyZone = false;

                foreach(var part in myParts)
                {
                    MeshAnimator meshAnimator = part.mySequencePart;

                    // Hotzone parts get colliders; bounds parts only have `getCollider()` called
                    // on them.
                    if (meshAnimator.PartType == PartTypeEnum.hotzone)
                    {
                        anyZone = true;
                        addPartCollider(baseObjectHolder, meshAnimator);
                    }
                    else if (meshAnimator.PartType == PartTypeEnum.bounds)
                    {
                        meshAnimator.getCollider();
                    }
                }

                // Without any hotzone part, every part except technical types gets a collider
                // instead.
                if (!anyZone)
                {
                    foreach(var part in myParts)
                    {
                        MeshAnimator meshAnimator = part.mySequencePart;

                        if (AnimatorRegistry.isTechPartType(meshAnimator.PartType)) continue;

                        addPartCollider(baseObjectHolder, meshAnimator);
                    }
                }
            }
            else
            {
                base.addCollider(listener);
            }
        }

        public override void removeCollider()
        {
            if (isComposite())
            {
                // Mirrors the composite branch of `addCollider`: unregisters from updates and
                // removes every part's collider.
                unRegisterForUpdates();

                foreach(var part in myParts)
                {
                    part.mySequencePart.removeCollider();
                }
            }
            else
            {
                base.removeCollider();
            }
        }

        public override void updateCollider()
        {
            if (myCollider!=null && !isComposite())
            {
                // Non-composite only. Clearing `sharedMesh` before reassigning the same mesh makes
                // the collider take up the newly written frame vertices, and the cooking options
                // are set to None, as the inline comment says.
                myCollider.sharedMesh = null;
                myCollider.cookingOptions= MeshColliderCookingOptions.None;//telling Unity not to cook the mesh
                myCollider.sharedMesh = myMesh;
            }

            if (isComposite())
            {
                foreach(var part in myParts)
                {
                    part.mySequencePart.updateCollider();
                }
            }

            // For tiled rendering, the current frame's first and third UVs are passed to the
            // material as the UV range through four shader floats.
            if (myRendererHolder != null && myRendererHolder.isTiled())
            {
                Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
                Vector2[] uvs = frame.uv;
                Vector2 uv0 = uvs[0];
                Vector2 uv2 = uvs[2];
                myRendererHolder.Renderer.material.SetFloat("_UVX0", uv0.x);
                myRendererHolder.Renderer.material.SetFloat("_UVY0", uv0.y);
                myRendererHolder.Renderer.material.SetFloat("_UVX1", uv2.x);
                myRendererHolder.Renderer.material.SetFloat("_UVY1", uv2.y);
            }
        }

        public override int getSequenceIndex(Str sequenceName)
        {
            Sequence sequence = mySequencesMap.GetValue(sequenceName);
            if (sequence != null)
            {
                return sequence.myIndex;
            }
            // -1 means the name is not registered.
            return -1;
        }

        public override Sequence getCurrentSequence()
        {
            return myCurrentSequence;
        }

        public override int getCurrentSequenceIndex()
        {
            // For a camera variant this is the parent sequence's index, because variants copy it
            // in `processSequence`.
            return myCurrentSequence.myIndex;
        }

        public override Str getCurrentSequenceName(bool getMainSequenceName=false)
        {
            // With no current sequence, the default sequence's name is returned.
            if (myCurrentSequence == null)
            {
                return mySequencesNames.Get(getDefaultSequence());
            }
            // In/Out transition sequences carry the name of the sequence they belong to, for
            // example the main name derived in `processPart`.
            if (getMainSequenceName && myCurrentSequence.myMainSequenceName != null)
            {
                return myCurrentSequence.myMainSequenceName;
            }

            return mySequencesNames.Get(myCurrentSequence.myIndex);
        }

        public override int getCurrentSequenceFPS()
        {
            return myCurrentSequence.myFPS;
        }

        private void setSequenceCoeff(Sequence sequence, float newFPS)
        {
            // FPS is truncated to an integer, and the speed coefficient is FPS relative to 30. For
            // example, 45 gives FPS 45 and coefficient 1.5, and `_update` scales part time by that
            // coefficient.
            sequence.myFPS = (int)newFPS;
            sequence.mySpeedCoeff = newFPS / 30f;
        }

        private void setSequenceFPSForComposite(Sequence sequence, int fps)
        {
            // Every camera variant is updated as well as the sequence itself, so a later camera
            // switch keeps the same speed.
            if (sequence.myCameras != null)
            {
                for(int i=0;i<sequence.myCameras.Count();i++)
                {
                    Sequence cameraSequence = sequence.myCameras.Get(i);
                    if (cameraSequence != null)
                    {
                        setSequenceCoeff(cameraSequence,fps);
                    }
                }
            }

            setSequenceCoeff(sequence,fps);
        }

        public override void setCurrentSequenceFPS(int fps)
        {
            // Composite changes go through `setSequenceCoeff`, so the speed coefficient changes
            // too. The non-composite branch changes only FPS and recomputes the frame time right
            // away.
            if (isComposite())
            {
                // Both are updated because the current sequence may be a camera variant of the
                // base sequence rather than the base sequence itself.
                setSequenceFPSForComposite(myBaseSequence,fps);
                setSequenceFPSForComposite(myCurrentSequence,fps);
            }
            else
            {
                if (myBaseSequence.myCameras != null)
                {
                    for (int i = 0; i < myBaseSequence.myCameras.Count(); i++)
                    {
                        if (myBaseSequence.myCameras.Get(i) != null)
                        {
                            myBaseSequence.myCameras.Get(i).myFPS = fps;
                        }
                    }
                }
                myCurrentSequence.myFPS = fps;
                SequenceFrameTime = 1f / myCurrentSequence.myFPS;
            }
        }

        public override void setSequenceFPS(Str sequenceName, int fps)
        {
            int sequenceIndex = getSequenceIndex(sequenceName);
            // Unknown names are ignored.
            if (sequenceIndex >= 0)
            {
                if (isComposite())
                {
                    setSequenceFPSForComposite(mySequences.Get(sequenceIndex), fps);
                }
                else
                {
                    mySequences.Get(sequenceIndex).myFPS = fps;
                    // If the changed sequence is playing, `setCurrentSequenceFPS` also refreshes
                    // the frame time and the camera variants.
                    if (sequenceIndex == getCurrentSequenceIndex())
                    {
                        setCurrentSequenceFPS(fps);
                    }
                }
            }
        }

        public override int getCurrentSequenceFrame()
        {
            return CurFrameIndex;
        }

        private void _fitSequenceLength(Sequence sequence, int time)
        {
            // Integer arithmetic: frames × 1000 / time. For example, 24 frames with time 800 gives
            // 30, so FPS 30 and coefficient 1.0; 10 frames with time 2000 gives 5. A result of 0
            // (time above frames × 1000) is raised to 1.
            int coeff = _getSequenceLength(sequence) * 1000 / time;
            if (coeff == 0)
            {
                coeff = 1;
            }
            setSequenceCoeff(sequence, coeff);
        }
        
        public void fitSequenceLength(Sequence sequence, int time)
        {
            // When camera variants exist, only they are fitted; the parent sequence is fitted only
            // if it has no variants.
            if (sequence.myCameras != null)
            {
                for(int i=0;i<sequence.myCameras.Count();i++)
                {
                    Sequence cameraSequence = sequence.myCameras.Get(i);
                    if (cameraSequence != null)
                    {
                        _fitSequenceLength(cameraSequence, time);
                    }
                }
            }
            else
            {
                _fitSequenceLength(sequence, time);
            }
        }
        
        public override void setInSequenceLength(Str sequenceName, int time)
        {
            // Fits the in-sequence of the named sequence; an unknown name or a missing in-sequence
            // is ignored. `setOutSequenceLength` below does the same for the out-sequence.
            int sequenceIndex = getSequenceIndex(sequenceName);
            if (sequenceIndex >= 0)
            {
                Sequence inSequence = mySequences.Get(sequenceIndex).inSequence;
                if (inSequence != null)
                {
                    fitSequenceLength(inSequence, time);
                }
            }
        }

        public override void setOutSequenceLength(Str sequenceName, int time)
        {
            int sequenceIndex = getSequenceIndex(sequenceName);
            if (sequenceIndex >= 0)
            {
                Sequence outSequence = mySequences.Get(sequenceIndex).outSequence;
                if (outSequence != null)
                {
                    fitSequenceLength(outSequence, time);
                }
            }
        }

        private int _getSequenceLength(Sequence sequence)
        {
            // Length used by `_fitSequenceLength`: 0 without frames, the stored composite count in
            // composite mode (0 if none was in the JSON), otherwise the frame count.
            if (sequence.myFrames == null)
            {
                return 0;
            }
            
            if ( isComposite())
            {
                return sequence.myFramesCountForComposite;
            }
            else
            {
                return sequence.myFrames.Length;
            }
        }

        public override void setFrame(int frameIndex)
        {
            // Composite seeking replays from the start. Independent parts go back to frame 0,
            // frame 0's keyframes are processed, and a tiny step of 1% of the frame time is taken.
            // Then each frame up to the target gets a full step plus its keyframes. Nothing
            // happens if the sequence has no keyframes.
            if (isComposite())
            {
                if (myCurrentSequence != null && myCurrentSequence.myKeyFrames!=null)
                {
                    foreach(var meshAnimatorPart in myParts)
                    {
                        MeshAnimator meshAnimator = meshAnimatorPart.mySequencePart;
                        if (meshAnimatorPart.myIndependent)
                        {
                            meshAnimator.setFrame(0);
                        }
                    }

                    //resolve static keyframes
                    processKeyFrame(0);

                    // The step length is the current frame's remaining time at the moment of the
                    // call, not necessarily a full frame.
                    float update = CurFrameTime;
                    float fastUpdate = update * 0.01f;

                    _update(fastUpdate);

                    for(int i=1;i<=frameIndex;i++)
                    {
                        _update(update);
                        processKeyFrame(i);
                    }
                    
                    CurFrameIndex = frameIndex;
                }
            }
            else
            {
                // Out-of-range indices are ignored and leave the current frame unchanged.
                if (frameIndex < myCurrentSequence.myFrames.Length)
                {
                    CurFrameIndex = frameIndex;
                    Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
                    myMesh.vertices = frame.vertices;
                    myMesh.uv = frame.uv;
                    updateCollider();
                }
            }
        }

        public override float getCurrentSequenceFrameTime()
        {
            return CurFrameTime;
        }

        void processKeyFrame(int currentSequenceFrame)
        {
            // Skipped when this frame was the last one processed or the sequence has no keyframes.
            if (lastProcessedFrame == currentSequenceFrame || myCurrentSequence.myKeyFrames == null)
            {
                return;
            }

            bool gotDynamicFrame = false;
            
            UnorderedList<KeyFrame> keyFrames = myCurrentSequence.myKeyFrames;
            int keyFramesCount = keyFrames.Count();
            for (int i = 0; i < keyFramesCount; i++)
            {
                KeyFrame keyFrame = keyFrames.Get(i);

                if (currentSequenceFrame == keyFrame.myFrame)
                {
                    gotDynamicFrame = true;
                }

                // Every keyframe is offered the current frame; whatever tweens `process` returns
                // are started at this frame.
                List<KeyFrame.TweenParam> tweenParams = keyFrame.process(this, keyFrames, keyFrame, i, myGameplayTime);
                if (tweenParams != null)
                {
                    for(int k=0;k<tweenParams.Count;k++)
                    {
                        KeyFrame.TweenParam tweenParam = tweenParams[k];
                        tweenParam.runTween(currentSequenceFrame);
                    }
                }
            }

            // Keyframes whose frame equals the current one additionally start their own tweens and
            // execute their commands on their part.
            if (gotDynamicFrame)
            {
                for (int i = 0; i < keyFramesCount; i++)
                {
                    KeyFrame keyFrame = keyFrames.Get(i);

                    if (currentSequenceFrame == keyFrame.myFrame)
                    {
                        List<KeyFrame.TweenParam> dynamicTweenParams = keyFrame.getTweens();
                        if (dynamicTweenParams != null)
                        {
                            for(int k=0;k<dynamicTweenParams.Count;k++)
                            {
                                KeyFrame.TweenParam tweenParam = dynamicTweenParams[k];
                                tweenParam.runTween(currentSequenceFrame);
                            }
                        }
                        
                        KeyFrameCommand.doCommands(this, keyFrame.myPart, keyFrame.myCommands);
                    }
                }
            }
            
            // Recorded so repeated calls for the same frame, such as from `update`'s remainder
            // step, do nothing.
            lastProcessedFrame = currentSequenceFrame;
        }

        public override void update(float deltaTime, float gameplayDeltaTime)
        {
            // While paused, no time passes for this animator or its parts.
            if (Pause)
            {
                return;
            }

            // Animators flagged for gameplay time use the gameplay delta instead of the real
            // delta.
            float actualTime = myGameplayTime ? gameplayDeltaTime : deltaTime;

            if (isComposite() && myCurrentSequence != null && myCurrentSequence.myKeyFrames!=null)
            {
                // Composite playback is split into whole-frame steps so keyframes for every passed
                // frame get a chance to run. Each step consumes the current frame's remaining
                // time, and whatever is left over is applied as one final partial step.
                int frameCountToUpdate = (int)(actualTime / mySequenceFrameTime);

                for (int i=0 ;i<frameCountToUpdate ;i++)
                {
                    actualTime -= CurFrameTime;

                    _update(CurFrameTime);

                    //resolve keyframes
                    processKeyFrame(CurFrameIndex);
                }

                if (actualTime > 0) {
                    _update(actualTime);
                    //resolve keyframes
                    processKeyFrame(CurFrameIndex);
                }
            }
            else
            {
                // Non-composite animators take the whole delta in one step; frames that are
                // skipped over are not applied individually.
                _update(actualTime);
            }
        }

        private void _update(float dTime)
        {
            // Stopped animators and their parts receive no time.
            if (!myPlaying)
            {
                return;
            }

            // Parts receive time scaled by this sequence's speed coefficient, while this
            // animator's own frame countdown below uses the unscaled delta with the FPS-based
            // frame time.
            float sequenceDTime = dTime * myCurrentSequence.mySpeedCoeff;

            for (int i = 0, n = myParts.Count; i < n; i++)
            {
                MeshAnimator meshAnimator = myParts[i].mySequencePart;
                meshAnimator.update(sequenceDTime, sequenceDTime);
            }

            // A single-frame sequence never advances; its end delegate fires on the first update
            // and is then cleared.
            if (SequenceFrameCount == 1)
            {
                if (myCurrentSequence.endOfAnimationDelegate != null)
                {
                    myCurrentSequence.endOfAnimationDelegate();
                    myCurrentSequence.endOfAnimationDelegate = null;
                }
                
                return;
            }

            CurFrameTime -= dTime;
            if (CurFrameTime < 0)
            {
                float lostTime = 0;
                // Overshoot is turned into whole frames plus a remainder. For example, frame time
                // 0.1, remaining 0.05 and `dTime` 0.27 leave -0.22: `lostTime` is 0.02,
                // `deltaFrame` is (int)2.2 + 1 = 3, and the new remaining time is 0.08.
                lostTime = -CurFrameTime % mySequenceFrameTime;

                int deltaFrame = (int)(-CurFrameTime/mySequenceFrameTime)+1;
                CurFrameTime = mySequenceFrameTime - lostTime;
                CurFrameIndex += deltaFrame;
                // Reaching the last frame fires a pending end delegate once and clamps to the last
                // frame. Otherwise the index wraps: with 5 frames, index 6 becomes 1, and exactly
                // 4 stays 4.
                if (CurFrameIndex >= SequenceFrameCount-1)
                {
                    if (myCurrentSequence.endOfAnimationDelegate != null)
                    {
                        myCurrentSequence.endOfAnimationDelegate();
                        myCurrentSequence.endOfAnimationDelegate = null;
                        CurFrameIndex = SequenceFrameCount - 1;
                    }
                    else
                    {
                        CurFrameIndex = CurFrameIndex % SequenceFrameCount;
                    }
                }

                // Only non-composite animators have per-frame geometry to apply.
                if (!isComposite() && myCurrentSequence.myFrames.Length > 0)
                {
                    Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
                    myMesh.vertices = frame.vertices;
                    myMesh.uv = frame.uv;
                    updateCollider();
                }
            }
        }

        // ------------------------------------ UNSERIALIZE ------------------------------------
        private int parseCamera(Str sequenceNamePart)
        {
            // Any parse failure yields -1, which `processSequence` treats as "not a camera
            // suffix".
            try
            {
                return NIMathUtils.ParseToInt(sequenceNamePart.String);
            }
            catch (Exception)
            {
            }

            return -1;
        }

        private void readFPS(Str sequenceName, Sequence sequence, JsonSerializer sequenceData)
        {
            // A registry FPS for this object and sequence name takes priority; -1 means none, so
            // the JSON value is used.
            int fps = AnimatorRegistry.getFPSFromRegistry(myName.String, sequenceName.String);
            if (fps == -1)
            {
                int frames = 30;
                bool inOrOutSequence = sequenceName.String.Contains("In") || sequenceName.String.Contains("Out");
                int dataFPS = sequenceData.getInt("fps", 0);
                
                // In/Out sequences of non-composite animators stored at 30 FPS with fewer than 30
                // frames are retimed so FPS equals the frame count. For example, 12 frames become
                // FPS 12, which plays the whole transition in one second.
                if (inOrOutSequence && !isComposite() && dataFPS == 30 && sequence.myFrames != null && sequence.myFrames.Length < 30 && sequence.myFrames.Length > 0)
                {
                    dataFPS = sequence.myFrames.Length;
                }

                sequence.myFPS = dataFPS;
                // Speed coefficient relative to 30 frames per second, as in `setSequenceCoeff`.
                sequence.mySpeedCoeff = (float)dataFPS / (float)frames;
            }
            else
            {
                sequence.myFPS = fps;
                sequence.mySpeedCoeff = (float)fps / 30f;
            }
        }

        private void readFrames(Sequence sequence, JsonSerializer sequenceData)
        {
            //read frames
            JsonSerializer.Array framesArray = sequenceData.getArray("frames");
            // Each frame's data is decoded by `AnimatorRegistry.readFrame`; keyframes are read
            // afterward from the same JSON object.
            sequence.myFrames = new Frame[framesArray.size()];
            for (int j = 0; j < framesArray.size(); j++)
            {
                Frame frame = AnimatorRegistry.readFrame(framesArray, j);
                sequence.myFrames[j] = frame;
            }

            //read key frames
            readKeyFrames(sequence, sequenceData);
        }

        private void readKeyFrames(Sequence sequence, JsonSerializer sequenceData)
        {
            JsonSerializer.Array keyFramesArray = sequenceData.getArray("keyframes");
            // Without a keyframes array, the sequence's keyframe list is left as it is, possibly
            // null.
            if (keyFramesArray != null)
            {
                if (sequence.myKeyFrames == null)
                {
                    sequence.myKeyFrames = new UnorderedList<KeyFrame>(8);
                }

                UnorderedList<KeyFrame> keyFrames = sequence.myKeyFrames;
                for (int j = 0; j < keyFramesArray.size(); j++)
                {
                    JsonSerializer keyFrameSerializer = keyFramesArray.getItem(j);
                    KeyFrame keyFrame = new KeyFrame();
                    // Items are written from index 0, so reading into an existing list overwrites
                    // entries at the same positions. The keyframe is stored before it unserializes
                    // itself.
                    keyFrames.SetItem(j, keyFrame);
                    keyFrame.unSerialize(keyFrameSerializer);
                }
            }
        }
        
        public override void addReferencePart(Str referenceName, MeshAnimator part)
        {
            // Named references are stored separately from `myParts`; `getReferencePart` reads them
            // back by the same name.
            myReferences.SetValue(referenceName, part);
        }

        public override void removeReferencePart(Str referenceName)
        {
            myReferences.Remove(referenceName);
        }

        public override MeshAnimator getReferencePart(Str referenceName)
        {
            return myReferences.GetValue(referenceName);
        }

        // ------------------------------ PARTS --------------------------------------
        public override MeshAnimator getPart(Str sequenceName)
        {
            foreach (var part in myParts)
            {
                // Matches by reference, so the `Str` must be the very instance stored by
                // `addPart`; a different instance with the same text does not match.
                if (ReferenceEquals(sequenceName, part.mySequenceName))
                {
                    return part.mySequencePart;
                }
            }    
            return null;
        }

        public override void addPart(Str partName, MeshAnimator part, Vector3 localPosition, PartTypeEnum partType=PartTypeEnum.normal, bool independent=false)
        {
            // The part type is set before the part is attached, so the renderer holder predicates
            // and `addCollider` see it.
            part.PartType = partType;
            
            // Attached at the origin first, then moved to the requested local position.
            addChild(part, Vector3.zero);
            part.transform.localPosition = localPosition;

            SequencePart sequencePart = new SequencePart();
            sequencePart.myIndependent = independent;
            sequencePart.mySequencePart = part;
            sequencePart.mySequenceName = partName;
            // Both name fields start equal.
            sequencePart.myOriginalSequenceName = partName;
            myParts.Add(sequencePart);

            // Shadow and up parts are also remembered separately, for enabling and for Z-stripping
            // after loading.
            if (partType == PartTypeEnum.shadow)
            {
                myShadow = part;
            }
            else if (partType == PartTypeEnum.up)
            {
                if (myUpParts == null)
                {
                    myUpParts = new List<SequencePart>();
                }
                myUpParts.Add(sequencePart);
            }
        }

        public override void removePart(MeshAnimator part)
        {
            // In composite mode, keyframes that target the removed part are deleted from every
            // sequence and every camera variant. Removal runs backwards so `RemoveAt` does not
            // skip the next entry.
            if (isComposite())
            {
                for (int sequenceIndex=0; sequenceIndex < mySequences.Count(); sequenceIndex++)
                {
                    Sequence sequence = mySequences.Get(sequenceIndex);
                    if (sequence.myKeyFrames!=null)
                    {
                        for (int i = sequence.myKeyFrames.Count() - 1; i >=0; i--)
                        {
                            KeyFrame keyFrame = sequence.myKeyFrames.Get(i);
                            if (keyFrame.getPart(this) == part)
                            {
                                sequence.myKeyFrames.RemoveAt(i);
                            }
                        }

                        // Called after the removals, once per sequence that has keyframes.
                        sequence._resetKeyFrames();
                    }

                    if (sequence.myCameras != null)
                    {
                        for (int i = 0; i < sequence.myCameras.Count(); i++)
                        {
                            Sequence keyFrameSequence = sequence.myCameras.Get(i);
                            if (keyFrameSequence != null && keyFrameSequence.myKeyFrames != null)
                            {
                                for (int j = keyFrameSequence.myKeyFrames.Count() - 1; j >= 0; j--)
                                {
                                    KeyFrame keyFrame = keyFrameSequence.myKeyFrames.Get(j);
                                    if (keyFrame.getPart(this) == part)
                                    {
                                        keyFrameSequence.myKeyFrames.RemoveAt(j);
                                    }
                                }

                                keyFrameSequence._resetKeyFrames();
                            }
                        }
                    }
                }
            }

            // Only the first `myParts` entry for this animator is removed.
            for (int i=0; i < myParts.Count; i++)
            {
                SequencePart sequencePart = myParts[i];
                if (sequencePart.mySequencePart == part)
                {
                    myParts.RemoveAt(i);
                    break;
                }
            }
        }

        public override List<SequencePart> getParts()
        {
            return myParts;
        }

        private void foreachPart(PartDelegate partDelegate)
        {
            // Passes each part's renderer holder to the callback; this is the iterator handed to
            // `RendererHolder` at construction.
            for (int i = 0, n = myParts.Count; i < n; i++)
            {
                partDelegate(myParts[i].mySequencePart.RendererHolder);
            }
        }

        // ------------------------------ UNSERIALIZATION ------------------------------
        public override void unSerialize(JsonSerializer serializer)
        {
            // Loads every sequence with in/out handling, because no specific sequence is given.
            _unSerialize(serializer);
        }

        public void _sys_addSequence(Str sequenceName, Sequence sequence)
        {
            // Appends the sequence at the next index and registers it under that index and name.
            int sequencesCount = mySequences.Count();
            sequence.myIndex = sequencesCount;

            mySequences.SetItem(sequencesCount, sequence);

            mySequencesNames.SetItem(sequencesCount, sequenceName);
            mySequencesMap.SetValue(sequenceName, sequence);
            // Non-positive FPS becomes 30; the speed coefficient is not touched.
            if (sequence.myFPS<=0)
            {
                sequence.myFPS = 30;
            }

            // The `idle0` name is recognized by reference identity and becomes the default
            // sequence.
            if (ReferenceEquals(sequenceName, SystemStrings.str_idle0))
            {
                myDefaultSequence = sequencesCount;
            }
        }

        public void _sys_removeSequence(Str sequenceName)
        {
            // Removes the sequence from the map, list and names, then renumbers every remaining
            // sequence's index to its new position.
            Sequence removedSequence = mySequencesMap.GetValue(sequenceName);
            mySequencesMap.Remove(sequenceName);
            mySequences.RemoveAt(removedSequence.myIndex);

            // Default index adjustment: for example, default 3 with index 1 removed becomes 2. If
            // the default itself is removed, the first `idle0` found during renumbering takes
            // over, else index 0.
            if (myDefaultSequence == removedSequence.myIndex)
            {
                myDefaultSequence = -1;
            }
            else if (myDefaultSequence > removedSequence.myIndex)
            {
                myDefaultSequence--;
            }

            mySequencesNames.RemoveAt(removedSequence.myIndex);
            
            for(int i=0;i<mySequences.Count();i++)
            {
                Sequence sequence = mySequences.Get(i);
                sequence.myIndex = i;

                if (myDefaultSequence == -1 && ReferenceEquals(mySequencesNames.Get(i), SystemStrings.str_idle0))
                {
                    myDefaultSequence = i;
                }
            }

            if (myDefaultSequence == -1)
            {
                myDefaultSequence = 0;
            }
        }

        protected override void _sys_setEnabled()
        {
            // Skipped until a renderer exists.
            if (getRenderer() != null)
            {
                // Effective state is enabled and visible; it is pushed to every part, this
                // renderer and the shadow.
                bool enableState = isEnabled() && Visible;

                foreach(var part in myParts)
                {
                    MeshAnimator meshAnimator = part.mySequencePart;
                    meshAnimator.setEnabled(enableState);
                }

                getRenderer().enabled = enableState;

                MeshAnimator shadow = getShadow();
                if (shadow != null)
                {
                    shadow.setEnabled(enableState);
                }
            }
        }

        // ------------------------------ MISC ------------------------------
        public override MeshAnimator getShadow()
        {
            // Shadow part registered by `addPart`, or null.
            return myShadow;
        }

        // ------------------------------ helper methods ------------------------------
        private Sequence processSequence(JsonSerializer sequenceData, Str sequenceName)
        {
            // Builds one sequence from JSON at the current loading index.
            Sequence sequence = new Sequence();
            sequence.myIndex = mySequenceIndexDuringSerialization;

            int compositeFrameCount = sequenceData.getInt("compositeFrameCount", 0);
            
            if (compositeFrameCount != 0)
            {
                sequence.myFramesCountForComposite = compositeFrameCount;
            }

            // A name of the form `walk/2`, where the second piece parses to a camera index of 0 or
            // more, is treated as the camera-2 variant of `walk` rather than as its own sequence.
            Str[] sequenceContainer = sequenceName.split('/');
            if (sequenceContainer.Length == 2)
            {
                int cameraIndex = parseCamera(sequenceContainer[1]);

                if (cameraIndex >= 0)
                {
                    sequenceName = sequenceContainer[0];
                    // The parent is created and registered on first sight, with FPS but no frames.
                    // Later variants of the same name reuse it.
                    Sequence customSequence = mySequencesMap.GetValue(sequenceName);
                    if (customSequence == null)
                    {
                        customSequence = new Sequence();
                        customSequence.myIndex = mySequenceIndexDuringSerialization;
                        if (compositeFrameCount != 0)
                        {
                            customSequence.myFramesCountForComposite = compositeFrameCount;
                        }
                        readFPS(sequenceName, customSequence, sequenceData);
                        registerSequence(customSequence, sequenceName);
                    }

                    // The variant shares the parent's index and is stored only in the parent's
                    // camera list; it is never registered itself, so `mySequences` holds only the
                    // parent.
                    sequence.myIndex = customSequence.myIndex;
                    
                    if (compositeFrameCount != 0)
                    {
                        sequence.myFramesCountForComposite = compositeFrameCount;
                    }

                    if (customSequence.myCameras == null)
                    {
                        customSequence.myCameras = new UnorderedList<Sequence>(8);
                    }
                    customSequence.myCameras.SetItem(cameraIndex, sequence);

                    readFrames(sequence, sequenceData);
                    readFPS(sequenceName, sequence, sequenceData);

                    return sequence;
                }

                // A two-piece name whose second piece is not a camera index is loaded as an
                // ordinary sequence under its full name.
                readFrames(sequence, sequenceData);
                readFPS(sequenceName, sequence, sequenceData);
            }
            else
            {
                readFrames(sequence, sequenceData);
                readFPS(sequenceName, sequence, sequenceData);
            }

            registerSequence(sequence, sequenceName);
            return sequence;
        }

        private void registerSequence(Sequence sequence, Str sequenceName)
        {
            // Places the sequence at the current loading index in both the list and the name list,
            // and maps its name. The name is recognized as `idle0` by reference identity.
            mySequences.SetItem(mySequenceIndexDuringSerialization, sequence);
            
            mySequencesNames.SetItem(mySequenceIndexDuringSerialization, sequenceName);
            mySequencesMap.SetValue(sequenceName, sequence);

            if (ReferenceEquals(sequenceName, SystemStrings.str_idle0))
            {
                myDefaultSequence = mySequenceIndexDuringSerialization;
                // `idle0` becomes both the default sequence and the idle sequence that
                // `_setSequence` may start at a random frame.
                myIdleSequence = mySequenceIndexDuringSerialization;
            }

            mySequenceIndexDuringSerialization++;
        }

        private bool processPart(JsonSerializer sequenceData, Str sequenceName)
        {
            // A found position (not -1) marks the entry as a transition-like name; the prefix
            // before that position becomes the main sequence name.
            int inOrOutIndex = StringUtils.indexOfCapitalLetter(sequenceName.String, 0);

            if (inOrOutIndex != -1)
            {
                if (sequenceName.String.Contains("In"))
                {
                    // Loaded normally, then the registered sequence at the returned index is
                    // fetched. For a camera variant, that is the parent, so the parent is what
                    // gets linked; it is added only once even when several camera variants exist.
                    Sequence tempSequence = processSequence(sequenceData, sequenceName);
                    tempSequence = mySequences.Get(tempSequence.myIndex);
                    if (!myInSequences.Contains(tempSequence))
                    {
                        // For example, if the position is 4 for `walkIn`, the main sequence name
                        // is `walk`.
                        tempSequence.myMainSequenceName = Str.create(sequenceName.String.Substring(0, inOrOutIndex));
                        myInSequences.Add(tempSequence);
                    }

                    return true;
                }
                
                if (sequenceName.String.Contains("Out"))
                {
                    Sequence tempSequence = processSequence(sequenceData, sequenceName);
                    tempSequence = mySequences.Get(tempSequence.myIndex);
                    if (!myOutSequences.Contains(tempSequence))
                    {
                        tempSequence.myMainSequenceName = Str.create(sequenceName.String.Substring(0, inOrOutIndex));
                        myOutSequences.Add(tempSequence);
                    }
                    
                    return true;
                }
                
                // Names with such a position but neither `In` nor `Out` are reported as handled,
                // so the caller does not load them at all.
                return true;
            }

            // False lets `_unSerialize` load the entry as an ordinary sequence.
            return false;
        }
        
        public override void _unSerialize(JsonSerializer serializer, Str specificSequence=null)
        {
            JsonSerializer data = serializer;

            //read bounds
            myAABB = default(Bounds);
            // Bounds come from `minX`/`minY`/`maxX`/`maxY` with Z fixed at 0, and missing values
            // default to 0.
            myAABB.min = new Vector3(data.getFloat("minX", 0), data.getFloat("minY", 0), 0);
            myAABB.max = new Vector3(data.getFloat("maxX", 0), data.getFloat("maxY", 0), 0);

            //read composite mode
            _sys_setComposite(data.getBool("composite", false));

            // A `base` entry marks that a part with this animator's own name is built from the
            // embedded `baseJson`.
            myHasBase = data.getString("base") != null;

            //read sequences
            JsonSerializer.Array sequencesArray = serializer.getArray("sequences");

            List<SequencePart> specificSequences = new List<SequencePart>();

            for (int i = 0; i < sequencesArray.size(); i++)
            {
                JsonSerializer sequenceData = sequencesArray.getItem(i);
                Str sequenceName = sequenceData.getStr("name");

                // With a specific sequence requested, every entry is loaded as a plain sequence;
                // the In/Out check is bypassed.
                if (specificSequence!=null)
                {
                    processSequence(sequenceData, sequenceName);
                    continue;
                }

                if (processPart(sequenceData, sequenceName)) continue;

                processSequence(sequenceData, sequenceName);
            }

            // A single quad is built; each frame later overwrites its vertices and UVs.
            myMesh = MeshUtils.getMesh();
            myMesh.name = myName.String;
            createMesh(1);
            Material material = MaterialUtils.allocMaterialHSBA(myName.String);

			Str atlasName = serializer.getStr("atlas");

			// The atlas texture is applied only if the scene has it; otherwise the material keeps
			// no main texture.
			CachedAsset<Texture> texture = Globals.Scene.TryGetAsset<Texture>(atlasName);
			if (texture != null)
			{
				texture.Asset().name = atlasName.String;
				material.mainTexture = texture.Asset();
			}

            // Object name for the scene hierarchy, with the requested sequence appended when one
            // was given.
            name = "MA: " + myName;

            if (specificSequence!=null)
            {
                name += "." + specificSequence.String;
            }

            MeshFilter meshFilter = addComponent<MeshFilter>();
            meshFilter.mesh = myMesh;

            myRendererHolder =new RendererHolder(addComponent<MeshRenderer>(), TransformDataComponent, foreachPart, delegate
            {
                return !AnimatorRegistry.isTechPartType(myPartType);
            });
            myRendererHolder.Renderer.sharedMaterial = material;

            // Each collected in-sequence is linked to its main sequence. If that main sequence was
            // never in the JSON, a placeholder is registered at 30 FPS with no frames, so
            // requesting it just plays the transition. The out-sequence loop below does the same.
            for (int i = 0, n = myInSequences.Count; i < n; i++)
            {
                Sequence inSequence = myInSequences[i];
                Sequence sequence = getSequence(inSequence.myMainSequenceName);
                if (sequence == null)
                {
                    sequence = new Sequence();
                    sequence.myIndex = mySequenceIndexDuringSerialization;
                    sequence.myFPS = 30;
                    sequence.myFrames = NO_FRAMES;
                    registerSequence(sequence, inSequence.myMainSequenceName);
                }

                sequence.inSequence = inSequence;
            }

            for (int i = 0, n = myOutSequences.Count; i < n; i++)
            {
                Sequence outSequence = myOutSequences[i];
                Sequence sequence = getSequence(outSequence.myMainSequenceName);
                if (sequence == null)
                {
                    sequence = new Sequence();
                    sequence.myIndex = mySequenceIndexDuringSerialization;
                    sequence.myFPS = 30;
                    sequence.myFrames = NO_FRAMES;
                    registerSequence(sequence, outSequence.myMainSequenceName);
                }

                sequence.outSequence = outSequence;
            }

            for (int i = 0, n = specificSequences.Count; i < n; i++) {
                SequencePart specificSequencePart = specificSequences[i];
                Sequence sequence = getSequence(specificSequencePart.mySequenceName);
                if (sequence == null)
                {
                    sequence = new Sequence();
                    sequence.myIndex = mySequenceIndexDuringSerialization;
                    mySequences.SetItem(mySequenceIndexDuringSerialization, sequence);

                    mySequencesNames.SetItem(mySequenceIndexDuringSerialization, specificSequencePart.mySequenceName);
                    mySequencesMap.SetValue(specificSequencePart.mySequenceName, sequence);

                    mySequenceIndexDuringSerialization++;
                }
            }
            
            JsonSerializer.Array parts = data.getArray("parts");
            if (parts != null)
            {
                int partsCount = parts.size();
                for (int i = 0; i < partsCount; i++)
                {
                    JsonSerializer partSerializer = parts.getItem(i);
                    Str partName = partSerializer.getStr("name");
                    MeshAnimator part;

                    // A part carrying this animator's own name (same `Str` instance) becomes the
                    // base: it is built from `baseJson` if present, otherwise it is an error
                    // placeholder. All other parts are created from their resource.
                    if (myHasBase && ReferenceEquals(myName, partName))
                    {
                        JsonSerializer baseSerializer = data.getObject("baseJson");
                        if (baseSerializer != null)
                        {
                            part = AnimatorRegistry.createFromJson(baseSerializer, myGameplayTime, null);
                        }
                        else
                        {
                            part = createErrorAnimator(partName);
                        }
                    }
                    else
                    {
                        part = AnimatorRegistry.createFromResource(partName, myGameplayTime, false);
                    }

                    // The top-level `commands` list is reloaded for each part and executed against
                    // that part right after creation.
                    myCommands = KeyFrameCommand.loadCommandsFromJson(serializer, "commands");

                    KeyFrameCommand.doCommands(this, part, myCommands);

                    Str partTypeStr = partSerializer.getStr("partType");
                    PartTypeEnum partType = PartTypeEnum.normal;
                    if (!Str.isNullOrEmpty(partTypeStr))
                    {
                        // The part type is parsed by enum member name; a name that is not a
                        // `PartTypeEnum` member makes `Enum.Parse` throw.
                        partType = (PartTypeEnum)Enum.Parse(typeof(PartTypeEnum), partTypeStr.String);
                    }

                    // Loaded parts are always independent, so they switch sequences by name. X and
                    // Y come from `getFloatRounded2`, Z is read as is, and the name defaults to
                    // `part`.
                    addPart(partSerializer.getStr("partName", Str.create("part")), part, new Vector3(partSerializer.getFloatRounded2("x", 0f), partSerializer.getFloatRounded2("y", 0f), partSerializer.getFloat("z", 0f)), partType, true);

                    part.transform.localScale = new Vector3(partSerializer.getFloat("scaleX", 1.0f), partSerializer.getFloat("scaleY", 1.0f), 1.0f);

                    float angle = partSerializer.getFloat("angle", 0f);
                    float xzAngle = partSerializer.getFloat("xzAngle", 0f);

                    // `angle` rotates in the 2D plane around Z, and `xzAngle` rotates around the Y
                    // axis.
                    part.transform.localRotation = Quaternion.Euler(0, xzAngle, angle);
                }
            }

            // Once parts are known, keyframes addressed to up parts lose their Z parameter. Camera
            // variants are handled when present; otherwise the sequence's own keyframes are.
            if (myUpParts != null)
            {
                for (int i = 0, n = mySequences.Count(); i < n; i++)
                {
                    if (mySequences.Get(i).myCameras != null)
                    {
                        for (int j = 0, m = mySequences.Get(i).myCameras.Count(); j < m; j++)
                        {
                            if (mySequences.Get(i).myCameras.Get(j) != null)
                            {
                                removeZFromKeyFrames(mySequences.Get(i).myCameras.Get(j).myKeyFrames);
                            }
                        }
                    }
                    else
                    {
                        removeZFromKeyFrames(mySequences.Get(i).myKeyFrames);
                    }
                }
            }
        }

        private void removeZFromKeyFrames(UnorderedList<KeyFrame> keyFrames)
        {
            if (keyFrames != null)
            {
                for (int i = 0, n = keyFrames.Count(); i < n; i++)
                {
                    for (int j = 0, m = myUpParts.Count; j < m; j++)
                    {
                        // Matching is by reference between the keyframe's part name and the part
                        // name stored by `addPart`.
                        if (ReferenceEquals(keyFrames.Get(i).myPartName, myUpParts[j].mySequenceName))
                        {
                            keyFrames.Get(i).removeZKeyParameter();
                        }
                    }
                }
            }
        }

        public Mesh getMesh()
        {
            return myMesh;
        }

        private void createMesh(int numTiles)
        {
            // Each tile is a quad of 4 vertices and 6 indices; for example, `numTiles` 1 gives 4
            // vertices and 6 indices.
            int numTris = numTiles * 6;
            int numVerts = numTiles * 4;

            Vector3[] vertices = new Vector3[numVerts];
            Vector3[] normals = new Vector3[numVerts];
            Vector2[] uvs = new Vector2[numVerts];
            int[] indices = new int[numTris];

            int vertIndex = 0;
            int indIndex = 0;

            for (int i = 0; i < numTiles; i++)
            {
                // Two triangles per quad share the diagonal from vertex 0 to vertex 2: (0,1,2) and
                // (0,2,3).
                indices[indIndex] = vertIndex;
                indices[indIndex + 1] = vertIndex + 1;
                indices[indIndex + 2] = vertIndex + 2;
                indices[indIndex + 3] = vertIndex;
                indices[indIndex + 4] = vertIndex + 2;
                indices[indIndex + 5] = vertIndex + 3;

                vertIndex += 4;
                indIndex += 6;
            }

            // The mesh is cleared before the new arrays are assigned. Positions, normals and UVs
            // stay zero until a frame is applied.
            myMesh.Clear();
            myMesh.vertices = vertices;
            myMesh.triangles = indices;
            myMesh.normals = normals;
            myMesh.uv = uvs;
            updateCollider();
        }

        // ---------------------- TILING ---------------------
        public void tiling()
        {
            // Tiling is handled by the renderer holder; when it reports `isTiled`,
            // `updateCollider` also sends each frame's UV range to the material.
            myRendererHolder.tiling();
        }

        public void tiling(float scaleX, float scaleY)
        {
            myRendererHolder.tiling(scaleX, scaleY);
        }

        public void resetTiling()
        {
            myRendererHolder.resetTiling();
        }

        public float getTilingScaleX()
        {
            return myRendererHolder.getTilingScaleX();
        }

        public float getTilingScaleY()
        {
            return myRendererHolder.getTilingScaleY();
        }

        protected override void onDestroyEvent()
        {
            // The mesh is returned through `MeshUtils` before the base destroy handling runs.
            MeshUtils.freeMesh(myMesh);

            base.onDestroyEvent();
        }

        public void _resetKeyFrames(Sequence sequence)
        {
            // Lets callers reset a sequence's keyframe state through the animator.
            sequence._resetKeyFrames();
        }
    }
}
