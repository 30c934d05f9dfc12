/*
 * Text tooltip whose body is loaded from a window layout file and whose middle part is resized to
 * fit the measured text.
 */
using ni.ui;
using ni.game.based;
using ni.utils;
using System;
using ni.ui.tooltip;
using ni;
using ni.utils.str;
using AppGlobals;

// ReSharper disable once CheckNamespace
namespace hermes.ui
{
	public class InfoTooltip : TextTooltip
	{
        private static Str strInfoTooltipPath = Str.create("Data/Windows/InfoTooltip");
        
		public InfoTooltip()
		{
        }
		
		protected override BaseObject getContent()
		{
			UIWindowBaseObject content  = Globals.Windows.createAsControl<UIWindowBaseObject>(strInfoTooltipPath.String);
			content.loadFromFile(strInfoTooltipPath);
			return content;
		}
		
		protected override void resizeTooltip()
		{
			if (!string.IsNullOrEmpty(myText) && myTextObject != null)
			{
				// The middle part is the text size minus fixed margins, never below 0; empty text
				// or a missing text object leaves the size unchanged.
				getTooltipMainWindow().setPartWidth(2, Math.Max(0f, myTextObject.getTextWidth() - 0.68f));
				getTooltipMainWindow().setPartHeight(2, Math.Max(0f, myTextObject.getTextHeight() - 0.2f));
				applyModifications();
			}
		}
        
		/// <summary>
		/// Attaches to the owner only when one is given, and sets myText before onSetup so setup
		/// sees the text.
		/// </summary>
		public void initialize(string text, BaseObject owner)
        {
			if (owner != null)
			{
				owner.addChild(this);
			}
			
            myText                          = text;
            onSetup(owner);
        }
	}
}
