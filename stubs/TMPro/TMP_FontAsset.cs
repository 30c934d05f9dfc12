// A plain stand-in for Unity's engine.
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
		// Without glyph tables the asset stands for a dynamic font that renders every printable character.
		public bool HasCharacter(char character)
		{
			return !char.IsControl(character) && !char.IsSurrogate(character);
		}
	}
}
