// A plain stand-in for Unity's engine.
using UnityEngine;

namespace TMPro
{
	public static class ShaderUtilities
	{
		public static readonly int ID_FaceDilate = Shader.PropertyToID("_FaceDilate");
		public static readonly int ID_OutlineColor = Shader.PropertyToID("_OutlineColor");
		public static readonly int ID_OutlineWidth = Shader.PropertyToID("_OutlineWidth");
		public static readonly int ID_OutlineSoftness = Shader.PropertyToID("_OutlineSoftness");
		public static readonly int ID_GlowColor = Shader.PropertyToID("_GlowColor");
		public static readonly int ID_GlowOffset = Shader.PropertyToID("_GlowOffset");
		public static readonly int ID_GlowOuter = Shader.PropertyToID("_GlowOuter");
		public static readonly int ID_GlowPower = Shader.PropertyToID("_GlowPower");
		public static readonly int ID_UnderlayColor = Shader.PropertyToID("_UnderlayColor");
		public static readonly int ID_UnderlayOffsetX = Shader.PropertyToID("_UnderlayOffsetX");
		public static readonly int ID_UnderlayOffsetY = Shader.PropertyToID("_UnderlayOffsetY");
		public static readonly int ID_UnderlayDilate = Shader.PropertyToID("_UnderlayDilate");
		public static readonly int ID_UnderlaySoftness = Shader.PropertyToID("_UnderlaySoftness");
	}
}
