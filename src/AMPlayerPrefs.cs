/*
 * Wraps Unity PlayerPrefs for account-related values: notification and URL-scheme strings, the
 * last-login mode flag, a tutorial-started marker, a last airline call timestamp and Facebook
 * extra data. Most getters and setters each touch one fixed key. The airline-call setter is the
 * exception: it appends the current player id to its key. DeleteAllAccountKeys clears a wide set
 * of account keys, including the guest key owned by SettingsPlayerPrefs and two per-player keys
 * built from the current player id.
 */
using System;

public static class AMPlayerPrefs
{
    private const string NotificationsKey = "Notifications";
    private const string UrlSchemeParameterKey = "URLSchemeParameter";
    private const string LastLoginIsSpeedKey = "LastLoginIsSpeed";
    private const string StartedTutorialKey = "StartedTutorial";
    public const string LastAirlineCallKey = "LastAirlineCall";
    private const string FbAdditionalDataKey = "FBAdditionalData";
    private const string LastDollarAmountKey = "lastDollarAmount";
    
#region NOTIFICATIONS

    public static bool HasNotificationKey => UnityEngine.PlayerPrefs.HasKey(NotificationsKey);
    /// <summary>
    /// GetString returns an empty string, not null, when the key is absent, so check
    /// HasNotificationKey to tell unset from empty.
    /// </summary>
    public static string Notifications => UnityEngine.PlayerPrefs.GetString(NotificationsKey);

    #region URL SCHEME PARAMETER

    public static bool HasUrlSchemeParameterKey => UnityEngine.PlayerPrefs.HasKey(UrlSchemeParameterKey);
    public static string UrlSchemeParameter => UnityEngine.PlayerPrefs.GetString(UrlSchemeParameterKey);

    public static void SetNotificationKey(string value) => UnityEngine.PlayerPrefs.SetString(NotificationsKey, value);

    #endregion
    public static void SetUrlSchemeParameter(string value) => UnityEngine.PlayerPrefs.SetString(UrlSchemeParameterKey, value);
    public static void DeleteUrlSchemeParameter() => UnityEngine.PlayerPrefs.DeleteKey(UrlSchemeParameterKey);

#endregion
    
#region SPEED

    public static bool LastLoginIsSpeed => AMTools.GetPlayerPrefBool(LastLoginIsSpeedKey, false);

    public static void SetLastLoginIsSpeedKey(bool value) => AMTools.SetPlayerPrefBool(LastLoginIsSpeedKey,
        value);

#endregion

#region TUTORIAL
    /// <summary>
    /// Only the key's presence counts; the stored value is never read here.
    /// </summary>
    public static bool StartedTutorial => UnityEngine.PlayerPrefs.HasKey(StartedTutorialKey);
    public static void AddTutorialStartedPrefIfNeeded()
    {
        // Writes only when the key is missing, so repeated calls leave the existing entry
        // untouched.
        if (!UnityEngine.PlayerPrefs.HasKey(StartedTutorialKey)) UnityEngine.PlayerPrefs.SetString(StartedTutorialKey, "true");
    }
#endregion
    public static string LastAirlineCall => UnityEngine.PlayerPrefs.GetString(LastAirlineCallKey);
    /// <summary>
    /// Stores under LastAirlineCallKey plus a space and the current player id (id 42 gives
    /// "LastAirlineCall 42"), with the time as Unix seconds in decimal text. The
    /// DateTime-to-DateTimeOffset cast applies the local offset unless the DateTime kind is Utc.
    /// </summary>
    public static void SetLastAirlineInfoCall(DateTime dateTime) => UnityEngine.PlayerPrefs.SetString(LastAirlineCallKey + " " 
                                                                           + API_AM_Info._id_player, 
                                                                           ((DateTimeOffset)dateTime).ToUnixTimeSeconds().ToString());
    public static string FbAdditionalData => UnityEngine.PlayerPrefs.GetString(FbAdditionalDataKey);
    public static void SetFbAdditionalData(string fbAdditionalData) => UnityEngine.PlayerPrefs.SetString(FbAdditionalDataKey, 
        fbAdditionalData);

    /// <summary>
    /// Key names are built at call time, so the per-player entries removed are those for whatever
    /// API_AM_Info._id_player holds when this runs.
    /// </summary>
    public static void DeleteAllAccountKeys()
    {
        SettingsPlayerPrefs.DeleteGuestKey();
        UnityEngine.PlayerPrefs.DeleteKey("MailChanged");
        UnityEngine.PlayerPrefs.DeleteKey("PasswordChanged");
        UnityEngine.PlayerPrefs.DeleteKey(LastDollarAmountKey);
        UnityEngine.PlayerPrefs.DeleteKey("TutoAirlineID");
        UnityEngine.PlayerPrefs.DeleteKey("LastIDAsked");
        UnityEngine.PlayerPrefs.DeleteKey("LastConnexionGazette");
        UnityEngine.PlayerPrefs.DeleteKey("lastEventNodeTuto");
        UnityEngine.PlayerPrefs.DeleteKey("lastEventServerDateTuto");
        UnityEngine.PlayerPrefs.DeleteKey(API_AM_Info._id_player + "_LastConnexionGazette");
        UnityEngine.PlayerPrefs.DeleteKey(API_AM_Info._id_player + "_LastConnexion");
        // Also drops the Guest tag on the push-notification service, beyond local storage.
        OneSignal.DeleteTag("Guest");
    }
}
