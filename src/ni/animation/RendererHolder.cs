/*
 * Holds a mesh renderer's colour adjustments in three layers each for HSBA and RGBT tint: the
 * holder's own values, values from a parent and an effect. It turns them into shader parameters on
 * the renderer's material. Every setter stores its layer, rebuilds the material through
 * updateShader and passes the value to child parts through the foreach delegate. Own values reach
 * parts as their parent values, and effect values reach them as effects. Tiling switches to a
 * shader that repeats the texture by the transform's scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using App.Collections;
using App.Math;
using AppGlobals;
using EditorFactories;
using Events;
using ni.utils.mesh;
using ni.utils.material;
using ni.utils.str;
using ni.utils.math;
using ni.game.based;
using ni.serialization;
using ni.animation.mesh;

namespace ni.animation
{
    public class RendererHolder
    {
        /// <summary>
        /// These are the neutral layers: HSBA with no shifts and full alpha, and RGBT white with
        /// weight 0. A layer equal to these counts as unset.
        /// </summary>
        private static Vector4 myDefaultHSBA = new Vector4(0, 0, 0, 1);
        private static Vector4 myDefaultRGBT = new Vector4(1, 1, 1, 0);
        private TransformController myTDC;
        private Vector4 myHSBA = myDefaultHSBA;
        private Vector4 myParentHSBA = myDefaultHSBA;
        private Vector4 myEffectHSBA = myDefaultHSBA;
        private Vector4 myRGBT = myDefaultRGBT;
        private Vector4 myParentRGBT = myDefaultRGBT;
        private Vector4 myEffectRGBT = myDefaultRGBT;
        private MeshRenderer myRenderer;
        private bool myIsTiled;
        private float myTilingScaleX = 1;
        private float myTilingScaleY = 1;
        private ForeachPartDelegate myForeachPartDelegate;
        private BoolCallback myNeedProcessDelegate;

        public RendererHolder(MeshRenderer renderer, TransformController tdc, ForeachPartDelegate foreachPartDelegate, BoolCallback needProcessDelegate)
        {
            myRenderer = renderer;
            myTDC = tdc;
            myForeachPartDelegate = foreachPartDelegate;
            myNeedProcessDelegate = needProcessDelegate;
        }

        public MeshRenderer Renderer
        {
            get { return myRenderer; }
        }

        /// <summary>
        /// Keeps the current hue, saturation and brightness and replaces only w. It goes through
        /// setHSBA, so parts get the change too.
        /// </summary>
        public void setAlpha(float value)
        {
            Vector4 h = getHSBA();
            setHSBA(new Vector4(h.x, h.y, h.z, value));
        }

        public Vector4 getHSBA()
        {
            return myHSBA;
        }

        public void setHSBA(Vector4 hsba)
        {
            myHSBA = hsba;
            updateShader();
            myForeachPartDelegate((part) => { part.setParentHSBA(hsba); });
        }

        public void setParentHSBA(Vector4 hsba)
        {
            // Unlike the own setters, this returns without storing or forwarding anything when the
            // callback reports that no processing is needed.
            if (!myNeedProcessDelegate()) return;

            myParentHSBA = hsba;
            updateShader();
            myForeachPartDelegate((part) => { part.setParentHSBA(hsba); });
        }

        public void setEffectHSBA(Vector4 hsba)
        {
            if (!myNeedProcessDelegate()) return;

            myEffectHSBA = hsba;
            updateShader();
            myForeachPartDelegate((part) => { part.setEffectHSBA(hsba); });
        }

        public Vector4 getRGBT()
        {
            return myRGBT;
        }

        public void setRGBT(Vector4 rgbt)
        {
            myRGBT = rgbt;
            updateShader();
            myForeachPartDelegate((part) => { part.setParentRGBT(rgbt); });
        }

        public void setParentRGBT(Vector4 rgbt)
        {
            if (!myNeedProcessDelegate()) return;

            myParentRGBT = rgbt;
            updateShader();
            myForeachPartDelegate((part) => { part.setParentRGBT(rgbt); });
        }

        public void setEffectRGBT(Vector4 rgbt)
        {
            if (!myNeedProcessDelegate()) return;

            myEffectRGBT = rgbt;
            updateShader();
            myForeachPartDelegate((part) => { part.setEffectRGBT(rgbt); });
        }

        public Vector4 getEffectRGBT()
        {
            return myEffectRGBT;
        }

        public Vector4 getEffectHSBA()
        {
            return myEffectHSBA;
        }

        public bool isTiled()
        {
            return myIsTiled;
        }

        /// <summary>
        /// True when any of the six layers differs from its neutral default. For an untiled
        /// renderer this chooses between the adjusting shader and the unlit one.
        /// </summary>
        protected bool isShaderDataChanged()
        {
            return (myDefaultHSBA != myHSBA || myDefaultRGBT != myRGBT ||
                    myDefaultHSBA != myParentHSBA || myDefaultRGBT != myParentRGBT ||
                    myDefaultHSBA != myEffectHSBA || myDefaultRGBT != myEffectRGBT);
        }

        /// <summary>
        /// Hue shifts add. Saturation and brightness take the stronger shift when both point the
        /// same way and otherwise add: 0.3 with 0.5 gives 0.5, -0.4 with -0.1 gives -0.4, and 0.3
        /// with -0.2 gives 0.1. Alpha multiplies, so 0.5 with 0.8 gives 0.4.
        /// </summary>
        private static Vector4 mergeHSBA(Vector4 hsba, Vector4 effect)
        {
            float x = hsba.x + effect.x;
            float y = (hsba.y < 0 && effect.y < 0) ? Math.Min(hsba.y, effect.y) : ((hsba.y > 0 && effect.y > 0) ? Math.Max(hsba.y, effect.y) : hsba.y + effect.y);
            float z = (hsba.z < 0 && effect.z < 0) ? Math.Min(hsba.z, effect.z) : ((hsba.z > 0 && effect.z > 0) ? Math.Max(hsba.z, effect.z) : hsba.z + effect.z);
            return new Vector4(x, y, z, hsba.w * effect.w);
        }

        /// <summary>
        /// Starts from the own values, merges the parent only when it isn't neutral, then merges
        /// the effect on top. With every layer neutral, myHSBA comes back unchanged.
        /// </summary>
        private Vector4 calculateHSBA()
        {
            Vector4 newHsba = myHSBA;

            if (myDefaultHSBA != myParentHSBA)
            {
                newHsba = mergeHSBA(myHSBA, myParentHSBA);
            }

            if (myEffectHSBA != myDefaultHSBA)
            {
                return mergeHSBA(newHsba, myEffectHSBA);
            }

            return newHsba;
        }

        /// <summary>
        /// There is no blending: a non-neutral effect tint wins outright, then a parent tint with
        /// weight above epsilon, else the own tint.
        /// </summary>
        private Vector4 calculateRGBT()
        {
            if (myEffectRGBT != myDefaultRGBT) return myEffectRGBT;

            if (myParentRGBT.w > NIMathUtils.Epsilon)
            {
                return myParentRGBT;
            }

            return myRGBT;
        }

        protected virtual void updateShader()
        {
            if (myIsTiled)
            {
                Renderer.material.shader = MaterialUtils.shaderHSBAWithTiling;
                Renderer.material.SetVector("_HSLAAdjust", calculateHSBA());
                Vector4 tint = calculateRGBT();
                // The tint is premultiplied by its weight, and w becomes the share of the original
                // colour kept: (1, 0, 0, 0.25) becomes (0.25, 0, 0, 0.75).
                Vector4 iTint = new Vector4(tint.x * tint.w, tint.y * tint.w, tint.z * tint.w, 1 - tint.w);
                Renderer.material.SetVector("_Tint", iTint);
                // Transform scale 4 with tiling scale 2 repeats the texture twice on that axis.
                Renderer.material.SetFloat("_TilesX", myTDC.GetScaleX() / myTilingScaleX);
                Renderer.material.SetFloat("_TilesY", myTDC.GetScaleY() / myTilingScaleY);
            }
            else
            {
                // With all layers neutral, an untiled renderer falls back to the unlit transparent
                // shader and no parameters are set.
                if (isShaderDataChanged())
                {
                    Renderer.material.shader = MaterialUtils.shaderHSBA;
                    Renderer.material.SetVector("_HSLAAdjust", calculateHSBA());
                    Vector4 tint = calculateRGBT();
                    Vector4 iTint = new Vector4(tint.x * tint.w, tint.y * tint.w, tint.z * tint.w, 1 - tint.w);
                    Renderer.material.SetVector("_Tint", iTint);
                }
                else
                {
                    Renderer.material.shader = MaterialUtils.shaderUnlitTransparent;
                }
            }
        }

        public void tiling()
        {
            myIsTiled = true;
            updateShader();
        }

        public void tiling(float scaleX, float scaleY)
        {
            myTilingScaleX = scaleX;
            myTilingScaleY = scaleY;
            tiling();
        }

        public void resetTiling()
        {
            myIsTiled = false;
            myTilingScaleX = 1;
            myTilingScaleY = 1;
            updateShader();
        }

        public float getTilingScaleX()
        {
            return myTilingScaleX;
        }

        public float getTilingScaleY()
        {
            return myTilingScaleY;
        }
    }
}
