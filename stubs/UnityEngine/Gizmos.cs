// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		/// <summary>
		/// Draws nothing, unlike Unity, which draws in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
