/*
 * Holds a button and, on apply, reloads its sprites from the buttons texture folder named by its
 * current skin value.
 */
using ni.game.based.ui;
using System;

namespace App.Caching
{
    [Serializable]
	public class ButtonSpriteChange
	{
		private NIButton button;

		public ButtonSpriteChange(NIButton button)
		{
			this.button = button;
		}

		public void apply()
		{
            this.button.setSprites("Textures/ui/buttons/" + this.button.Skin.Value);
		}
	}
}
