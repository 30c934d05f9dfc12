/*
 * Base for tooltips. setup adds the content from getContent once, clears the cached main window,
 * then hands over to the subclass's onSetup. The main window is the first Multiline found in the
 * content, looked up lazily and cached. The reported window size comes from it when one exists.
 */
using ni.game.based;
using UnityEngine;

namespace ni.ui.tooltip
{
	public abstract class TooltipBase : DisplayObject
	{
		private BaseObject myContent;
		private Multiline myTooltipMainWindow;

		protected TooltipBase()
		{
		}

		protected abstract BaseObject getContent();

		protected abstract void onSetup(BaseObject tooltipOwner);

		public virtual void setup(BaseObject tooltipOwner = null)
		{
			if (myContent == null)
			{
				myContent = getContent();
				addChild(myContent, Vector3.zero, false);
			}
			// Cleared on each setup, so content changed since the last call is searched again.
			myTooltipMainWindow = null;
			onSetup(tooltipOwner);
		}

		protected Multiline getTooltipMainWindow()
		{
			if (myTooltipMainWindow == null && myContent != null)
			{
				myContent.forEachChildren<Multiline>((child) =>
				{
					myTooltipMainWindow = (Multiline)child;
					return false;
				}, true);
			}
			return myTooltipMainWindow;
		}

		public override float getWindowWidth()
		{
			Multiline mainWindow = getTooltipMainWindow();
			// Without a Multiline in the content, the base size is reported.
			return mainWindow != null ? mainWindow.getWindowWidth() : base.getWindowWidth();
		}

		public override float getWindowHeight()
		{
			Multiline mainWindow = getTooltipMainWindow();
			return mainWindow != null ? mainWindow.getWindowHeight() : base.getWindowHeight();
		}
	}
}
