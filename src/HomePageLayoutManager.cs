/*
 * Exposes the home page root object through static methods. Start records the instance, and
 * Display and Hide switch its GameObject on and off. It also opens the quit confirmation using the
 * home confirmation popup.
 */
using UnityEngine;

public class HomePageLayoutManager : MonoBehaviour
{
    #region Fields
    private static HomePageLayoutManager instance;
    #endregion

    #region Unity Lifecycle

    void Start()
    {
        // The static methods below use this reference, so they must not be called before Start has
        // run.
        instance = this;
    }

    #endregion

    public static void Display()
    {
        instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        instance.gameObject.SetActive(false);
    }

    public static void OpenClosingConfirmation()
    {
        // The confirmation popup from HomePopupManager is handed to QuitGame, which opens the quit
        // prompt with it.
        QuitGame.OpenQuitConfirmation(HomePopupManager.ConfirmationPopup());
    }
}
