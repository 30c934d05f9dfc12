/*
 * Configures a cloud shader as a camera effect and saves its settings as JSON. updateOnAwake finds
 * the shader by name, and updateShader writes every field into the material each time it is
 * called. serialize and _unSerializeImpl write and read the same fields under keys identical to
 * the shader property names, so a key renamed in one method must be renamed in the others.
 */
namespace EditorPanels
{
    using ni.serialization;
    using UnityEngine;

    [ExecuteInEditMode]
    public class CloudsEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// None of these fields carry a Range attribute, so the inspector accepts any float.
        /// </summary>
        public float Amount = 0.9f;
        public float Cloudiness = 1f;
        public float Direction;
        public float Transparency = 0.25f;
        public float Switch0;
        public float Switch1;
        public float Switch2;
        public float SwitchColor;
        public Color CloudColor;
        public float Speed = 0.001f;

        public override void updateOnAwake()
        {
            // Shader.Find returns null when no shader of that name is loaded, so the name must
            // match the shader exactly.
            shader = Shader.Find("VellaLio/Clouds/Clouds");
        }

        public override void updateShader()
        {
            material.SetFloat("_Amount", Amount);
            material.SetFloat("_Cloudiness", Cloudiness);
            material.SetFloat("_Direction", Direction);
            material.SetFloat("_Transparancy", Transparency);
            material.SetFloat("_Switch0", Switch0);
            material.SetFloat("_Switch1", Switch1);
            material.SetFloat("_Switch2", Switch2);
            material.SetFloat("_SwitchColor", SwitchColor);
            material.SetColor("_Color", CloudColor);
            material.SetFloat("_Speed", Speed);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_Amount", Amount);
            a_serializer.add("_Cloudiness", Cloudiness);
            a_serializer.add("_Direction", Direction);
            a_serializer.add("_Transparancy", Transparency);
            a_serializer.add("_Switch0", Switch0);
            a_serializer.add("_Switch1", Switch1);
            a_serializer.add("_Switch2", Switch2);
            a_serializer.add("_SwitchColor", SwitchColor);
            // Colors are stored as strings through SerializerHelper and turned back by
            // colorFromString on load.
            a_serializer.add("_Color", SerializerHelper.stringFromColor(CloudColor));
            a_serializer.add("_Speed", Speed);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // The caller's flag is not forwarded. Base state is read without onCreated, and this
            // method calls onCreated itself only after all its own fields are set.
            base._unSerializeImpl(a_serializer, false);
            Amount = a_serializer.getFloat("_Amount");
            Cloudiness = a_serializer.getFloat("_Cloudiness");
            Direction = a_serializer.getFloat("_Direction");
            Transparency = a_serializer.getFloat("_Transparancy");
            Switch0 = a_serializer.getFloat("_Switch0");
            Switch1 = a_serializer.getFloat("_Switch1");
            Switch2 = a_serializer.getFloat("_Switch2");
            SwitchColor = a_serializer.getFloat("_SwitchColor");
            CloudColor = SerializerHelper.colorFromString(a_serializer.getString("_Color"));
            Speed = a_serializer.getFloat("_Speed");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
