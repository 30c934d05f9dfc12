/*
 * Holds a TMP text object and, on apply, asks it to reapply its alignment.
 */
using ni.game.based.text;
using System;

namespace App.Caching
{
	[Serializable]
	public class TextAlignmentChange
	{
		private TextObjectTMP text;

		public TextAlignmentChange(TextObjectTMP text)
		{
			this.text = text;
		}

		public void apply()
		{
            this.text.applyAlignment();
		}
	}
}
