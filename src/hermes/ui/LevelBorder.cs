/*
 * Window that stretches its Border child horizontally to match the 21:9 camera width.
 */
using ni.game.based;
using ni.ui;
using ni.camera;
using App.Math;

// ReSharper disable once CheckNamespace
namespace hermes.ui
{
	public class LevelBorder : UIWindowBase
	{
		private MeshAnimatorObject 		myBorder;

		protected override void onCreated()
		{
			myBorder = getChildByName<MeshAnimatorObject>("Border");
		}
		
		/// <summary>
		/// Needs onCreated to have found Border; uses the same rule as the map window's border,
		/// scale X = edge / 9.6.
		/// </summary>
		public void fitToWidth()
		{
			myBorder.transform.localScale   = TransformUtils.WithX(myBorder.transform.localScale, CameraUtils.getMaxX21x9() / 9.6f);
			myBorder.TransformDataComponent.SetScaleX(CameraUtils.getMaxX21x9() /  9.6f);
		}
	}
}
