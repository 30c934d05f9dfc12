/*
 * Tooltip window that shows a block of text and resizes its multiline background to fit that text.
 */
using App.Math;
using ni.game.based.text;
using ni.ui;
using UnityEngine;

namespace EditorPanels
{
	public class ObjectInfoPopup : UIWindowBase
	{
		private Multiline infoMultiline;

		private TextObjectTMP infoText;

		public ObjectInfoPopup()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();
			infoMultiline = getChildByName<Multiline>("InfoMultiline");
			infoText = getChildByName<TextObjectTMP>("InfoText");
		}

		/// <summary>
		/// Part 2 of the multiline takes the text's height. The text is then placed at minus half
		/// the window height, and the multiline is raised by the full height plus 0.32; a height of
		/// 1 puts the text at -0.5 and the multiline at 1.32. The resize is skipped when
		/// infoMultiline is missing.
		/// </summary>
		public void SetInfoText(string j)
		{
			if (infoText != null)
			{
				infoText.setTextAsIs(j);
				if (infoMultiline != null)
				{
					Bounds bounds = infoText.getBounds();
					infoMultiline.setPartHeight(2, bounds.size.y);
					infoMultiline.applyModifications();
					TransformUtils.SetLocalY(infoText.transform, -infoMultiline.getWindowHeight() / 2f);
					TransformUtils.SetLocalY(infoMultiline.transform, infoMultiline.getWindowHeight() + 0.32f);
				}
			}
		}
	}
}
