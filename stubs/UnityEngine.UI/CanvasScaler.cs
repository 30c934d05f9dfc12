// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
	}
}
