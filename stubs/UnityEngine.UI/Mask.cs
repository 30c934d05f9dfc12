// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class Mask : MonoBehaviour
	{
		public bool showMaskGraphic { get; set; } = true;
	}
}
