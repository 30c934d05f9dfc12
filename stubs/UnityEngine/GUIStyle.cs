// A plain stand-in for Unity's engine.
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		// No font is rendered: every character takes one nominal cell.
		private const float CharWidth = 7f;
		private const float LineHeight = 16f;

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = (content.text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			return new Vector2(longest * CharWidth, lines.Length * LineHeight);
		}
	}
}
