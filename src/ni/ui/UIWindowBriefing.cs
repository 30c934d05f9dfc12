/*
 * Briefing window that on creation right-aligns its ButtonBackground child to the 16:9 area and
 * builds a blurred backdrop. The backdrop is an offscreen camera texture carrying a Gaussian blur,
 * whose brightness and radius are driven by tweens. Each tween pushes its new value into the
 * effect and reapplies the shader. A destroy handler tears down both tweens and the camera texture
 * together with the window.
 */
using ni.game.based;
using ni.utils;
using UnityEngine;
using ni.camera;
using App.Math;
using EditorFactories;
using EditorPanels;
using Events;
using TweenManager = EditorFactories.TweenManager;

namespace ni.ui
{
    public class UIWindowBriefing : UIWindowBaseObject
    {
        public UIWindowBriefing()
        {
        }

        protected override void onCreated()
        {
            base.onCreated();

            setNextButtonPosition();

            var cameraTex = createObject<OffscreenCameraTexture>();
            cameraTex.name = "BriefingCameraTexture";
            cameraTex.myTextureSizeX = 4f;
            cameraTex.myTextureSizeY = 4f;
            // The texture is created by hand here, so _onCreated is called before getCamera is
            // used; a culling mask of -1 renders every layer.
            cameraTex._onCreated();
            cameraTex.getCamera().cullingMask = -1;
            addChild(cameraTex, Vector3.zero);

            var blurComponent = cameraTex.AddComponent<GaussianBlurEffect>();
            blurComponent.Brightness = 1f;
            blurComponent.HorizontalStep = .5f;
            blurComponent.VerticalStep = .5f;
            blurComponent.Resolution = 2000;
            blurComponent.updateShader();

            TransformUtils.SetLocalZ(cameraTex.transform, 11);

            // Brightness is driven by two tweens run one after the other, and Radius by the
            // separate tween below. Each callback follows the value change with updateShader, as
            // the setup above does.
            var tweenBrightness = TweenManager.AddTween(new TweenSequence(new IDisposableHandle[]
            {
                new FloatTween(0.5f, 1f, 1.05f, EasingFunctions.Linear, delegate(System.Object value)
                {
                    blurComponent.Brightness = (float) value;
                    blurComponent.updateShader();
                }, false),
                new FloatTween(0.1f, 1.05f, 0.8f, EasingFunctions.Linear, delegate(System.Object value)
                {
                    blurComponent.Brightness = (float) value;
                    blurComponent.updateShader();
                }, false)
            }, false));

            var tweenBlur = TweenManager.AddTween(new FloatTween(0.5f, 0, 30,
                null, delegate(System.Object value)
                {
                    blurComponent.Radius = (float) value;
                    blurComponent.updateShader();
                }, false));

            addDestroyHandler(delegate
            {
                tweenBlur.destroy();
                cameraTex.destroy();
                tweenBrightness.destroy();
            });
        }

        protected override void onChangeScreenSize(AssetLoadedEvent evt)
        {
            setNextButtonPosition();
        }

        private void setNextButtonPosition()
        {
            var nextButton = getChildByName<SpriteObject>("ButtonBackground");
            if (nextButton != null)
            {
                // Puts the button's right edge on the 16:9 area's right edge: a maximum x of 8 and
                // a width of 2 give a centre of 7.
                TransformUtils.SetPositionX(nextButton.transform, CameraUtils.getMaxX16x9() - nextButton.getSize().x / 2);
            }
        }
    }
}
