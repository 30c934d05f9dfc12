/*
 * Loads a tab-separated localization table into one dictionary per language and translates keys
 * through the active dictionary. The first SwitchLocale call loads the table. Every switch
 * activates a language and publishes a LocaleChangedEvent built from
 * Globals.Platform.CurrentLocale(). Localize and LocalizeKey return the input text unchanged
 * whenever no translation applies.
 */
using System.Collections.Generic;
using System.Text;
using ni.utils.log;
using ni.utils.str;
using UnityEngine;
using ni.events;
using AppGlobals;
using EditorFactories;

namespace EditorFactories {
    public static class LocaleCodes {
        public static Str RussianCode = Str.create("ru");
        public static Str EnglishCode = Str.create("en");
    }
}

namespace Events {

    public class LocaleChangedEvent : AbstractEvent {

        public readonly AssetCache locale;

        public LocaleChangedEvent(AssetCache locale) {
            this.locale = locale;
        }

        public static void Subscribe(EventCallback<LocaleChangedEvent> callback) {
            Globals.Events.registerListener<LocaleChangedEvent>(callback, false);
        }

        public static void Publish() {
            Globals.Events.fireEvent<LocaleChangedEvent>(new LocaleChangedEvent(Globals.Platform.CurrentLocale()));
        }
    }

    public class LocalizationManager : IWorldQuery {

        private AssetCache currentLanguage;
        /// <summary>
        /// Stays null until a locale is activated, so LocalizeKey needs an earlier successful
        /// SwitchLocale before it can look up valid keys.
        /// </summary>
        private Dictionary<Str, string> currentLocalization;
        private Dictionary<Str, AssetCache> availableLanguages = new Dictionary<Str, AssetCache>();
        private Dictionary<AssetCache, Dictionary<Str, string>> localizationDictionary = new Dictionary<AssetCache, Dictionary<Str, string>>();
        private bool isInitialized = false;

        public LocalizationManager() {

        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the dictionary indexer, after the
        /// tables have been loaded.
        /// </summary>
        public void SwitchLocale(Str byName) {
            if (!isInitialized) {
                LoadTables();
                isInitialized = true;
            }
            ActivateLocale(availableLanguages[byName]);
        }

        public AssetCache CurrentLocale() {
            return currentLanguage;
        }
        /// <summary>
        /// The lowercase form is looked up as an existing Str; when Str.get gives null, the
        /// original string is returned.
        /// </summary>
        public string Localize(string str) {
            string lowerStr = str.ToLower();
            Str localizationStr = Str.get(lowerStr);
            if (localizationStr != null) {
                return LocalizeKey(localizationStr);
            }
            return str;
        }

        /// <summary>
        /// Keys are matched in lowercase, which is the form LoadTables stores them in.
        /// </summary>
        public string LocalizeKey(Str str) {
            if (!str.isValidLocalizationKey()) {
                return str.String;
            }
            string localizedStr;
            currentLocalization.TryGetValue(str.toLower(), out localizedStr);
            if (localizedStr == null) {
                return str.String;
            }
            return localizedStr;
        }

        protected void LoadTables() {
            string localization;
            // A file under Assets/Resources takes precedence; the Resources asset is used only
            // when that file is missing. Carriage returns are stripped so that CRLF lines split
            // cleanly on newlines.
            TextFileWriter localizationFile = new TextFileWriter("Assets/Resources/Common/Config/Localization.txt");
            if (localizationFile.exists()) {
                localization = localizationFile.read(Encoding.UTF8).Replace("\r", string.Empty);
            } else {
                TextAsset localizationFromRes = (TextAsset)Resources.Load("Common/Config/Localization");
                localization = localizationFromRes.text.Replace("\r", string.Empty);
            }

            string[] lines = localization.Split('\n');
            // In the header row, column 0 is the key column. Each later name that is non-empty and
            // not yet known becomes a language with its own dictionary.
            string[] firstLine = lines[0].Split('\t');
            List<Dictionary<Str, string>> dictionaries = new List<Dictionary<Str, string>>();

            for (int i = 1; i < firstLine.Length; ++i) {
                Str languageName = Str.create(firstLine[i]);
                AssetCache language = new AssetCache(languageName);
                if (!string.IsNullOrEmpty(languageName.String) && !localizationDictionary.ContainsKey(language)) {
                    Dictionary<Str, string> dictionary = new Dictionary<Str, string>();
                    localizationDictionary.Add(language, dictionary);
                    dictionaries.Add(dictionary);
                    availableLanguages.Add(languageName, language);
                }
            }

            // Each row maps its trimmed, lowercased first cell to cell j+1 for dictionary j. The
            // first occurrence of a key wins, a row with fewer cells fills only the leading
            // languages, and an empty trailing line adds nothing.
            for (int i = 1; i < lines.Length; i++) {
                string[] splitString = lines[i].Split('\t');

                for (int j = 0; j < dictionaries.Count && j + 1 < splitString.Length; j++) {
                    Str localizationID = Str.create(splitString[0].Trim());

                    if (dictionaries[j].ContainsKey(localizationID.toLower())) {
                        continue;
                    }

                    dictionaries[j].Add(localizationID.toLower(), splitString[j + 1]);
                }
            }

        }
        /// <summary>
        /// A language that was not loaded is ignored, with no switch and no event published.
        /// </summary>
        protected void ActivateLocale(AssetCache language) {
            if (localizationDictionary.ContainsKey(language)) {
                currentLanguage = language;
                currentLocalization = localizationDictionary[language];
                LocaleChangedEvent.Publish();
            }
        }

        /// <summary>
        /// Exports current language into file.
        /// </summary>
        public void ExportLocale() {
            // Requires a current language; writes that language's key/value pairs, tab-separated,
            // to Assets/exportLocale.txt.
            Dictionary<Str, string> localization = localizationDictionary[currentLanguage];
            string filePath = "Assets/exportLocale.txt";
            TextFileWriter file = new TextFileWriter(filePath);
            StringBuilder text = new StringBuilder();
            text.Append("LocalizationId" + "\t" + "ru" + "\n");
            foreach (KeyValuePair<Str, string> kvp in localization) {
                text.Append(kvp.Key);
                text.Append("\t");
                text.Append(kvp.Value);
                text.Append("\n");
            }

            file.write(text.ToString());
        }
    }
}
