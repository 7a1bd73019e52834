/*
 * A language-choice popup that highlights the current language's selector on start. When OK is
 * pressed, it applies the chosen language and then closes.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class LanguagePopup : MicroPopup
{
    [Header("Language Popup")]
    [SerializeField] private List<GameSettings.LanguageSelector> _languageSelectors;
    [SerializeField] private UIButton _okButton;

	void Start () 
	{
        foreach (GameSettings.LanguageSelector languageSelector in _languageSelectors)
        {
            // Matches the active language name against each selector's enum converted to a string,
            // and selects any entry that matches.
            if (LocalizationManager.CurrentLanguage.Equals(LanguageEnum.ToString(languageSelector.Language)))
            {
                languageSelector.Selector.Select();
            }
        }

        EventDelegate.Add(_okButton.onClick, OkButtonAction);
	}

    private void OkButtonAction()
    {
        foreach (GameSettings.LanguageSelector languageSelector in _languageSelectors)
        {
            // Changes the language once for each selected entry, in list order. If nothing is
            // selected, the popup just closes with no change.
            if(languageSelector.Selector.Selected)
            {
                ChangeLanguage(languageSelector.Language);
            }
        }
        Close();
    }

    private void ChangeLanguage(LanguageEnum.Language language)
    {
        LocalizationHelper.ChangeLanguage(language);
        // Runs only after the language has been switched.
        AMTools.ClearLocalizationValues();
    }
}
