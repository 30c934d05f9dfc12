/*
 * Spawns a particle emitter at an entity's position and flies it along an arc tween toward a point
 * near the top-right of the camera, returning the emitter to a pool when the tween completes. All
 * state is static and shared by every instance: the idle pool, the list of flying emitters and the
 * list of running tweens. On the first process call two global listeners are registered once.
 * Level unload stops and pools every flying emitter and destroys every tween, and pause hides or
 * shows the flying emitters. The action calls complete at once, without waiting for the flight to
 * end.
 */
using AppGlobals;
using App.Collections;
using EditorFactories;
using Events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.manuscript;
using ni.utils;
using ni.utils.str;
using System.Collections.Generic;
using UnityEngine;
using ni.camera;
using TweenManager = EditorFactories.TweenManager;

namespace hermes.logic.actions
{
    public class CreateFaithInGodsEffectAction : ActionBase
    {
        /// <summary>
        /// Idle emitters; createParticlesObject runs only when this stack is empty, so emitters are
        /// reused by later calls.
        /// </summary>
        private static Stack<ParticlesObject> myParticlesObjectPool = new Stack<ParticlesObject>();
        /// <summary>
        /// Emitters currently flying, kept so the unload and pause handlers can reach them; the
        /// completion callback removes each one as its flight ends.
        /// </summary>
        private static List<ParticlesObject> myActiveParticlesObjects = new List<ParticlesObject>();
        private static List<IDisposableHandle> myParticlesTweens = new List<IDisposableHandle>();

        /// <summary>
        /// Null until the first process call; the null checks there register each handler only once
        /// for the lifetime of the static state.
        /// </summary>
        private static ni.events.IListenerHolder levelUnloadListener = null;
        private static ni.events.IListenerHolder pauseGameplayListener = null;


        public CreateFaithInGodsEffectAction()
        {
            
        }

        public override ActionBase createInstance()
        {
            return new CreateFaithInGodsEffectAction();
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (levelUnloadListener == null)
            {
                levelUnloadListener = Globals.Events.registerListener<LevelUnLoadedEvent>((evt) =>
                {
                    // Tweens are removed from the manager and destroyed first, and the list is
                    // cleared only after the loop, so indices stay stable while iterating.
                    for (int i = 0; i < myParticlesTweens.Count; i++)
                    {
                        IDisposableHandle particlesTween = myParticlesTweens[i];
                        TweenManager.RemoveTween(particlesTween);
                        particlesTween.destroy();
                    }

                    myParticlesTweens.Clear();

                    // Each flying emitter is stopped and pushed back to the pool, so the pool
                    // keeps its objects for the next level.
                    for (int i = 0; i < myActiveParticlesObjects.Count; i++)
                    {
                        ParticlesObject particles = myActiveParticlesObjects[i];
                        particles.stop();
                        pushToPool(particles);
                    }

                    myActiveParticlesObjects.Clear();

                }, false);
            }

            if (pauseGameplayListener == null)
            {
                pauseGameplayListener = Globals.Events.registerListener<PauseChangedEvent>((evt) =>
                {
                    for (int i = 0; i < myActiveParticlesObjects.Count; i++)
                    {
                        ParticlesObject particles = myActiveParticlesObjects[i];
                        // Emitters are hidden while paused and shown again on resume; their tweens
                        // are not touched here.
                        particles.setActive(!evt.Paused);
                    }

                }, false);
            }


            ParticlesObject particlesObject = getFromPool();
            Vector3 entityPosition = EntityUtils.getPosition(entity);

            // Uses the same z of 110 as the tween target below.
            particlesObject.transform.localPosition = new Vector3(entityPosition.x, entityPosition.y, 110f);

            // The target is 1 unit left of CameraUtils.getMaxX21x9() and 0.9 below
            // CameraUtils.getMaxY().
            IDisposableHandle tween = TweenFactory.CreateArcMoveTween(particlesObject.transform, new Vector3(CameraUtils.getMaxX21x9() - 1f, CameraUtils.getMaxY() - 0.9f, 110f), true, 1.5f);
            // The lambda captures both locals, so each flight stops, unlists and pools only its
            // own emitter and drops only its own tween.
            tween.SetCompletedCallback(() =>
            {
                particlesObject.stop();
                myActiveParticlesObjects.Remove(particlesObject);
                pushToPool(particlesObject);
                myParticlesTweens.Remove(tween);
            });
            // Listed before the tween is started, so the unload handler can find it even if the
            // level unloads right after this call.
            myParticlesTweens.Add(tween);

            myActiveParticlesObjects.Add(particlesObject);

            TweenManager.AddTween(tween);
            particlesObject.play();

            // Completion is reported at once; the effect keeps running on its own after the
            // feature continues.
            complete();
        }

        /// <summary>
        /// Returns a pooled emitter when one exists, otherwise builds a new one; the caller hands
        /// it back through pushToPool.
        /// </summary>
        public ParticlesObject getFromPool()
        {
            if (myParticlesObjectPool.Count == 0)
            {
                return createParticlesObject();
            }
            return myParticlesObjectPool.Pop();
        }

        /// <summary>
        /// Static so the static unload handler can call it; it neither stops the emitter nor checks
        /// for duplicates, so callers stop it first and push it only once.
        /// </summary>
        public static void pushToPool(ParticlesObject particlesObject)
        {
            myParticlesObjectPool.Push(particlesObject);
        }

        /// <summary>
        /// Builds an emitter at scale 0.8 whose looping particle system emits 30 particles per unit
        /// moved, so particles appear only while the tween moves it. World simulation space leaves
        /// the particles behind as a trail.
        /// </summary>
        public ParticlesObject createParticlesObject()
        {
            ParticlesObject particlesObject = BaseObject.createObject<ParticlesObject>(null, true);
            particlesObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            particlesObject.setTextureFromMA(Str.create("faithingods"), Str.create("work0"), 0);

            // Stopped before the main module is changed, because Unity does not allow setting
            // duration while the system is playing.
            particlesObject.stop();
            var main = particlesObject.ParticleSystem.main;
            main.duration = 1;
            main.loop = true;
            main.startLifetime = 0.1f;
            main.startSpeed = -1f;
            main.startSize = 0.2f;
            main.gravityModifier = 8;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            // At 0.15 simulation speed the 0.1 start lifetime lasts about 0.1 / 0.15 ≈ 0.67 of
            // real time.
            main.simulationSpeed = 0.15f;
            main.useUnscaledTime = false;
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;

            main.maxParticles = 300;

            var emission = particlesObject.ParticleSystem.emission;
            emission.enabled = true;
            emission.rateOverDistance = 30;

            var shape = particlesObject.ParticleSystem.shape;
            shape.enabled = true;
            shape.shapeType = ParticleSystemShapeType.Box;
            shape.scale = new Vector3(2.02f, 0.9f, 1f);
            shape.randomDirectionAmount = 1f;

            var inheritVelocity = particlesObject.ParticleSystem.inheritVelocity;
            inheritVelocity.enabled = true;
            // Initial mode applies 1.3 times the emitter's velocity to each particle once, at
            // birth.
            inheritVelocity.mode = ParticleSystemInheritVelocityMode.Initial;
            inheritVelocity.curveMultiplier = 1.3f;

            var sizeOverLifetime = particlesObject.ParticleSystem.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            // The two-constant form gives each particle a random size multiplier between 0 and 3.
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(0f, 3f);

            var rotationOverLifetime = particlesObject.ParticleSystem.rotationOverLifetime;
            rotationOverLifetime.enabled = true;
            rotationOverLifetime.separateAxes = true;
            rotationOverLifetime.zMultiplier = 1f;
            rotationOverLifetime.z = 17.453293f;

            Globals.RegisterObject(particlesObject);
            return particlesObject;
        }
    }
}
