// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class Cursor
	{
		private static Texture2D myTexture;
		private static Vector2 myHotspot;
		private static CursorMode myMode;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			// Stored only; nothing is drawn.
			myTexture = texture;
			myHotspot = hotspot;
			myMode = cursorMode;
		}
	}
}
