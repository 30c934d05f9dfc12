/*
 * Container that borrows a mesh animator from a pool as its icon, sizes itself to it, and returns
 * it to the same pool entry when freed.
 */
using System;
using UnityEngine;
using ni.game.based;
using ni.manuscript;
using ni.serialization;
using ni.utils.math;
using ni.events;
using ni.utils.str;
using ni.utils.mesh;
using ni.animation.mesh;
using ni.animation;

namespace ni.ui
{
	public class NIIconContainer : NIMAContainer {
		private Str myIconName;
		private MeshAnimatorImpl myIcon;

		public MeshAnimatorImpl allocIcon(Str name) {

			// Tries the "icon" variant first and falls back to the plain name. The name actually
			// used is kept so freeIcon returns the animator under it.
			var iconName = Str.create(name.String + "icon");
			var icon = MeshAnimatorPool.popMeshAnimator(iconName, true);
			if (icon == null) {
				iconName = name;
				icon = MeshAnimatorPool.popMeshAnimator(iconName, false);
			}
			icon.drawGizmos(Color.magenta);
			
			myIconName = iconName;
			myIcon = icon;
			initSize(icon);
			
			return icon;
		}

		/// <summary>
		/// Must follow allocIcon; clearing MeshAnimator makes a later applyAlignment collapse the
		/// size to zero.
		/// </summary>
		public void freeIcon() 
		{
			removeChild(myIcon);
			MeshAnimatorPool.pushMeshAnimator(myIconName, myIcon);
			MeshAnimator = null;
		}

		public override void layout() 
		{
			setCalcVars(Parent);
			applyAlignment();
		}
	}
}
