/*
 * Shows a tutorial box whose content is an animated face mesh and, when the box has text, hangs a
 * tilted tooltip popup with that text above the face. setup first adds the face from getContent,
 * then optionally opens the popup, sizes it by setting its text, and parents it under the face. It
 * also starts an offset tween and positions the box last, once the content is in place.
 */
using AppGlobals;
using EditorFactories;
using ni.game.based;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace hermes.ui
{
    public class FaceTutorialBox : TutorialBox
    {
        private static readonly Str str_DataWindows_FaceTutorialPopup = Str.create("Data/Windows/FaceTutorialPopup");

        public FaceTutorialBox() { }

        protected override BaseObject getContent()
        {
            MeshAnimatorObject face = createObject<MeshAnimatorObject>(null, true);
            face.setMesh(Str.create("gamemapava0"));
            face.name = "Face";
            return face;
        }

        public override void setup(BaseObject tooltipOwner)
        {
            BaseObject content = getContent();
            addChild(content, default(Vector3), false);

            if (!string.IsNullOrEmpty(myText))
            {
                // The 10 degree tilt is written to both the Unity transform and the
                // TransformDataComponent so the two stay in agreement.
                FaceTutorialPopup window = Globals.Windows.openWindow<FaceTutorialPopup>(str_DataWindows_FaceTutorialPopup, WindowType.Tooltip, default(Vector3), null);
                window.transform.localRotation = Quaternion.Euler(0, 0, 10);
                window.TransformDataComponent.SetZRotation(10);
                window.setText(myText);
                // setText must run before this line because getSize reads the resized background;
                // a popup 1.2 tall sits at y = 0.7 + 1.2 = 1.9, slightly in front at z -0.1.
                content.addChild(window, new Vector3(0f, 0.7f + window.getSize().y, -0.1f), false);

                IDisposableHandle windowTween = TweenFactory.CreateValueOffsetTween(window, false, 0.5f);
                TweenManager.AddTween(windowTween);
                // The tween is destroyed with the window, so it never keeps animating a destroyed
                // popup.
                window.addDestroyHandler(() => windowTween.destroy(false), null);
            }
            
            setBoxPosition();
        }
    }
}
