/*
 * Standard button that shows one mesh frame per state and plays click and hover sounds, falling
 * back to GameSettings defaults when no sound is set. While it is pressed, its text children are
 * lowered by 0.01 in local z, and the offset is removed when it leaves the down state. Registered
 * delegates are told of every state change.
 */
using App.Collections;
using App.Math;
using AppGlobals;
using ni.game.based.text;
using ni.serialization;

namespace ni.game.based.ui
{
    [UnityEngine.ExecuteInEditMode]
    public class NIButtonMesh : NIButtonBaseMesh
    {
        public EnumDropDownList Skin = new EnumDropDownList("ButtonSkinEnum");

        public NIButtonMesh()
            : base()
        {
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);

            if (callOnCreate)
            {
                onCreated();
            }

            // Forces the up state after loading so the shown frame matches a usable button.
            setState(NIButtonStates.up);
        }

        private OnSetStateDelegate myOnSetStateDelegate;

        public delegate void OnSetStateDelegate(NIButtonStates previousState, NIButtonStates currentState);

        /// <summary>
        /// This myWasDown is its own field, separate from the base class's private one. It tracks
        /// whether the z offset is applied, so the offset is added once and removed once. For
        /// example, a child at z 0.5 goes to 0.49 on down and back to 0.5 on hover.
        /// </summary>
        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState)
        {
            setFrame((int) currentState);

            if (!myWasDown && currentState == NIButtonStates.down)
            {
                myWasDown = true;

                forEachChildren<TextObjectTMP>(child =>
                {
                    var prevPos = child.transform.localPosition;
                    child.transform.localPosition = TransformUtils.WithZ(prevPos, prevPos.z - 0.01f);
                    // The transform data component is updated along with the transform so both
                    // hold the same z.
                    child.TransformDataComponent.PositionZ = prevPos.z - 0.01f;
                    return true;
                }, true);
            }
            else if (myWasDown && currentState != NIButtonStates.down)
            {
                myWasDown = false;

                forEachChildren<TextObjectTMP>(child =>
                {
                    var prevPos = child.transform.localPosition;
                    child.transform.localPosition = TransformUtils.WithZ(prevPos, prevPos.z + 0.01f);
                    child.TransformDataComponent.PositionZ = prevPos.z + 0.01f;
                    return true;
                }, true);
            }

            if (myOnSetStateDelegate != null)
            {
                myOnSetStateDelegate(previousState, currentState);
            }
        }

        public void addOnSetStateDelegate(OnSetStateDelegate onSetStateDelegate)
        {
            myOnSetStateDelegate += onSetStateDelegate;
        }

        private bool myWasDown;

        /// <summary>
        /// Plays the click sound on press rather than on the delayed click.
        /// </summary>
        protected override void onBeforeClick()
        {
            base.onBeforeClick();

            if (!string.IsNullOrEmpty(myClickSound))
            {
                Globals.Objects.TryPlaySound(myClickSound, false, 0, false);
            }
            else
            {
                Globals.Objects.TryPlaySound(GameSettings.DefaultButtonClickSound(), false, 0, false);
            }
        }

        /// <summary>
        /// On activation of an enabled button, the state is chosen by whether the mouse is over it.
        /// </summary>
        protected override void onSetActive(bool isActive)
        {
            if (isActive && isEnabled())
            {
                if (isMouseHoveredDeeply())
                {
                    setState(NIButtonStates.hover);
                }
                else
                {
                    setState(NIButtonStates.up);
                }
            }
        }

        protected override void onHoverEnter()
        {
            base.onHoverEnter();

            if (!string.IsNullOrEmpty(myHoverSound))
            {
                Globals.Objects.TryPlaySound(myHoverSound, false, 0, false);
            }
            else
            {
                Globals.Objects.TryPlaySound(GameSettings.DefaultButtonHoverSound(), false, 0, false);
            }
        }
    }
}
