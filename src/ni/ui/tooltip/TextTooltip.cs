/*
 * Tooltip that writes its text into its first TextObjectTMP child and sizes the main window part
 * to the text. When an owner is given, it moves itself to myPositionOffset.
 */
using ni.game.based;
using ni.game.based.text;
using UnityEngine;

namespace ni.ui.tooltip
{
	public abstract class TextTooltip : TooltipBase
	{
		public string myText;
		public Vector3 myPositionOffset = Vector3.zero;
		protected TextObjectTMP myTextObject;

		protected TextTooltip()
		{
		}

		protected override void onSetup(BaseObject tooltipOwner)
		{
			if (myTextObject == null)
			{
				// The found child is cached, so the search runs only while myTextObject is null.
				forEachChildren<TextObjectTMP>((child) =>
				{
					myTextObject = (TextObjectTMP)child;
					return false;
				}, true);
			}

			// Null or empty text leaves whatever the text object already shows.
			if (!string.IsNullOrEmpty(myText) && myTextObject != null)
			{
				myTextObject.setText(myText, string.Empty);
			}

			resizeTooltip();

			if (tooltipOwner != null)
			{
				transform.localPosition = myPositionOffset;
				// The transform and the TransformDataComponent are both set so they agree.
				TransformDataComponent.SetPosition(myPositionOffset);
			}
		}

		protected virtual void resizeTooltip()
		{
			Multiline mainWindow = getTooltipMainWindow();
			if (mainWindow != null && myTextObject != null)
			{
				// Negative text sizes become zero, and the modifications are applied once, after
				// both width and height are set.
				mainWindow.setPartWidth(2, Mathf.Max(0f, myTextObject.getTextWidth()));
				mainWindow.setPartHeight(2, Mathf.Max(0f, myTextObject.getTextHeight()));
				applyModifications();
			}
		}
	}
}
