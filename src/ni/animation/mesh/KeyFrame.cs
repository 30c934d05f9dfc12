/*
 * Drives one animated part from keyframe data and runs the commands attached to keyframes.
 * KeyFrame.process resolves the part by name, switches its sequence if needed and applies the
 * keyframe's absolute values. It then builds and caches one TweenParam per tween parameter,
 * pairing it with the next keyframe of the same part that carries a parameter of the same name.
 * The caller drives these with runTween for each frame. Commands are built from JSON through a
 * static table of factories keyed by the "command" string, and doCommands runs them in list order
 * against a composite animator and one of its parts.
 */
using System.Collections.Generic;
using App.Collections;
using App.Data;
using AppGlobals;
using Events;
using ni.game.based;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.animation.mesh
{
    /// <summary>
    /// A keyframe for one named part, holding absolute transform values, an optional sequence to
    /// switch to, tween parameters and commands.
    /// </summary>
    public class KeyFrame : KeyParameters
    {
        /// <summary>
        /// Pairs a start and an end tween parameter over a frame range of the part's sequence,
        /// which may wrap past the sequence end.
        /// </summary>
        public class TweenParam
        {
            private MeshAnimatorImpl ma;

            private int frameStart;
            private int frameFinish;
            private int framesCount;
            private KeyParameter startTweenParam;
            private KeyParameter finishTweenParam;

            public TweenParam(MeshAnimatorImpl ma, int frameStart, int frameFinish, int framesCount, KeyParameter startTweenParam, KeyParameter finishTweenParam)
            {
                this.ma = ma;
                this.frameStart = frameStart;
                this.frameFinish = frameFinish;
                this.framesCount = framesCount;
                this.startTweenParam = startTweenParam;
                this.finishTweenParam = finishTweenParam;
            }

            /// <summary>
            /// Applies the tween for the given frame when it falls in range, and returns false on
            /// every path.
            /// </summary>
            public bool runTween(int frame)
            {
                // A zero-length range only fires on its own frame and applies the start values,
                // because start and end are the same parameter.
                if (frameStart == frameFinish && frame == frameStart)
                {
                    startTweenParam.processTween(ma, frameStart, framesCount, startTweenParam, startTweenParam);
                    return false;
                }

                // Frames the helper reports as outside the start-to-finish segment leave the part
                // unchanged.
                if (!NIMathUtils.insideCircularSegment(frameStart, frameFinish, frame)) return false;

                // Elapsed frames since the start; a negative difference from a wrapped range gets
                // framesCount added once. Example: start 10, finish 20, frame 14 gives 4 of 10.
                int dframe = frame - frameStart;
                if (dframe < 0) dframe += framesCount;

                // The start parameter's override does the interpolation, so start and finish must
                // be of the same parameter subclass.
                startTweenParam.processTween(ma, dframe, framesCount, startTweenParam, finishTweenParam);
                return false;
            }
        }

        public Str myPartName;
        public int myFrame;
        public Str mySequence;
        public int myCamera = 6;
        /// <summary>
        /// Resolved lazily by getPart and kept afterwards; serialize reads it when tweens exist, so
        /// getPart must have run first.
        /// </summary>
        public MeshAnimator myPart;
        public UnorderedList<KeyFrameCommand> myCommands;
        /// <summary>
        /// Stays null until tweens are loaded or added, and process skips tween building while it
        /// is null.
        /// </summary>
        private List<KeyParameter> myTweenParameters;
        /// <summary>
        /// Cache built by process; it is rebuilt only when it is null or has been emptied by
        /// _reset.
        /// </summary>
        private List<TweenParam> myTweens;

        public KeyFrame() { }

        public List<TweenParam> getTweens()
        {
            return myTweens;
        }

        /// <summary>
        /// Reads the keyframe's own keys, then the inherited transform values, then commands and
        /// tweens; a missing "tweens" array leaves myTweenParameters as it was.
        /// </summary>
        public override void unSerialize(JsonSerializer serializer)
        {
            myPartName = serializer.getStr("partName");
            mySequence = serializer.getStr("sequence");
            myFrame = serializer.getInt("frame", 0);
            myCamera = serializer.getInt("camera", 0);
            base.unSerialize(serializer);

            myCommands = KeyFrameCommand.loadCommandsFromJson(serializer, "commands");

            JsonSerializer.Array tweens = serializer.getArray("tweens");
            if (tweens != null)
            {
                myTweenParameters = new List<KeyParameter>();
                for (int i = 0; i < tweens.size(); ++i)
                {
                    // Each array item holds one key and is merged into a shared transform or color
                    // parameter in the list.
                    KeyParameter.unSerialize(myTweenParameters, tweens.getItem(i));
                }
            }
        }

        public void addTweenParameters(KeyParameter keyParameter)
        {
            if (myTweenParameters == null) myTweenParameters = new List<KeyParameter>();
            myTweenParameters.Add(keyParameter);
        }


        /// <summary>
        /// Also empties the tween cache, so the next process call rebuilds the tweens from the now
        /// empty list.
        /// </summary>
        public void clearTweenParameters()
        {
            if (myTweenParameters != null) myTweenParameters.Clear();

            _reset();
        }

        /// <summary>
        /// Marks every transform parameter so serialize omits "z" and processTween keeps the part's
        /// current z.
        /// </summary>
        public void removeZKeyParameter()
        {
            if (myTweenParameters != null)
            {
                for (int i = 0; i < myTweenParameters.Count; ++i)
                {
                    KeyParameter.TransformParameter transformParam = myTweenParameters[i] as KeyParameter.TransformParameter;
                    if (transformParam != null)
                    {
                        transformParam.SuppressZ = true;
                    }
                }
            }

        }
        public void _reset()
        {
            if (myTweens != null) myTweens.Clear();
        }

        /// <summary>
        /// Writes "sequence" only when it is non-empty and "tweens" only when there are parameters;
        /// commands are written through the shared helper.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            serializer.add("frame", myFrame);
            serializer.add("partName", myPartName);

            if (!Str.isNullOrEmpty(mySequence)) serializer.add("sequence", mySequence);

            serializer.add("camera", myCamera);
            base.serialize(serializer);

            if (myTweenParameters != null && myTweenParameters.Count > 0)
            {
                JsonSerializer.Array array = serializer.addArray("tweens", null);
                for (int i = 0; i < myTweenParameters.Count; ++i)
                {
                    KeyParameter param = myTweenParameters[i];
                    // For part types the registry reports as tech parts, only transform parameters
                    // are saved and color parameters are dropped.
                    if (AnimatorRegistry.isTechPartType(myPart.PartType) && !(param is KeyParameter.TransformParameter)) continue;

                    param.serialize(array);
                }
            }

            KeyFrameCommand.saveCommandsFromJson(serializer, "commands", myCommands);
        }

        /// <summary>
        /// Returns the first tween parameter of keyFrame whose name equals key, or null when there
        /// is none.
        /// </summary>
        private KeyParameter _findEndKeyParameter(KeyFrame keyFrame, Str key)
        {
            List<KeyParameter> tweenParameters = keyFrame.myTweenParameters;
            if (tweenParameters != null)
            {
                for (int j = 0; j < tweenParameters.Count; ++j)
                {
                    KeyParameter param = tweenParameters[j];
                    if (param.getName() == key)
                    {
                        return param;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Searches the keyframes after keyFrameIndex, then wraps from index 0, for the first
        /// keyframe of the same part that has a parameter named key, and never tests the keyframe
        /// itself. Example: with 4 keyframes and index 2 it checks 3, then 0 and 1.
        /// </summary>
        private KeyFrame _findEndKeyFrame(UnorderedList<KeyFrame> keyFrames, KeyFrame keyFrame, int keyFrameIndex, Str key, out KeyParameter param)
        {
            param = null;

            for (int i = keyFrameIndex + 1; i < keyFrames.Count(); ++i)
            {
                KeyFrame target = keyFrames.Get(i);
                if (keyFrame.myPartName == target.myPartName)
                {
                    param = _findEndKeyParameter(target, key);
                    if (param != null)
                    {
                        return target;
                    }
                }
            }
            for (int i = 0; i < keyFrameIndex; ++i)
            {
                KeyFrame target = keyFrames.Get(i);
                if (keyFrame.myPartName == target.myPartName)
                {
                    param = _findEndKeyParameter(target, key);
                    if (param != null)
                    {
                        return target;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the part can't be resolved; otherwise returns the cached tween list,
        /// which is null when this keyframe has no tween parameters.
        /// </summary>
        public List<TweenParam> process(MeshAnimatorImpl parent, UnorderedList<KeyFrame> keyFrames, KeyFrame keyFrame, int keyFrameIndex, bool isGameplayTime)
        {
            MeshAnimatorImpl ma = (MeshAnimatorImpl)getPart(parent);
            if (ma == null) return null;

            // The sequence is set only when it differs from the current one, so repeated calls
            // don't restart it.
            if (!Str.isNullOrEmpty(keyFrame.mySequence))
            {
                int seqIndex = ma.getSequenceIndex(keyFrame.mySequence);
                if (ma.getCurrentSequenceIndex() != seqIndex) ma.setSequence(keyFrame.mySequence, true);
            }

            // Absolute keyframe values are applied before tweens, and tweens then overwrite what
            // they cover as they run.
            applyTransform(ma);

            if (myTweenParameters != null)
            {
                if (myTweens == null || myTweens.Count == 0)
                {
                    myTweens = new List<TweenParam>();
                    for (int i = 0; i < myTweenParameters.Count; ++i)
                    {
                        KeyParameter param = myTweenParameters[i];
                        KeyParameter endParam;
                        KeyFrame endKeyFrame = _findEndKeyFrame(keyFrames, keyFrame, keyFrameIndex, param.getName(), out endParam);
                        // A real tween needs an end keyframe at a different frame; otherwise the
                        // parameter gets a one-frame tween that only sets its own values.
                        if (endKeyFrame != null && endParam != null && keyFrame.myFrame != endKeyFrame.myFrame)
                        {
                            // Frames from this keyframe to the end keyframe, wrapping around the
                            // sequence when the end comes earlier.
                            int frames_count = calculateFrames(ma, myFrame, endKeyFrame.myFrame);
                            TweenParam tp = new TweenParam(ma, keyFrame.myFrame, endKeyFrame.myFrame, frames_count, param, endParam);
                            myTweens.Add(tp);
                        }
                        else
                        {
                            endKeyFrame = keyFrame;
                            TweenParam tp = new TweenParam(ma, keyFrame.myFrame, endKeyFrame.myFrame, 1, param, param);
                            myTweens.Add(tp);
                        }
                    }
                }
            }
            return myTweens;
        }

        /// <summary>
        /// Forward distance in frames. Example: start 5, finish 20 gives 15; start 20, finish 5
        /// with 30 sequence frames gives 30 - 20 + 5 = 15.
        /// </summary>
        private int calculateFrames(MeshAnimatorImpl parent, int startFrame, int finishFrame)
        {
            if (finishFrame < startFrame)
            {
                return parent.SequenceFrameCount - startFrame + finishFrame;
            }
            else
            {
                return finishFrame - startFrame;
            }
        }

        /// <summary>
        /// Looks the part up on the parent by name once and returns the cached value afterwards,
        /// including a cached null result being looked up again.
        /// </summary>
        public MeshAnimator getPart(MeshAnimator parent)
        {
            if (myPart == null)
            {
                myPart = parent.getPart(myPartName);
            }
            return myPart;
        }
    }

    /// <summary>
    /// Base of keyframe commands; each subclass passes its command name, which serialize writes
    /// under "command" and the factory table maps back to a type.
    /// </summary>
    public class KeyFrameCommand : ISerializable
    {
        protected string myCommandName;

        public delegate KeyFrameCommand KeyFrameCommandFabricDelegate();

        /// <summary>
        /// Filled with the built-in commands by the static constructor; registerFabric adds or
        /// replaces entries under a name.
        /// </summary>
        private static HashMap<Str, KeyFrameCommandFabricDelegate> myCommandsMap;
        public static void registerFabric(Str name, KeyFrameCommandFabricDelegate fabricMethod)
        {
            myCommandsMap.SetValue(name, fabricMethod);
        }

        static KeyFrameCommand()
        {
            myCommandsMap = new HashMap<Str, KeyFrameCommandFabricDelegate>();
            myCommandsMap.SetValue(Str.create("play"), delegate { return new PlayCommand(); });
            myCommandsMap.SetValue(Str.create("stop"), delegate { return new StopCommand(); });
            myCommandsMap.SetValue(Str.create("destroy"), delegate { return new DestroyCommand(); });
            myCommandsMap.SetValue(Str.create("visible"), delegate { return new VisibleCommand(true); });
            myCommandsMap.SetValue(Str.create("invisible"), delegate { return new VisibleCommand(false); });
            myCommandsMap.SetValue(Str.create("createByTemplate"), delegate { return new CreateByTemplateCommand(); });
            myCommandsMap.SetValue(Str.create("particle"), delegate { return new ParticleCommand(); });
        }

        public KeyFrameCommand(string cmdName)
        {
            myCommandName = cmdName;
        }

        public virtual void unSerialize(JsonSerializer serializer)
        {

        }


        public virtual void serialize(JsonSerializer serializer)
        {
            serializer.add("command", myCommandName);
        }

        protected virtual void doCommand(MeshAnimator composite, MeshAnimator part)
        {

        }

        /// <summary>
        /// Writes nothing for a null or empty list, so loading it back yields null rather than an
        /// empty list.
        /// </summary>
        public static void saveCommandsFromJson(JsonSerializer serializer, string arrayName, UnorderedList<KeyFrameCommand> commands)
        {
            if (commands != null && commands.Count() > 0)
            {
                JsonSerializer.Array commandsArray = serializer.addArray(arrayName, null);
                for (int i = 0; i < commands.Count(); ++i)
                {
                    JsonSerializer ser = commandsArray.addItem();
                    commands.Get(i).serialize(ser);
                }
            }
        }

        /// <summary>
        /// Returns null when the array is missing or empty; otherwise each item is built by
        /// loadFromJson and stored at its own index.
        /// </summary>
        public static UnorderedList<KeyFrameCommand> loadCommandsFromJson(JsonSerializer serializer, string arrayName)
        {
            JsonSerializer.Array commandsArray = serializer.getArray(arrayName);
            if (commandsArray != null && commandsArray.size() > 0)
            {
                UnorderedList<KeyFrameCommand> commands = new UnorderedList<KeyFrameCommand>(8);
                for (int i = 0; i < commandsArray.size(); ++i)
                {
                    JsonSerializer ch = commandsArray.getItem(i);
                    commands.SetItem(i, loadFromJson(ch));
                }
                return commands;
            }
            return null;
        }

        /// <summary>
        /// Picks the factory by the "command" string, creates the command and lets it read its own
        /// extra keys.
        /// </summary>
        public static KeyFrameCommand loadFromJson(JsonSerializer commandJson)
        {
            Str cmdName = commandJson.getStr("command");
            KeyFrameCommandFabricDelegate fabric = myCommandsMap.GetValue(cmdName);

            KeyFrameCommand command = fabric();
            command.unSerialize(commandJson);

            return command;
        }

        /// <summary>
        /// Runs each command in list order; a null list does nothing.
        /// </summary>
        public static void doCommands(MeshAnimator composite, MeshAnimator part, UnorderedList<KeyFrameCommand> commands)
        {
            if (commands != null)
            {
                for (int i = 0; i < commands.Count(); ++i)
                {
                    commands.Get(i).doCommand(composite, part);
                }
            }
        }
    }

    public class PlayCommand : KeyFrameCommand
    {
        /// <summary>
        /// -1 when "playCount" is absent; serialize writes the count only when it is positive.
        /// </summary>
        private int myPlayCount = -1;

        private UnorderedList<KeyFrameCommand> myEndCommands;

        public PlayCommand() : base("play") { }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            myPlayCount = serializer.getInt("playCount", -1);
            myEndCommands = loadCommandsFromJson(serializer, "endCommands");
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            if (myPlayCount > 0)
                serializer.add("playCount", myPlayCount);
            KeyFrameCommand.saveCommandsFromJson(serializer, "endCommands", myEndCommands);
        }

        /// <summary>
        /// Starts the part; only a play count of exactly 1 installs the end hooks, and other counts
        /// just play.
        /// </summary>
        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
            part.play();

            if (myPlayCount == 1)
            {
                // The first end of the animation stops the part and replaces this hook, so the end
                // commands run on the next hook call and not this one.
                part.setEndAnimationHook(delegate
                {
                    part.stop(null);
                    part.setEndAnimationHook(delegate
                    {
                        doCommands(composite, part, myEndCommands);
                    });
                });
            }
        }
    }


    public class StopCommand : KeyFrameCommand
    {
        public StopCommand() : base("stop") { }

        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
            part.stop(null);
        }
    }

    public partial class VisibleCommand : KeyFrameCommand
    {
        private readonly bool myVisible;
        /// <summary>
        /// Sets the part's visibility to the flag chosen when the command was created, true for
        /// "visible" and false for "invisible".
        /// </summary>
        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
            part.Visible = myVisible;
        }
    }

    public class CreateByTemplateCommand : KeyFrameCommand
    {
        private Str myPartName;

        private UnorderedList<KeyFrameCommand> myCommands;

        public CreateByTemplateCommand() : base("createByTemplate") { }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            myPartName = serializer.getStr("partName");

            myCommands = loadCommandsFromJson(serializer, "commands");
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("partName", myPartName);

            KeyFrameCommand.saveCommandsFromJson(serializer, "commands", myCommands);
        }

        /// <summary>
        /// Spawns a new entity from the part named myPartName on the composite, copies that part's
        /// pose and color, plays it once and removes the entity when its animation ends.
        /// </summary>
        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
            MeshAnimator tplPart = composite.getPart(myPartName);
            Transform tplTransform = tplPart.transform;
            Vector3 tplPos = tplTransform.position;

            // The new entity is built from the template part's own name, not from myPartName.
            Entity newEntity = new MeshAnimatorSerializer(tplPart.getName()).createEntity(null);
            TransformController transformController = newEntity.GetComponentById<TransformController>(TransformController.TypeId);
            transformController.SetScale(tplTransform.localScale.x, tplTransform.localScale.y);
            transformController.SetZRotation(tplTransform.localEulerAngles.z);
            transformController.SetYRotation(tplTransform.localEulerAngles.y);
            // x and y are rounded to two digits while z is copied as it is.
            transformController.SetPosition(new Vector3(NIMathUtils.roundXdigits(tplPos.x, 2), NIMathUtils.roundXdigits(tplPos.y, 2), tplPos.z));
            transformController.ApplyTransform();
            MeshAnimation mac = newEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            mac.Animator.RendererHolder.setHSBA(tplPart.RendererHolder.getHSBA());
            mac.Animator.play();
            // On end the copy is paused and hidden at once, and its destruction is handed to a
            // secondary ticker job instead of being done inside the hook.
            mac.Animator.setEndAnimationHook(delegate
            {
                mac.Animator.Pause = true;
                mac.Animator.Visible = false;
                Globals.SecondaryTicker.CreateJob(0, delegate
                {
                    EntityUtils.destroyEntity(newEntity);
                }, "destroyEntity", false, 0);
            });
        }
    }

    public class DestroyCommand : KeyFrameCommand
    {
        public DestroyCommand() : base("destroy") { }

        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
        }
    }

    public class ParticleCommand : KeyFrameCommand
    {
        private float myXOffset;
        private float myYOffset;

        private Str myTextureName;
        private Str myTextureSequence;

        public ParticleCommand() : base("particle") { }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            myXOffset = serializer.getFloat("XOffset", 0);
            myYOffset = serializer.getFloat("YOffset", 0);
            myTextureName = serializer.getStr("textureName");
            myTextureSequence = serializer.getStr("textureSequence");
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            serializer.add("XOffset", myXOffset);
            serializer.add("YOffset", myYOffset);

            serializer.add("textureName", myTextureName);
            serializer.add("textureSequence", myTextureSequence);
        }

        /// <summary>
        /// Does nothing when the composite's entity has no particle registry.
        /// </summary>
        protected override void doCommand(MeshAnimator composite, MeshAnimator part)
        {
            ParticleRegistry pm = composite.getEntity().GetComponentById<ParticleRegistry>(ParticleRegistry.TypeId);
            if (pm != null)
            {
                ParticlesObject po = pm.GetParticles(myTextureName);
                // Creates a new upward spray when no particles are registered under the texture
                // name; an existing one is stopped and played again to restart it.
                if (po == null)
                {
                    po = ParticlesEffects.upwardSpray(myTextureName, myTextureSequence);
                }
                else
                {
                    po.stop();
                    po.play();
                }
                Vector3 v = composite.transform.position;
                // Places the particles at the composite's world position plus the offsets, keeping
                // its z.
                po.transform.position = new Vector3(v.x + myXOffset, v.y + myYOffset, v.z);
            }
        }
    }
}
