/*
 * Feeds a Gaussian blur shader its radius, resolution, per-axis step and brightness, and saves and
 * restores those five values as JSON. updateShader copies the fields into the material. serialize
 * and _unSerializeImpl use the same key strings as the shader properties, each handling the base
 * class's data first.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class GaussianBlurEffect : ni.camera.effects.BaseCameraEffect
    {
        [Range(0f, 30f)]
        public float Radius = 15f;

        /// <summary>
        /// Unlike the other fields this one has no Range, so the inspector shows a plain number
        /// box.
        /// </summary>
        public float Resolution = 800f;

        [Range(0f, 100f)]
        public float HorizontalStep = 0.5f;

        [Range(0f, 100f)]
        public float VerticalStep = 0.5f;

        /// <summary>
        /// The default of 1 sits in the middle of the 0 to 2 slider.
        /// </summary>
        [Range(0f, 2f)]
        public float Brightness = 1f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Blur/GaussianBlur");
        }

        public override void updateShader()
        {
            this.material.SetFloat("_Radius", Radius);
            this.material.SetFloat("_Resolution", Resolution);
            this.material.SetFloat("_HorizontalStep", HorizontalStep);
            this.material.SetFloat("_VerticalStep", VerticalStep);
            this.material.SetFloat("_Brightness", Brightness);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_Radius", Radius);
            a_serializer.add("_Resolution", Resolution);
            a_serializer.add("_HorizontalStep", HorizontalStep);
            a_serializer.add("_VerticalStep", VerticalStep);
            a_serializer.add("_Brightness", Brightness);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // onCreated is withheld from the base call and made at the end, after all five fields
            // are loaded.
            base._unSerializeImpl(a_serializer, false);
            Radius = a_serializer.getFloat("_Radius");
            Resolution = a_serializer.getFloat("_Resolution");
            HorizontalStep = a_serializer.getFloat("_HorizontalStep");
            VerticalStep = a_serializer.getFloat("_VerticalStep");
            Brightness = a_serializer.getFloat("_Brightness");

            if (a_invokeOnCreated)
            {
                this.onCreated();
            }
        }
    }
}
