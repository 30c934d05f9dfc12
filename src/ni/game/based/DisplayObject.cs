/*
 * Display object that restores its transform after the base data when deserialized, and drives the
 * color and color offset of its renderer's shared material. The last applied settings are kept in
 * a field so that alpha can change alone.
 */
using ni.serialization;
using ni.utils.material;
using UnityEngine;

namespace ni.game.based
{
	public class DisplayObject : BaseObject
	{
		protected MaterialSettings myCurrentMaterialSettings = new MaterialSettings(new Vector4(0f, 0f, 0f, 0f), Color.white);

		protected DisplayObject() { }

		// A control placed in a layout takes its place from the layout's transform keys.
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// onCreated is held back from the base load and called here only after the transform
			// data has been read.
			base._unSerializeImpl(serializer, false);
			unSerializeTransformData(serializer);
			if (callOnCreate)
			{
				onCreated();
			}
		}

		protected virtual void setMaterial(Material material)
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
			{
				// Setting sharedMaterial changes the material asset itself, so every renderer that
				// shares it sees later color changes.
				renderer.sharedMaterial = material;
			}
		}

		protected virtual Material getMaterial()
		{
			Renderer renderer = GetComponent<Renderer>();
			return renderer != null ? renderer.sharedMaterial : null;
		}

		protected virtual void setMaterialSettings(MaterialSettings settings)
		{
			// The values are copied into the owned settings even when there is no material, so a
			// later setAlpha keeps the color and offset.
			myCurrentMaterialSettings.myColor = settings.myColor;
			myCurrentMaterialSettings.myColorOffset = settings.myColorOffset;
			Material material = getMaterial();
			if (material != null)
			{
				material.SetVector("_CustomColorOffset", settings.myColorOffset);
				material.SetColor("_Color", settings.myColor);
			}
		}

		public virtual void setAlpha(float value)
		{
			Color color = myCurrentMaterialSettings.myColor;
			color.a = value;
			setMaterialSettings(new MaterialSettings(myCurrentMaterialSettings.myColorOffset, color));
		}
	}
}
