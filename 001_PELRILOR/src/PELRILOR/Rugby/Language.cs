namespace PELRILOR.Rugby
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The game's text in the current language. Each language's strings are a text asset,
    /// Resources/Localization/ followed by its code (EN, FR...), one "KEY=Text" a line; a line
    /// starting with # is a comment. A key the current language lacks reads in English, and a key
    /// English lacks reads as the key itself. "%" in a text is a parameter that
    /// LocalizedTextObject fills in.
    /// </summary>
    public static class Language
    {
        private const string STRINGS_PATH = "Localization/";

        private static ResourceRequest englishRequest = null;
        private static Dictionary<string, string> english = null;
        private static Dictionary<string, string> strings = null;
        private static LanguageCode currentLanguage = LanguageCode.EN;
        private static bool setupCalled = false;

        /// <summary>
        /// Starts loading the English strings, which every language falls back on.
        /// </summary>
        public static void LoadSettingsAsync()
        {
            english = null;
            englishRequest = Resources.LoadAsync(STRINGS_PATH + LanguageCode.EN, typeof(TextAsset));
        }

        public static bool AreSettingsLoaded()
        {
            if (english == null && englishRequest != null && englishRequest.isDone)
            {
                english = Parse(englishRequest.asset as TextAsset);
                englishRequest = null;
            }
            return english != null;
        }

        public static bool WasSetupCalled()
        {
            return setupCalled;
        }

        /// <summary>
        /// Makes the strings ready, loading the English ones at once if LoadSettingsAsync has not
        /// finished, and keeps the current language.
        /// </summary>
        public static void Setup()
        {
            if (!AreSettingsLoaded())
            {
                english = Parse(Resources.Load(STRINGS_PATH + LanguageCode.EN, typeof(TextAsset)) as TextAsset);
                englishRequest = null;
            }
            setupCalled = true;
            SwitchLanguage(currentLanguage);
        }

        public static LanguageCode CurrentLanguage()
        {
            return currentLanguage;
        }

        public static void SwitchLanguage(LanguageCode language)
        {
            currentLanguage = language;
            strings = (language == LanguageCode.EN) ? english : Parse(Resources.Load(STRINGS_PATH + language, typeof(TextAsset)) as TextAsset);
        }

        public static string Get(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }

            string text;
            if (strings != null && strings.TryGetValue(id, out text))
            {
                return text;
            }
            if (english != null && english.TryGetValue(id, out text))
            {
                return text;
            }
            return id;
        }

        /// <summary>
        /// An absent asset gives no strings.
        /// </summary>
        private static Dictionary<string, string> Parse(TextAsset asset)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            if (asset == null)
            {
                return table;
            }

            foreach (string line in asset.text.Split('\n'))
            {
                string entry = line.TrimEnd('\r');
                int separator = entry.IndexOf('=');
                if (separator > 0 && !entry.StartsWith("#"))
                {
                    table[entry.Substring(0, separator).Trim()] = entry.Substring(separator + 1);
                }
            }
            return table;
        }
    }
}
