/*
 * Builds a TextMeshPro input field inside its own screen-space overlay canvas, keeps it aligned
 * with this object, and saves and restores it through the JSON serializer. onCreated builds the UI
 * hierarchy from the cached position, size and background alpha. It also routes the field's edit
 * events to optional callbacks and schedules a job that focuses the field. onUpdateEvent then
 * moves the field on screen every frame to follow this object's world position. On restore,
 * _unSerializeImpl loads the cached values before calling onCreated, then applies font style and
 * text, because both need the field that onCreated builds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using ni.serialization;
using ni.ui;
using AppGlobals;
using App.Collections;
using Events;

namespace ni.game.based.ui {
    public class InputFieldObject : DisplayObject {
        private TMPro.TMP_InputField myTMPInputField;
        private GameObject myTextViewport;
        /// <summary>
        /// Applied to the text component in setFontStyle. It is saved by enum name and parsed back
        /// by that name.
        /// </summary>
        public TMPro.TextAlignmentOptions myAlignment = TMPro.TextAlignmentOptions.TopLeft;
        private TMPro.TextMeshProUGUI myTextComponent;
        private TMPro.TMP_FontAsset myFontAsset;
        /// <summary>
        /// One material copy that setOutline, setUnderlay and setGlow all write to. The first of
        /// them to run creates it from the text's current shared material and installs it. Once it
        /// exists, later calls reuse it.
        /// </summary>
        private Material myOwnMaterial;
        private GameObject myCanvas;
        /// <summary>
        /// Written only when positive and read back as 0 when absent. In this class it is only used
        /// in saving and loading.
        /// </summary>
        public int myFitToWidth;
        public EnumDropDownList FontStyle = new EnumDropDownList("FontStyleEnum");
        /// <summary>
        /// Cache key for setFontStyle: the style name whose settings and font asset are currently
        /// loaded.
        /// </summary>
        private string myOldFontStyle = string.Empty;
        /// <summary>
        /// Alpha of the background Image, applied once in onCreated. The default 1 is opaque. It is
        /// saved only when below 1, so a missing key loads as opaque.
        /// </summary>
        private float myBackAlpha = 1;

        /// <summary>
        /// These four values seed the layout in onCreated. serialize refreshes them from the live
        /// transforms before writing. _unSerializeImpl overwrites them before onCreated runs, so a
        /// restored field is built with its saved geometry.
        /// </summary>
        private float myX = 0;
        private float myY = 0;
        private float myWidth = 160;
        private float myHeight = 30;

        private FontSettings myFontStyle;

        private VoidCallback myOnEndEditDelegate;
        private VoidCallback myOnValueChangedDelegate;

        /// <summary>
        /// Builds the hierarchy Canvas &gt; InputField (TMP_InputField + Image) &gt; Viewport
        /// (RectMask2D) &gt; Text (TextMeshProUGUI). The viewport and text component must be
        /// assigned to the input field before it can show or edit text.
        /// </summary>
        protected override void onCreated() {
            registerForUpdates();
            myCanvas = new GameObject("Canvas");
            myCanvas.transform.parent = transform;
            Canvas cc = myCanvas.AddComponent<Canvas>();
            cc.renderMode = RenderMode.ScreenSpaceOverlay;
            CanvasScaler cs = myCanvas.AddComponent<CanvasScaler>();
            GraphicRaycaster cr = myCanvas.AddComponent<GraphicRaycaster>();

            GameObject inputField = new GameObject("InputField", typeof(RectTransform));
            inputField.transform.SetParent(myCanvas.transform);
            myTMPInputField = inputField.AddComponent<TMPro.TMP_InputField>();
            Image img = inputField.AddComponent<Image>();
            Color alpha = img.color;
            alpha.a = myBackAlpha;
            img.color = alpha;

            // RectMask2D clips the text to the viewport's rectangle, so long input scrolls inside
            // the field instead of spilling out.
            myTextViewport = new GameObject("Viewport", typeof(RectTransform));
            myTextViewport.gameObject.transform.SetParent(myTMPInputField.transform);
            myTextViewport.AddComponent<RectMask2D>();
            myTMPInputField.textViewport = (RectTransform)myTextViewport.transform;

            GameObject textGameObject = new GameObject("Text");
            textGameObject.transform.SetParent(myTextViewport.transform);
            myTextComponent = textGameObject.AddComponent<TextMeshProUGUI>();
            myTMPInputField.textComponent = myTextComponent;

            RectTransform rt = (RectTransform) myCanvas.transform;

            transform.localPosition = new Vector3(myX, myY, 0);
            // Initial placement: the window X plus half the canvas width, and the negated window Y
            // plus half the canvas height. onUpdateEvent recomputes this every frame from the
            // world position.
            myTMPInputField.transform.position = (Vector2) new Vector2(getWindowX() + rt.sizeDelta.x / 2.0f, -getWindowY() + rt.sizeDelta.y / 2.0f);
            RectTransform inputFieldRT = (RectTransform)myTMPInputField.transform;
            // The field, viewport and text rects all get the same width and height, so the text
            // area fills the field exactly.
            inputFieldRT.sizeDelta = new Vector2(myWidth, myHeight );

            RectTransform textViewportRt = (RectTransform)myTextViewport.transform;
            textViewportRt.sizeDelta = new Vector2(myWidth, myHeight);

            RectTransform textRt = (RectTransform)myTextComponent.transform;
            textRt.sizeDelta = new Vector2(myWidth, myHeight);

            // The Globals.IsStarted flag is cleared before the optional callback runs. The value
            // onUpdateEvent set while the field was focused therefore does not outlast editing.
            myTMPInputField.onEndEdit.AddListener((string evt) => {
                Globals.IsStarted = false;
                if (myOnEndEditDelegate != null) {
                    myOnEndEditDelegate();
                }
            });

            myTMPInputField.onValueChanged.AddListener((string evt) => {
                if (myOnValueChangedDelegate != null) {
                    myOnValueChangedDelegate();
                }
            });

            // Scheduled on the primary ticker with a delay argument of 1000. It selects the field
            // in the EventSystem and simulates a pointer click so the field takes keyboard focus.
            // The null check covers a field that is gone by the time the job runs.
            Globals.PrimaryTicker.CreateJob(1000, () => {
                if (myTMPInputField != null) {
                    EventSystem.current.SetSelectedGameObject(myTMPInputField.gameObject, null);
                    myTMPInputField.OnPointerClick(new PointerEventData(EventSystem.current));
                }
            }, "SetFocus", false, 0);
        }

        protected override void onUpdateEvent() {
            base.onUpdateEvent();
            RectTransform rt = (RectTransform)myCanvas.transform;
            // World point of the screen's top-right corner, scaled by 100. Screen.width /
            // screenDimensions.x then gives screen pixels per world unit ×100.
            Vector3 screenDimensions = Globals.MainCamera().ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) * 100.0f;
            // Worked example: with Screen.width 1920 and screenDimensions.x 960 the ratio is 2. A
            // world x of 1 then maps to 1*100*2/2 = 100, plus half the canvas width. Y is
            // converted the same way using the heights.
            myTMPInputField.transform.position = (Vector2) new Vector2(transform.position.x * 100.0f * (Screen.width / screenDimensions.x) / 2.0f + rt.sizeDelta.x / 2.0f, transform.position.y * 100.0f * (Screen.height / screenDimensions.y) / 2.0f + rt.sizeDelta.y / 2.0f);
            // This only ever sets the flag to true while the field is focused. Clearing it is left
            // to the onEndEdit listener.
            if (myTMPInputField.isFocused) {
                Globals.IsStarted = myTMPInputField.isFocused;
            }
        }

        public bool Interactable {
            get { return myTMPInputField.interactable; }
            set { myTMPInputField.interactable = value; }
        }

        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
            serializer.add("text", myTMPInputField.text);
            serializer.add("fontStyle", FontStyle.Value);
            serializer.add("alignment", myAlignment.ToString());

            // Copies the live local position and field size back into the cached fields, so what
            // is written matches the current layout and not the values from creation.
            RectTransform rt = (RectTransform) myTMPInputField.transform;
            myX = transform.localPosition.x;
            myY = transform.localPosition.y;
            myWidth = rt.sizeDelta.x;
            myHeight = rt.sizeDelta.y;

            // backAlpha is written only when below 1. fitToWidth is written only when positive.
            // Omitted keys fall back to 1 and 0 on load.
            if (myBackAlpha < 1.0) {
                serializer.add("backAlpha", myBackAlpha);
            }
            serializer.add("myX", myX);
            serializer.add("myY", myY);
            serializer.add("myWidth", myWidth);
            serializer.add("myHeight", myHeight);

            if (myFitToWidth > 0) {
                serializer.add("fitToWidth", myFitToWidth);
            }
        }

        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            // Passes false so the base does not run onCreated. It runs once below, after the
            // geometry and alpha it depends on have been read.
            base._unSerializeImpl(serializer, false);

            FontStyle.Value = serializer.getString("fontStyle", string.Empty);
            // Enum.Parse throws when the stored name is not a TextAlignmentOptions member.
            myAlignment = (TMPro.TextAlignmentOptions)Enum.Parse(typeof(TMPro.TextAlignmentOptions), serializer.getStr("alignment").String);
            myFitToWidth = serializer.getInt("fitToWidth", 0);
            myX = serializer.getFloat("myX", 0);
            myY = serializer.getFloat("myY", 0);
            myBackAlpha = serializer.getFloat("backAlpha", 1.0f);
            // The defaults 160 and 30 match the field initializers, so older data without size
            // keys gets the same field size as a newly created one.
            myWidth = serializer.getFloat("myWidth", 160.0f);
            myHeight = serializer.getFloat("myHeight", 30.0f);
            if (callOnCreate) {
                onCreated();
            }

            // Must follow onCreated, because setFontStyle and setText both go through
            // myTMPInputField, which onCreated creates.
            setFontStyle(FontStyle.Value);
            setText(serializer.getString("text", string.Empty));
        }

        public void setText(string text) {
            myTMPInputField.text = text;
        }

        public string getText() {
            return myTMPInputField.text;
        }

        public void setCharacterLimit(int length) {
            myTMPInputField.characterLimit = length;
        }

        public bool isCharExistsInFont(char c) {
            return myTMPInputField.textComponent.font.HasCharacter(c);
        }

        /// <summary>
        /// Looks up "Fonts/FontAssets/&lt;name&gt;" in the scene's assets. Returns null when no
        /// asset is found.
        /// </summary>
        public static TMPro.TMP_FontAsset getFontAssetByName(ni.utils.str.Str fontName) {
            var asset = Globals.Scene.TryGetAsset<TMPro.TMP_FontAsset>(ni.utils.str.Str.create("Fonts/FontAssets/" + fontName.String));

            if (asset != null) {
                return asset.Asset();
            } else {
                return null;
            }
        }

        private void setFontStyle(string fontStyle) {
            FontStyle.Value = fontStyle;
            // The settings and font asset are looked up again only when the name changes or
            // nothing is cached yet. Repeat calls with the same style reuse the cached pair.
            if (fontStyle != myOldFontStyle || myFontStyle == null) {
                myOldFontStyle = fontStyle;
                myFontStyle = Globals.FontStyleSet.FindSettings(ni.utils.str.Str.create(fontStyle));
                // The font asset is found by the settings' font asset name with " SDF" appended.
                myFontAsset = getFontAssetByName(ni.utils.str.Str.create(myFontStyle.FontAsset.name + " SDF"));
            }

            // Font, colour and size are reapplied on every call, even when the cached settings
            // were reused.
            myTMPInputField.fontAsset = myFontAsset;
            myTMPInputField.textComponent.font = myFontAsset;
            myTMPInputField.textComponent.color = myFontStyle.TextColor;
            myTMPInputField.pointSize = myFontStyle.FontSize;
            transform.localScale = new Vector3(1, 1, 1);

            // Outline is applied only for a positive width. A zero width leaves any earlier
            // outline values on the material unchanged.
            if (myFontStyle.OutlineWidth > 0.0f) {
                setOutline(myFontStyle.OutlineColor, myFontStyle.OutlineWidth);
            }

            if (myFontStyle.GlowEnabled) {
                setGlow(myFontStyle.GlowColor, myFontStyle.GlowOffset, myFontStyle.GlowInner, myFontStyle.GlowOuter, myFontStyle.GlowPower);
            } else {
                // If no private copy exists yet, the keyword is disabled on whatever material the
                // text component currently uses.
                myTMPInputField.textComponent.fontSharedMaterial.DisableKeyword("GLOW_ON");
            }

            if (myFontStyle.UnderlayEnabled) {
                setUnderlay(myFontStyle.UnderlayColor, myFontStyle.UnderlayOffsetX, myFontStyle.UnderlayOffsetY, myFontStyle.UnderlayDilate, myFontStyle.UnderlaySoftness);
            } else {
                myTMPInputField.textComponent.fontSharedMaterial.DisableKeyword("UNDERLAY_ON");
            }

            myTMPInputField.textComponent.alignment = myAlignment;
            myTMPInputField.textComponent.fontStyle = myFontStyle.Style;
            // Auto sizing and word wrapping are turned off, so text keeps the style's point size
            // and stays on one line.
            myTMPInputField.textComponent.enableAutoSizing = false;
            myTMPInputField.textComponent.autoSizeTextContainer = false;
            myTMPInputField.textComponent.enableWordWrapping = false;
        }

        public void setOnEndEditDelegate(VoidCallback onEndEditDelegate) {
            myOnEndEditDelegate = onEndEditDelegate;
        }

        public void setOnValueChangedDelegate(VoidCallback onValueChangedDelegate) {
            myOnValueChangedDelegate = onValueChangedDelegate;
        }

        public void setOutline(Color color, float width) {
            if (myOwnMaterial == null) {
                // Creating the copy installs it as the text's material, so the values set below
                // affect only this field.
                myOwnMaterial = new Material(myTMPInputField.textComponent.fontSharedMaterial);
                myTMPInputField.textComponent.fontSharedMaterial = myOwnMaterial;
            }

            myOwnMaterial.SetColor("_OutlineColor", color);
            myOwnMaterial.SetFloat("_OutlineWidth", width);
        }

        public void setUnderlay(Color color, float offsetX, float offsetY, float dilate, float softness) {
            if (myOwnMaterial == null) {
                myOwnMaterial = new Material(myTMPInputField.textComponent.fontSharedMaterial);
                myTMPInputField.textComponent.fontSharedMaterial = myOwnMaterial;
            }

            myOwnMaterial.EnableKeyword("UNDERLAY_ON");
            myOwnMaterial.SetColor("_UnderlayColor", color);
            myOwnMaterial.SetFloat("_UnderlayOffsetX", offsetX);
            myOwnMaterial.SetFloat("_UnderlayOffsetY", offsetY);
            myOwnMaterial.SetFloat("_UnderlayDilate", dilate);
            myOwnMaterial.SetFloat("_UnderlaySoftness", softness);

            // Recomputes the text mesh padding so the underlay's offset and dilation are taken
            // into account.
            myTMPInputField.textComponent.UpdateMeshPadding();
        }

        public void setGlow(Color color, float offset, float inner, float outer, float power) {
            if (myOwnMaterial == null) {
                myOwnMaterial = new Material(myTMPInputField.textComponent.fontSharedMaterial);
                myTMPInputField.textComponent.fontSharedMaterial = myOwnMaterial;
            }

            myOwnMaterial.EnableKeyword("GLOW_ON");
            myOwnMaterial.SetColor("_GlowColor", color);
            myOwnMaterial.SetFloat("_GlowOffset", offset);
            myOwnMaterial.SetFloat("_GlowInner", inner);
            myOwnMaterial.SetFloat("_GlowOuter", outer);
            myOwnMaterial.SetFloat("_GlowPower", power);

            // Recomputes the text mesh padding so the glow's extent is taken into account.
            myTMPInputField.textComponent.UpdateMeshPadding();
        }
    }
}
