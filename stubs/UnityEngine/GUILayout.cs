// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class GUILayout
	{
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			// Always false here, while Unity's Button returns true on the frame it is clicked.
			return false;
		}

		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return value;
		}

		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return value;
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static GUILayoutOption MaxWidth(float maxWidth)
		{
			return new GUILayoutOption(maxWidth);
		}
	}
}
