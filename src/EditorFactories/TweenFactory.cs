/*
 * Builds tween handles that animate scale, position, rotation, colour and alpha on Unity
 * transforms, BaseObject transform data, entity components and renderer holders. Each factory
 * reads the target's starting state once, at creation time. It then hands a FloatTween a callback
 * that maps the eased value onto that captured start. Stages whose end and start values meet are
 * wrapped in a TweenSequence, and some sequences are set to loop. A null, dead or incomplete
 * target yields FloatTween.Empty() instead of a live tween. Easing combiners are created lazily on
 * first use and kept in static fields, so every tween of the same kind shares one instance.
 */
using App.Caching;
using App.Data;
using Events;
using UnityEngine;
namespace EditorFactories
{
    using BaseObject = ni.game.based.BaseObject;
    using EntityUtils = ni.utils.EntityUtils;
    using NIMathUtils = ni.utils.math.NIMathUtils;
    using MeshAnimator = ni.animation.mesh.MeshAnimator;
    using Str = ni.utils.str.Str;
    using Entity = App.Caching.Entity;

    public static class TweenFactory
    {
        /// <summary>
        /// Each easing field below starts null and is filled by the first call that needs it
        /// through the `field ?? (field = new FloatCombiner(...))` pattern. Later calls reuse that
        /// instance, so tweens created by different calls, even ones running at once, share the
        /// same combiner object.
        /// </summary>
        private static FloatCombiner pulseGrowEasing;
        private static FloatCombiner pulseSettleEasing;
        private static FloatCombiner pulseSimpleEasing;
        private static FloatCombiner valueOffsetEasing;
        private static FloatCombiner transformScaleGrowEasing;
        private static FloatCombiner transformScaleSettleEasing;
        private static FloatCombiner transformScaleSingleEasing;
        private static FloatCombiner localScaleEasing;
        private static FloatCombiner moveEasing;
        private static FloatCombiner arcMoveEasing;
        private static FloatCombiner vector2MoveEasing;
        private static FloatCombiner rendererAlphaEasing;
        private static FloatCombiner rendererBrightnessEasing;
        private static FloatCombiner hsbaScaleEasing;
        private static FloatCombiner hsbaLerpEasing;
        private static FloatCombiner rgbtLerpEasing;
        private static FloatCombiner rotationEasing;
        private static FloatCombiner entityScaleAlphaEasing;
        private static FloatCombiner entityScaleFadeGrowEasing;
        private static FloatCombiner entityScaleFadeSettleEasing;
        private static FloatCombiner entityMoveEasing;
        private static FloatCombiner entityScaleGrowEasing;
        private static FloatCombiner entityScaleShrinkEasing;
        private static FloatCombiner localScaleOnlyGrowEasing;
        private static FloatCombiner localScaleOnlyShrinkEasing;
        private static FloatCombiner entityScaleOnlyGrowEasing;
        private static FloatCombiner entityScaleOnlyShrinkEasing;
        private static FloatCombiner entityScaleThreeShrinkEasing;
        private static FloatCombiner entityScaleThreeGrowEasing;
        private static FloatCombiner entityScaleThreeSettleEasing;
        private static FloatCombiner meshHsbaRiseEasing;
        private static FloatCombiner meshHsbaFallEasing;

        /// <summary>
        /// Built once when the class is first initialised and exposed read-only to callers.
        /// </summary>
        public static readonly Str PulseScaleForBlockerKey = Str.create("pulseScaleForBlockerEntityEffect");

        /// <summary>
        /// Plays a pop-in from 60% of the current scale back to 100%, with an optional overshoot
        /// stage. Both axes are multiplied by the same eased factor. With a start scale of (2, 2),
        /// the overshoot path runs 1.2 to 2.12 over `duration` and then 2.12 back to 2 over a fixed
        /// 0.1 s.
        /// </summary>
        public static IDisposableHandle CreatePulseScaleTween(BaseObject target, bool unscaled, float duration, bool overshoot)
        {
            // The start scale is captured now and not when the tween plays, so a scale change made
            // in between is overwritten from these values.
            float startScaleX = target.TransformDataComponent.GetScaleX();
            float startScaleY = target.TransformDataComponent.GetScaleY();

            IDisposableHandle[] tweens;
            // The overshoot stage ends at 1.06 and the settle stage starts at 1.06, so the value
            // never jumps between stages. Only the first stage uses `duration`; the settle stage
            // always lasts 0.1 s.
            if (overshoot)
            {
                tweens = new IDisposableHandle[]
                {new FloatTween(duration, 0.6f, 1.06f, pulseGrowEasing ?? (pulseGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (instance) =>
                {
                    float x = (float) instance;
                    target.TransformDataComponent.SetScale(startScaleX * x, startScaleY * x);
                    // Every SetScale on the data component is followed by ApplyTransform, in every
                    // callback in this method.
                    target.TransformDataComponent.ApplyTransform();
                }, unscaled),
                new FloatTween(0.1f, 1.06f, 1f, pulseSettleEasing ?? (pulseSettleEasing = new FloatCombiner(EasingFunctions.Linear)), (instance) =>
                {
                    float x = (float) instance;
                    target.TransformDataComponent.SetScale(startScaleX * x, startScaleY * x);
                    target.TransformDataComponent.ApplyTransform();
                }, unscaled)
                };
            }
            else
            {
                // Without overshoot there is a single linear stage from 0.6 to 1, which ends
                // exactly at the captured scale.
                tweens = new IDisposableHandle[]
                {new FloatTween(duration, 0.6f, 1f, pulseSimpleEasing ?? (pulseSimpleEasing = new FloatCombiner(EasingFunctions.Linear)), (instance) =>
                {
                    float x = (float) instance;
                    target.TransformDataComponent.SetScale(startScaleX * x, startScaleY * x);
                    target.TransformDataComponent.ApplyTransform();
                }, unscaled)};
            }

            // A one-element array still goes through TweenSequence, so both branches return the
            // same kind of handle.
            return new TweenSequence(tweens, unscaled);
        }

        /// <summary>
        /// Slides the object up into place. PositionY starts 0.3 below the captured value and
        /// returns to it. With a start Y of 5, Y runs 4.7 to 5 over `duration`.
        /// </summary>
        public static IDisposableHandle CreateValueOffsetTween(BaseObject target, bool unscaled, float duration = 0.5f)
        {
            float startOffset = target.TransformDataComponent.PositionY;
            FloatTween tween = new FloatTween(duration, -0.3f, 0f, valueOffsetEasing ?? (valueOffsetEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
            {
                float x = (float) value;
                target.TransformDataComponent.PositionY = startOffset + x;
                target.TransformDataComponent.ApplyTransform();
            }, unscaled);
            return new TweenSequence(tween, unscaled);
        }

        /// <summary>
        /// Transform version of the overshoot pulse. Scale runs 0.6 to 1.2 linearly over 0.5 s,
        /// then 1.2 back to 1 over 0.1 s using Sine easing. A null transform gets an empty tween.
        /// </summary>
        public static IDisposableHandle CreateTransformScaleTween(Transform target, bool unscaled)
        {
            if (target == null)
            {
                return FloatTween.Empty();
            }
            float startScaleX = target.localScale.x;
            float startScaleY = target.localScale.y;
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 0.6f, 1.2f, transformScaleGrowEasing ?? (transformScaleGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    // z is always forced to 1, whatever the transform's original z scale was.
                    target.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                }, unscaled),
                new FloatTween(0.1f, 1.2f, 1f, transformScaleSettleEasing ?? (transformScaleSettleEasing = new FloatCombiner(EasingFunctions.Sine)), (value) =>
                {
                    float x = (float) value;
                    target.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                }, unscaled)
            };
            return new TweenSequence(tweens, unscaled);
        }
        
        /// <summary>
        /// Grows a transform from almost nothing (1% of its captured x/y scale) to full size over
        /// 0.5 s with InOutSine easing. z is forced to 1.
        /// </summary>
        public static IDisposableHandle CreateTransformScaleSingleTween(Transform target, bool unscaled)
        {
            if (target == null)
            {
                return FloatTween.Empty();
            }
            float startScaleX = target.localScale.x;
            float startScaleY = target.localScale.y;
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 0.01f, 1f, transformScaleSingleEasing ?? (transformScaleSingleEasing = new FloatCombiner(SmoothCurves.InOutSine)), (value) =>
                {
                    float x = (float) value;
                    // Unity's overloaded `==` reports a destroyed object as null, so this check
                    // stops the callback writing to a transform destroyed mid-tween.
                    if (target != null)
                    {
                        target.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled),
            };
            return new TweenSequence(tweens, unscaled);
        }

        /// <summary>
        /// Unlike the other Transform factories, this one returns the bare FloatTween instead of a
        /// sequence, always runs with `unscaled` false and keeps the original z scale. It scales
        /// x/y from 60% to 100% over 0.9 s.
        /// </summary>
        public static IDisposableHandle CreateLocalScaleTween(BaseObject target)
        {
            Vector3 startScale = target.transform.localScale;
            FloatTween tween = new FloatTween(0.9f, 0.6f, 1f, localScaleEasing ?? (localScaleEasing = new FloatCombiner(SmoothCurves.InOutSine)), (value) =>
            {
                float x = (float) value;
                target.transform.localScale = new Vector3(startScale.x*x, startScale.y*x, startScale.z);
            }, false);
            return tween;
        }
        /// <summary>
        /// Moves a transform in a straight line from its current position to `destination`. The
        /// eased value is a progress fraction from 0 to 1. It returns the concrete FloatTween type,
        /// not the interface.
        /// </summary>
        public static FloatTween CreateMoveTween(Transform target, Vector3 destination, bool unscaled = false, float duration = 0.5f)
        {
            if (target == null)
            {
                return FloatTween.Empty();
            }
            float startX = target.position.x;
            float startY = target.position.y;
            float startZ = target.position.z;
            FloatTween tween = new FloatTween(duration, 0f, 1f, moveEasing ?? (moveEasing = new FloatCombiner(SmoothCurves.InOutSine)), (value) =>
            {
                float x = (float) value;
                // x and y are interpolated from the captured start and passed through
                // NIMathUtils.roundXdigits with 2 each frame. z is interpolated without that call.
                target.position = new Vector3((float)NIMathUtils.roundXdigits(startX + (destination.x - startX) *x, 2),
                    (float)NIMathUtils.roundXdigits(startY + (destination.y - startY) * x, 2), startZ + (destination.z - startZ) * x);
            }, unscaled);
            return tween;
        }
        /// <summary>
        /// Same straight-line move as CreateMoveTween, with a downward sag on y along the way.
        /// </summary>
        public static FloatTween CreateArcMoveTween(Transform target, Vector3 destination, bool unscaled = false, float duration = 0.5f)
        {
            if (target == null)
            {
                return FloatTween.Empty();
            }
            float startX = target.position.x;
            float startY = target.position.y;
            float startZ = target.position.z;
            FloatTween tween = new FloatTween(duration, 0f, 1f, arcMoveEasing ?? (arcMoveEasing = new FloatCombiner(SmoothCurves.InOutSine)), (value) =>
            {
                float x = (float) value;
                // The term -2·sin(π·x) is 0 at both ends and reaches -2 at x = 0.5. Midway the
                // object sits 2 units below the straight line, and it still lands exactly on
                // `destination`.
                target.position = new Vector3((float)NIMathUtils.roundXdigits(startX + (destination.x - startX) *x, 2),
                    (float)NIMathUtils.roundXdigits(startY + (destination.y - startY) * x - 2f * Mathf.Sin(Mathf.PI * x), 2), startZ + (destination.z - startZ) * x);
            }, unscaled);
            return tween;
        }
        /// <summary>
        /// Moves between two explicit points instead of the current position. An `easing` argument
        /// replaces the shared Sine default.
        /// </summary>
        public static IDisposableHandle CreateVector2MoveTween(Transform target, Vector2 from, Vector2 to, bool unscaled = false, float duration = 0.5f, FloatCombiner easing = null)
        {
            easing = easing ?? (vector2MoveEasing ?? (vector2MoveEasing = new FloatCombiner(EasingFunctions.Sine)));
            FloatTween tween = new FloatTween(duration, 0f, 1f, easing, (value) =>
            {
                float x = (float) value;
                // z is re-read from the transform every frame, so the depth stays whatever it
                // currently is.
                target.position = new Vector3((float) NIMathUtils.roundXdigits(from.x + (to.x - from.x) * x, 2),
                    (float) NIMathUtils.roundXdigits(from.y + (to.y - from.y) * x, 2), target.position.z);
            }, unscaled);
            return tween;
        }
        /// <summary>
        /// Drives only the alpha (w) of the renderer's HSBA from `from` to `to`. The other three
        /// components are read fresh each frame, so changes made to them by other code during the
        /// tween are kept.
        /// </summary>
        public static IDisposableHandle CreateRendererAlphaTween(ni.animation.RendererHolder renderer, bool unscaled, float from, float to, float duration = 0.5f, FloatCombiner easing = null)
        {
            easing = easing ?? (rendererAlphaEasing ?? (rendererAlphaEasing = new FloatCombiner(EasingFunctions.Sine)));

            return new FloatTween(duration, from, to, easing, (value) =>
            {
                float x = (float) value;
                if (renderer != null)
                {
                    Vector4 hsba = renderer.getHSBA();
                    renderer.setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, x));
                }
            }, unscaled);
        }
        /// <summary>
        /// Same pattern as the alpha tween, but the eased value replaces the z component of HSBA
        /// while x, y and w are re-read each frame.
        /// </summary>
        public static IDisposableHandle CreateRendererBrightnessTween(ni.animation.RendererHolder renderer, bool unscaled, float from, float to, float duration = 0.5f, FloatCombiner easing =  null)
        {
            easing = easing ?? (rendererBrightnessEasing ?? (rendererBrightnessEasing = new FloatCombiner(EasingFunctions.Sine)));

            return new FloatTween(duration, from, to, easing, (value) =>
            {
                float x = (float) value;
                if (renderer != null)
                {
                    Vector4 hsba = renderer.getHSBA();
                    renderer.setHSBA(new Vector4(hsba.x, hsba.y, x, hsba.w));
                }
            }, unscaled);
        }
        
        /// <summary>
        /// Writes the effect HSBA, not the base HSBA. Hue, saturation and brightness are each
        /// `hsbaScale` times the eased value. For example, with hsbaScale (0, 0, 0.5) and from 0 to
        /// 1, the effect's z goes 0 to 0.5.
        /// </summary>
        public static IDisposableHandle CreateHsbaScaleTween(ni.animation.RendererHolder renderer, bool unscaled, Vector3 hsbaScale, float from, float to,
            float duration = 0.5f, FloatCombiner easing = null)
        {
            easing = easing ?? (hsbaScaleEasing ?? (hsbaScaleEasing = new FloatCombiner(EasingFunctions.Sine)));

            // The base HSBA is read once here, and only its w is used, as the effect's alpha for
            // the whole tween.
            Vector4 startHsba = renderer.getHSBA();

            return new FloatTween(duration, from, to, easing, (value) =>
            {
                float x = (float) value;
                renderer.setEffectHSBA(new Vector4(hsbaScale.x*x, hsbaScale.y*x, hsbaScale.z*x, startHsba.w));
            }, unscaled);
        }
        /// <summary>
        /// Lerps the base HSBA from its captured value toward `endHsba`, with the eased value as
        /// the fraction. For example, from 0 to 1 reaches endHsba exactly, while from 0 to 0.5
        /// stops halfway. Alpha keeps its captured value.
        /// </summary>
        public static IDisposableHandle CreateHsbaLerpTween(ni.animation.RendererHolder renderer, bool unscaled, Vector3 endHsba, float from, float to,
            float duration = 0.5f, FloatCombiner easing = null)
        {
            easing = easing ?? (hsbaLerpEasing ?? (hsbaLerpEasing = new FloatCombiner(EasingFunctions.Sine)));

            Vector4 startHsba = renderer.getHSBA();

            return new FloatTween(duration, from, to, easing, (value) =>
            {
                float x = (float) value;
                renderer.setHSBA(new Vector4(startHsba.x + (endHsba.x-startHsba.x)*x, startHsba.y + (endHsba.y - startHsba.y) * x, startHsba.z + (endHsba.z - startHsba.z) * x, startHsba.w));
            }, unscaled);
        }
        
        /// <summary>
        /// Reads the base RGBT once and writes the interpolated result to the effect RGBT, moving
        /// x, y and z toward `endRgbt` by the eased fraction. The w of `endRgbt` is ignored, and
        /// the captured w is kept.
        /// </summary>
        public static IDisposableHandle CreateRgbtLerpTween(ni.animation.RendererHolder renderer, bool unscaled, Vector4 endRgbt, float from, float to,
            float duration = 0.5f, FloatCombiner easing = null)
        {
            easing = easing ?? (rgbtLerpEasing ?? (rgbtLerpEasing = new FloatCombiner(EasingFunctions.Sine)));

            Vector4 startRgbt = renderer.getRGBT();

            return new FloatTween(duration, from, to, easing, (value) =>
            {
                float x = (float) value;
                renderer.setEffectRGBT(new Vector4(startRgbt.x + (endRgbt.x-startRgbt.x)*x, startRgbt.y + (endRgbt.y - startRgbt.y) * x, startRgbt.z + (endRgbt.z - startRgbt.z) * x, startRgbt.w));
            }, unscaled);
        }
        
        /// <summary>
        /// Spins the transform about its local z axis by `turns` full revolutions, linearly, with
        /// `unscaled` fixed to false. turns = 1 gives 360° over 0.8 s by default. x and y Euler
        /// angles stay at their captured values.
        /// </summary>
        public static FloatTween CreateRotationTween(Transform target, float turns = 1f, float duration = 0.8f)
        {
            Vector3 startEuler = target.localRotation.eulerAngles;

            FloatTween tween = new FloatTween(duration, 0f, turns, rotationEasing ?? (rotationEasing = new FloatCombiner(EasingFunctions.Linear)), instance =>
            {
                float x = (float) instance;
                target.localRotation = Quaternion.Euler(startEuler.x, startEuler.y, startEuler.z + x * 360);
            }, false);

            return tween;
        }

        /// <summary>
        /// Pops an entity from 0.6 to 1.2 of its scale over 0.5 s while fading it out. It prefers
        /// the TransformController and falls back to the MeshAnimation animator's transform. An
        /// entity without a MeshAnimation gets an empty tween.
        /// </summary>
        public static IDisposableHandle CreateEntityScaleAlphaTween(Entity entity, bool unscaled)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            // Zero is a placeholder here; when the controller is missing, it is replaced below by
            // the animator transform's scale before any tween is built.
            float startScaleX = transformController != null ? transformController.GetScaleX() : 0;
            float startScaleY = transformController != null ? transformController.GetScaleY() : 0;
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null)
            {
                return FloatTween.Empty();
            }
            if (transformController == null)
            {
                startScaleX = meshAnimation.Animator.transform.localScale.x;
                startScaleY = meshAnimation.Animator.transform.localScale.y;
            }

            bool fadeAlpha = meshAnimation.Animator != null;
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 0.6f, 1.2f, entityScaleAlphaEasing ?? (entityScaleAlphaEasing = new FloatCombiner(EasingFunctions.Linear)), instance =>
                {
                    float x = (float) instance;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }

                    if (fadeAlpha)
                    {
                        // Maps scale to alpha linearly: x = 0.6 gives 1, x = 0.9 gives 0.525 and x
                        // = 1.2 gives 0.05. The entity ends almost, but not fully, transparent.
                        float alpha = 1f - 0.95f * ((x - 0.6f)/0.6f);
                        Vector4 hsba = meshAnimation.Animator.RendererHolder.getHSBA();
                        meshAnimation.Animator.RendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, alpha));
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled);
        }

        /// <summary>
        /// Scales an entity from `from` to 5% past `to` over 0.5 s, then settles to `to` over 0.1
        /// s. When `fade` is set, it drives alpha from the scale factor. Component lookup and
        /// fallback match CreateEntityScaleAlphaTween.
        /// </summary>
        public static IDisposableHandle CreateEntityScaleFadeTween(Entity entity, float from, float to,
            bool fade, bool unscaled)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            float startScaleX = transformController != null ? transformController.GetScaleX() : 0;
            float startScaleY = transformController != null ? transformController.GetScaleY() : 0;
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null)
            {
                return FloatTween.Empty();
            }
            if (transformController == null)
            {
                startScaleX = meshAnimation.Animator.transform.localScale.x;
                startScaleY = meshAnimation.Animator.transform.localScale.y;
            }

            bool fadeEnabled = fade && meshAnimation.Animator != null;
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, from, to * 1.05f,
                    entityScaleFadeGrowEasing ?? (entityScaleFadeGrowEasing = new FloatCombiner(EasingFunctions.Linear)), 
                    instance =>
                {
                    float x = (float) instance;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }

                    // When from equals to, the alpha formula would divide by zero, so alpha is
                    // left untouched in that case.
                    if (fadeEnabled && to != from)
                    {
                        // Alpha is the scale's progress between from and to. With from 0 and to 1
                        // it runs 0 to 1.05 during growth and back to 1 during settling. The same
                        // formula is used in both stages.
                        float alpha =  (x - from)/(to - from);
                        meshAnimation.Animator.RendererHolder.setAlpha(alpha);
                    }
                }, unscaled), 
                new FloatTween(0.1f, to*1.05f, to, 
                    entityScaleFadeSettleEasing ?? (entityScaleFadeSettleEasing = new FloatCombiner(EasingFunctions.Linear)), 
                    instance =>
                {
                    float x = (float) instance;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                    
                    if (fadeEnabled && to != from)
                    {
                        float alpha =  (x - from)/(to - from);
                        meshAnimation.Animator.RendererHolder.setAlpha(alpha);
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled);
        }
        /// <summary>
        /// Moves an entity's TransformController position linearly from `from` to `to` by the eased
        /// fraction. It returns an empty tween unless the entity passes EntityUtils.isEntityValid
        /// and has both a TransformController and a MeshAnimation.
        /// </summary>
        public static IDisposableHandle CreateEntityMoveTween(Entity entity, Vector3 from, Vector3 to,
            bool unscaled = false, float duration = 0.5f)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null || transformController== null)
            {
                return FloatTween.Empty();
            }
            // The offset is computed once, so each frame costs one multiply-add: from + x·delta,
            // which gives `to` at x = 1.
            Vector3 delta = to - from;
            IDisposableHandle[] tweens =
            {
                new FloatTween(duration, 0f, 1f, entityMoveEasing ?? (entityMoveEasing = new FloatCombiner(EasingFunctions.Linear)), instance =>
                {
                    float x = (float) instance;
                    if (transformController != null)
                    {
                        transformController.SetPosition(from + x*delta);
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled);
        }
        /// <summary>
        /// A looping breathing effect: scale goes 1 to 1.2 over 0.5 s and back to 1 over 0.5 s,
        /// repeating via SetLoop(true). The cycle is one second long, and its end meets its start,
        /// so the repeat has no jump.
        /// </summary>
        public static IDisposableHandle CreateEntityScaleTween(Entity entity, bool unscaled)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            float startScaleX = transformController != null ? transformController.GetScaleX() : 0;
            float startScaleY = transformController != null ? transformController.GetScaleY() : 0;
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null)
            {
                return FloatTween.Empty();
            }
            if (transformController == null)
            {
                startScaleX = meshAnimation.Animator.transform.localScale.x;
                startScaleY = meshAnimation.Animator.transform.localScale.y;
            }
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 1f, 1.2f, entityScaleGrowEasing ?? (entityScaleGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled),
                new FloatTween(0.5f, 1.2f, 1f, entityScaleShrinkEasing ?? (entityScaleShrinkEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled).SetLoop(true);
        }
        /// <summary>
        /// Transform counterpart of the looping breathing tween. x/y scale goes 1 to 1.2 and back
        /// over 0.5 s each, z keeps its captured value, and the callbacks skip a destroyed
        /// transform.
        /// </summary>
        public static IDisposableHandle CreateLocalScaleOnlyTween(Transform target, bool unscaled)
        {
            if (target == null)
            {
                return FloatTween.Empty();
            }
            Vector3 startScale = target.localScale;

            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 1f, 1.2f, localScaleOnlyGrowEasing ?? (localScaleOnlyGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (target != null)
                    {
                        target.localScale = new Vector3(startScale.x * x, startScale.y * x, startScale.z);
                    }
                }, unscaled),
                new FloatTween(0.5f, 1.2f, 1f, localScaleOnlyShrinkEasing ?? (localScaleOnlyShrinkEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (target != null)
                    {
                        target.localScale = new Vector3(startScale.x * x, startScale.y * x, startScale.z);
                    }
                }, unscaled),
            };

            return new TweenSequence(tweens, unscaled).SetLoop(true);
        }
        /// <summary>
        /// A single quick bump, not looped: scale 1 to 1.4 over 0.1 s and back to 1 over 0.1 s, so
        /// the whole effect lasts 0.2 s.
        /// </summary>
        public static IDisposableHandle CreateEntityScaleOnlyTween(Entity entity, bool unscaled)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            float startScaleX = transformController != null ? transformController.GetScaleX() : 0;
            float startScaleY = transformController != null ? transformController.GetScaleY() : 0;
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null)
            {
                return FloatTween.Empty();
            }
            if (transformController == null)
            {
                startScaleX = meshAnimation.Animator.transform.localScale.x;
                startScaleY = meshAnimation.Animator.transform.localScale.y;
            }
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.1f, 1f, 1.4f, entityScaleOnlyGrowEasing ?? (entityScaleOnlyGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled),
                new FloatTween(0.1f, 1.4f, 1f, entityScaleOnlyShrinkEasing ?? (entityScaleOnlyShrinkEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled);
        }
        /// <summary>
        /// A three-stage squash and bounce lasting 0.4 s in total. Scale goes 1 to 0.8 (0.1 s), 0.8
        /// to 1.1 (0.2 s), then 1.1 to 1 (0.1 s). Each stage starts where the previous one ends.
        /// </summary>
        public static IDisposableHandle CreateEntityScaleThreeTween(Entity entity, bool unscaled)
        {
            if (entity == null || !entity.isAlive())
            {
                return FloatTween.Empty();
            }
            TransformController transformController = entity.GetComponentById<TransformController>(TransformController.TypeId);
            float startScaleX = transformController != null ? transformController.GetScaleX() : 0;
            float startScaleY = transformController != null ? transformController.GetScaleY() : 0;
            MeshAnimation meshAnimation = entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
            if (meshAnimation == null)
            {
                return FloatTween.Empty();
            }
            if (transformController == null)
            {
                startScaleX = meshAnimation.Animator.transform.localScale.x;
                startScaleY = meshAnimation.Animator.transform.localScale.y;
            }
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.1f, 1f, 0.8f, entityScaleThreeShrinkEasing ?? (entityScaleThreeShrinkEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled),
                new FloatTween(0.2f, 0.8f, 1.1f, entityScaleThreeGrowEasing ?? (entityScaleThreeGrowEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled),
                new FloatTween(0.1f, 1.1f, 1f, entityScaleThreeSettleEasing ?? (entityScaleThreeSettleEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    float x = (float) value;
                    if (transformController != null)
                    {
                        transformController.SetScaleX(startScaleX * x);
                        transformController.SetScaleY(startScaleY * x);
                    }
                    else
                    {
                        meshAnimation.Animator.transform.localScale = new Vector3(startScaleX*x, startScaleY * x, 1f);
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled); 
        }

        /// <summary>
        /// A looping glow on the animator's effect HSBA: its z component goes 0 to 0.4 over 0.5 s
        /// and back to 0 over 0.5 s, then repeats. The z value is set absolutely, not added to the
        /// existing z.
        /// </summary>
        public static IDisposableHandle CreateMeshAnimatorTween(MeshAnimator animator, bool unscaled)
        {
            if (animator == null)
            {
                return FloatTween.Empty();
            }
            IDisposableHandle[] tweens =
            {
                new FloatTween(0.5f, 0, 0.4f, meshHsbaRiseEasing ?? (meshHsbaRiseEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    if (animator != null)
                    {
                        // The effect HSBA is re-read each frame, so x, y and w keep whatever other
                        // code has set, and only z is driven by this tween.
                        Vector4 hsba = animator.RendererHolder.getEffectHSBA();
                        animator.RendererHolder.setEffectHSBA(new Vector4(hsba.x, hsba.y, (float)value, hsba.w));
                    }
                }, unscaled),
                new FloatTween(0.5f, 0.4f, 0, meshHsbaFallEasing ?? (meshHsbaFallEasing = new FloatCombiner(EasingFunctions.Linear)), (value) =>
                {
                    if (animator != null)
                    {
                        Vector4 hsba = animator.RendererHolder.getEffectHSBA();
                        animator.RendererHolder.setEffectHSBA(new Vector4(hsba.x, hsba.y, (float)value, hsba.w));
                    }
                }, unscaled)
            };

            return new TweenSequence(tweens, unscaled).SetLoop(true);
        }
    }
}
