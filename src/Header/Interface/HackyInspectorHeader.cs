/*
 * Abstract header component that the header info objects hold as their target, so any concrete
 * header can be assigned in the inspector. It offers SetHeader with one, two or four values, plus
 * setters for the icon, help, close action, title, category and clock.
 */
namespace Header.Interface
{
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    [System.Serializable]
    public abstract class HackyInspectorHeader : MonoBehaviour
    {
        public abstract void SetHeader(string title);

        public abstract void SetHeader(string iconSpriteName, string title);
        public abstract void SetIcon(string iconSpriteName);
        
        public abstract void SetInfoTuto(List<string> headerInfoTextTranslationKeys, string fullHelpUrl);
        public abstract void SetCloseAction(Action closeAction);
        
        public abstract void SetTitle(string title);

        public abstract void SetMainCategory(string mainCategory);

        public abstract void SetHeader(string iconSpriteName, string mainCategoryName, string title, string subtitle);

        public abstract void SetClockState(bool enabled);
    }
}
