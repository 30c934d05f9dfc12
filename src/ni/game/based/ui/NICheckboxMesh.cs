/*
 * Checkbox built on the button base that shows the button state's frame, shifted by 4 when
 * checked. Each press toggles the checked flag in onBeforeClick, before the click job is queued.
 * Every state change or toggle refreshes the frame, and the skin names can be listed from the png
 * files in the checkbox texture folder.
 */
using System.IO;
using App.Collections;
using AppGlobals;
using EditorFactories;
using ni.serialization;

namespace ni.game.based.ui
{
    [UnityEngine.ExecuteInEditMode]
    public class NICheckboxMesh : NIButtonBaseMesh
    {
        private bool myChecked;
        
        public EnumDropDownList CheckboxSkin = new EnumDropDownList("CheckboxSkinEnum");

        public NICheckboxMesh() : base()
        {
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);

            // Overrides the base default of true, so a checkbox keeps responding after a click
            // unless the key is set.
            myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", false);

            if (callOnCreate)
            {
                onCreated();
            }
            // Registers the hover collider after loading so hover state tracking works.
            registerHoverCollider(getCollider());
        }

        /// <summary>
        /// The state is clamped to 0 or more, then shifted by 4 when checked. For example, state
        /// value 1 while checked gives frame 5, and a negative state while unchecked gives frame 0.
        /// </summary>
        protected int _getCurrentState()
        {
            var currentState = (int) getCurrentState();

            if (currentState < 0)
                currentState = 0;

            if (myChecked)
            {
                currentState += 4;
            }
            return currentState;
        }

        /// <summary>
        /// The base onBeforeClick is not called; this override toggles the flag and plays the
        /// checkbox sound instead.
        /// </summary>
        protected override void onBeforeClick()
        {
            setChecked(!myChecked);

            if (!string.IsNullOrEmpty(myClickSound))
            {
                Globals.Objects.TryPlaySound(myClickSound, false, 0, false);
            }
            else
            {
                Globals.Objects.TryPlaySound(GameSettings.DefaultCheckboxClickSound(), false, 0, false);
            }
        }

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState)
        {
            updateSprite();
        }

        private void updateSprite()
        {
            myMeshAnimator.setFrame(_getCurrentState());
        }

        public void setChecked(bool isChecked)
        {
            myChecked = isChecked;
            updateSprite();
        }

        public bool isChecked()
        {
            return myChecked;
        }

        /// <summary>
        /// Returns the png file names, without extension, found under ui/checkboxes in the textures
        /// path.
        /// </summary>
        public static string[] getCheckboxSkinNames()
        {
            var files = Directory.GetFiles(AssetPaths.GetTexturesPath() + "/ui/checkboxes/", "*.png");
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.GetFileNameWithoutExtension(files[i]);
            }
            return files;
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
                Globals.Objects.TryPlaySound(GameSettings.DefaultCheckboxHoverSound(), false, 0, false);
            }
        }
    }
}
