/*
 * Action that spawns a new entity of a configured role and places it at one of the source entity's
 * dots. createNewEntity builds it unbound and applies rotation, scale, visibility, sequence,
 * camera and colour settings. process then copies blackboard links, the reset counter, chosen
 * dots, flip and name from the source. finishProcess places the entity, binds descriptors and
 * fires EntityCreatedEvent, either at once or, for the "produce" animation, after a 0.3-second
 * move tween with an optional particle trail. The completion callback runs as soon as process
 * finishes this setup, before any produce tween has ended.
 */
using App.Collections;
using App.Data;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.animation.mesh;
using ni.game.based;
using ni.game.spots;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions
{
    using features;

    public class CreateObjectAction : ActionBase
    {
        private Str myRole;
        private Str myDot;
        private bool myVisible = true;
        private float myAngle;
        private float myXZAngle;

        private Str mySequence;
        private float myScaleX = 1;
        private float myScaleY = 1;
        /// <summary>
        /// For FPS and camera, −1 (the JSON default) leaves the animator's own setting untouched;
        /// see createNewEntity.
        /// </summary>
        private int myFPS;
        private int myCamera;

        private bool mySuperposePivots;
        private float myHue;
        private float mySaturation;
        private float myLightness;
        private float myAlpha;
        private float myRedTint;
        private float myGreenTint;
        private float myBlueTint;
        private float myAlphaTint;

        private float myXOffset;
        private float myYOffset;
        private float myZOffset;

        /// <summary>
        /// Dot names from the semicolon-separated copyDots string; stays null when that string is
        /// empty, which skips dot copying.
        /// </summary>
        private Str[] myDotsForCopy;
        private bool myCopyFlip;
        private string myAnimation;

        /// <summary>
        /// Key under which the produce tween is also registered in the source entity's
        /// TweenManager.
        /// </summary>
        private static readonly Str str_produceTween = Str.create("produceTween");

        public CreateObjectAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new CreateObjectAction();
        }

        /// <summary>
        /// Read-only accessors over loaded settings; getObjName exposes the name field held by the
        /// base class.
        /// </summary>
        public Str getRole()
        {
            return myRole;
        }

        public Str getSequence()
        {
            return mySequence;
        }

        public Str getObjName()
        {
            return myObjName;
        }

        public Str getDot()
        {
            return myDot;
        }

        public bool getCopyFlip()
        {
            return myCopyFlip;
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myRole = actionJson.getStr("role", Str.Empty);
            myDot = actionJson.getStr("dot", Str.Empty);
            mySequence = actionJson.getStr("sequence", Str.Empty);
            myFPS = actionJson.getInt("fps", -1);
            myCamera = actionJson.getInt("camera", -1);
            // The JSON key is the negated form, so a missing key means visible.
            myVisible = !actionJson.getBool("invisible");
            myScaleX = actionJson.getFloat("scaleX", 1f);
            myScaleY = actionJson.getFloat("scaleY", 1f);
            myAngle = actionJson.getFloat("angle", 0f);
            myXZAngle = actionJson.getFloat("xzAngle", 0f);
            myXOffset = actionJson.getFloat("xOffset", 0f);
            myYOffset = actionJson.getFloat("yOffset", 0f);
            myZOffset = actionJson.getFloat("zOffset", 0f);
            myAnimation = actionJson.getString("animation");

            var copyDotsArr = actionJson.getStr("copyDots");
            if (!Str.isNullOrEmpty(copyDotsArr))
            {
                myDotsForCopy = copyDotsArr.split(';');
            }

            myCopyFlip = actionJson.getBool("copyFlip", false);

            mySuperposePivots = actionJson.getBool("superposePivots", false);
            // Colour ints go through the same NumericConversions calls as in
            // ChangeParametersAction, with alpha defaulting to 100.
            myHue = App.Caching.NumericConversions.IntToFloat(actionJson.getInt("hue", 0));
            mySaturation = App.Caching.NumericConversions.PercentToFloat(actionJson.getInt("saturation", 0));
            myLightness = App.Caching.NumericConversions.HundredthsToFloat(actionJson.getInt("lightness", 0));
            myAlpha = App.Caching.NumericConversions.CentsToFloat(actionJson.getInt("alpha", 100));
            myRedTint = actionJson.getFloat("redTint", 1f);
            myGreenTint = actionJson.getFloat("greenTint", 1f);
            myBlueTint = actionJson.getFloat("blueTint", 1f);
            myAlphaTint = actionJson.getFloat("alphaTint", 0f);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }
            
            if (checkAllConditions(entity))
            {
                // Created unbound; binding happens in finishProcess, after placement.
                Entity newEntity = createNewEntity(false);
                // The new entity is passed to the base class's addBlackboardValue once for each
                // blackboard setting, the new-blackboard one first.
                addBlackboardValue(entity, newEntity, myNewBlackboard, true);
                addBlackboardValue(entity, newEntity, myBlackboard, false);

                ResetCounter newPosCont = newEntity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
                ResetCounter posCont = entity.GetComponentById<ResetCounter>(ResetCounter.TypeId);
                // The new entity inherits the source's reset counter value.
                newPosCont.Value = posCont.Value;

                if (myDotsForCopy != null)
                {
                    for (int i = 0; i < myDotsForCopy.Length; i++)
                        DotRegistry.CopyDotsByData((App.Caching.Entity)entity, (App.Caching.Entity)newEntity, myDotsForCopy[i]);
                }

                TransformController newTransCont = newEntity.GetComponentById<TransformController>(TransformController.TypeId);
                TransformController transCont = entity.GetComponentById<TransformController>(TransformController.TypeId);

                // Example: source scaleX −1 and configured scaleX 2 give the new entity scaleX −2;
                // each axis is checked on its own.
                if (myCopyFlip)
                {
                    if (transCont.GetScaleX() < 0)
                    {
                        newTransCont.SetScaleX(-newTransCont.GetScaleX());
                    }

                    if (transCont.GetScaleY() < 0)
                    {
                        newTransCont.SetScaleY(-newTransCont.GetScaleY());
                    }
                }
                
                NameBinding nameCont = newEntity.GetComponentById<NameBinding>(NameBinding.TypeId);
                nameCont.SetEntityName(newEntity, myObjName);

                if (myAnimation == "produce")
                {
                    //start backanimation
                    Dot smallSelector = DotRegistry.FindFirstDot((App.Caching.Entity)entity, SystemStrings.str_smallSelector);
                    // The start point falls back from the small selector dot to the big one, then
                    // to the bare entity position.
                    if (smallSelector == null)
                        smallSelector = DotRegistry.FindFirstDot((App.Caching.Entity)entity, SystemStrings.str_bigSelector);
                    Vector3 entityPos = transCont.GetPosition();
                    Vector3 startPos = smallSelector == null ? entityPos : entityPos + smallSelector.myPosition;
                    Vector3 endPos = DotRegistry.GetDotPosition((App.Caching.Entity)entity, myDot);
                    // Start Z is set to the target dot's Z plus zOffset, not the source's Z.
                    startPos = TransformUtils.WithZ(startPos, endPos.z + myZOffset);
                    IDisposableHandle tween = TweenFactory.CreateEntityMoveTween((App.Caching.Entity)newEntity, startPos, endPos, true, 0.3f);

                    void FinishProduce()
                    {
                        finishProcess(entity, newEntity);
                    }

                    // With no tween created, placement runs immediately, so the entity is still
                    // finished.
                    if (tween != null)
                    {
                        tween.SetCompletedCallback(() => { FinishProduce(); });
                        tween.Start();
                        EditorFactories.TweenManager.AddTween(tween);

                        // Besides the global tween manager, the tween is kept on the source entity
                        // under produceTween.
                        entity.GetComponentById<global::Events.TweenManager>(global::Events.TweenManager.TypeId)
                            .AddTween(str_produceTween, tween);
                    }
                    else
                    {
                        FinishProduce();
                    }
                    
                    //create trail effect
                    ParticleRegistry particlesContainer = entity.GetComponentById<ParticleRegistry>(ParticleRegistry.TypeId);
                    // The trail is added only when the source has a ParticleRegistry; the new
                    // object is first moved to the start point so the trail begins there.
                    if (particlesContainer != null)
                    {
                        newTransCont.BaseObject.transform.localPosition = startPos;
                        newTransCont.SetPosition(startPos);
                        ParticlesObject trailAnimation = trailParticleSystem();
                        newTransCont.BaseObject.addChild(trailAnimation);
                        trailAnimation.transform.localPosition =
                            TransformUtils.WithZ(trailAnimation.transform.localPosition, -100);
                        particlesContainer.SetParticles(Str.create("test"), trailAnimation);
                        trailAnimation.play();
                    }
                }
                else
                {
                    finishProcess(entity, newEntity);
                }
            }
            else
            {
                //если результат действия не выполнен, то опустошим блэкборду
                addBlackboardValue(entity, null, myBlackboard, false);
            }

            // Runs before any produce tween ends, so placement and EntityCreatedEvent may come
            // later.
            complete();
        }

        /// <summary>
        /// Builds a stopped one-shot trail: 0.3 s of emission at 50 per second, simulated in world
        /// space so emitted particles stay behind as the object moves, with a size-over-lifetime
        /// multiplier random between 0.5 and 1.
        /// </summary>
        private static ParticlesObject trailParticleSystem()
        {
            ParticlesObject particles = BaseObject.createObject<ParticlesObject>(null, true);
            // Stopped before the main module is edited, since Unity rejects changing duration on a
            // playing system.
            particles.stop();

            particles.transform.localRotation = Quaternion.Euler(-90, 90, 0);
            particles.setTextureFromMA(Str.create("star0"), Str.create("idle0"), 0);

            ParticleSystem.MainModule main = particles.ParticleSystem.main;
            main.duration = 0.3f;
            main.gravityModifier = .2f;
            main.loop = false;
            main.startLifetime = 1.1f;
            main.startSize = 0.1f;
            main.startSpeed = 1;
            main.maxParticles = 1000;
            main.simulationSpace = ParticleSystemSimulationSpace.World;

            ParticleSystem.EmissionModule emission = particles.ParticleSystem.emission;
            emission.rateOverTime = 50;

            ParticleSystem.ShapeModule shape = particles.ParticleSystem.shape;
            shape.radius = 0.0001f;

            ParticleSystem.SizeOverLifetimeModule sizeOverLifetime = particles.ParticleSystem.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(0.5f, 1f);

            return particles;
        }

        /// <summary>
        /// Does nothing if the new entity is no longer valid, for example if it was destroyed while
        /// the produce tween ran.
        /// </summary>
        private void finishProcess(Entity entity, Entity newEntity)
        {
            if (EntityUtils.isEntityValid(newEntity))
            {
                UnitsManager.placeEntityAtDot(newEntity, myDot, entity, mySuperposePivots, myXOffset, myYOffset, myZOffset);

                //Установка ненулевой позиции для сущности перед ее биндингом, что бы у нее корректно расчиталась позиция (напр. для эффектов на эту сущность)
                MeshAnimation jsaMeshAnimatorContainer =
                    newEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                if (jsaMeshAnimatorContainer != null)
                {
                    jsaMeshAnimatorContainer.Animator.updateUpPartsPosition(
                        LevelObject.getLevelObject().getGridLayer().transform.position.z);
                }

                // Binding and the creation event come last, once the entity has its final
                // position.
                Globals.Descriptors.bindEntity(newEntity);

                Globals.Events.fireEvent(new EntityCreatedEvent(newEntity));
            }
        }


        /// <summary>
        /// Passes bind straight to createAndBindEntity, then applies settings in this order:
        /// transform, visibility, sequence with optional FPS, camera, colour, and finally zOffset
        /// added to Z.
        /// </summary>
        public Entity createNewEntity(bool bind)
        {
            Entity newEntity = Globals.Descriptors.createAndBindEntity(myRole, bind);
            TransformController newTransCont = newEntity.GetComponentById<TransformController>(TransformController.TypeId);
            newTransCont.SetZRotation(myAngle);
            newTransCont.SetYRotation(myXZAngle);
            newTransCont.SetScale(myScaleX, myScaleY);
            MeshAnimation meshAnimatorContainer =
                newEntity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            MeshAnimator meshAnimator = meshAnimatorContainer.Animator;
            if (!myVisible)
            {
                meshAnimator.setActive(false);
            }

            if (!Str.isNullOrEmpty(mySequence))
            {
                meshAnimator.setSequence(mySequence, true);
                // The FPS override applies only when a sequence name is set.
                if (myFPS != -1)
                {
                    meshAnimator.setSequenceFPS(mySequence, myFPS);
                }
            }

            if (myCamera != -1)
            {
                meshAnimator.setCameraIndex(myCamera);
            }

            meshAnimator.RendererHolder.setHSBA(new Vector4(myHue, mySaturation, myLightness, myAlpha));
            meshAnimator.RendererHolder.setRGBT(new Vector4(myRedTint, myGreenTint, myBlueTint, myAlphaTint));
            // zOffset is added to the current Z here, and is also passed to placeEntityAtDot in
            // finishProcess.
            newTransCont.PositionZ += myZOffset;

            return newEntity;
        }
    }
}
