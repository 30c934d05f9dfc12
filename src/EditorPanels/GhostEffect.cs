/*
 * Sets up a ghost-style shader as a camera effect. It copies five float settings into its material
 * and round-trips the same five through JSON, with keys equal to the shader property names.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class GhostEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// Iterations is a float here because it is sent with SetFloat and read back with getFloat.
        /// </summary>
        public float Iterations = 10f;
        public float Radius = 0.01f;
        public float TimeScale = 0.1f;
        /// <summary>
        /// There are no Range attributes here, so defaults such as 500 and 0.01 can be edited
        /// freely in the inspector.
        /// </summary>
        public float ShadowBrightness = 500f;
        public float Brightness = 0.5f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Other/GhostShader");
        }

        public override void updateShader()
        {
            material.SetFloat("_Iterations", Iterations);
            material.SetFloat("_Radius", Radius);
            material.SetFloat("_TimeScale", TimeScale);
            material.SetFloat("_ShadowBrightness", ShadowBrightness);
            material.SetFloat("_Brightness", Brightness);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_Iterations", Iterations);
            a_serializer.add("_Radius", Radius);
            a_serializer.add("_TimeScale", TimeScale);
            a_serializer.add("_ShadowBrightness", ShadowBrightness);
            a_serializer.add("_Brightness", Brightness);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // Base state is read first with onCreated suppressed; the flag is honored only once
            // the ghost fields below are in place.
            base._unSerializeImpl(a_serializer, false);
            Iterations = a_serializer.getFloat("_Iterations");
            Radius = a_serializer.getFloat("_Radius");
            TimeScale = a_serializer.getFloat("_TimeScale");
            ShadowBrightness = a_serializer.getFloat("_ShadowBrightness");
            Brightness = a_serializer.getFloat("_Brightness");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
