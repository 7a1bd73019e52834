/*
 * Gives static access to saved settings in Unity PlayerPrefs: map quality, aircraft and routes
 * visibility, music and sound muting, a guest marker, account-change flags, screen resolution,
 * asset-bundle version and per-popup list layout. The aircraft, routes, music and sound setters
 * write first and then invoke their matching UnityEvent, so listeners reading the property see the
 * new value. The other setters raise no event. Boolean values go through AMTools helpers, using
 * the default given in each getter.
 */
using UnityEngine;
using UnityEngine.Events;

public class SettingsPlayerPrefs
{
    public static readonly UnityEvent OnEnableAircraftChanged = new UnityEvent();
    public static readonly UnityEvent OnEnableRoutesChanged = new UnityEvent();
    public static readonly UnityEvent OnEnableSoundChanged = new UnityEvent();
    public static readonly UnityEvent OnEnableMusicChanged = new UnityEvent();
    private const string AssetBundleVersionKey = "BundleVersion";
    
    #region HD MAP

    private const string EnableHDMapKey = "EnableHDMap"; 
    public static bool HasAssetBundleVersionKey => PlayerPrefs.HasKey(AssetBundleVersionKey);
    public static string AssetBundleVersion => PlayerPrefs.GetString(AssetBundleVersionKey);
    public static bool EnableHDMap => AMTools.GetPlayerPrefBool(EnableHDMapKey, false);

    #endregion

    #region PLANES

    private const string EnableAircraftsKey = "EnableAircrafts";
    /// <summary>
    /// Defaults to true, so aircraft show until the setting is first saved.
    /// </summary>
    public static bool EnablePlaneSettings => AMTools.GetPlayerPrefBool(EnableAircraftsKey, true);

    #endregion

    #region ROUTES

    private const string EnableRoutesKey = "EnableRoutes";
    public static bool EnableRoutesSettings => AMTools.GetPlayerPrefBool(EnableRoutesKey, true);

    #endregion

    #region SOUND

    private const string MuteMusicKey = "MuteMusic";
    /// <summary>
    /// Stores a mute flag, so true means music off; its setter still raises OnEnableMusicChanged.
    /// </summary>
    public static bool MuteMusicSettings => AMTools.GetPlayerPrefBool(MuteMusicKey, false);
    
    private const string MuteSoundsKey = "MuteSounds";
    public static bool MuteSoundsSettings => AMTools.GetPlayerPrefBool(MuteSoundsKey, false);

    #endregion

    #region Guest

    private const  string GuestKey = "GUEST";
    public static bool HasGuestKey => PlayerPrefs.HasKey(GuestKey);

    #endregion
    
    /// <summary>
    /// Same literal that AMPlayerPrefs.DeleteAllAccountKeys deletes, so this flag is cleared on
    /// account reset.
    /// </summary>
    public const string        MailChangedKey = "MailChanged";
    public static bool MailChanged => AMTools.GetPlayerPrefBool(MailChangedKey, false);

    public const string PasswordChangedKey = "PasswordChanged";
    public static bool PasswordChanged => AMTools.GetPlayerPrefBool(PasswordChangedKey, false);
    
    private const string ResolutionSettingsKey = "ResolutionSettings";
    /// <summary>
    /// Returns null rather than an empty string when no resolution was saved.
    /// </summary>
    public static string ResolutionSettings => PlayerPrefs.GetString(ResolutionSettingsKey, null);

    public static void UpdateAssetBundleVersion()
    {
        PlayerPrefs.SetString(AssetBundleVersionKey, "V_3_00_60");
    }

    #region SETTINGS

    #region HD Map

    public static void SetEnableHDMapSettings(bool value) => AMTools.SetPlayerPrefBool(EnableHDMapKey, value);

    #endregion
    
    #region Planes

    public static void SetEnableAircraftsSettings(bool value)
    {
        AMTools.SetPlayerPrefBool(EnableAircraftsKey, value);
        OnEnableAircraftChanged.Invoke();
    }

    #endregion

    #region Routes

    public static void SetEnableRoutesSettings(bool value)
    {
        AMTools.SetPlayerPrefBool(EnableRoutesKey, value);
        OnEnableRoutesChanged.Invoke();
    }

    #endregion
    
    #region Sound

    public static void SetMuteMusicSettings(bool value)
    {
        AMTools.SetPlayerPrefBool(MuteMusicKey, value);
        OnEnableMusicChanged.Invoke();
    }
    public static void SetMuteSoundsSettings(bool value)
    {
        AMTools.SetPlayerPrefBool(MuteSoundsKey, value);
        OnEnableSoundChanged.Invoke();
    }

#endregion
    
#region Guest

    public static void SetGuestKey(string value) => PlayerPrefs.SetString(GuestKey, value);
    public static void DeleteGuestKey() => PlayerPrefs.DeleteKey(GuestKey);

#endregion

    #endregion

    #region ResolutionsSettings

    /// <summary>
    /// Saves the enum member's name as text, not its numeric value.
    /// </summary>
    public static void SetResolutionSettings(PerformanceManager.ResolutionName resolutionName) => PlayerPrefs.SetString(ResolutionSettingsKey, resolutionName.ToString());

    #endregion

    #region PopupDisplaySettings

    public static void SavePopupDisplayPreference(string popupName, ListData.DisplayMode displayMode)
    {
        // The popup name itself is the key, sharing one namespace with every other PlayerPrefs
        // key; true records Horizontal, false any other mode.
        AMTools.SetPlayerPrefBool(popupName, displayMode == ListData.DisplayMode.Horizontal);
    }

    public static ListData.DisplayMode GetPopupDisplayPreference(string popupName)
    {
        // A popup with nothing saved defaults to Horizontal, unlike the false fallback passed
        // below, which is never reached for a missing key.
        if (!PlayerPrefs.HasKey(popupName)) return ListData.DisplayMode.Horizontal;
        var isHorizontal = AMTools.GetPlayerPrefBool(popupName, false);
        return !isHorizontal ? ListData.DisplayMode.Vertical : ListData.DisplayMode.Horizontal;
    }

    #endregion
}
