/*
 * Feeds a water surface shader a scroll, wave speed, frequency and amplitude along X, and saves
 * and restores those four floats as JSON under the shader property names.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class WaterSurfaceEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// ScrollX is the only field whose slider allows negative values, from -10 to 10.
        /// </summary>
        [Range(-10f, 10f)]
        public float ScrollX = 0f;
        [Range(0f, 100f)]
        public float WaveSpeed = 10f;
        [Range(0f, 100f)]
        public float FrequencyX = 34f;
        /// <summary>
        /// The default of 0.005 sits near the low end of its 0 to 100 slider.
        /// </summary>
        [Range(0f, 100f)]
        public float AmplitudeX = 0.005f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Water/WaterSurface");
        }

        public override void updateShader()
        {
            material.SetFloat("_ScrollX", ScrollX);
            material.SetFloat("_WaveSpeed", WaveSpeed);
            material.SetFloat("_FrequencyX", FrequencyX);
            material.SetFloat("_AmplitudeX", AmplitudeX);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_ScrollX", ScrollX);
            a_serializer.add("_WaveSpeed", WaveSpeed);
            a_serializer.add("_FrequencyX", FrequencyX);
            a_serializer.add("_AmplitudeX", AmplitudeX);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // onCreated is withheld from the base load and called at the end only if requested.
            base._unSerializeImpl(a_serializer, false);
            ScrollX = a_serializer.getFloat("_ScrollX");
            WaveSpeed = a_serializer.getFloat("_WaveSpeed");
            FrequencyX = a_serializer.getFloat("_FrequencyX");
            AmplitudeX = a_serializer.getFloat("_AmplitudeX");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
