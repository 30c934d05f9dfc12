/*
 * Forwards Unity UI pointer clicks on its GameObject to every callback registered through
 * addClickDelegate; with none registered a click does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using App.Collections;

namespace ni.ui
{
	public class ClickAction : MonoBehaviour, IPointerClickHandler
	{
		private VoidCallback OnClick;

		public void addClickDelegate(VoidCallback clickDelegate)
		{
			OnClick += clickDelegate;
		}

		public void removeClickDelegate(VoidCallback clickDelegate)
		{
			 OnClick -= clickDelegate;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if(OnClick != null)
				OnClick.Invoke();
		}
	}
}
