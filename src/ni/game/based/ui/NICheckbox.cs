/*
 * A two-state checkbox built on the button base. It keeps eight sprites: indices 0 to 3 are the
 * unchecked sprite for each button state, and 4 to 7 are the checked ones. Each click toggles the
 * checked flag in onBeforeClick before the base listeners run, then plays the configured or
 * default checkbox click sound. Every state change and every setChecked call redraws the sprite
 * from the combined index. Skin names come from the checkboxes texture folder, and
 * applyCheckboxSkin loads "<skin>_0" to "<skin>_7".
 */
using System.IO;
using UnityEngine;
using ni.serialization;
using ni.ui;
using AppGlobals;
using App.Collections;
using App.Math;
using EditorFactories;

namespace ni.game.based.ui {
    [ExecuteInEditMode]
    public class NICheckbox : NIButtonBase {
        public EnumDropDownList CheckboxSkin = new EnumDropDownList("CheckboxSkinEnum");
        [SerializeField]
        private Sprite[] mySprites = new Sprite[8];
        private string mySpritesPath = string.Empty;

        private bool myChecked = false;

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("spritesPath", mySpritesPath);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            mySpritesPath = serializer.getString("spritesPath", string.Empty);
            base._unSerializeImpl(serializer, false);
            myBlockRepeatedClick = serializer.getBool("myBlockRepeatedClick", false);
            if (callOnCreate) {
                onCreated();
            }
            setSprites(mySpritesPath);
        }

        /// <summary>
        /// Adds 4 when checked. Example: state value 2 while checked gives sprite index 6, and the
        /// same state unchecked gives 2.
        /// </summary>
        protected int _getCurrentState() {
            int currentState = (int)getCurrentState();
            if (myChecked) {
                currentState += 4;
            }
            return currentState;
        }

        protected override void onBeforeClick() {
            // Toggling here, before the listeners are called, means listeners see the new checked
            // value.
            setChecked(!myChecked);

            if (!string.IsNullOrEmpty(myClickSound)) {
                Globals.Objects.TryPlaySound(myClickSound, false, 0, false);
            } else {
                Globals.Objects.TryPlaySound(GameSettings.DefaultCheckboxClickSound(), false, 0, false);
            }
        }

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState) {
            updateSprite();
        }

        private void updateSprite() {
            int index = _getCurrentState();
            setSprite(mySprites[index]);
        }

        public void setChecked(bool isChecked) {
            myChecked = isChecked;
            // Just call this method to update sprite even if we didn't change state
            updateSprite();
        }

        public bool isChecked() {
            return myChecked;
        }

        public void setSprites(string pathTo8StateImage) {
            mySpritesPath = pathTo8StateImage;

            myPath = ni.utils.str.Str.create(pathTo8StateImage + "_0");
            for (int i = 0; i < mySprites.Length; i++) {
                var asset = Globals.Scene.TryGetAsset<Sprite>(ni.utils.str.Str.create(pathTo8StateImage + "_" + i));
                mySprites[i] = asset.Asset();
            }

            TransformUtils.GetOrAddComponent<SpriteRenderer>(this);

            // setState triggers a sprite update only on change. The explicit setSprite ensures
            // sprite 0 is shown even when the state was already up.
            setState(NIButtonStates.up);
            setSprite(mySprites[0]);
            registerHoverCollider(getCollider(), null);
        }

        public static string[] getCheckboxSkinNames() {
            string path = AssetPaths.GetTexturesPath() + "/ui/checkboxes/";

            // Returns an empty array when the checkboxes folder does not exist, instead of letting
            // Directory.GetFiles throw.
            if (Directory.Exists(path)) {
                string[] files = Directory.GetFiles(path, "*.png");

                for (int i = 0; i < files.Length; i++) {
                    files[i] = Path.GetFileNameWithoutExtension(files[i]);
                }
                return files;
            }
            return new string[] { };
        }

        [EditorButton]
        public void applyCheckboxSkin() {
            setSprites("Textures/ui/checkboxes/" + CheckboxSkin.Value);
        }

        protected override void onHoverEnter() {
            base.onHoverEnter();

            if (!string.IsNullOrEmpty(myHoverSound)) {
                Globals.Objects.TryPlaySound(myHoverSound, false, 0, false);
            } else {
                Globals.Objects.TryPlaySound(GameSettings.DefaultCheckboxHoverSound(), false, 0, false);
            }
        }
    }
}
