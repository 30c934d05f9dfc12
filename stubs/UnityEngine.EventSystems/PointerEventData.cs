// A plain stand-in for Unity's engine.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		internal EventSystem eventSystem { get; }
	}
}
