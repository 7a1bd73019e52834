/*
 * Main menu header, a component that registers itself as the static Instance in Awake. It exposes
 * static wrappers for showing, hiding and configuring the header. Showing and hiding run the Fader
 * tween forward or backward, guarded by a static open flag so repeated calls don't replay it.
 */
namespace Header
{
    using System;
    using UnityEngine;
    using Helper;

    [System.Serializable]
    public class MenuHeaderHandler : HeaderHandler
    {
        public UISprite HeaderIconSprite;
        public UILabel HeaderMainCategoryLabel;
        public UILabel HeaderSubtitleLabel;

        public GameObject HeaderGameObject;
        public GameObject ClockObject;
        [SerializeField] private GameObject _speedTimerIndicator;
        public TweenAlpha Fader;

        public static MenuHeaderHandler Instance;
        /// <summary>
        /// Static, so the open state is shared by every instance and kept when Instance is
        /// replaced.
        /// </summary>
        private static bool _headerOpen;

        private void Awake()
        {
            Instance = this;
        }

        public static UIRect GetHeaderRect()
        {
            if (Instance == null)
            {
                // Falls back to a scene search when called before any Awake has run.
                Instance = FindObjectOfType<MenuHeaderHandler>();
            }

            return Instance.HeaderGameObject.GetComponent<UIRect>();
        } 

        public override void SetHeader(string iconSpriteName, string mainCategoryName, string title, string subtitle)
        {
            SetIcon(iconSpriteName);
            SetMainCategory(mainCategoryName);
            SetHeaderSubtitle(subtitle);
            SetTitle(title);
        }

        /// <summary>
        /// The static wrappers dereference Instance directly, so an Awake must have run first.
        /// </summary>
        public static void DisplayHeaderStatic()
        {
            Instance.DisplayHeader();
        }
        
         public void DisplayHeader()
        {
            if (!_headerOpen)
            {
                Fader.PlayForward();
                _headerOpen = true;
            }
        }

        public static void CloseHeaderStatic()
        {
            Instance.CloseHeader();
        }
        
        public void CloseHeader()
        {
            if(_headerOpen)
            {
                // The cancel sound plays only when the header actually closes.
                AudioManager.Instance.PlayOneShot("event:/Feedbacks/bouton_annule");
                Fader.PlayReverse();
                _headerOpen = false;
            }
        }

        public static void SetCloseActionStatic(Action closeAction)
        {
            Instance.SetCloseAction(closeAction);
        }

        public void SetHeaderSubtitle(string subtitle)
        {
            HeaderSubtitleLabel.text = subtitle;
        }

        public override void SetMainCategory(string mainCategoryName)
        {
            HeaderMainCategoryLabel.text = mainCategoryName;
        }

        public override void SetIcon(string iconSpriteName)
        {
            AMTools.ApplySprite(HeaderIconSprite, iconSpriteName);
        }

        public override void SetClockState(bool enabled)
        {
            ClockObject.SetActive(enabled);
            // The speed indicator follows API_AM_Info.IsSpeed whatever the enabled argument is.
            _speedTimerIndicator.SetActive(API_AM_Info.IsSpeed);
        }
    }
}
