/*
 * Implements a slider: a child button named by BUTTON_NAME moves along a straight track around
 * this object, and its place is kept as a fraction from 0 to 1. Horizontally the track runs from
 * -TOP_OR_LEFT to +BOTTOM_OR_RIGHT on x, with 0 at the left end. Vertically it runs from
 * -BOTTOM_OR_RIGHT to +TOP_OR_LEFT on y, with 0 at the bottom. The fraction changes through
 * setPercentage (also used by the mouse wheel) or by dragging, and each change fires the change
 * delegate; ending a drag fires the completion delegate. A ControlBinder resolves the button on
 * creation and every update, so onCreated must run before setPercentage is used.
 */
using App.Collections;
using App.Math;
using AppGlobals;
using ni;
using ni.utils.material;
using ni.game.based.text;
using ni.game.based.ui;
using ni.serialization;
using UnityEngine;

namespace ni.game.based.ui {
    [ExecuteInEditMode]
    public class NIScrollMesh : DisplayObject, IScroll {
        /// <summary>
        /// Name of the child NIButtonMesh that acts as the handle.
        /// </summary>
        public string BUTTON_NAME = string.Empty;
        public bool SCROLL_HORIZONTAL = true;
        /// <summary>
        /// Distances from this object's origin to the two track ends, given as positive values.
        /// </summary>
        public float TOP_OR_LEFT = 1f;
        public float BOTTOM_OR_RIGHT = 1f;
        private bool myIsDragged = false;
        private ControlBinder myBinder;
        private bool myIsWheelEnabled = true;
        private bool myIsEnabled = true;
        private VoidCallback myChangeScrollDelegate;
        private VoidCallback myChangeCompletedScrollDelegate;
        private float myPercent;

        public NIScrollMesh() {
        }

        /// <summary>
        /// Marks both track ends in the editor with half-transparent red lines one unit long, drawn
        /// across the track in world space.
        /// </summary>
        void OnDrawGizmosSelected() {
            Gizmos.color = new Color(1, 0, 0, .5f);
            if (SCROLL_HORIZONTAL) {
                Gizmos.DrawLine(new Vector3(this.transform.position.x - TOP_OR_LEFT, this.transform.position.y + .5f, 0),
                                new Vector3(this.transform.position.x - TOP_OR_LEFT, this.transform.position.y - .5f, 0));
                Gizmos.DrawLine(new Vector3(this.transform.position.x + BOTTOM_OR_RIGHT, this.transform.position.y + .5f, 0),
                                new Vector3(this.transform.position.x + BOTTOM_OR_RIGHT, this.transform.position.y - .5f, 0));
            }
            else {
                Gizmos.DrawLine(new Vector3(this.transform.position.x - .5f, this.transform.position.y + TOP_OR_LEFT, 0),
                                new Vector3(this.transform.position.x + .5f, this.transform.position.y + TOP_OR_LEFT, 0));
                Gizmos.DrawLine(new Vector3(this.transform.position.x - .5f, this.transform.position.y - BOTTOM_OR_RIGHT, 0),
                                new Vector3(this.transform.position.x + .5f, this.transform.position.y - BOTTOM_OR_RIGHT, 0));
            }
        }

        protected override void onCreated() {
            base.onCreated();
            // Needed so onUpdateEvent runs and rebinds the button each update.
            this.registerForUpdates();
            this.myBinder = new ControlBinder(this, delegate (BaseObject parent) {
                return parent.getChildByName<NIButtonMesh>(BUTTON_NAME);
            }, delegate (BaseObject ctrl) {
                // The found button gets this scroll as its window events handler.
                ctrl.setWindowEventsHandler(this);
            });
        }

        public void showControlButton(bool isEnabled) {
            var childByName = this.getChildByName<NIButtonMesh>(BUTTON_NAME);
            if (childByName != null) {
                childByName.setActive(isEnabled);
            }
        }

        public void setWheelEnabled(bool isEnabled) {
            myIsWheelEnabled = isEnabled;
        }

        public bool getWheelEnabled() {
            return myIsWheelEnabled;
        }

        public float getPercentage() {
            return myPercent;
        }

        /// <summary>
        /// Track length; in both orientations it is TOP_OR_LEFT + BOTTOM_OR_RIGHT, e.g. 1 + 1 = 2.
        /// </summary>
        private float getScrollDistance() {
            if (SCROLL_HORIZONTAL) {
                var begin = -TOP_OR_LEFT;
                var end = BOTTOM_OR_RIGHT;

                return end - begin;
            }

            var top = TOP_OR_LEFT;
            var bottom = -BOTTOM_OR_RIGHT;
            return top - bottom;
        }

        public void setPercentage(float percentage) {
            // Out-of-range input is clamped, so -0.3 becomes 0 and 1.4 becomes 1.
            if (percentage < 0) {
                percentage = 0;
            }
            else if (percentage > 1f) {
                percentage = 1f;
            }

            myPercent = percentage;
            // Binding is refreshed first because the handle found by the binder is used directly
            // below.
            myBinder.bindControls();
            var btnControl = myBinder.getControl() as NIButtonMesh;
            var localPosition = btnControl.transform.localPosition;
            if (SCROLL_HORIZONTAL) {
                var begin = -TOP_OR_LEFT;
                var end = BOTTOM_OR_RIGHT;

                // Local x interpolation: with both limits 1 and a fraction of 0.25, newX = -1 +
                // 2*0.25 = -0.5. The transform data component is set to the same x as the
                // transform.
                var newX = begin + (end - begin) * myPercent;
                btnControl.transform.localPosition = new Vector3(newX, localPosition.y, localPosition.z);
                btnControl.TransformDataComponent.PositionX = newX;
                if (myChangeScrollDelegate != null) {
                    myChangeScrollDelegate.Invoke();
                }

            }
            else {
                var begin = TOP_OR_LEFT;
                var end = -BOTTOM_OR_RIGHT;

                // Vertical fractions count from the bottom end -BOTTOM_OR_RIGHT: with both limits
                // 1 and 0.25, newY = -1 + 2*0.25 = -0.5, and 1 puts the handle at +TOP_OR_LEFT.
                var newY = end + (begin - end) * myPercent;
                btnControl.transform.localPosition = new Vector3(localPosition.x, newY, localPosition.z);
                btnControl.TransformDataComponent.PositionY = newY;
                if (myChangeScrollDelegate != null) {
                    myChangeScrollDelegate.Invoke();
                }

            }
        }

        public void setChangeScrollDelegate(VoidCallback changeScrollDelegate) {
            this.myChangeScrollDelegate = changeScrollDelegate;
        }

        public void setChangeCompletedScrollDelegate(VoidCallback changeCompletedScrollDelegate) {
            this.myChangeCompletedScrollDelegate = changeCompletedScrollDelegate;
        }

        /// <summary>
        /// Unlike setPercentage, dragging works in world space: the screen mouse goes through the
        /// main camera, the track ends are offsets from this object's world position, and the
        /// handle's world position is set.
        /// </summary>
        protected override void onDrag(Vector3 delta, Vector3 mouse) {
            if (!myIsEnabled) {
                return;
            }
            var ctrl = myBinder.getControl() as NIButtonMesh;
            var mousePos = Globals.MainCamera().ScreenToWorldPoint(mouse);
            var localPosition = ctrl.transform.position;
            if (SCROLL_HORIZONTAL) {
                var standartX = transform.position.x;
                var begin = standartX - TOP_OR_LEFT;
                var end = standartX + BOTTOM_OR_RIGHT;
                var newX = mousePos.x;

                // Clamp to the track: with this object at x 3 and both limits 1 the track is 2..4,
                // so a mouse x of 5 becomes 4.
                if (begin > newX) {
                    newX = begin;
                }
                else if (newX > end) {
                    newX = end;
                }

                // Only an actual move updates the fraction and fires the change delegate; e.g.
                // newX 3.5 on track 2..4 gives (3.5-2)/2 = 0.75.
                if (newX != localPosition.x) {
                    myPercent = (newX - begin) / (end - begin);
                    ctrl.transform.position = new Vector3(newX, localPosition.y, localPosition.z);
                    ctrl.TransformDataComponent.PositionX = newX;
                    if (myChangeScrollDelegate != null) {
                        myChangeScrollDelegate.Invoke();
                    }
                }
            }
            else {
                var standartY = transform.position.y;
                var begin = standartY + TOP_OR_LEFT;
                var end = standartY - BOTTOM_OR_RIGHT;
                var newY = mousePos.y;

                // Vertically begin is the upper end, so the comparisons are reversed: above begin
                // is pulled down, below end is pulled up.
                if (begin < newY) {
                    newY = begin;
                }
                else if (newY < end) {
                    newY = end;
                }

                if (newY != localPosition.y) {
                    // Measured from the lower end, so the bottom gives 0 and the top gives 1.
                    myPercent = (newY - end) / (begin - end);
                    ctrl.transform.position = new Vector3(localPosition.x, newY, localPosition.z);
                    ctrl.TransformDataComponent.PositionY = newY;
                    if (myChangeScrollDelegate != null) {
                        myChangeScrollDelegate.Invoke();
                    }
                }
            }
        }

        public bool isDragged() {
            return myIsDragged;
        }

        /// <summary>
        /// A disabled scroll never sets the dragged flag; onDrag checks the enabled flag
        /// separately.
        /// </summary>
        protected override void onStartDrag() {
            if (myIsEnabled) {
                myIsDragged = true;
            }
        }

        /// <summary>
        /// The completion delegate fires on every stop, whether or not the drag was accepted.
        /// </summary>
        protected override void onStopDrag() {
            myIsDragged = false;
            if (myChangeCompletedScrollDelegate != null) {
                myChangeCompletedScrollDelegate.Invoke();
            }
        }

        protected override void onMouseWheel(float wheel) {
            // The wheel value is added to the fraction as is, so a step of 0.1 moves a tenth of
            // the track; setPercentage clamps the sum.
            if (myIsWheelEnabled && wheel != 0) {
                setPercentage(getPercentage() + wheel);
            }
        }

        protected override void onUpdateEvent() {
            myBinder.bindControls();
            base.onUpdateEvent();
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);

            serializeTransformData(serializer);

            serializer.add("scrollButton", BUTTON_NAME);
            serializer.add("scrollHorizontal", SCROLL_HORIZONTAL);
            serializer.add("scrollTopLeft", TOP_OR_LEFT);
            serializer.add("scrollBottomRight", BOTTOM_OR_RIGHT);
            serializer.add("wheelEnabled", myIsWheelEnabled);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            // The base is told not to call onCreated, so it runs once below after BUTTON_NAME,
            // which the binder uses, has been read.
            base._unSerializeImpl(serializer, false);

            unSerializeTransformData(serializer);

            // Missing keys give a null button name and a disabled wheel, unlike the field
            // defaults.
            BUTTON_NAME = serializer.getString("scrollButton", null);
            SCROLL_HORIZONTAL = serializer.getBool("scrollHorizontal", true);
            TOP_OR_LEFT = serializer.getFloat("scrollTopLeft", 1f);
            BOTTOM_OR_RIGHT = serializer.getFloat("scrollBottomRight", 1f);
            myIsWheelEnabled = serializer.getBool("wheelEnabled", false);

            apply();

            if (callOnCreate) {
                onCreated();
            }
        }
        public void setEnabled(bool isEnabled) {
            myIsEnabled = isEnabled;
        }

        [EditorButton]
        public void apply() {
        }

        /// <summary>
        /// The scroll has no material of its own: the material and alpha overrides do nothing and
        /// getMaterial returns null.
        /// </summary>
        protected override void setMaterial(Material material) {
        }

        protected override Material getMaterial() {
            return null;
        }

        protected override void setMaterialSettings(MaterialSettings settings) {
        }

        public override void setAlpha(float value) {
        }
    }
}
