/*
 * Side-overlay header that registers itself as the static instance and caches the collider and
 * style applier of the info and close buttons in Awake. EnableNavigationButtons turns both buttons
 * on or off together. The header shows only an icon and a title: the four-value SetHeader drops
 * the main category and subtitle, and the clock setting is ignored.
 */
namespace Header
{
    using Header.Interface;
    using Helper;
    using UnityEngine;

    [System.Serializable]
    public class SideOverlayHeaderHandler : HeaderHandler
    {
        public UISprite HeaderIconSprite;
        [SerializeField] private UISpriteStyleData _inactiveButtonStyle;
        [SerializeField] private UISpriteStyleData _secondaryButtonStyle;

        private UISpriteStyleApplier _closeButtonStyleApplier;
        private UISpriteStyleApplier _informationButtonStyleApplier;

        private BoxCollider _closeButtonCollider;
        private BoxCollider _informationButtonCollider;

        public static SideOverlayHeaderHandler instance;
        
        void Awake()
        {
            instance = this;

            // These caches must be filled before EnableNavigationButtons runs, since it uses them
            // without checks.
            _informationButtonCollider = InfoButton.gameObject.GetComponent<BoxCollider>();
            _closeButtonCollider = CloseButton.gameObject.GetComponent<BoxCollider>();
            _informationButtonStyleApplier = InfoButton.gameObject.GetComponent<UISpriteStyleApplier>();
            _closeButtonStyleApplier= CloseButton.gameObject.GetComponent<UISpriteStyleApplier>();
        }

        public override void SetHeader(string iconSpriteName, string title)
        {
            SetIcon(iconSpriteName);
            SetHeader(title);
        }

        public override void SetHeader(string iconSpriteName, string mainCategoryName, string title, string subtitle)
        {
            SetHeader(iconSpriteName, title);
        }

        public override void SetClockState(bool enabled)
        {
        }

        public override void SetIcon(string iconSpriteName)
        {
            AMTools.ApplySprite(HeaderIconSprite, iconSpriteName);
        }

        public void EnableNavigationButtons(bool enable)
        {
            _informationButtonCollider.enabled = enable;
            // A disabled button has its collider turned off and gets the inactive style; an
            // enabled one gets its collider back and the secondary style.
            _informationButtonStyleApplier.SetStyle(enable ? _secondaryButtonStyle : _inactiveButtonStyle);

            _closeButtonCollider.enabled = enable;
            _closeButtonStyleApplier.SetStyle(enable ? _secondaryButtonStyle : _inactiveButtonStyle);
        }
    }
}
