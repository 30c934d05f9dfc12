// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	public class Display
	{
		public static Display main { get; } = new Display();

		// The monitor's size; the host may set it.
		public int systemWidth { get; set; } = 1920;

		public int systemHeight { get; set; } = 1080;
	}
}
