/*
 * A home page button that toggles whether aircraft are shown on the map. Its icon follows the
 * aircraft setting and is refreshed in Awake and whenever OnEnableAircraftChanged fires.
 */
using UnityEngine;

public class ToggleAircraftButton : HomePageButton
{
    #region Fields

    [SerializeField] UISprite _sprite;

    const string ShowPlanePicto = "Picto_AvionAfficher";
    const string HidePlanePicto = "Picto_AvionMasquer";

    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        RefreshButton();

        // The matching RemoveListener in OnDestroy keeps the static event from calling this button
        // after it is gone.
        SettingsPlayerPrefs.OnEnableAircraftChanged.AddListener(RefreshButton);
    }

    #endregion

    #region Public methods

    protected override void ButtonAction()
    {
        // The sprite isn't changed here; it changes only through RefreshButton.
        AircraftsDisplay.Instance.ToggleAircraftsVisibility();
    }

    #endregion

    #region Private methods

    void RefreshButton()
    {
        // When planes are enabled the button shows the hide icon, because the next press would
        // hide them.
        _sprite.spriteName = (SettingsPlayerPrefs.EnablePlaneSettings) ? HidePlanePicto : ShowPlanePicto;
    }

    void OnDestroy()
    {
        SettingsPlayerPrefs.OnEnableAircraftChanged.RemoveListener(RefreshButton);
    }
    #endregion
}
