/*
 * Drives a sine/cosine distortion shader with two coefficient pairs and a time scale, and saves
 * them to JSON. The C# field names differ from the shader and JSON keys (_AX, _AY, _BX, _BY), so
 * renaming a field does not change saved data. Changing a key, however, breaks both the shader
 * link and files saved under the old key.
 */
namespace EditorPanels
{
    using ni.serialization;

    using UnityEngine;

    [ExecuteInEditMode]
    public class SinCosDistortionEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// Defaults pair 25 for the A coefficients with 0.01 for the B coefficients on each axis.
        /// </summary>
        public float CoefficientAX = 25f;
        public float CoefficientAY = 25f;
        public float CoefficientBX = 0.01f;
        public float CoefficientBY = 0.01f;
        public float TimeScale = 1f;

        public override void updateOnAwake()
        {
            this.shader = Shader.Find("VellaLio/Distortion/SinCosDistortion");
        }

        public override void updateShader()
        {
            this.material.SetFloat("_AX", this.CoefficientAX);
            this.material.SetFloat("_AY", this.CoefficientAY);
            this.material.SetFloat("_BX", this.CoefficientBX);
            this.material.SetFloat("_BY", this.CoefficientBY);
            this.material.SetFloat("_TimeScale", this.TimeScale);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_AX", this.CoefficientAX);
            a_serializer.add("_AY", this.CoefficientAY);
            a_serializer.add("_BX", this.CoefficientBX);
            a_serializer.add("_BY", this.CoefficientBY);
            a_serializer.add("_TimeScale", this.TimeScale);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // Base data loads first, with onCreated held back until the five values below are
            // read.
            base._unSerializeImpl(a_serializer, false);
            this.CoefficientAX = a_serializer.getFloat("_AX");
            this.CoefficientAY = a_serializer.getFloat("_AY");
            this.CoefficientBX = a_serializer.getFloat("_BX");
            this.CoefficientBY = a_serializer.getFloat("_BY");
            this.TimeScale = a_serializer.getFloat("_TimeScale");

            if (a_invokeOnCreated)
            {
                this.onCreated();
            }
        }
    }
}
