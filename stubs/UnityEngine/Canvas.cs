// A plain stand-in for Unity's engine.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		private RenderMode myRenderMode;

		// An overlay canvas spans the screen, as Unity drives its rectangle.
		public RenderMode renderMode
		{
			get { return myRenderMode; }
			set
			{
				myRenderMode = value;
				if (value == RenderMode.ScreenSpaceOverlay && transform is RectTransform rect)
				{
					rect.sizeDelta = new Vector2(Screen.width, Screen.height);
				}
			}
		}
	}
}
