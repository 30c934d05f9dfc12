/*
 * Looks up five shaders by name once, when the class is first used, and creates named materials
 * for two of them with neutral starting values. Each alloc method has a matching free method that
 * destroys the material and ignores null.
 */
using UnityEngine;

namespace ni.utils.material
{
	public static class MaterialUtils
	{
		public static readonly Shader shaderHSBA = Shader.Find("VellaLio/Other/HSBA");
		public static readonly Shader shaderHSBAWithTiling = Shader.Find("VellaLio/Other/HSBAWithTiling");
		private static readonly Shader shaderComplexTint = Shader.Find("VellaLio/Other/ComplexTint");
		public static readonly Shader shaderUnlitTransparent = Shader.Find("Unlit/Transparent");
		public static readonly Shader shaderUVParticles = Shader.Find("VellaLio/Particles/UVParticles");

		public static Material allocMaterialHSBA(string name)
		{
			Material material = new Material(shaderHSBA);
			material.name = name;
			material.SetVector("_HSLAAdjust", new Vector4(0f, 0f, 0f, 1f));
			return material;
		}

		public static void freeMaterialHSBA(Material material)
		{
			if (material != null)
			{
				// Object.Destroy defers destruction to the end of the current frame, so the
				// material stays usable until then.
				Object.Destroy(material);
			}
		}

		public static Material allocMaterialComplexTint(string name)
		{
			Material material = new Material(shaderComplexTint);
			material.name = name;
			material.SetColor("_Color", Color.white);
			material.SetVector("_CustomColorOffset", new Vector4(0f, 0f, 0f, 0f));
			return material;
		}

		public static void freeMaterialComplexTint(Material material)
		{
			if (material != null)
			{
				Object.Destroy(material);
			}
		}
	}
}
