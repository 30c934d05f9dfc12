/*
 * Drives a water shine shader whose ground and shine colors are given as separate red, green and
 * blue floats plus a shine alpha, alongside a cell size. updateShader sends each float under its
 * own property name. serialize and _unSerializeImpl store the same eight floats with matching
 * keys, so colors here never pass through SerializerHelper.
 */
namespace EditorPanels
{
    using ni.serialization;
    using TMPro;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    [ExecuteInEditMode]
    public class WaterShineEffect : ni.camera.effects.BaseCameraEffect
    {
        /// <summary>
        /// CellSize slides from 0 to 1000, while the color channels below are limited on the slider
        /// to 0 to 1.
        /// </summary>
        [Range(0f, 1000f)]
        public float CellSize = 8f;
        /// <summary>
        /// The ground channels have no alpha of their own; only the shine has AlphaShine.
        /// </summary>
        [Range(0f, 1f)]
        public float RedGround = 0.6f;
        [Range(0f, 1f)]
        public float GreenGround = 0.6f;
        [Range(0f, 1f)]
        public float BlueGround = 0.8f;
        [Range(0f, 1f)]
        public float RedShine = 0.85f;
        [Range(0f, 1f)]
        public float GreenShine = 0.9f;
        [Range(0f, 1f)]
        public float BlueShine = 1f;
        [Range(0f, 1f)]
        public float AlphaShine = 0.1f;

        public override void updateOnAwake()
        {
            shader = Shader.Find("VellaLio/Water/WaterShine");
        }

        public override void updateShader()
        {
            material.SetFloat("_CellSize", CellSize);
            material.SetFloat("_RedGround", RedGround);
            material.SetFloat("_GreenGround", GreenGround);
            material.SetFloat("_BlueGround", BlueGround);
            material.SetFloat("_RedShine", RedShine);
            material.SetFloat("_GreenShine", GreenShine);
            material.SetFloat("_BlueShine", BlueShine);
            material.SetFloat("_AlphaShine", AlphaShine);
        }

        public override void serialize(JsonSerializer a_serializer)
        {
            // Base class entries are written before the eight shine values.
            base.serialize(a_serializer);
            a_serializer.add("_CellSize", CellSize);
            a_serializer.add("_RedGround", RedGround);
            a_serializer.add("_GreenGround", GreenGround);
            a_serializer.add("_BlueGround", BlueGround);
            a_serializer.add("_RedShine", RedShine);
            a_serializer.add("_GreenShine", GreenShine);
            a_serializer.add("_BlueShine", BlueShine);
            a_serializer.add("_AlphaShine", AlphaShine);
        }

        protected override void _unSerializeImpl(JsonSerializer a_serializer, bool a_invokeOnCreated)
        {
            // Base data is read with onCreated off, and the call is made last so it sees all eight
            // restored floats.
            base._unSerializeImpl(a_serializer, false);
            CellSize = a_serializer.getFloat("_CellSize");
            RedGround = a_serializer.getFloat("_RedGround");
            GreenGround = a_serializer.getFloat("_GreenGround");
            BlueGround = a_serializer.getFloat("_BlueGround");
            RedShine = a_serializer.getFloat("_RedShine");
            GreenShine = a_serializer.getFloat("_GreenShine");
            BlueShine = a_serializer.getFloat("_BlueShine");
            AlphaShine = a_serializer.getFloat("_AlphaShine");

            if (a_invokeOnCreated)
            {
                onCreated();
            }
        }
    }
}
