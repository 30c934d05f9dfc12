// A plain stand-in for Unity's engine.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable, IPointerClickHandler
	{
		private string myText = string.Empty;
		private TMP_FontAsset myFontAsset;
		private float myPointSize;
		private bool myFocused;

		public RectTransform textViewport { get; set; }

		public TMP_Text textComponent { get; set; }

		public int characterLimit { get; set; }

		public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

		public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

		public bool isFocused
		{
			get
			{
				return myFocused;
			}
		}

		public string text
		{
			get
			{
				return myText;
			}
			set
			{
				string newText = value ?? string.Empty;
				if (characterLimit > 0 && newText.Length > characterLimit)
				{
					newText = newText.Substring(0, characterLimit);
				}
				if (newText == myText)
				{
					return;
				}
				myText = newText;
				if (textComponent != null)
				{
					textComponent.text = myText;
				}
				onValueChanged.Invoke(myText);
			}
		}

		public TMP_FontAsset fontAsset
		{
			get
			{
				return myFontAsset;
			}
			set
			{
				myFontAsset = value;
				if (textComponent != null)
				{
					textComponent.font = value;
				}
			}
		}

		public float pointSize
		{
			get
			{
				return myPointSize;
			}
			set
			{
				myPointSize = value;
				if (textComponent != null)
				{
					textComponent.fontSize = value;
				}
			}
		}

		// As Unity's, a field that is not active in the scene takes no focus.
		public void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button focuses the field in this stub, while Unity's field reacts only
			// to the left button.
			if (!interactable || !isActiveAndEnabled)
			{
				return;
			}
			if (eventData.eventSystem != null)
			{
				eventData.eventSystem.SetSelectedGameObject(gameObject, eventData);
			}
			myFocused = true;
		}

		// As Unity's, a field that goes inactive or away ends its edit.
		private void OnDisable()
		{
			EndEdit();
		}

		internal void EndEdit()
		{
			if (!myFocused)
			{
				return;
			}
			myFocused = false;
			onEndEdit.Invoke(myText);
		}
	}
}
