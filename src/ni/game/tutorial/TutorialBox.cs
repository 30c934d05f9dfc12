/*
 * Shows a tutorial popup next to a target point and keeps it inside the screen bounds. Callers set
 * the text, target position, target distance and mouse-icon flag before setup, because onSetup
 * reads them once. onSetup loads the window, fills and sizes the text, lays out the icons, and
 * places the box on the line from the target toward the farthest screen corner. It also wires a
 * checkbox whose state lives in the global tracker, and registers that checkbox with
 * TutorialManager, which needs an open fog screen.
 */
using UnityEngine;
using ni.game.based;
using ni.game.based.ui;
using ni.ui;
using ni.ui.controls;
using ni.game.based.text;
using ni.camera;
using ni.utils.math;
using ni.ui.tooltip;
using AppGlobals;
using App.Collections;
using App.Math;
using EditorFactories;

namespace ni.game.tutorial
{
	public class TutorialBox : TooltipBase
	{
		public TutorialBox()
		{
		}
		
		/// <summary>
		/// Builds the box body from the tutorial window data file, using the same path both to
		/// create the control and to load its contents.
		/// </summary>
		override protected BaseObject getContent()
		{
			UIWindowBaseObject boxWindow = Globals.Windows.createAsControl<UIWindowBaseObject>(strTutorialBoxPath.String);
			boxWindow.loadFromFile(strTutorialBoxPath);
			return boxWindow;
		}
		
		override protected void onCreated()
		{
			base.onCreated();
			registerForUpdates();
		}
		
		
		public void setBoxText(string text)
		{
			myText = text;
		}
		
		public void setTargetDistance(float distance)
		{
			myTargetToBoxDistance = distance;
		}
		
		public void setTargetPosition(Vector2 position)
		{
			myTargetPosition = position;
		}
		
		public void setShowMouseIcon(bool isVisible)
		{
			myIsShowMouseIcon = isVisible;
		}
		
		override protected void onSetup(BaseObject tooltipOwner)
		{
			// The checkbox shows the inverse of the stored hint flag, falling back to
			// GameSettings.ShowHints when nothing is stored; the click handler writes the inverse
			// back and saves, so checked means hints are off.
			myHideTutorialsCheckbox = getChildByName<NICheckboxMesh>("HideTutorialsCheckbox");
			myHideTutorialsCheckbox.setChecked(!Globals.Tracker.GetBool("CURRENT_HINT_CHECKBOX_STATE", GameSettings.ShowHints()));
			myHideTutorialsCheckbox.addListener((NIButtonBaseMesh btn) =>
			{
			    Globals.Tracker.SetBool("CURRENT_HINT_CHECKBOX_STATE", !myHideTutorialsCheckbox.isChecked());
				Globals.Tracker.Save(false);
			});
			// WaitForClick waiting is switched off while the pointer is over the checkbox and
			// switched back on when it leaves.
			myHideTutorialsCheckbox.addOnHoverEnterDelegate(
			    delegate
				{
					ni.manuscript.expressions.functions.WaitForClick.isWaitingAllowed = false;
				});
			myHideTutorialsCheckbox.addOnHoverLeaveDelegate(
			    delegate
				{
					ni.manuscript.expressions.functions.WaitForClick.isWaitingAllowed = true;
				});

			// Passing false skips the brightness tween; TutorialManager dereferences its fog
			// window here, so openFogScreen must already have run.
			TutorialManager.addObject(myHideTutorialsCheckbox, false);
			
			myTutorialText = getChildByName<TextObjectTMP>("TutorialText");
			Vector3 tutorialTextPos = myTutorialText.transform.localPosition;
			
			myHelpIcon = getChildByName<MeshAnimatorObject>("HelpIcon");
			Vector3 helpIconPos = myHelpIcon.transform.localPosition;
			
			myMouseIcon = getChildByName<MeshAnimatorObject>("MouseIcon");
			myMouseIcon.setActive(myIsShowMouseIcon); 
			// Icon offsets are measured from the window's right and top edges before resizing and
			// reapplied afterwards, so the icon follows that corner: with width 6 and x 5 the
			// offset is 1, and if the width grows to 8 the icon moves to x 7.
			float mouseIconX = getWindowWidth() - myMouseIcon.transform.localPosition.x;
			float mouseIconY = getWindowHeight() + myMouseIcon.transform.localPosition.y;
			 
			if (!string.IsNullOrEmpty(myText) && getTooltipMainWindow()!=null)
			{
				myTutorialText.setText(myText, string.Empty);
			}
			
			resizeBox();
			
			myTutorialText.transform.localPosition = TransformUtils.AddY(tutorialTextPos, TUTORIAL_BOX_TEXT_NORMAL_Y);
			myHelpIcon.transform.localPosition = TransformUtils.AddY(helpIconPos, -getWindowHeight() / 2f + 0.65f);
			myMouseIcon.transform.localPosition = new Vector3(getWindowWidth() - mouseIconX, mouseIconY - getWindowHeight(),myMouseIcon.transform.localPosition.z);
					
			setBoxPosition();
			TweenEffects.ShowPopup(getTooltipMainWindow(), getTooltipMainWindow().transform.localPosition, null);
			
		}

		private void resizeBox()
		{
			Multiline mainWindow = getTooltipMainWindow();
			// Part 2 is sized from the text: width is text width minus 2 but at least 3.5, so text
			// width 4 gives 3.5 and 8 gives 6; height is text height minus 1.02, floored at 0.
			mainWindow.setPartWidth(2, Mathf.Max(myTutorialText.getTextWidth() - 2, TUTORIAL_BOX_MIN_TEXT_WIDHT));
			mainWindow.setPartHeight(2, Mathf.Max(myTutorialText.getTextHeight() - TUTORIAL_BOX_MARGIN_TEXT, TUTORIAL_BOX_MIN_TEXT_HEIGHT));
			applyModifications();
		}
		
		
		protected void setBoxPosition()
		{
			// Moves from the target toward the corner of the 21x9 bounds that lies farthest from
			// it, by the set distance.
			Vector2 outermostPoint = getOutermostPoint(myTargetPosition);
			Vector2 boxPosition = myTargetPosition + (outermostPoint - myTargetPosition).normalized * myTargetToBoxDistance;
			setBoxPosition(boxPosition.x, boxPosition.y);
		}
		
		private Vector2 getOutermostPoint(Vector2 target)
		{
			Vector2[] delimitPoints = 
			{
				new Vector2(CameraUtils.getMinX21x9(), CameraUtils.getMinY()),
				new Vector2(CameraUtils.getMinX21x9(), CameraUtils.getMaxY()),
				new Vector2(CameraUtils.getMaxX21x9(), CameraUtils.getMinY()),
				new Vector2(CameraUtils.getMaxX21x9(), CameraUtils.getMaxY())
			};
			
			// Compares squared distances, which keeps the ordering without square roots; only a
			// strictly larger value replaces the pick, so on a tie the earlier corner wins.
			Vector2 outermostPoint = delimitPoints[0];
			float outermostPointLength = 0f;
			for (int i = 0; i < delimitPoints.Length; i++)
			{
				float pointLength = (target - delimitPoints[i]).sqrMagnitude;
				if (pointLength > outermostPointLength)
				{
					outermostPointLength = pointLength;
					outermostPoint = delimitPoints[i];
				}
			}
			return outermostPoint;
		}
		
		private void setBoxPosition(float x, float y)
		{   
			// Clamping the centre by half the window size keeps the whole box inside the bounds;
			// the centre then becomes the top-left corner, e.g. width 4, height 2 and centre (3,1)
			// give (1,2), rounded to two decimals.
			x = Mathf.Clamp(x, CameraUtils.getMinX21x9() + getWindowWidth() / 2f, CameraUtils.getMaxX21x9() - getWindowWidth() / 2f);
			y = Mathf.Clamp(y, CameraUtils.getMinY() + getWindowHeight() / 2f, CameraUtils.getMaxY() - getWindowHeight() / 2f);
			
			Vector3 p = transform.position;
			transform.position = new Vector3(NIMathUtils.roundXdigits(x - getWindowWidth() / 2f, 2), NIMathUtils.roundXdigits(y + getWindowHeight() / 2f, 2), p.z);
		}
		
		private const float TUTORIAL_BOX_TEXT_NORMAL_Y = -1.86f;
		private const float TUTORIAL_BOX_MIN_TEXT_WIDHT = 3.5f;
		private const float TUTORIAL_BOX_MARGIN_TEXT = 1.02f;
		private const float TUTORIAL_BOX_MIN_TEXT_HEIGHT = 0f;
		
		private static readonly ni.utils.str.Str strTutorialBoxPath = ni.utils.str.Str.create("Data/Windows/Tutorial");
		protected string myText = null;
		private bool myIsShowMouseIcon = true;
        private TextObjectTMP myTutorialText = null;
		private NICheckboxMesh myHideTutorialsCheckbox;
		private MeshAnimatorObject myHelpIcon;
		private MeshAnimatorObject myMouseIcon;
		private Vector2 myTargetPosition = Vector2.zero;
		private float myTargetToBoxDistance;
	}
}
