// A plain stand-in for Unity's engine.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		public RectTransform rectTransform
		{
			get
			{
				return GetComponent<RectTransform>();
			}
		}

		// A screen-space canvas places its graphics in pixels, so the rect around the position is the hit area.
		internal bool IsHitAt(Vector3 screenPoint)
		{
			if (!isActiveAndEnabled || !HasRaycasterAbove())
			{
				return false;
			}
			RectTransform area = rectTransform;
			if (area == null)
			{
				return false;
			}
			Vector3 position = area.position;
			Rect rect = area.rect;
			float left = position.x - area.pivot.x * rect.width;
			float bottom = position.y - area.pivot.y * rect.height;
			return screenPoint.x >= left && screenPoint.x <= left + rect.width
				&& screenPoint.y >= bottom && screenPoint.y <= bottom + rect.height;
		}

		private bool HasRaycasterAbove()
		{
			for (Transform current = transform; current != null; current = current.parent)
			{
				if (current.GetComponent<GraphicRaycaster>() != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
