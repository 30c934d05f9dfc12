// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	/// <summary>
	/// Only stores settings; Unity's ScrollRect moves its content on drag and wheel input.
	/// </summary>
	public class ScrollRect : MonoBehaviour
	{
		public enum MovementType
		{
			Elastic,
			Clamped
		}

		public enum ScrollbarVisibility
		{
			AutoHideAndExpandViewport
		}

		public RectTransform content { get; set; }

		public RectTransform viewport { get; set; }

		public bool horizontal { get; set; } = true;

		public MovementType movementType { get; set; }

		public float scrollSensitivity { get; set; } = 1f;

		public Scrollbar horizontalScrollbar { get; set; }

		public Scrollbar verticalScrollbar { get; set; }

		public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }

		public ScrollbarVisibility verticalScrollbarVisibility { get; set; }

		public float horizontalScrollbarSpacing { get; set; }

		public float verticalScrollbarSpacing { get; set; }
	}
}
