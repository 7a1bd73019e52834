// Stand-in for I2 Localization (Inter Illusion): keeps the current language (saved in PlayerPrefs) and answers each
// term with the term itself, since the game's translation data is not here and is not invented.
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        const string LanguageKey = "I2.Loc.CurrentLanguage";
        static string current;

        /// <summary>The language chosen last (kept across runs in PlayerPrefs); English until one is chosen.</summary>
        public static string CurrentLanguage
        {
            get => current ??= PlayerPrefs.GetString(LanguageKey, "English");
            set
            {
                if (string.IsNullOrEmpty(value) || value == CurrentLanguage) return;
                current = value;
                PlayerPrefs.SetString(LanguageKey, value);
                PlayerPrefs.Save();
                OnLocalizeEvent?.Invoke();
            }
        }

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null) => Term;

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null) => Term;

        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = Term;
            return !string.IsNullOrEmpty(Term);
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term) => LocalizationManager.GetTermTranslation(Term);
    }
}
