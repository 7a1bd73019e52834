/*
 * Drives the options side overlay: three category buttons (settings, account management, credits)
 * switch the displayed category by index, and a logout button opens a confirmation popup. Start
 * wires the clicks and creates the button list, so category selection works only after Start.
 * Display also fills the mode-switch label. Logout runs as a coroutine that closes the UI, waits
 * briefly and then calls Connection.Logout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Options : SideOverlayWithCat
{
    #region MODE OBJECTS

    private const string SwitchModeButtonKey =           "Popup/Options/SwitchModeButton";
    private const string ProTranslationKey =             "Popup/SwitchModePopup/Mode/Pro";
    private const string TycoonTranslationKey =          "Popup/SwitchModePopup/Mode/Tycoon";

    #endregion

    public static Options Instance;
    [Header("Options panel")]
    [SerializeField] private ButtonSelector _settingsButton;
    [SerializeField] private ButtonSelector _accountManagementButton;
    [SerializeField] private ButtonSelector _creditsButton;
    [SerializeField] private UIButton       _logoutButton;
    [SerializeField] private UIButton       _homepageSettingsButton;
    [SerializeField] private UILabel        _switchAccountLabel;
    
    /**Others**/
    private List<ButtonSelector> _buttons;

    #region MonoBehaviour
    private void Awake()
    {
        // Keeps the first instance; later copies do not replace it.
        if (Instance == null)
            Instance = this;
    }
    private void Start()
    {
        RegisterButtonsActions();
    }
    #endregion
    
    public void OpenOptions()
    {
        // Index 0 is the settings category, matching its position in _buttons; needs _buttons,
        // which Start creates.
        SelectAndDisplayCat(_settingsButton, 0);
        overlayPanel.Open(true);
    }

    public override void Display()
    {
        base.Display();
        // Substitutes the translated name of the other mode into #GOING_MODE#: the Tycoon term
        // when not in speed mode, the Pro term when in it.
        _switchAccountLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(SwitchModeButtonKey).Replace("#GOING_MODE#", I2.Loc.LocalizationManager.GetTermTranslation(!API_AM_Info.IsSpeed ? TycoonTranslationKey : ProTranslationKey)); 
    }

    private void RegisterButtonsActions()
    {
        _buttons = new List<ButtonSelector>{_settingsButton, _accountManagementButton, _creditsButton};
        for (int i = 0; i < _buttons.Count; i++)
        {
            var button              = _buttons[i];
            // Copied per iteration so each click handler captures its own index rather than the
            // loop variable's final value.
            var index               = i;
            
            EventDelegate.Add(button.Button.onClick,() =>
            {
                SelectAndDisplayCat(button, index);
            });
        }
        
        EventDelegate.Add(_logoutButton.onClick, OpenLogoutPanel);
    }

    private void SelectAndDisplayCat(ButtonSelector button, int index)
    {
        foreach (var buttonSelector in _buttons)
        {
            // Only the button equal to the clicked one is set to the selected state; all others
            // are cleared.
            buttonSelector.ChangeButtonState(buttonSelector.Equals(button));
        }
        DisplayCat(index);
    }
    
    public void OpenLogoutPanel()
    {
        var confirmationPopup = HomePopupManager.ConfirmationPopup();
        confirmationPopup.SetAction1(() =>
        {
            Logout(confirmationPopup);
        });
        confirmationPopup.SetAction2(confirmationPopup.Close);
        // Item2 of IsGuest picks the guest variant of the logout description.
        confirmationPopup.ContentUILabel.text = I2.Loc.LocalizationManager.GetTermTranslation(
            AirlineInfo.IsGuest().Item2 
                ? "MenuRoot/Overlay/SidePanel/Settings/Logout/Desc2" 
                : "MenuRoot/Overlay/SidePanel/Settings/Logout/Desc");
        confirmationPopup.Open("MenuRoot/Overlay/SidePanel/Settings/Logout/Title");
    }

    private void Logout(ConfirmationPopup confirmationPopup)
    {
        StartCoroutine(LogoutRoutine(confirmationPopup));
    }

    private static IEnumerator LogoutRoutine(ConfirmationPopup confirmationPopup)
    {
        confirmationPopup.Close();
        RightOverlayPanelManager.StaticCloseIfOpened();
        // Waits 0.4 seconds of scaled time after closing the popup and overlay. The coroutine runs
        // on this component, so it stops if the object is disabled or destroyed before logout is
        // reached.
        yield return new WaitForSeconds(0.4f);
        Connection.Logout(API_AM_Info._id_player, API_AM_Info.BASE_URL, API_AM_Info._access_token, true, true);
    }
}
