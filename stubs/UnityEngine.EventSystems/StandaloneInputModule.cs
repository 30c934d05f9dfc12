// A plain stand-in for Unity's engine.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class StandaloneInputModule : MonoBehaviour
	{
		private GameObject myPressed;
		private bool myWasDown;

		// A left click, pressed and released over one UI element, goes to its button or click handler.
		private void Update()
		{
			EventSystem system = GetComponent<EventSystem>();
			// Only the left mouse button is read here; Unity's module also handles keys, touch and
			// drags.
			bool down = Input.GetMouseButton(0);
			if (down && !myWasDown)
			{
				myPressed = ClickTarget(system.RaycastPointer());
				// as Unity's, a press selects what it presses (nothing, off the UI), which ends another field's edit
				system.SetSelectedGameObject(myPressed, null);
			}
			else if (!down && myWasDown)
			{
				GameObject released = ClickTarget(system.RaycastPointer());
				if (released != null && released == myPressed)
				{
					Button button = released.GetComponent<Button>();
					if (button != null)
					{
						if (button.interactable)
						{
							button.onClick.Invoke();
						}
					}
					else
					{
						released.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(system));
					}
				}
				myPressed = null;
			}
			myWasDown = down;
		}

		// The hit object or its nearest parent that takes clicks.
		private static GameObject ClickTarget(GameObject hit)
		{
			for (Transform current = hit != null ? hit.transform : null; current != null; current = current.parent)
			{
				if (current.GetComponent<Button>() != null || current.GetComponent<IPointerClickHandler>() != null)
				{
					return current.gameObject;
				}
			}
			return null;
		}
	}
}
