/*
 * A home page button that toggles whether routes are shown on the map. Its icon follows the route
 * setting and is refreshed in Awake and whenever OnEnableRoutesChanged fires.
 */
using UnityEngine;

public class ToggleRoutesButton : HomePageButton
{
    #region Fields

    [SerializeField] UISprite _sprite;

    const string ShowRoutePicto = "Picto_LigneAfficher";
    const string HideRoutePicto = "Picto_LigneMasquer";

    #endregion

    #region Unity Lifecycle

    void Awake()
    {
        RefreshButton();

        // The matching RemoveListener in OnDestroy keeps the static event from calling this button
        // after it is gone.
        SettingsPlayerPrefs.OnEnableRoutesChanged.AddListener(RefreshButton);
    }

    #endregion

    #region Public methods

    protected override void ButtonAction()
    {
        // The sprite isn't changed here; it changes only through RefreshButton.
        RoutesDisplay.Instance.ToggleRoutesVisibility();
    }

    #endregion

    #region Private methods

    void RefreshButton()
    {
        // When routes are enabled the button shows the hide icon, because the next press would
        // hide them.
        _sprite.spriteName = (SettingsPlayerPrefs.EnableRoutesSettings) ? HideRoutePicto : ShowRoutePicto;
    }

    void OnDestroy()
    {
        SettingsPlayerPrefs.OnEnableRoutesChanged.RemoveListener(RefreshButton);
    }
    #endregion
}
