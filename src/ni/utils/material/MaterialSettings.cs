/*
 * Pairs a color offset vector with a tint color as a plain mutable holder.
 */
using UnityEngine;

namespace ni.utils.material
{
	public class MaterialSettings
	{
		public Vector4 myColorOffset;
		public Color myColor;

		public MaterialSettings(Vector4 colorOffset, Color color)
		{
			myColorOffset = colorOffset;
			myColor = color;
		}
	}
}
