/*
 * Keeps the routes-visible flag in sync with the saved setting and the flight lines display;
 * toggling flips, saves and applies it.
 */
using UnityEngine;

public class RoutesDisplay : MonoBehaviour
{
    /// <summary>
    /// Starts true, the same default EnableRoutesSettings uses when nothing is saved.
    /// </summary>
    public static bool  Activated { get; private set; } = true;
    public static RoutesDisplay Instance;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public void ToggleRoutesVisibility()
    {
        Activated = !Activated;
        SettingsPlayerPrefs.SetEnableRoutesSettings(Activated);
        EnableRoutesIfNeeded();
    }

    private void EnableRoutesIfNeeded()
    {
        FlightsInit.instance.LinesHandler.SwitchDisplay(Activated);
    }

    public void ShowRoutesIfNeeded()
    {
        Activated = SettingsPlayerPrefs.EnableRoutesSettings;
        EnableRoutesIfNeeded();
    }
}
