/*
 * Applies a tint shader that also takes a stencil id. It pushes the id and the tint color to the
 * material and saves both as JSON under the shader's own property names.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class ComplexTintEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// Kept as a float since both the material call and the JSON read handle it as one.
        /// </summary>
        public float StencilId = 0f;
        public Color TintColor;

        public override void updateOnAwake()
        {
            this.shader = Shader.Find("VellaLio/Other/ComplexTint");
        }

        public override void updateShader()
        {
            material.SetFloat("_StencilID", StencilId);
            material.SetColor("_Color", TintColor);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_StencilID", StencilId);
            a_serializer.add("_Color", SerializerHelper.stringFromColor(TintColor));
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // Base state loads without onCreated; the call comes at the end, once StencilId and
            // TintColor are set.
            base._unSerializeImpl(a_serializer, false);
            StencilId = a_serializer.getFloat("_StencilID");
            TintColor = SerializerHelper.colorFromString(a_serializer.getString("_Color"));

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
