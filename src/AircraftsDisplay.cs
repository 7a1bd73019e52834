using UnityEngine;

/// <summary>
/// The home map's aircraft: shown or hidden by the player (home button, settings), the choice kept in the settings.
/// </summary>
public class AircraftsDisplay : MonoBehaviour
{
    public static bool Activated { get; private set; } = true;
    public static AircraftsDisplay Instance;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        Activated = SettingsPlayerPrefs.EnablePlaneSettings;
    }

    public void ToggleAircraftsVisibility()
    {
        Activated = !Activated;
        SettingsPlayerPrefs.SetEnableAircraftsSettings(Activated);
        PlaneDisplay.activated = Activated;
        PlaneDisplay planeDisplay = FindObjectOfType<PlaneDisplay>();
        if (planeDisplay != null)
            planeDisplay.EnablePlane();
    }
}
