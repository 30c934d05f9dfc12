/*
 * Debug window that shows frames per second and frame time as a GUI label.
 */
using ni.core;
using ni.ui;
using UnityEngine;

namespace ni.utils.debug
{
	public class DebugStats : BaseGUIWindow
	{
		private string myText = string.Empty;
		private GUIStyle myStyle;

		public void onFutureIntervalUpdated()
		{
			float fps = BaseBootManager.Fps;
			// At 50 FPS this gives 20.0 ms; at zero FPS it shows 0 instead of dividing by zero.
			float frameTime = fps > 0 ? 1000f / fps : 0f;
			myText = "FPS: " + fps.ToString("0.0") + " (" + frameTime.ToString("0.0") + " ms)";
		}

		private void OnGUI()
		{
			if (myStyle == null)
			{
				myStyle = new GUIStyle();
			}

			labelClamped(myText, myStyle);
		}
	}
}
