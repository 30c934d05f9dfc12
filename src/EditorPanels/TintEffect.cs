/*
 * Applies a tint color at a given intensity through the TintShader shader and saves both as JSON.
 * The code differs from Tint2Effect only in the shader name.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class TintEffect : ni.camera.effects.BaseCameraEffect
    {
        public Color Tint;
        /// <summary>
        /// Intensity defaults to 0.1 and, lacking a Range, is not limited to any interval in the
        /// inspector.
        /// </summary>
        public float Intensity = 0.1f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Other/TintShader");
        }

        public override void updateShader()
        {
            material.SetColor("_Tint", Tint);
            material.SetFloat("_Intensity", Intensity);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_Tint", SerializerHelper.stringFromColor(Tint));
            a_serializer.add("_Intensity", Intensity);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // The base loads with onCreated off; this method calls it after Tint and Intensity are
            // set.
            base._unSerializeImpl(a_serializer, false);
            Tint = SerializerHelper.colorFromString(a_serializer.getString("_Tint"));
            Intensity = a_serializer.getFloat("_Intensity");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
