/*
 * Runs a settings side panel that links its checkboxes to map-display and audio toggles, its
 * language selectors to a language change, and a help button to an in-app browser page. Start
 * attaches every click action once, while Toggle re-reads the current state each time the panel
 * opens, so the controls match values that may have changed elsewhere. Changing language also
 * shows a confirmation popup, notifies the account API and clears cached localization values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class GameSettings : SideOverlayCat
{
    [Serializable]
    public class LanguageSelector
    {
        /// <summary>
        /// Pairs a clickable selector with the language it applies when clicked.
        /// </summary>
        public Selector                Selector;
        public LanguageEnum.Language Language;
    }

    [UnityEngine.Header("Visual settings")]
    [SerializeField] private Checkbox _hdMapCheckbox;
    [SerializeField] private Checkbox _aircraftsOnMapCheckbox;
    [SerializeField] private Checkbox _routesOnMapCheckbox;
    [UnityEngine.Header("Sound settings")]
    [SerializeField] private Checkbox _musicCheckbox;
    [SerializeField] private Checkbox _soundsCheckbox;
    [UnityEngine.Header("Language settings")]
    [SerializeField] private List<LanguageSelector> _languageSelectors;
    [SerializeField] private List<LanguageSelector> _devLanguages;
    [SerializeField] private Transform              _selectorTransform;
    [SerializeField] private UIWidget               _languagesWidget;
    [UnityEngine.Header("Help")]
    [SerializeField] private UIButton _helpButton;

    private bool RoutesEnabled => SettingsPlayerPrefs.EnableRoutesSettings;
    private bool PlanesEnabled => SettingsPlayerPrefs.EnablePlaneSettings;

    #region MonoBehaviour

    private void Awake()
    {
    }
    
    private void InitDevLanguages()
    {
        // Appending the dev entries lets the refresh and click wiring cover them too; click
        // actions are attached only in Start, so this must run before Start for them to respond.
        _languageSelectors.AddRange(_devLanguages);
        foreach (var languageSelector in _devLanguages)
        {
            languageSelector.Selector.gameObject.SetActive(true);
        }
    }

    private void Start()
    {
        _hdMapCheckbox          .AddAction(ToggleHDMap);
        _aircraftsOnMapCheckbox .AddAction(AircraftsDisplay.Instance.ToggleAircraftsVisibility);
        _routesOnMapCheckbox    .AddAction(RoutesDisplay.Instance.ToggleRoutesVisibility);
        
        _musicCheckbox.AddAction(() => AudioManager.Instance.ChangeMusicState());
        _soundsCheckbox.AddAction(() => AudioManager.Instance.ChangeSoundState());
        
        foreach (var languageSelector in _languageSelectors)
        {
            // The foreach variable is scoped to each iteration, so each lambda keeps its own entry
            // and switches to that entry's language.
            languageSelector.Selector.AddAction(() =>
            {
                ChangeLanguage(languageSelector.Language);
            });
        }
        EventDelegate.Add(_helpButton.onClick, OpenSettingsHelp);
    }

    public override void Toggle(bool isActive)
    {
        base.Toggle(isActive);
        // Closing the panel skips the refresh; states are only re-read when it opens.
        if (!isActive) return;
        RefreshRoutesCheckBox();
        RefreshPlanesCheckBox();
        RefreshSoundsCheckboxes();
        RefreshLanguageSelectors();
    }

    #endregion

    #region Sounds

    private void RefreshSoundsCheckboxes()
    {
        _musicCheckbox.EnableOrDisable(AudioManager.Instance.MusicActivated);
        _soundsCheckbox.EnableOrDisable(AudioManager.Instance.SoundsActivated);
    }

    #endregion

    #region Languages

    private void RefreshLanguageSelectors()
    {
        Selector selector = null;
        foreach (LanguageSelector languageSelector in _languageSelectors)
        {
            // Matches the localization manager's current language name against the enum's string
            // form; if several entries match, the highlight ends on the last one.
            if(I2.Loc.LocalizationManager.CurrentLanguage.Equals(LanguageEnum.ToString(languageSelector.Language)))
            {
                languageSelector.Selector.Select();
                selector = languageSelector.Selector;
            }
        }
        // With no match, the highlight transform stays where it was and no selector is selected.
        if (selector != null)
            _selectorTransform.localPosition = selector.transform.localPosition;
    }

    #endregion

    #region Routes
    
    private void RefreshRoutesCheckBox() => _routesOnMapCheckbox.EnableOrDisable(RoutesEnabled);

    #endregion

    #region Planes

    private void RefreshPlanesCheckBox() => _aircraftsOnMapCheckbox.EnableOrDisable(PlanesEnabled);

    #endregion

    #region HDMap

    private void ToggleHDMap()
    {
    }
    
    #endregion

    #region ChangeLanguage

    public void ChangeLanguage(LanguageEnum.Language newLanguage)
    {
        // Applies the language first, then shows the confirmation popup, informs the account API
        // and clears cached localization values.
        LocalizationHelper.ChangeLanguage(newLanguage);

        var microPopup = HomePopupManager.InformationPopup();
        microPopup.Open("MenuRoot/Overlay/SidePanel/Settings/LanguageSettings");
        microPopup.UpdatePopupContentLabelWithKey("MenuRoot/Overlay/SidePanel/Settings/LanguageSettings/Confirmation");
        AM.API.Account.ChangeLanguage();
        AMTools.ClearLocalizationValues();
    }

    #endregion

    private void OpenSettingsHelp()
    {
        InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions()
        {
            displayURLAsPageTitle   = false,
            backButtonText          = "Back",
            pageTitle               = "Video help",
            barBackgroundColor      = "#BFCBE9",
            textColor               = "#000000",
        };
        // Looks up the stored access token row in the Parametres table; when one exists, its value
        // is appended as a token query parameter, otherwise the URL carries only the locale.
        var accessToken             = DatabaseHandler.Database.SelectAllFromTable("Parametres", "key = 'access_token'");
        var locale                  = I2.Loc.LocalizationManager.CurrentLanguage;
        if (accessToken.Count > 0)
        {
            InAppBrowser.OpenURL($"https://help.example/help_video/?locale={locale}&token={accessToken[0].FindData("value")}", options);
        }
        else
        {   
            InAppBrowser.OpenURL($"https://help.example/help_video/?locale={locale}", options);
        }
    }

    public void OpenWordOfTheDayReconnectionPopup()
    {
        // Closes the right overlay panel, if open, before the reconnection popup is shown from
        // settings.
        RightOverlayPanelManager.StaticCloseIfOpened();
        WordOfTheDayReconnectionPopup.Instance.OpenFromSettings();
    }
}
