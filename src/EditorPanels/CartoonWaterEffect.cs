/*
 * Drives a cartoon water shader used as a camera effect. updateOnAwake looks the shader up by
 * name, and updateShader copies the inspector fields below onto the base class's material under
 * the shader's property names. Its fields reach the shader only through updateShader.
 */
namespace EditorPanels
{
    using ni.serialization;
    using UnityEngine;

    [ExecuteInEditMode]
    public class CartoonWaterEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// Range only shapes the inspector slider; values set from code are not clamped.
        /// </summary>
        [Range(0f, 1000f)]
        public float WaveSpeed = 0.85f;
        [Range(0f, 1000f)]
        public float Scale = 256f;
        [Range(0f, 1000f)]
        public float Falloff = 64f;
        [Range(0f, 1000f)]
        public float Spread = 10f;
        [Range(0f, 1000f)]
        public float TttLevel = 512f;
        [Range(0f, 1f)]
        public float FinalAlpha = 0.2f;
        public Color GroundColor;
        public Color ShineColor;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Water/CartoonWater");
        }

        public override void updateShader()
        {
            material.SetFloat("_WaveSpeed", WaveSpeed);
            material.SetFloat("_Scale", Scale);
            material.SetFloat("_Fallof", Falloff);
            material.SetFloat("_Spread", Spread);
            material.SetFloat("_TTT", TttLevel);
            material.SetColor("_GroundColor", GroundColor);
            material.SetColor("_ShineColor", ShineColor);
            material.SetFloat("_FinalAlpha", FinalAlpha);
        }
    }
}
