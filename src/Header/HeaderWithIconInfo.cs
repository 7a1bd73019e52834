/*
 * Adds an icon to the simple header: ApplyHeader sends the icon and the translated title together,
 * while ApplyIcon changes only the icon.
 */
namespace Header
{
    [System.Serializable]
    public class HeaderWithIconInfo : SimpleHeaderInfo
    {
        public string HeaderIconSpriteName;

        public override void ApplyHeader()
        {
            Header.SetHeader(HeaderIconSpriteName, TranslateStringIfPossible(HeaderTitleTranslationKey));
        }

        public void ApplyIcon()
        {
            Header.SetIcon(HeaderIconSpriteName);
        }
    }
}
