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
			// Unity sends deselect and select events here, whereas this stub only ends editing on
			// a previously selected TMP_InputField.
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
			return RaycastPointer() != null;
		}

		// The topmost graphic of an active overlay canvas under the mouse.
		internal GameObject RaycastPointer()
		{
			Canvas.ourCanvases.RemoveAll(canvas => canvas == null);
			Graphic hit = null;
			foreach (Canvas canvas in Canvas.ourCanvases)
			{
				if (canvas.isActiveAndEnabled && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
				{
					hit = canvas.RaycastAt(Input.mousePosition) ?? hit;
				}
			}
			return hit != null ? hit.gameObject : null;
		}
	}
}
