/*
 * Component holding an integer counter that Reset sets back to zero, with a TypeId fetched once
 * from the registry for lookups by id.
 */
using System.Runtime.CompilerServices;
using App.Collections;
using App.Caching;
using UnityEngine;

namespace App.Data
{
    public class ResetCounter : Component2
	{
		public int Value;

		public static int TypeId = TypeIdRegistry.GetForType(typeof(ResetCounter)).GetId();

		public ResetCounter()
		{
		}

		public override void Reset()
		{
			Value = 0;
		}
	}
}
