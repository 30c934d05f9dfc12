// A plain stand-in for Unity's engine.
namespace UnityEngine.EventSystems
{
	public class BaseInput : MonoBehaviour
	{
	}
}
