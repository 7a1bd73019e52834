/*
 * Serializable header description for full menus. ApplyHeader pushes the icon, main category,
 * title and subtitle through the four-argument SetHeader, then the help keys and URL, then the
 * clock visibility. Each key is translated, and the raw key is used when no translation exists.
 */
namespace Header
{
    using System.Collections.Generic;
    using UnityEngine;
    using Helper;
    using Interface;

    [System.Serializable]
    public class HeaderMenuInfo : HeaderWithIconInfo
    {
        public string HeaderMainCategoryTranslationKey;
        public string HeaderSubtitleTranslationKey;
        public string IllustrationURL;

        [SerializeField]
        private List<string> _headerInfoTextTranslationKeys;
        [SerializeField]
        private string _fullHelpUrl;

        public bool ShouldDisplayClock;

        public override void ApplyHeader()
        {
            Header.SetHeader(HeaderIconSpriteName,
                             TranslateStringIfPossible(HeaderMainCategoryTranslationKey),
                             TranslateStringIfPossible(HeaderTitleTranslationKey),
                             TranslateStringIfPossible(HeaderSubtitleTranslationKey));
            ApplyInfoType();
            Header.SetClockState(ShouldDisplayClock);
        }

        private void ApplyInfoType()
        {
            // Also called from SetHelpTranslationKeys, so a new help list shows without reapplying
            // the whole header.
            Header.SetInfoTuto(_headerInfoTextTranslationKeys, _fullHelpUrl);
        }

        public void SetHelpTranslationKeys(List<string> help)
        {
            _headerInfoTextTranslationKeys = help;
            ApplyInfoType();
        }
    }
}
