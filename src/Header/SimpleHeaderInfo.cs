/*
 * Base serializable header description holding a title key and the target header. It sends only
 * the translated title, and only when a header is assigned and the key is non-empty.
 */
namespace Header
{
    using I2.Loc;
    using UnityEngine;
    using Interface;
    using Helper;

    [System.Serializable]
    public class SimpleHeaderInfo
    {
        public string HeaderTitleTranslationKey;

        [SerializeField]
        public HackyInspectorHeader Header;

        public virtual void ApplyHeader()
        {
            if (Header && !AMTools.IsNullEmpty(HeaderTitleTranslationKey))
            {
                Header.SetHeader(TranslateStringIfPossible(HeaderTitleTranslationKey));
            }
        }

        protected string TranslateStringIfPossible(string value)
        {
            // A null or empty key becomes an empty string, and a key with no translation is shown
            // as it is.
            if(string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return LocalizationManager.TryGetTranslation(value, out var translatedString) ? translatedString : value;
        }
    }
}
