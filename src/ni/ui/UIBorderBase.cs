/*
 * Owns one border mesh child, created on the first loadBorder and reused after that. Subclasses
 * fit it after each mesh change.
 */
using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace ni.ui
{
	public abstract class UIBorderBase : UIWindowBaseObject
	{
		private MeshAnimatorObject myBorder;

		protected UIBorderBase()
		{
		}

		public void loadBorder(string borderName)
		{
			if (myBorder == null)
			{
				myBorder = createObject<MeshAnimatorObject>();
				myBorder.name = "Border";
				addChild(myBorder, Vector3.zero, true);
			}
			myBorder.setMesh(Str.create(borderName));
			fitBorder(myBorder);
		}

		protected abstract void fitBorder(MeshAnimatorObject border);
	}
}
