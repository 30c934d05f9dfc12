/*
 * A button that shows one of four sprites for its current state and plays a hover or click sound.
 * It uses the configured sound or falls back to the game default. setSprites loads the sprites
 * "<path>_0" to "<path>_3", and onSetState picks one by casting the state to an int. While the
 * button is pressed, onSetState also shifts every NIButtonMesh child down a little and moves it
 * back when the press ends. When restoring, the sprite path is read first, creation runs after the
 * base loads, and setSprites comes last.
 */
using System.IO;
using UnityEngine;
using ni.serialization;
using ni.ui;
using AppGlobals;
using App.Collections;
using App.Caching;
using App.Math;
using EditorFactories;

namespace ni.game.based.ui {
    [ExecuteInEditMode]
    public class NIButton : NIButtonBase {
        public EnumDropDownList Skin = new EnumDropDownList("ButtonSkinEnum");
        public ButtonSpriteChange SkinApplier;
        [SerializeField]
        private Sprite[] mySprites = new Sprite[4];
        private string mySpritesPath = string.Empty;

        /// <summary>
        /// Separate from the base class's private field of the same name. It tracks only whether
        /// the mesh children are currently shifted down.
        /// </summary>
        private bool myWasDown;

        protected override void onCreated() {
            base.onCreated();
            SkinApplier = new ButtonSpriteChange(this);
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("spritesPath", mySpritesPath);
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            mySpritesPath = serializer.getString("spritesPath", string.Empty);
            // The base is called with false, so onCreated runs exactly once, here.
            base._unSerializeImpl(serializer, false);
            if (callOnCreate) {
                onCreated();
            }
            setSprites(mySpritesPath);
        }

        protected override void onSetState(NIButtonStates previousState, NIButtonStates currentState) {
            int index = (int)currentState;
            setSprite(mySprites[index]);

            // The flag ensures the 0.01 downward shift is applied only once per press and undone
            // only once when the button leaves the down state.
            if (!myWasDown && currentState == NIButtonStates.down) {
                myWasDown = true;
                forEachChildren<NIButtonMesh>((child) => {
                    Vector3 position = child.transform.position;
                    child.transform.position = TransformUtils.WithY(position, position.y - 0.01f);
                    return true;
                }, true);
            } else if (myWasDown && currentState != NIButtonStates.down) {
                myWasDown = false;
                forEachChildren<NIButtonMesh>((child) => {
                    Vector3 position = child.transform.position;
                    TransformUtils.SetPositionY(child.transform, position.y + 0.01f);
                    return true;
                }, true);
            } 
        }

        public void setSprites(string pathTo4StateImage) {
            mySpritesPath = pathTo4StateImage;

            // myPath is set to the first state's sprite, the one "<path>_0" names.
            myPath = ni.utils.str.Str.create(pathTo4StateImage + "_0");
            for (int i = 0; i < mySprites.Length; i++) {
                var asset = Globals.Scene.TryGetAsset<Sprite>(ni.utils.str.Str.create(pathTo4StateImage + "_" + i));
                mySprites[i] = asset.Asset();
            }

            TransformUtils.GetOrAddComponent<SpriteRenderer>(this);

            // setState fires onSetState only when the state changes. The explicit setSprite after
            // it ensures sprite 0 is shown even if the button was already up.
            setState(NIButtonStates.up);
            setSprite(mySprites[0]);
            registerHoverCollider(getCollider(), null);
        }

        public static string[] getSkinNames() {
            // Returns the .png file names, without extension, from the textures ui/buttons folder.
            // These are the values applySkin expects in Skin.
            string[] files = Directory.GetFiles(AssetPaths.GetTexturesPath() + "/ui/buttons/", "*.png");
            for (int i = 0; i < files.Length; i++) {
                files[i] = Path.GetFileNameWithoutExtension(files[i]);
            }
            return files;
        }

        public void applySkin() {
            setSprites("Textures/ui/buttons/" + Skin.Value);
        }

        protected override void onBeforeClick() {
            base.onBeforeClick();
            // A custom click sound wins. If it is empty or null, the game's default button click
            // sound is played.
            if (!string.IsNullOrEmpty(myClickSound)) {
                Globals.Objects.TryPlaySound(myClickSound, false, 0, false);
            } else {
                Globals.Objects.TryPlaySound(GameSettings.DefaultButtonClickSound(), false, 0, false);
            }
        }

        protected override void onHoverEnter() {
            base.onHoverEnter();

            if (!string.IsNullOrEmpty(myHoverSound)) {
                Globals.Objects.TryPlaySound(myHoverSound, false, 0, false);
            } else {
                Globals.Objects.TryPlaySound(GameSettings.DefaultButtonHoverSound(), false, 0, false);
            }
        }
    }
}
