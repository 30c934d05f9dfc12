/*
 * Shows a localized text label through a TextMeshPro component and keeps its reported width and
 * height in step with the rendered text. setFontStyle looks up style settings, loads and caches
 * the font asset, and applies color, size and shader effects to a material cached per style.
 * setText localizes the text line by line, fills in an optional value, and passes it to
 * fitToWidth. fitToWidth sizes the rect transform either to the text or to a fixed width.
 * forceUpdate then pushes the measured size into the alignment holder's width and height values.
 */
using System;
using TMPro;
using UnityEngine;
using ni.utils.color;
using ni.utils.str;
using ni.utils.calc;
using ni.utils.math;
using ni.serialization;
using ni.manuscript.expressions.functions;
using App.Collections;
using App.Caching;
using App.Math;
using Events;
using AppGlobals;

namespace ni.game.based.text
{
    public class TextObjectTMP : DisplayObject
    {
        /// <summary>
        /// Font assets loaded so far, keyed by full resource path and shared by every instance.
        /// </summary>
        private static HashMap<Str, TMP_FontAsset> myFontAssets = new HashMap<Str, TMP_FontAsset>();
        /// <summary>
        /// One material per font style name, shared by every instance that uses that style, so
        /// effect changes made through it reach all of them.
        /// </summary>
        private static HashMap<Str, Material> myMaterials = new HashMap<Str, Material>();

        public TextAlignmentChange AlignmentApplier;
        private FontSettings myFontStyle;

        private TextMeshPro myTextMesh;
        private TMP_FontAsset myFontAsset;
        private Material myOwnMaterial;
        /// <summary>
        /// Fixed layout width in hundredths of a unit, for example 350 gives a rect width of 3.5;
        /// zero or less means the rect is sized to the text.
        /// </summary>
        public int myFitToWidth;
        public EnumDropDownList AlignmentList = new EnumDropDownList("TextAlignmentEnum");
        public EnumDropDownList FontStyle = new EnumDropDownList("FontStyleEnum");
        /// <summary>
        /// Last style passed to setFontStyle; the style settings and font asset are looked up again
        /// only when this changes.
        /// </summary>
        private Str myOldFontStyle = Str.Empty;
        private bool myIsDarkable = true;

        public string myText = string.Empty;
        /// <summary>
        /// Unlocalized text from the last setText call; it is what serialize writes and what lets
        /// setText skip repeated calls.
        /// </summary>
        public string myOldText = string.Empty;
        public string myOldValue = string.Empty;

        //-----------------------------------
        // statics
        //-----------------------------------
        public static TMP_FontAsset getFontAssetByName(Str fontName)
        {
            // The cache key is the full path, so "Arial SDF" is stored as "Fonts/FontAssets/Arial
            // SDF".
            var fontAssetPath = Str.create("Fonts/FontAssets/" + fontName.String);
            TMP_FontAsset fontAsset = myFontAssets.GetValue(fontAssetPath);
            if (fontAsset == null)
            {
                // Only a cache miss reaches the scene loader; if the asset is not found, null is
                // returned and nothing is cached, so the next call tries again.
                var loadedFontAsset = Globals.Scene.TryGetAsset<TMP_FontAsset>(fontAssetPath);
                if (loadedFontAsset != null)
                {
                    fontAsset = loadedFontAsset.Asset();
                    myFontAssets.SetValue(fontAssetPath, fontAsset);
                    return fontAsset;
                }
            }
            return fontAsset;
        }

        public TextObjectTMP() { }

        private bool createOwnMaterial(Str fontStyle)
        {
            // If this style already has a material it is reused and true is not returned;
            // otherwise the text mesh's current shared material is copied once and stored for the
            // style.
            myOwnMaterial = myMaterials.GetValue(fontStyle);
            if (myOwnMaterial == null)
            {
                myOwnMaterial = new Material(getTextMesh().fontSharedMaterial);
                myMaterials.SetValue(fontStyle, myOwnMaterial);
                getTextMesh().fontSharedMaterial = myOwnMaterial;

                return true;
            }
            getTextMesh().fontSharedMaterial = myOwnMaterial;
            return false;
        }
        private void setOutline(Color color, float width, float softness = 0, float thickness = 0)
        {
            myOwnMaterial.SetColor(ShaderUtilities.ID_OutlineColor, color);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_OutlineWidth, width);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_OutlineSoftness, softness);
            // Thickness is set by property name, not by a ShaderUtilities ID.
            myOwnMaterial.SetFloat("_OutlineThickness", thickness);

            // The mesh padding is recalculated after each effect change, because outline, glow,
            // underlay and dilate all change how far glyphs reach past their quads.
            getTextMesh().UpdateMeshPadding();
        }
        private void setFace(float dilate = 0, float softness = 0)
        {
            myOwnMaterial.SetFloat(ShaderUtilities.ID_FaceDilate, dilate);
            myOwnMaterial.SetFloat("_FaceSoftness", softness);
            getTextMesh().UpdateMeshPadding();
        }
        private void setGlow(Color color, float offset, float inner, float outer, float power)
        {
            // The keyword turns the glow pass on in the shader; setFontStyle turns it off when the
            // style has no glow.
            myOwnMaterial.EnableKeyword("GLOW_ON");
            myOwnMaterial.SetColor(ShaderUtilities.ID_GlowColor, color);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_GlowOffset, offset);
            myOwnMaterial.SetFloat("_GlowInner", inner);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_GlowOuter, outer);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_GlowPower, power);
            getTextMesh().UpdateMeshPadding();
        }
        private void setUnderlay(Color color, float offsetX, float offsetY, float dilate, float softness)
        {
            myOwnMaterial.EnableKeyword("UNDERLAY_ON");
            myOwnMaterial.SetColor(ShaderUtilities.ID_UnderlayColor, color);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_UnderlayOffsetX, offsetX);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_UnderlayOffsetY, offsetY);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_UnderlayDilate, dilate);
            myOwnMaterial.SetFloat(ShaderUtilities.ID_UnderlaySoftness, softness);
            getTextMesh().UpdateMeshPadding();
        }

        public float getTextWidth()
        {
            Bounds local = getBounds();
            return local.max.x - local.min.x;
        }
        public float getTextHeight()
        {
            Bounds local = getBounds();
            return local.max.y - local.min.y;
        }
        public RectTransform getRectTransform()
        {
            return getTextMesh().rectTransform;
        }
        /// <summary>
        /// Returns the text mesh bounds with each axis multiplied by the local scale, for example
        /// min x of -1 at scale 2 becomes -2.
        /// </summary>
        private Bounds _getBounds()
        {
            Bounds mainBounds = getTextMesh().bounds;
            float dX;
            float uX;
            float dY;
            float uY;
            float dZ;
            float uZ;
            dX = mainBounds.min.x * this.transform.localScale.x;
            uX = mainBounds.max.x * this.transform.localScale.x;
            dY = mainBounds.min.y * this.transform.localScale.y;
            uY = mainBounds.max.y * this.transform.localScale.y;
            dZ = mainBounds.min.z * this.transform.localScale.z;
            uZ = mainBounds.max.z * this.transform.localScale.z;

            mainBounds.SetMinMax(new Vector3(dX, dY, dZ), new Vector3(uX, uY, uZ));

            return mainBounds;
        }
        public Bounds getBounds()
        {
            // Empty text has no size, so a default zero-size Bounds is returned without touching
            // the mesh.
            if (string.IsNullOrEmpty(myText))
            {
                return new Bounds();
            }

            Bounds mainBounds = getTextMesh().bounds;

            // Lays out myText again to get its line data.
            TMP_TextInfo textInfo = getTextMesh().GetTextInfo(myText);

            // With no lines there are no line extents, so the scaled mesh bounds are used instead.
            if (textInfo.lineCount == 0)
            {
                return _getBounds();
            }

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;

            // Builds the union of all line extents, for example lines spanning x -1..2 and -1.5..1
            // give x -1.5..2.
            for (int i = 0; i < textInfo.lineCount; ++i)
            {
                TMP_LineInfo linfo = textInfo.lineInfo[i];
                var lminX = linfo.lineExtents.min.x;
                var lmaxX = linfo.lineExtents.max.x;
                var lminY = linfo.lineExtents.min.y;
                var lmaxY = linfo.lineExtents.max.y;

                if (minX > lminX) { minX = lminX; }
                if (maxX < lmaxX) { maxX = lmaxX; }
                if (minY > lminY) { minY = lminY; }
                if (maxY < lmaxY) { maxY = lmaxY; }
            }

            // Depth still comes from the mesh bounds, because line extents carry only x and y.
            float dZ = mainBounds.min.z * this.transform.localScale.z;
            float uZ = mainBounds.max.z * this.transform.localScale.z;

            mainBounds.SetMinMax(new Vector3(minX * this.transform.localScale.x,  minY * this.transform.localScale.y, dZ),
                                 new Vector3(maxX * this.transform.localScale.x, maxY * this.transform.localScale.y, uZ));

            return mainBounds;
        }

        public override Bounds getAABB()
        {
            return getBounds();
        }

        /// <summary>
        /// Left empty so changes to the absolute width and height values are not applied back to
        /// this object; forceUpdate and applyAABB write those values from the text's size.
        /// </summary>
        protected override void absoluteWListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
        {
        }
        protected override void absoluteHListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue)
        {
        }

        protected override void onCreated()
        {
            AlignmentApplier = new TextAlignmentChange(this);

            // The listener reacts only while this object is alive and darkable; the trailing false
            // is passed through to the event system.
            Globals.Events.registerListener<DarkenEvent>(delegate (DarkenEvent evt)
            {
                if (myIsDarkable && isAlive())
                {
                    darkenText(evt.isDarken);
                }
            }, false);
        }
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            // The unlocalized text is saved so that loading it localizes it again.
            serializer.add("text", myOldText);
            serializer.add("fontStyle", getFontStyle().String);
            serializer.add("alignment", AlignmentList.Value);

            // Fit width, isDarkable and pivot are written only when they differ from the defaults
            // _unSerializeImpl uses when a key is missing.
            if (myFitToWidth > 0)
            {
                serializer.add("fitToWidth", myFitToWidth);
            }

            if (!myIsDarkable)
            {
                serializer.add("isDarkable", false);
            }
            
            Vector2 pivot = getRectTransform().pivot;
            // The pivot is compared to 0.5 with the project's own equal helper rather than with
            // ==.
            if (!pivot.x.equal(0.5f))
            {
                serializer.add("rectTransform.pivot.x", pivot.x);
            }
            if (!pivot.y.equal(0.5f))
            {
                serializer.add("rectTransform.pivot.y", pivot.y);
            }
        }
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            // The base is passed false so onCreated runs only once, at the end of this method,
            // after the text is fully set up.
            base._unSerializeImpl(serializer, false);
            myText = serializer.getString("text", string.Empty);

            // Width starts at 1.0 and is replaced by fitToWidth when setText runs.
            setRectTransformWidth(1.0f);

            getRectTransform().pivot = new Vector2(serializer.getFloat("rectTransform.pivot.x", 0.5f), serializer.getFloat("rectTransform.pivot.y", 0.5f));
            setAlignment(serializer.getString("alignment", string.Empty));
            // Stores the name in the dropdown first, because setFontStyle is called with the value
            // read back from it.
            FontStyle.Value = serializer.getStr("fontStyle").String;
            // Read before setText, because setText uses it through fitToWidth.
            myFitToWidth = serializer.getInt("fitToWidth", 0);
            setFontStyle(Str.create(FontStyle.Value));
            // Line spacing comes from the style, so it must follow setFontStyle.
            setLineSpacing(myFontStyle.LineSpacing);
            myIsDarkable = serializer.getBool("isDarkable", true);
            // Runs last so localization and sizing use the font, alignment and fit width already
            // applied.
            setText(myText);

            if (callOnCreate)
            {
                onCreated();
            }
        }
        public float getLineSpacing()
        {
            return getTextMesh().lineSpacing;
        }
        public void setLineSpacing(float lineSpacing)
        {
            getTextMesh().lineSpacing = lineSpacing;
        }
        public TextMeshPro getTextMesh()
        {
            if (myTextMesh == null)
            {
                // Creates the component on first use; word wrapping is on and the height starts at
                // 0.1 until fitToWidth resizes it.
                myTextMesh = TransformUtils.GetOrAddComponent<TextMeshPro>(this);
                myTextMesh.enableWordWrapping = true;
                setRectTransformHeight(0.1f);
            }
            return myTextMesh;
        }
        public override void setAlpha(float value)
        {
            // Only alpha changes; red, green and blue are kept.
            Color color = getTextMesh().color;
            color.a = value;
            getTextMesh().color = color;
        }

        public string getText()
        {
            return getTextMesh().text;
        }
        public int getCharacterCount()
        {
            // Reads the text info from the last mesh update, so it can lag until forceUpdate runs.
            return getTextMesh().textInfo.characterCount;
        }
        public void setMaxVisibleCharacters(int count)
        {
            getTextMesh().maxVisibleCharacters = count;
        }
        public void setText(string text, string value = "")
        {
            // Skips all work when both the text and the format value are unchanged.
            if (text == myOldText && value == myOldValue)
            {
                return;
            }
            myOldText = text;
            myOldValue = value;

            // Turns the two-character sequence backslash n into a real line break before
            // splitting.
            myText = text.Replace("\\n", "\n");

            // Each line is a separate localization key; for example "A\nB" becomes Localize("A") +
            // "\n" + Localize("B").
            string[] localizationKeys = myText.Split('\n');
            myText = string.Empty;
            for (int i = 0; i < localizationKeys.Length; ++i)
            {
                var localizationKey = localizationKeys[i];
                myText += Globals.Platform.Localize(localizationKey);
                if (i < localizationKeys.Length - 1)
                {
                    myText += "\n";
                }
            }

            if (!string.IsNullOrEmpty(value))
            {
                // The value goes into format slots such as {0} in the localized text.
                myText = string.Format(myText, value);
            }
            fitToWidth(myFitToWidth);
        }
        public void setTextAsIs(string text)
        {
            // Unlike setText there is no localization and no formatting, and myOldText is
            // overwritten with the processed text.
            myText = text.Replace("\\n", "\n");
            myOldText = myText;
            fitToWidth(myFitToWidth);
        }

        private void setRectTransformWidth(float value)
        {
            try
            {
                TransformUtils.setWidth(getTextMesh().rectTransform, value);
            }
            catch (Exception e)
            {
                // Failures are reported to the error registry instead of being thrown, so layout
                // keeps going.
                Globals.Errors.registerException(e, string.Empty);
            }
        }
        private void setRectTransformHeight(float value)
        {
            try
            {
                TransformUtils.setHeight(getTextMesh().rectTransform, value);
            }
            catch (Exception e)
            {
                Globals.Errors.registerException(e, string.Empty);
            }
        }

        public void forceUpdate()
        {
            try
            {
                // Forces TextMeshPro to lay out the text now, so the bounds read next match the
                // current text.
                getTextMesh().ForceMeshUpdate(true);
            }
            catch (Exception e)
            {
                Globals.Errors.registerException(e, string.Empty);
            }

            Bounds localAABB = getAABB();

            float localWidth = localAABB.max.x - localAABB.min.x;
            float localHeight = localAABB.max.y - localAABB.min.y;

            // Gives the alignment system the measured text size, for example bounds x -1..2 and y
            // 0..0.5 store width 3 and height 0.5.
            getAlignmentHolder().getWidthCalcVar().setValue(localWidth);
            getAlignmentHolder().getHeightCalcVar().setValue(localHeight);
        }

        public void applyAABB()
        {
            Bounds localAABB = getAABB();

            float localWidth = localAABB.max.x - localAABB.min.x;
            float localHeight = localAABB.max.y - localAABB.min.y;

            getAlignmentHolder().getWidthCalcVar().setValue(localWidth);
            getAlignmentHolder().getHeightCalcVar().setValue(localHeight);
        }

        /// <summary>
        /// The stored fit width and the wantedWidth argument are handled separately: the stored one
        /// presets the width, while the argument picks the sizing mode.
        /// </summary>
        public void fitToWidth(int wantedWidth)
        {
            // A stored fit width turns wrapping back on, which setFontStyle turns off, so long
            // text wraps at that width.
            if (myFitToWidth > 0)
            {
                getTextMesh().enableWordWrapping = true;

                // For example 275 gives 2.75.
                setRectTransformWidth((myFitToWidth / 100.0f).roundXdigits(2));
            }

            forceUpdate();

            if (wantedWidth <= 0)
            {
                // Converts any backslash n sequences left over from setTextAsIs or setText.
                myText = myText.Replace("\\n", "\n");
            }
            getTextMesh().text = myText;

            // Measures again after the text is assigned so the bounds match it.
            forceUpdate();
            if (wantedWidth <= 0)
            {
                Bounds localAABB = getAABB();

                // With no wanted width the rect is fit tightly to the text, both rounded to two
                // decimals.
                setRectTransformWidth((localAABB.max.x - localAABB.min.x).roundXdigits(2));
                setRectTransformHeight((localAABB.max.y - localAABB.min.y).roundXdigits(2));
                forceUpdate();
            }
            else
            {
                getTextMesh().text = myText.Replace("\\n", "\n");

                getTextMesh().enableWordWrapping = true;
                // The width is fixed from the argument, for example 400 gives 4.0, and the height
                // is taken from the wrapped text.
                setRectTransformWidth((wantedWidth / 100.0f).roundXdigits(2));

                Bounds localAABB = getAABB();

                setRectTransformHeight((localAABB.max.y - localAABB.min.y).roundXdigits(2));

                // Updates once more so the alignment holder gets the final size.
                forceUpdate();
            }

        }

        public Str getFontStyle()
        {
            return Str.create(FontStyle.Value);
        }
        public void setFontStyle(Str fontStyle)
        {
            FontStyle.Value = fontStyle.String;
            // Settings and font asset are fetched again only when the style name changes or
            // nothing is loaded yet; colors and effects below are applied again on every call.
            if (fontStyle != myOldFontStyle || myFontStyle == null)
            {
                myOldFontStyle = fontStyle;
                myFontStyle = Globals.FontStyleSet.FindSettings(fontStyle);
                // The style's font name is looked up with " SDF" added, for example "Arial" loads
                // "Arial SDF".
                myFontAsset = getFontAssetByName(Str.create(myFontStyle.FontAsset.name + " SDF"));
            }

            var textMesh = getTextMesh();

            textMesh.font = myFontAsset;
            setTextColor(myFontStyle.TextColor);
            // Style sizes are stored at ten times the mesh size, for example 120 becomes 12.
            textMesh.fontSize = myFontStyle.FontSize / 10f;

            // Scale is reset to 1 here and in the transform data, so bounds scaling does not carry
            // an old scale into the new style.
            transform.localScale = new Vector3(1, 1, 1);
            TransformDataComponent.SetScale(1f, 1f);

            // Points the mesh at the style's shared material before the effect setters write to
            // it, because they write through myOwnMaterial.
            createOwnMaterial(fontStyle);

            // Softness is passed but thickness keeps its default of 0.
            if (myFontStyle.OutlineWidth > 0)
            {
                setOutline(myFontStyle.OutlineColor, myFontStyle.OutlineWidth, myFontStyle.OutlineSoftness);
            }
            if (myFontStyle.GlowEnabled)
            {
                setGlow(myFontStyle.GlowColor, myFontStyle.GlowOffset, myFontStyle.GlowInner, myFontStyle.GlowOuter, myFontStyle.GlowPower);
            }
            else
            {
                textMesh.fontSharedMaterial.DisableKeyword("GLOW_ON");
            }
            if (myFontStyle.UnderlayEnabled)
            {
                setUnderlay(myFontStyle.UnderlayColor, myFontStyle.UnderlayOffsetX, myFontStyle.UnderlayOffsetY, myFontStyle.UnderlayDilate, myFontStyle.UnderlaySoftness);
            }
            else
            {
                textMesh.fontSharedMaterial.DisableKeyword("UNDERLAY_ON");
            }
            // Face dilate comes from the style while face softness is always set to 0.
            setFace(myFontStyle.FaceDilate, 0);
            textMesh.fontSharedMaterial.DisableKeyword("BEVEL_ON");

            textMesh.fontStyle = myFontStyle.Style;
            textMesh.enableAutoSizing = false;
            textMesh.autoSizeTextContainer = false;
            // Wrapping ends up off here; fitToWidth turns it on again when a fit width is set.
            textMesh.enableWordWrapping = false;
            // Objects still named "GameObject" are renamed after their text, for example "TEXT:
            // Start".
            if (gameObject.name == Str.create("GameObject").String)
            {
                gameObject.name = Str.create("TEXT: " + myText).String;
            }
        }
        public void applyAlignment()
        {
            // Applies the alignment already stored in the dropdown, with the same parsing
            // setAlignment uses.
            getTextMesh().alignment = NITextAlignmentOptions.fromString(AlignmentList.Value).Value;
        }
        public void setAlignment(string alignment)
        {
            AlignmentList.Value = alignment;
            getTextMesh().alignment = NITextAlignmentOptions.fromString(alignment).Value;
        }
        public void setAlignment(NITextAlignmentOptions alignment)
        {
            AlignmentList.Value = alignment.ToString();
            getTextMesh().alignment = alignment.Value;
        }
        public TextAlignmentOptions getAlignment()
        {
            return getTextMesh().alignment;
        }

        public void setTextColor(Color color)
        {
            getTextMesh().color = color;
        }
        public Color getTextColor()
        {
            return getTextMesh().color;
        }


        protected override void onApplyModifications()
        {
            setFontStyle(Str.create(FontStyle.Value));
            setLineSpacing(myFontStyle.LineSpacing);
            setText(myText);
            fitToWidth(myFitToWidth);
        }

        public void darkenText(bool isDarken)
        {
            if (isDarken)
            {
                // The grayscale of the current color is divided by 1.5 in every component, for
                // example gray 0.9 becomes 0.6.
                setTextColor(getTextColor().getGrayscaleColor() / 1.5f);

                // Underlay and outline colors are darkened from the style values, not from the
                // current material values.
                if (myFontStyle.UnderlayEnabled)
                {
                    setUnderlay(myFontStyle.UnderlayColor.getGrayscaleColor() / 1.5f, myFontStyle.UnderlayOffsetX, myFontStyle.UnderlayOffsetY, myFontStyle.UnderlayDilate, myFontStyle.UnderlaySoftness);
                }
                if (myFontStyle.OutlineWidth > 0)
                {
                    setOutline(myFontStyle.OutlineColor.getGrayscaleColor() / 1.5f, myFontStyle.OutlineWidth, myFontStyle.OutlineSoftness);
                }
            }
            else
            {
                // Restores the style's text color rather than the color in use before darkening,
                // so any color set later through setTextColor is lost.
                setTextColor(myFontStyle.TextColor);

                if (myFontStyle.UnderlayEnabled)
                {
                    setUnderlay(myFontStyle.UnderlayColor, myFontStyle.UnderlayOffsetX, myFontStyle.UnderlayOffsetY, myFontStyle.UnderlayDilate, myFontStyle.UnderlaySoftness);
                }
                if (myFontStyle.OutlineWidth > 0)
                {
                    setOutline(myFontStyle.OutlineColor, myFontStyle.OutlineWidth, myFontStyle.OutlineSoftness);
                }
            }
        }
    }
}
