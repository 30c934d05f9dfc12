/*
 * A tooltip that shows dialog text near the first tutorial object. onSetup runs the steps in
 * order: it finds the text child and main window, sets the text, sizes the frame to fit it,
 * centres the text, positions the box, then plays the show tween. To position the box, it picks
 * the corner of the 21x9 camera bounds farthest from the target and steps myTargetToBoxDistance
 * from the target toward that corner. It then clamps the box so it stays inside the bounds. After
 * onCreated registers for updates, each update forces a UI layout refresh.
 */
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using ni.ui.tooltip;
using ni.camera;
using App.Math;
using AppGlobals;
using EditorFactories;

using UnityEngine;

namespace ni.game.briefings
{

    public class DialogBox : TooltipBase
    {
        private static readonly Str strDialogTooltipPath = Str.create("Data/Windows/DialogTooltip");
        private string myText;
        private TextObjectTMP myTooltipText;
        private Multiline myTooltip;
        /// <summary>
        /// Distance from the target toward the farthest screen corner at which the box centre is
        /// placed. setTargetDistance overrides it before setup.
        /// </summary>
        private float myTargetToBoxDistance = 7f;

        public DialogBox() {}

        protected override BaseObject getContent()
        {
            UIWindowBaseObject tooltipWindow = Globals.Windows.createAsControl<UIWindowBaseObject>(strDialogTooltipPath.String);
            tooltipWindow.loadFromFile(strDialogTooltipPath);

            return tooltipWindow;
        }

        protected override void onCreated()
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

        /// <summary>
        /// Returns the position of the first non-null tutorial object. If every entry is null, it
        /// returns Vector3.zero.
        /// </summary>
        private Vector3 getFirstTargetPosition()
        {
            for (int i = 0; i < TutorialManager.getObjects().Count; i++)
            {
                BaseObject bObj = TutorialManager.getObjects()[i];
                if (bObj != null)
                {
                    return bObj.transform.position;
                }
            }

            return Vector3.zero;
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            TransformUtils.ForceUpdateUIElements(transform, -1f);
        }

        protected override void onSetup(BaseObject tooltipOwner)
        {
            myTooltipText = getChildByName<TextObjectTMP>("TooltipText");
            myTooltip = getTooltipMainWindow();

            // Text is applied only when some was set and the main window was found. Otherwise the
            // text child keeps what the loaded layout gave it.
            if (!string.IsNullOrEmpty(myText) && myTooltip != null)
            {
                myTooltipText.setText(myText, string.Empty);
            }

            resizeBox();
            // Half width and negative half height put the text at the centre of a window whose
            // transform is its top-left corner, matching the offset applied in setBoxPosition(x,
            // y).
            myTooltipText.transform.localPosition = new Vector3(getWindowWidth() / 2f, -getWindowHeight() / 2f, myTooltipText.transform.localPosition.z);

            setBoxPosition();

            TweenEffects.ShowPopup(myTooltip, myTooltip.transform.localPosition, null);
        }

        private void resizeBox()
        {
            // Part 2 of the multiline takes the text width minus 1.16, floored at 0. For example,
            // a text width of 3.0 gives 1.84, and 1.0 gives 0. The height uses the same rule with
            // 0.42.
            float width = Mathf.Max(0f, Mathf.Max(myTooltipText.getTextWidth() - 1.16f));
            myTooltip.setPartWidth(2, width);
            myTooltip.setPartHeight(2, Mathf.Max(myTooltipText.getTextHeight() - 0.42f, 0f));

            applyModifications();
        }
        
        
        private void setBoxPosition()
        {
            // With no tutorial objects, the box is aimed at (0, 0) and then clamped like any other
            // position.
            if (TutorialManager.getObjects().Count == 0)
            {
                setBoxPosition(0f, 0f);
                return;
            }
            
            Vector3 firstTargetPosition = getFirstTargetPosition();
            Vector3 boundPoint = getOutermostPoint(firstTargetPosition);
            // For example, target (0, 0), farthest corner (10, 5) and distance 7 give direction
            // (0.894, 0.447), which puts the box centre at about (6.26, 3.13).
            Vector3 result = firstTargetPosition + (boundPoint - firstTargetPosition).normalized * myTargetToBoxDistance;
            setBoxPosition(result.x, result.y);
            
        }

        private Vector3 getOutermostPoint(Vector3 target)
        {
            // The corners take the target's z, so only x and y affect which corner is farthest.
            Vector3[] points = 
            { 
                new Vector3(
                    CameraUtils.getMinX21x9(),
                    CameraUtils.getMinY(),
                    target.z),
                new Vector3(
                    CameraUtils.getMinX21x9(),
                    CameraUtils.getMaxY(),
                    target.z),
                new Vector3(
                    CameraUtils.getMaxX21x9(),
                    CameraUtils.getMinY(),
                    target.z),
                new Vector3(
                    CameraUtils.getMaxX21x9(),
                    CameraUtils.getMaxY(),
                    target.z)
            };
            
            Vector3 farthestPoint = points[0];
            float maxDistance = 0;
            
            for (int i = 0; i < points.Length; i++)
            {
                float distance = (target - points[i]).sqrMagnitude;
                // The strict comparison means that on a tie the earlier corner in the array is
                // kept.
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    farthestPoint = points[i];
                }
            }
            
            return farthestPoint;
        }
        
        private void setBoxPosition(float x, float y)
        {
            // The centre is clamped so that half the window width and height stay inside the
            // camera bounds on every side.
            x = Mathf.Clamp(x, CameraUtils.getMinX21x9() + getWindowWidth() / 2, CameraUtils.getMaxX21x9() - getWindowWidth() / 2);
            y = Mathf.Clamp(y, CameraUtils.getMinY() + getWindowHeight() / 2, CameraUtils.getMaxY() - getWindowHeight() / 2);
            
            // Converts the centre to the top-left corner by moving x left by half the width and y
            // up by half the height.
            transform.position = TransformUtils.WithY(TransformUtils.WithX(transform.position, x - getWindowWidth() / 2), y + getWindowHeight() / 2);
        }
        
    }

}
