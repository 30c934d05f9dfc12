/*
 * Passes two range bounds and a four-component adjustment vector to an HSBA shader, and writes and
 * reads the two bounds as JSON.
 */
namespace EditorPanels
{
    using ni.serialization;



    using TMPro;

    using UnityEngine;

    using UnityEngine.SceneManagement;

    using UnityEngine.UI;

    [ExecuteInEditMode]
    public class HsbaEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// Both bounds are 0 to 1 on the slider; nothing here keeps HslRangeMin below HslRangeMax.
        /// </summary>
        [Range(0f, 1f)]
        public float HslRangeMin = 0f;
        [Range(0f, 1f)]
        public float HslRangeMax = 1f;
        /// <summary>
        /// The default is zero in the first three components and 1 in the fourth; SetVector sends
        /// all four.
        /// </summary>
        public Vector4 HslaAdjust = new Vector4(0f, 0f, 0f, 1f);

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Other/HSBA");
        }

        public override void updateShader()
        {
            material.SetFloat("_HSLRangeMin", HslRangeMin);
            material.SetFloat("_HSLRangeMax", HslRangeMax);
            material.SetVector("_HSLAAdjust", HslaAdjust);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            base.serialize(a_serializer);
            a_serializer.add("_HSLRangeMin", HslRangeMin);
            a_serializer.add("_HSLRangeMax", HslRangeMax);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // onCreated is kept out of the base call and made here, after the two bounds are set.
            base._unSerializeImpl(a_serializer, false);
            HslRangeMin = a_serializer.getFloat("_HSLRangeMin");
            HslRangeMax = a_serializer.getFloat("_HSLRangeMax");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
