/*
 * Drives a header UI by setting its title label, wiring the close button to one replaceable
 * action, and keeping a stack of info-popup callbacks. Start hooks the info button once, and each
 * click runs only the most recently pushed callback. SetInfoTuto pushes a callback and
 * RemoveLastPopupInfoAction pops one, so popping makes the button go back to the previous
 * callback.
 */
namespace Header
{
    using System.Collections.Generic;
    using Header.Interface;
    using Helper;

    [System.Serializable]
    public class HeaderHandler : HackyInspectorHeader
    {
        public UILabel HeaderTitleLabel;

        public UIButton InfoButton;
        public UIButton CloseButton;

        /// <summary>
        /// Used as a stack. SetInfoTuto pushes, RemoveLastPopupInfoAction pops, and an info click
        /// runs only the last entry.
        /// </summary>
        private readonly List<EventDelegate.Callback> _infoClickActions = new List<EventDelegate.Callback>();
        /// <summary>
        /// Handle of the delegate now on the close button, kept so SetCloseAction can remove it
        /// before adding the next one.
        /// </summary>
        private EventDelegate _closeAction;
        
        private void Start()
        {
            InitInfoButtonAction();
        }

        private void InitInfoButtonAction()
        {
            if (InfoButton != null)
            {
                // A single listener reads the list at click time, so callbacks pushed after Start
                // still take effect.
                EventDelegate.Add(InfoButton.onClick, () =>
                                                      {
                                                          // With nothing pushed, the click does nothing.
                                                          if (_infoClickActions.Count == 0)
                                                          {
                                                              return;
                                                          }

                                                          _infoClickActions[_infoClickActions.Count - 1]
                                                              .Invoke();
                                                      });
            }
        }

        public override void SetHeader(string title)
        {
            SetTitle(title);
        }

        public override void SetHeader(string iconSpriteName, string title)
        { }

        public override void SetIcon(string iconSpriteName)
        { }

        public override void SetTitle(string title)
        {
            HeaderTitleLabel.text = title;
        }

        public override void SetMainCategory(string mainCategory)
        { }

        public override void SetHeader(string iconSpriteName, string mainCategoryName, string title, string subtitle)
        { }

        public override void SetClockState(bool enabled)
        { }

        public override void SetInfoTuto(List<string> headerInfoTextTranslationKeys, string fullHelpUrl)
        {
            // The lambda captures the keys and URL so the popup shows them when the button is
            // clicked, not now.
            EventDelegate.Callback callback = () => ShowInfoPopup(headerInfoTextTranslationKeys,
                                                                                fullHelpUrl);
            _infoClickActions.Add(callback);
        }

        public void ShowInfoPopup(List<string> headerInfoTextTranslationKeys, string fullHelpUrl)
        {
            InfoDisplayHandler.Instance.TryToShowInfoPopup(headerInfoTextTranslationKeys, fullHelpUrl);
        }

        public override void SetCloseAction(System.Action closeAction)
        {
            // Removing the previous delegate first keeps at most one close action on the button;
            // calling with A and then B leaves only B.
            CloseButton.onClick.Remove(_closeAction);
            _closeAction = EventDelegate.Add(CloseButton.onClick, closeAction.Invoke);
        }

        public void RemoveLastPopupInfoAction()
        {
            if (_infoClickActions.Count > 0)
            {
                // Pops the newest callback: with [A, B], the next info click runs A.
                _infoClickActions.Remove(_infoClickActions[_infoClickActions.Count - 1]);
            }
        }
    }
}
