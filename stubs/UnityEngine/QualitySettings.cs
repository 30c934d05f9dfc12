// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int myQualityLevel;

		public static int vSyncCount { get; set; } = 1;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			myQualityLevel = index;
		}
	}
}
