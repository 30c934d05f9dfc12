using AppGlobals;
using ni.serialization;
using ni.utils.str;
using UnityEngine;
namespace Events {
  /// <summary>
  /// This collects all the parameters for a TMP_Text Component
  /// as well as methods for serialization and unserialization
  /// </summary>
  public class FontSettings : ISerializable {
    /// <summary>
    /// name of the font style.
    /// </summary>
    public Str FamilyName = Str.create("System");

    /// <summary>
    /// The font.
    /// </summary>
    public Font FontAsset = LoadFont(Str.create("Arial"));

    /// <summary>
    /// The size of the font.
    /// </summary>
    public int FontSize =24;

    /// <summary>
    /// The color of the font.
    /// </summary>
    public Color TextColor = Color.white;

    /// <summary>
    ///  Textable style of the font
    /// </summary>
    public FontStyle Style;

    /// <summary>
    /// The outline width of the font.
    /// </summary>
    public float OutlineWidth;

    /// <summary>
    /// The outline softness of the font.
    /// </summary>
    public float OutlineSoftness;

    /// <summary>
    /// Whethe the Glow effect is anable.
    /// </summary>
    public bool GlowEnabled;

    /// <summary>
    /// The color of the outline.
    /// </summary>
    public Color OutlineColor = Color.white;

    /// <summary>
    /// The glow offset amount.
    /// </summary>
    public float GlowOffset;

    /// <summary>
    /// The glow inner amount.
    /// </summary>
    public float GlowInner;

    /// <summary>
    /// The glow outer amount.
    /// </summary>
    public float GlowOuter;

    /// <summary>
    /// The glow power amount.
    /// </summary>
    public float GlowPower;

    /// <summary>
    /// Whether the bottom-up light effect is enabled
    /// </summary>
    public bool UnderlayEnabled;

    /// <summary>
    /// The color for the Glow effect.
    /// </summary>
    public Color GlowColor = Color.white;

    /// <summary>
    /// The x offset of the bottom-up light effect.
    /// </summary>
    public float UnderlayOffsetX;

    /// <summary>
    /// The y offset of the bottom-up light effect.
    /// </summary>
    public float UnderlayOffsetY;

    /// <summary>
    /// Expands or trims the bottom-up light effect.
    /// </summary>
    public float UnderlayDilate;

    /// <summary>
    /// Softness for the bottom-up light effect.
    /// </summary>
    public float UnderlaySoftness;

    /// <summary>
    /// Expands or trims the face light effect.
    /// </summary>
    public float FaceDilate;

    /// <summary>
    /// Softness for the face light effect.
    /// </summary>
    public float FaceSoftness;

    /// <summary>
    /// The color for the bottom-up light effect.
    /// </summary>
    public Color UnderlayColor = Color.white;

    /// <summary>
    /// The line spacing.
    /// </summary>
    public float LineSpacing;

    /// <summary>
    /// Serialize the specified serializer object - NOT IMPLEMENTED
    /// </summary>
    public void serialize(JsonSerializer serializer) {
    }

    /// <summary>
    /// Unserialize from the specified serializer object.
    /// </summary>
    public void unSerialize(JsonSerializer serializer) {
      // FamilyName becomes the dictionary key in FontSettingsCollection, so two entries with the
      // same name replace each other there.
      FamilyName = Str.create(serializer.getString("name", string.Empty));
      var tFontName = Str.create(serializer.getString("font", string.Empty));
      // LoadFont falls back to the built-in Arial, so a missing or unknown "font" still yields a
      // usable Font.
      FontAsset = LoadFont(tFontName);
      // Every key read here overwrites its field initializer, so a missing "fontSize" gives 0, not
      // the default 24.
      FontSize = serializer.getInt("fontSize", 0);
      Style = SerializerHelper.fontStyleFromString(serializer.getString("fontStyle", string.Empty));
      // Unlike outline, glow and underlay colors, a missing "color" gets no "#FFFFFF" default.
      TextColor = StringUtils.fromHex(serializer.getString("color", string.Empty));
      OutlineColor = StringUtils.fromHex(serializer.getString("outlineColor", "#FFFFFF"));
      OutlineWidth = serializer.getFloat("outlineWidth", 0);
      OutlineSoftness = serializer.getFloat("outlineSoftness", 0);
      // The JSON keys are "glowEnable" and "underlayEnable", not the field names.
      GlowEnabled = serializer.getBool("glowEnable", false);
      GlowColor = StringUtils.fromHex(serializer.getString("glowColor", "#FFFFFF"));
      GlowOffset = serializer.getFloat("glowOffset", 0);
      GlowInner = serializer.getFloat("glowInner", 0);
      GlowOuter = serializer.getFloat("glowOuter", 0);
      GlowPower = serializer.getFloat("glowPower", 0);
      UnderlayEnabled = serializer.getBool("underlayEnable", false);
      UnderlayColor = StringUtils.fromHex(serializer.getString("underlayColor", "#FFFFFF"));
      UnderlayOffsetX = serializer.getFloat("underlayOffsetX", 0);
      UnderlayOffsetY = serializer.getFloat("underlayOffsetY", 0);
      UnderlayDilate = serializer.getFloat("underlayDilate", 0);
      UnderlaySoftness = serializer.getFloat("underlaySoftness", 0);
      FaceDilate = serializer.getFloat("faceDilate", 0);
      FaceSoftness = serializer.getFloat("faceSoftness", 0);
      LineSpacing = serializer.getFloat("lineSpacing", 0);
    }

    /// <summary>
    /// Loads the font.
    /// </summary>
    /// <returns>The font.</returns>
    /// <param name="fontName">Name of file.</param>
    public static Font LoadFont(Str fontName) {
      // "Arial" skips the scene lookup entirely. This is also why the field initializer never
      // queries Globals.Scene when a FontSettings is constructed.
      if (fontName.String != "Arial") {
        // Fonts are looked up under a "Fonts/" prefix, e.g. "Roboto" becomes "Fonts/Roboto".
        var tFont = Globals.Scene.TryGetAsset<Font>(Str.create("Fonts/" + fontName.String));
        if (tFont != null) {
          return tFont.Asset();
        }
      }
      // Reached for "Arial" and for any name the scene has no asset for, so this never returns the
      // result of a failed lookup.
      return (Font) Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
    }
  }
}
