/*
 * Serializable type that takes a MeshAnimatorObject at construction but keeps no state.
 */
using ni.game.based;
using System;

namespace App.Caching
{
    [Serializable]
	public class MeshAnimatorChange
	{
		public MeshAnimatorChange(MeshAnimatorObject animatorObject)
		{
		}

		public void apply()
		{
		}
	}
}
