/*
 * Opens a localized confirmation popup whose first action ends the game and whose second action
 * closes the popup.
 */
using System.Diagnostics;
using I2.Loc;
using UnityEngine;

public class QuitGame
{
    public static void OpenQuitConfirmation(ConfirmationPopup popup)
    {
        popup.SetContent(LocalizationManager.GetTermTranslation("MenuRoot/ConfirmationPopup/Close/Content"));
        popup.SetAction1(Quit);
        popup.SetAction2(popup.Close);
        popup.Open("MenuRoot/ConfirmationPopup/Close/Title");
    }

    private static void Quit()
    {
        // Saves preferences first so that they persist, since killing the process ends it at once.
        PlayerPrefs.Save();
        Process.GetCurrentProcess().Kill();
        Application.Quit();
    }
}
