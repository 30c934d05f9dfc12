/*
 * Keeps a growable set of bit flags: reading or clearing past the end acts as false or does
 * nothing, and setting past the end grows the storage.
 */
using System.Collections;

namespace ni.utils.bits
{
	public class Bits
	{
		private BitArray myBits = new BitArray(64);

		public bool @get(int index)
		{
			return index < myBits.Length && myBits[index];
		}

		public void @set(int index)
		{
			if (index >= myBits.Length)
			{
				// Grows to at least double the length, so index 100 on 64 bits gives 128, and
				// index 200 gives 201.
				myBits.Length = System.Math.Max(index + 1, myBits.Length * 2);
			}
			myBits[index] = true;
		}

		public void clear(int index)
		{
			if (index < myBits.Length)
			{
				myBits[index] = false;
			}
		}

		public void clear()
		{
			myBits.SetAll(false);
		}
	}
}
