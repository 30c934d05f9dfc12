// A plain stand-in for Unity's engine.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}
}
