/*
 * Static layout helpers that place UI pieces against the current camera edges, writing each new X
 * both to the Unity transform and to the transform data component.
 */
using ni.utils;
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.camera;
using App.Math;

// ReSharper disable once CheckNamespace
namespace hermes.ui
{
	public static class HermesUIHelper
	{
		public static void setLogoPosition(MeshAnimatorObject logo)
		{
			if (logo != null)
			{
				// The logo centre sits half its width plus 0.3 in from the left 21:9 edge: width 4
				// and edge -9.6 give -7.3.
				float sizeX                 = logo.getBoundsSize().x / 2f + 0.3f;
				UnityEngine.Vector3 pos     = logo.transform.position;
				UnityEngine.Vector3 newPosition = new UnityEngine.Vector3(CameraUtils.getMinX21x9() + sizeX, pos.y, pos.z);
				logo.transform.position     = newPosition;
				logo.TransformDataComponent.PositionX = newPosition.x;
			}
		}
		
		public static void setMapBottomPanelPositionAndSize(Multiline background, TextObjectTMP infoText)
		{
			if (background != null)
			{
				// The middle part's width is (16:9 right edge - 6) * 2, so an edge of 8 gives 4.
				// The background is then centred on X = 0 by shifting it left by half its total
				// width.
				float width                 = (CameraUtils.getMaxX16x9() - 1.5f - 3f - 1.5f) * 2f;
				background.setPartWidth(2, width);
				background.applyModifications();

				background.transform.position = TransformUtils.WithX(background.transform.position, -background.getWindowWidth() / 2f);
				background.TransformDataComponent.UseLocalSpace = false;
				background.TransformDataComponent.PositionX     = -background.getWindowWidth() / 2f;
			}

			if (infoText != null && background != null)
			{
				// The text goes to the horizontal middle of the background; it is skipped when
				// either object is null.
				infoText.transform.localPosition = TransformUtils.WithX(infoText.transform.localPosition, background.getWindowWidth() / 2f);
				infoText.TransformDataComponent.PositionX = background.getWindowWidth() / 2f;
			}
		}
	}
}
