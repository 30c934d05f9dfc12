/*
 * Hooks up a sepia shader with no tunable values; only base class data is saved and restored.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class SepiaEffect : ni.camera.effects.BaseCameraEffect
    {
        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Other/SepiaShader");
        }

        public override void updateShader()
        {
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // onCreated is run here instead of by the base call, and only when a_invokeOnCreated
            // is true.
            base._unSerializeImpl(a_serializer, false);

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
