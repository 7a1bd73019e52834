/*
 * Opens the help panel with a list of translation keys and a help URL, through a static Instance
 * set to whichever handler awoke last.
 */
using UnityEngine;
using System. Collections.Generic;

public class InfoDisplayHandler : MonoBehaviour {
    public static InfoDisplayHandler Instance;
    void Awake()
    {
        Instance = this;
    }
    
    public void TryToShowInfoPopup(List<string> headerInfoTextTranslationKeys, string fullHelpUrl)
    {
        // A null list is replaced and an empty one is filled in place with the placeholder key, so
        // the panel gets at least one key.
        if (AMTools.IsNullEmpty(headerInfoTextTranslationKeys))
        {
            if (headerInfoTextTranslationKeys == null)
                headerInfoTextTranslationKeys = new List<string>();
            headerInfoTextTranslationKeys.Add("Info/Placeholder");
        }
        ShowInfoPopUp(headerInfoTextTranslationKeys, fullHelpUrl);
    }

    private static void ShowInfoPopUp(List<string> headerInfoTextTranslationKeys, string fullHelpUrl)
    {
        HelpPanel.InitAndShow(headerInfoTextTranslationKeys, fullHelpUrl);
    }
}
