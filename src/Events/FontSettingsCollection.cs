using ni.serialization;
using ni.utils.str;
using System.Collections.Generic;

namespace Events {
  /// <summary>
  /// Holds all TMP_Fonts and related parameters
  /// </summary>
  public class FontSettingsCollection : ISerializable {
    /// <summary>
    /// The font styles.
    /// </summary>
    private Dictionary<Str, FontSettings> myFontStyles = new Dictionary<Str, FontSettings>();

    /// <summary>
    /// Initializes a new instance of the <see cref="Events.FontSettingsCollection"/> class with system as default.
    /// </summary>
    public FontSettingsCollection() {
      // The "System" entry is what FindSettings falls back to. unSerialize may replace it but
      // never removes it, so the fallback lookup always finds a key.
      myFontStyles.Add(Str.create("System"), new FontSettings());
    }

    /// <summary>
    /// Gets the font style keys.
    /// </summary>
    /// <returns>The font style keys.</returns>
    public string[] GetNames() {
      // Names come back in the dictionary's enumeration order.
      var tKeys = new Str[myFontStyles.Count];
      myFontStyles.Keys.CopyTo(tKeys, 0);
      var tRetVal = new string[myFontStyles.Count];
      for (var j = 0; j < tKeys.Length; j++) {
        tRetVal[j] = tKeys[j].String;
      }
      return tRetVal;
    }

    /// <summary>
    /// Gets the font style.
    /// </summary>
    /// <returns>The font style.</returns>
    public FontSettings FindSettings(Str type) {
      FontSettings tRetVal;
      myFontStyles.TryGetValue(type, out tRetVal);
      // An unknown type yields the "System" settings instead of null.
      if (tRetVal == null) {
        return myFontStyles[Str.create("System")];
      }
      return tRetVal;
    }

    /// <summary>
    /// not implemented
    /// </summary>
    public void serialize(JsonSerializer serializer) {
    }

    public void unSerialize(JsonSerializer serializer) {
      var tTextStyleInfos = serializer.getArray("fontStyles");
      if (tTextStyleInfos != null) {
        for (var j =0; j< tTextStyleInfos.size(); j++) {
            var tTextStyleInfo = tTextStyleInfos.getItem(j);
            var tTextStyle = new FontSettings();
            tTextStyle.unSerialize(tTextStyleInfo);
            // Keyed by FamilyName, so a later entry with the same name wins, including one named
            // "System".
            myFontStyles[tTextStyle.FamilyName] = tTextStyle;
        }
      }
    }
  }
}
