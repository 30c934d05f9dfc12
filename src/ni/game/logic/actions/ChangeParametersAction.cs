/*
 * Game action that changes an entity's sequence FPS, scale, Z and Y rotation, position offset,
 * HSBA colour and RGB tint, either at once or interpolated over a duration. loadFromJson reads
 * each parameter and records in a matching flag whether it was supplied, and process then touches
 * only flagged parameters. With a nonzero duration it snapshots start values, builds a linear
 * FloatTween and calls complete from the tween's completion callback. With zero duration it writes
 * the targets directly and completes synchronously. getResultScaleX and getResultScaleY supply the
 * target scale for both paths.
 */
using App.Collections;
using App.Data;
using EditorFactories;
using Events;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using UnityEngine;

namespace ni.game.logic.actions
{
    using features;

    public class ChangeParametersAction : ActionBase
    {
        /// <summary>
        /// Target sequence FPS; the float fields below are target values, except the three offsets,
        /// which are added to the current position.
        /// </summary>
        private int myFPS;
        private float myScaleX;
        private float myScaleY;
        private float myAngle;
        private float myXZAngle;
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
        /// Each flag gates one parameter in process; isRGBTChanged covers all four tint channels
        /// together.
        /// </summary>
        private bool isFPSChanged;
        private bool isScaleXChanged;
        private bool isScaleYChanged;
        private bool isAngleChanged;
        private bool isXZAngleChanged;
        private bool isHueChanged;
        private bool isSaturationChanged;
        private bool isLightnessChanged;
        private bool isAlphaChanged;
        private bool isRGBTChanged;
        private bool isXOffsetChanged;
        private bool isYOffsetChanged;
        private bool isZOffsetChanged;
        /// <summary>
        /// Duration in milliseconds, divided by 1000 for the tween; 0 selects the immediate branch.
        /// </summary>
        private int myDuration;
        /// <summary>
        /// When set, a negative current scale keeps its sign; see getResultScaleX.
        /// </summary>
        private bool myKeepFlip;

        public ChangeParametersAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new ChangeParametersAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            // Each flag takes the bool the getter returns, and the out field receives the value
            // used later as the target.
            isFPSChanged = json.getInt("fps", out myFPS, 0);
            isScaleXChanged = json._getFloat("scaleX", out myScaleX, 1f);
            isScaleYChanged = json._getFloat("scaleY", out myScaleY, 1f);
            isAngleChanged = json._getFloat("angle", out myAngle, 0f);
            isXZAngleChanged = json._getFloat("xzAngle", out myXZAngle, 0f);
            isXOffsetChanged = json._getFloat("xOffset", out myXOffset, 0f);
            isYOffsetChanged = json._getFloat("yOffset", out myYOffset, 0f);
            isZOffsetChanged = json._getFloat("zOffset", out myZOffset, 0f);
            // Colour values arrive as ints and are stored as floats through NumericConversions;
            // the conversion runs whether or not the key was present.
            int hue;
            isHueChanged = json.getInt("hue", out hue, 0);
            myHue = App.Caching.NumericConversions.IntToFloat(hue);
            int saturation;
            isSaturationChanged = json.getInt("saturation", out saturation, 0);
            mySaturation = App.Caching.NumericConversions.PercentToFloat(saturation);
            int lightness;
            isLightnessChanged = json.getInt("lightness", out lightness, 0);
            myLightness = App.Caching.NumericConversions.HundredthsToFloat(lightness);
            int alpha;
            // Alpha defaults to 100, while hue, saturation and lightness default to 0.
            isAlphaChanged = json.getInt("alpha", out alpha, 100);
            myAlpha = App.Caching.NumericConversions.CentsToFloat(alpha);
            // The getter is called before the || so every tint getter runs and fills its out
            // field; with the flag first, a true flag would skip the remaining reads. Any one tint
            // key being reported sets the flag.
            isRGBTChanged = json._getFloat("redTint", out myRedTint, 1f);
            isRGBTChanged = json._getFloat("greenTint", out myGreenTint, 1f) || isRGBTChanged;
            isRGBTChanged = json._getFloat("blueTint", out myBlueTint, 1f) || isRGBTChanged;
            isRGBTChanged = json._getFloat("alphaTint", out myAlphaTint, 0f) || isRGBTChanged;
            myDuration = json.getInt("duration", 0);
            myKeepFlip = json.getBool("keepFlip", false);
        }

        public override void process(FeatureBase feature, Entity entity, VoidCallback complete)
        {
            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
            }
            else if (checkAllConditions(entity))
            {
                TransformController transformContainer = entity.GetComponentById<TransformController>(TransformController.TypeId);
                MeshAnimation meshAnimatorContainer =
                    entity.GetComponentById<MeshAnimation>(MeshAnimation.TypeId);
                MeshAnimator meshAnimator = meshAnimatorContainer.Animator;
                // Start colour is read before either branch, so unflagged HSBA channels are
                // written back with their current values.
                Vector4 oldHSBA = meshAnimatorContainer.Animator.RendererHolder.getHSBA();
                Vector4 newRGBT = new Vector4(myRedTint, myGreenTint, myBlueTint, myAlphaTint);
                if (myDuration != 0)
                {
                    // Start values and deltas are snapshotted once here; the tween lambda captures
                    // these locals, so its path is fixed when the action starts.
                    float oldScaleX = transformContainer.GetScaleX();
                    float oldScaleY = transformContainer.GetScaleY();
                    float deltaScaleX = getResultScaleX(transformContainer) - oldScaleX;
                    float deltaScaleY = getResultScaleY(transformContainer) - oldScaleY;
                    float deltaAngle = myAngle - transformContainer.GetZRotation();
                    float deltaXZAngle = myXZAngle - transformContainer.GetYRotation();
                    int deltaFPS = myFPS - meshAnimatorContainer.Animator.getCurrentSequenceFPS();
                    float deltaHue = myHue - oldHSBA.x;
                    float deltaSaturation = mySaturation - oldHSBA.y;
                    float deltaLightness = myLightness - oldHSBA.z;
                    float deltaAlpha = myAlpha - oldHSBA.w;
                    float oldX = transformContainer.PositionX;
                    float oldY = transformContainer.PositionY;
                    float oldZ = transformContainer.PositionZ;
                    Vector4 deltaRGBT = newRGBT -
                                        meshAnimatorContainer.Animator.RendererHolder.getRGBT();
                    // The tween is given 1 and 0 as its end values, and every formula below yields
                    // the start value at v = 1 and the target at v = 0. Example: angle 30 with
                    // target 90 gives delta 60; at v = 0.5 the angle is 90 − 30 = 60.
                    IDisposableHandle tween = new FloatTween(myDuration / 1000f, 1, 0, EasingFunctions.Linear,
                        value =>
                        {
                            float v = (float)value;
                            if (isFPSChanged)
                            {
                                // The int cast truncates, so FPS moves in whole steps; e.g. start
                                // 10, target 30, delta 20, v = 0.33 gives 30 − 6 = 24.
                                int fps = myFPS - (int)(deltaFPS * v);
                                meshAnimator.setCurrentSequenceFPS(fps);
                            }

                            // When only one axis is flagged, the other is held at its snapshotted
                            // start value.
                            if (isScaleXChanged && isScaleYChanged)
                            {
                                float scaleX;
                                float scaleY;
                                scaleX = oldScaleX + deltaScaleX * (1 - v);
                                scaleY = oldScaleY + deltaScaleY * (1 - v);

                                transformContainer.SetScale(scaleX, scaleY);
                            }
                            else if (isScaleXChanged)
                            {
                                float scaleX = oldScaleX + deltaScaleX * (1 - v);
                                transformContainer.SetScale(scaleX, oldScaleY);
                            }
                            else if (isScaleYChanged)
                            {
                                float scaleY = oldScaleY + deltaScaleY * (1 - v);
                                transformContainer.SetScale(oldScaleX, scaleY);
                            }

                            if (isAngleChanged)
                            {
                                float angle = myAngle - deltaAngle * v;
                                transformContainer.SetZRotation(angle);
                            }

                            if (isXZAngleChanged)
                            {
                                float xzAngle = myXZAngle - deltaXZAngle * v;
                                transformContainer.SetYRotation(xzAngle);
                            }

                            // The position moves from the snapshot toward snapshot plus offset; an
                            // unflagged offset keeps its default of 0, so that axis stays put.
                            if (isXOffsetChanged || isYOffsetChanged || isZOffsetChanged)
                            {
                                transformContainer.SetPositionXYZ(oldX + myXOffset * (1 - v),
                                    oldY + myYOffset * (1 - v), oldZ + myZOffset * (1 - v));
                            }

                            // All four channels are computed, but only flagged ones replace the
                            // start HSBA.
                            if (isHueChanged || isSaturationChanged || isLightnessChanged || isAlphaChanged)
                            {
                                float hue = myHue - deltaHue * v;
                                float saturation = mySaturation - deltaSaturation * v;
                                float lightness = myLightness - deltaLightness * v;
                                float alpha = myAlpha - deltaAlpha * v;
                                meshAnimator.RendererHolder.setHSBA(new Vector4(
                                    isHueChanged ? hue : oldHSBA.x,
                                    isSaturationChanged ? saturation : oldHSBA.y,
                                    isLightnessChanged ? lightness : oldHSBA.z,
                                    isAlphaChanged ? alpha : oldHSBA.w));
                            }

                            // Tint interpolates as one Vector4, so channels missing from JSON move
                            // toward their defaults (1, 1, 1, 0).
                            if (isRGBTChanged)
                            {
                                meshAnimator.RendererHolder.setRGBT(
                                    newRGBT - deltaRGBT * v);
                            }
                        }, true);

                    // The action finishes only when the tween completes, not when it starts.
                    tween.SetCompletedCallback(() => { complete(); });
                    // If the animator is destroyed before the tween ends, this hook stops and
                    // destroys the tween so it no longer drives the entity's components.
                    meshAnimatorContainer.Animator.addDestroyHandler(new HookHandler(() =>
                    {
                        if (!tween.IsCompleted())
                        {
                            tween.Stop(false);
                            tween.destroy(false);
                        }
                    }), null);
                    tween.Start();
                    EditorFactories.TweenManager.AddTween(tween);
                }
                else
                {
                    // Zero duration: each flagged target is written directly, then completion
                    // follows synchronously.
                    if (isFPSChanged)
                    {
                        meshAnimator.setCurrentSequenceFPS(myFPS);
                    }

                    if (isScaleXChanged || isScaleYChanged)
                    {
                        transformContainer.SetScale(
                            getResultScaleX(transformContainer),
                            getResultScaleY(transformContainer));
                    }

                    if (isAngleChanged)
                    {
                        transformContainer.SetZRotation(myAngle);
                    }

                    if (isXZAngleChanged)
                    {
                        transformContainer.SetYRotation(myXZAngle);
                    }

                    if (isXOffsetChanged || isYOffsetChanged || isZOffsetChanged)
                    {
                        // Offsets are added to the position as it is at call time.
                        transformContainer.SetPositionXYZ(transformContainer.PositionX + myXOffset,
                            transformContainer.PositionY + myYOffset, transformContainer.PositionZ + myZOffset);
                    }

                    if (isHueChanged || isSaturationChanged || isLightnessChanged || isAlphaChanged)
                    {
                        meshAnimator.RendererHolder.setHSBA(new Vector4(
                            isHueChanged ? myHue : oldHSBA.x,
                            isSaturationChanged ? mySaturation : oldHSBA.y,
                            isLightnessChanged ? myLightness : oldHSBA.z,
                            isAlphaChanged ? myAlpha : oldHSBA.w));
                    }

                    if (isRGBTChanged)
                    {
                        meshAnimatorContainer.Animator.RendererHolder.setRGBT(
                            newRGBT);
                    }

                    complete();
                }
            }
            else
            {
                complete();
            }
        }

        /// <summary>
        /// Returns the configured X scale if flagged, with its sign flipped when keepFlip is on and
        /// the current scale is negative; otherwise it returns the current scale. Example: current
        /// −2, scaleX 3, keepFlip on gives −3; with keepFlip off it gives 3.
        /// </summary>
        private float getResultScaleX(TransformController transformContainer)
        {
            if (isScaleXChanged)
            {
                if (myKeepFlip && transformContainer.GetScaleX() < 0)
                {
                    return -myScaleX;
                }

                return myScaleX;
            }

            return transformContainer.GetScaleX();
        }

        /// <summary>
        /// Same rule as getResultScaleX, applied to the Y axis.
        /// </summary>
        private float getResultScaleY(TransformController transformContainer)
        {
            if (isScaleYChanged)
            {
                if (myKeepFlip && transformContainer.GetScaleY() < 0)
                {
                    return -myScaleY;
                }

                return myScaleY;
            }

            return transformContainer.GetScaleY();
        }
    }
}
