// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = string.Empty;
	}
}
