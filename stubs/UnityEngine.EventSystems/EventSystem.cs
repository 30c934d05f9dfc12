// A plain stand-in for Unity's engine.
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private GameObject mySelected;

		public EventSystem()
		{
			current = this;
		}

		public static EventSystem current { get; private set; }

		public void SetSelectedGameObject(GameObject selected, PointerEventData pointer)
		{
			if (selected == mySelected)
			{
				return;
			}
			GameObject previous = mySelected;
			mySelected = selected;
			if (previous != null)
			{
				TMP_InputField inputField = previous.GetComponent<TMP_InputField>();
				if (inputField != null)
				{
					inputField.EndEdit();
				}
			}
		}

		public bool IsPointerOverGameObject()
		{
			Vector3 pointer = Input.mousePosition;
			Graphic.ourGraphics.RemoveAll(graphic => graphic == null);
			foreach (Graphic graphic in Graphic.ourGraphics)
			{
				if (graphic.IsHitAt(pointer))
				{
					return true;
				}
			}
			return false;
		}
	}
}
