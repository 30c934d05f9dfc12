/*
 * Sets up a sun ray shader with a horizontal offset, two ray colors and two speeds, pushing them
 * to the material and saving them as JSON. The two colors go through SerializerHelper as strings,
 * while the floats are stored directly.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class SunRaysEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// OffsetX is sent and saved under the short key _X.
        /// </summary>
        public float OffsetX = 0f;
        public Color RayColor1;
        public Color RayColor2;
        public float Speed1 = 1.5f;
        public float Speed2 = 1.1f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Sun/SunRays");
        }

        public override void updateShader()
        {
            material.SetFloat("_X", OffsetX);
            material.SetColor("_RayColor1", RayColor1);
            material.SetColor("_RayColor2", RayColor2);
            material.SetFloat("_Speed1", Speed1);
            material.SetFloat("_Speed2", Speed2);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_X", OffsetX);
            a_serializer.add("_RayColor1", SerializerHelper.stringFromColor(RayColor1));
            a_serializer.add("_RayColor2", SerializerHelper.stringFromColor(RayColor2));
            a_serializer.add("_Speed1", Speed1);
            a_serializer.add("_Speed2", Speed2);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // The base is told not to call onCreated; that happens at the end, if requested.
            base._unSerializeImpl(a_serializer, false);
            OffsetX = a_serializer.getFloat("_X");
            // Each color is read as a string first and converted by colorFromString, mirroring
            // stringFromColor in serialize.
            RayColor1 = SerializerHelper.colorFromString(a_serializer.getString("_RayColor1"));
            RayColor2 = SerializerHelper.colorFromString(a_serializer.getString("_RayColor2"));
            Speed1 = a_serializer.getFloat("_Speed1");
            Speed2 = a_serializer.getFloat("_Speed2");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
