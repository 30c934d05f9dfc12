/*
 * A button whose look comes from a child offscreen camera texture rendering objects on the
 * "CompoundButton" layer. The collider is sized to the window, and every state change resets that
 * child's texture size and reapplies it. Applying modifications turns the camera on. If
 * needStopCamera allows it, two nested zero-delay ticker jobs then set a flag that the next update
 * acts on by disabling the camera. The result is that the camera stays on for at least two ticker
 * passes after each change. The editor initializer creates the camera texture child with sepia and
 * tint effects and then runs creation.
 */
using UnityEngine;
using ni.ui;
using AppGlobals;
using EditorPanels;

namespace ni.game.based.ui {
    [ExecuteInEditMode]
    public class NICompoundButton : NIButtonBase {
        protected override void onCreated() {
            base.onCreated();
            setState(NIButtonStates.up);
            registerHoverCollider(getCollider(), null);

            (getCollider() as BoxCollider).size = new Vector3(getWindowWidth(), getWindowHeight(), 0);
        }

        public override bool childCanBeSetOnLayer(UnityEngine.GameObject child, int layer) {
            int lm = UnityEngine.LayerMask.NameToLayer("CompoundButton");
            // Returns false for children already on the "CompoundButton" layer, so their layer is
            // not overwritten and they stay on the layer the child camera renders.
            return !(child.layer == lm);
        }

        private bool myMovedOn1Pixel = false;
        private void correctYOnPixel(bool toMove) {
            // The flag keeps the 0.02 shift applied at most once, and it is undone only once.
            if (!myMovedOn1Pixel && toMove) {
                myMovedOn1Pixel = true;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 0.02f, transform.localPosition.z);
            } else if (myMovedOn1Pixel && !toMove) {
                myMovedOn1Pixel = false;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.02f, transform.localPosition.z);
            }
        }

        protected override void onApplyModifications() {
            cameraOn();
            base.onApplyModifications();
            // cameraOn comes first so the applied changes render. cameraOff then only schedules
            // the shutdown and does not stop the camera at once.
            if (needStopCamera()) {
                cameraOff();
            }
        }

        private OffscreenCameraTexture myCameraTexture;
        private bool myCameraOn = true;

        private bool myDisableCamera = false;
        private Job disableCameraJob;
        protected override void onUpdateEvent() {
            base.onUpdateEvent();
            // The camera is disabled only on the update after the nested jobs have set
            // myDisableCamera.
            if (needStopCamera() && myDisableCamera) {
                myCameraTexture.getCamera().enabled = false;
                myDisableCamera = false;
                myCameraOn = false;
            }
        }
        /// <summary>
        /// Subclasses can return false to keep the camera rendering all the time.
        /// </summary>
        protected virtual bool needStopCamera() {
            return true;
        }

        private void cameraOn() {
            myDisableCamera = false;
            // Cancels the pending shutdown so a camera turned on again is not switched off by an
            // older request. The outer job replaces the stored job with the inner one, so the
            // cancel targets whichever stage is pending.
            if (disableCameraJob != null)
                Globals.PrimaryTicker.CancelJob(disableCameraJob);
            myCameraTexture.getCamera().enabled = true;
            myCameraOn = true;
        }

        private void cameraOff() {
            // Schedules nothing once the flag is already set, because the next update will turn
            // the camera off anyway.
            if (!myDisableCamera) {
                disableCameraJob = Globals.PrimaryTicker.CreateJob(0, () => {
                    disableCameraJob = Globals.PrimaryTicker.CreateJob(0, () => {
                        myDisableCamera = true;
                    }, "off camera", false, 0);
                }, "off camera", false, 0);
            }
        }

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState) {
            // The child is found by name on each state change, and its texture size is reset to
            // 200 by 200 and reapplied.
            myCameraTexture = getChildByName<OffscreenCameraTexture>("OffscreenCameraTexture");
            myCameraTexture.myTextureSizeX = 200;
            myCameraTexture.myTextureSizeY = 200;
            myCameraTexture.applyModifications();
        }

        public void _editor_initialize_NICompoundButton() {
            // Builds a half-size camera texture child on the "CompoundButton" layer, places it at
            // local z -1, and then runs the button's creation.
            OffscreenCameraTexture offCamTex = BaseObject.createObject<OffscreenCameraTexture>(null, true);

            offCamTex.addComponent<SepiaEffect>();
            offCamTex.addComponent<TintEffect>();
            offCamTex.mySizeX = 0.5f;
            offCamTex.mySizeY = 0.5f;
            offCamTex.myTextureSizeX = 200;
            offCamTex.myTextureSizeY = 200;
            offCamTex.layerName = "CompoundButton";
            offCamTex._onCreated();
            addChild(offCamTex, default(Vector3), false);

            offCamTex.transform.localPosition = new Vector3(0, 0, -1);
            offCamTex.addComponent<TintEffect>();

            explicitOnCreated();
        }
    }
}
