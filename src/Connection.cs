/*
 * Drives sign-in, sign-out, account switching and account reset. Connect readies the local
 * database, then Login picks a source of credentials: a passed login and password pair, else
 * stored pro or speed credentials, else a Google Monkey Testing origin parameter, else the launch
 * screen. Login subscribes to the user API's success and failure events, and the success, failure,
 * offline and fallback paths all unsubscribe them again. The static fields hold the last player
 * id, base URL and token, so the push-token callback and SwitchAccount can reuse them.
 * SwitchAccount and a successful reset log out without erasing stored credentials, then call
 * Connect again.
 */
using System;
using static AM; // AM is the API root class
using Facebook.Unity;
using GooglePlayGames;
using I2.Loc;
using UnityEngine;

public static class Connection
{
    private static API_AM_USER API_AM_USER { get { return AM.API.User; } } // the newer static form, joined to AM.API.User
    private static API_AM_ACCOUNT API_AM_ACCOUNT { get { return AM.API.Account; } } // the newer static form, joined to AM.API.Account
    /// <summary>
    /// Set by Logout and SaveAccountDetails, and read by OnPushTokenUnregistered and SwitchAccount,
    /// so the latest writer wins.
    /// </summary>
    private static int _lastID;
    private static string _baseURL;
    private static string _token;

    /// <summary>
    /// Empty arguments make Login fall back to stored credentials. SwitchAccount and
    /// ResetAccountFinished rely on this to sign back in.
    /// </summary>
    public static void Connect(string defaultLogin = "", string defaultMdp = "")
    {
        DatabaseHandler.InitDatabaseIfNeeded();
        Login(defaultLogin, defaultMdp);
    }

    private static void Login(string defaultLogin = "", string defaultMdp = "")
    {
        var launchScreen = LaunchScreen.Instance;

        // Subscribed before any Authenticate call so the response reaches these handlers.
        API_AM_USER.OnLoginSuccess += HandleOnLoginSuccess;
        API_AM_USER.OnLoginFailed += HandleOnLoginFailed;

        bool noGPGCredentials;
        bool noLocalCredentials;

        bool localProCredentialsExists = DatabaseHandler.LoginKeyExists();
        bool localSpeedCredentialsExists = DatabaseHandler.SpeedLoginKeyExists();

        //IF NULL CREDENTIALS FROM GPG AND LOCAL EXISTS
        if ((noGPGCredentials = AMTools.IsNullEmpty(defaultLogin)) || (noLocalCredentials = AMTools.IsNullEmpty(defaultMdp)))
        {
            // Reached when either argument is empty; because of the ||, noLocalCredentials is
            // assigned only when the login is present. If no stored key exists, nothing happens
            // here and control falls through to the Monkey Testing check.
            if (localProCredentialsExists || localSpeedCredentialsExists)
            {
                FillLoadingGaugeIfNeeded(0.8f, "Start/LoaderPrefabFullScreen/Bot/Error1");
                
                // Offline: the inputs are still filled from storage and the no-connection message
                // is shown instead of authenticating.
                if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
                {
                    NoConnectionManagement(launchScreen, localProCredentialsExists,
                        localSpeedCredentialsExists, out var loginText, out var passwordText);
                    return;
                }
                
                // When both pro and speed keys exist, the last login type decides which pair is
                // sent.
                GetCredentialsFromDatabaseAndFillCredentialsInputs(launchScreen, localProCredentialsExists, localSpeedCredentialsExists, out var login, out var password);

                API_AM_USER.Authenticate(login, password,
                    "Login from local: " + login + " and GPS contains:" +
                    defaultLogin);

                return;
            }
        }
        
        //IF CREDENTIALS FROM GPG EXIST
        else if (!noGPGCredentials && !noLocalCredentials)
        {
            // Reached only when both arguments are non-empty. The loader is ended before the
            // offline path, but it stays up while Authenticate runs.
            FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
            FillLoadingGaugeIfNeeded(0.8f, "Start/LoaderPrefabFullScreen/Bot/Error1");

            if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
            {
                FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
                NoConnectionManagement(launchScreen, localProCredentialsExists,
                    localSpeedCredentialsExists, out string loginText, out string passwordText);
                return;
            }

            API_AM_USER.Authenticate(defaultLogin, defaultMdp,
                "Login from GPG: " + defaultLogin + " Nothing in local");
            return;
        }
        
        // Google Monkey Testing auto login if set.
        if (OriginManager.OriginParameter.Contains("GoogleMonkeyTesting"))
        {
            // Reached when an argument is missing and no stored key exists.
            GoogleMonkeyTestingAutoConnection(launchScreen);
            return;
        }
        
        /// ELSE => Cannot connect => Display "Connectez vous" panel
        UnregisterLoginDelegates();
        // No credential source is left, so no Authenticate call follows and the handlers
        // subscribed above must be removed here.
        DisplayLaunchScreen(LocalizationManager.GetTermTranslation("LaunchScreen/Welcome"));
    }

    /// <summary>
    /// Removes the login handlers, prefills the inputs from storage, then shows the no-connection
    /// message. It is also reached from the passed-credentials path, where no stored key may exist.
    /// </summary>
    private static void NoConnectionManagement(LaunchScreen launchScreen, 
        bool proLoginKeyExists, bool speedLoginKeyExists, out string loginText, out string passwordText)
    {
        UnregisterLoginDelegates();
        GetCredentialsFromDatabaseAndFillCredentialsInputs(launchScreen, proLoginKeyExists, speedLoginKeyExists, out loginText, out passwordText);
        DisplayLaunchScreen(LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error15"));
    }

    private static void GetCredentialsFromDatabaseAndFillCredentialsInputs(LaunchScreen launchScreen,
        bool proLoginKeyExists, bool speedLoginKeyExists,
        out string loginText, out string passwordText)
    {
        // Both keys present: AMPlayerPrefs.LastLoginIsSpeed picks speed, otherwise pro. Only pro:
        // pro. The final branch reads speed credentials, also when neither key exists.
        if (proLoginKeyExists && speedLoginKeyExists)
        {
            if (AMPlayerPrefs.LastLoginIsSpeed)
            {
                GetLoginAndPasswordTexts(out loginText, out passwordText, DatabaseHandler.GetSpeedCredentials());
            }
            else
            {
                GetLoginAndPasswordTexts(out loginText, out passwordText, DatabaseHandler.GetProCredentials());
            }

        }
        else if (proLoginKeyExists)
        {
            GetLoginAndPasswordTexts(out loginText, out passwordText, DatabaseHandler.GetProCredentials());
        }
        else
        {
            GetLoginAndPasswordTexts(out loginText, out passwordText,
                DatabaseHandler.GetSpeedCredentials());
        }   

        launchScreen.UpdateEmailAndPasswordInputs(loginText, passwordText);
    }

    /// <summary>
    /// Item1 of the tuple is taken as the login and Item2 as the password.
    /// </summary>
    private static void GetLoginAndPasswordTexts(out string loginText, out string passwordText, (string, string) credentials)
    {
        var (item1, item2) = credentials;
        loginText = item1;
        passwordText = item2;
    }

    private static void FillLoadingGaugeIfNeeded(float loadingValue, string loadingTextTranslationKey)
    {
        LoadingScreen.UpdateLoadingInfo(loadingValue, LocalizationManager.GetTermTranslation(loadingTextTranslationKey));
    }

    private static void DisplayLaunchScreen(string message)
    {
        // A null message falls back to the Error3 term.
        LoadingHandler.Instance.ShowLaunchScreenWithMessage(message ?? LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error3"));
    }

    private static void GoogleMonkeyTestingAutoConnection(LaunchScreen launchScreen)
    {
        // Expects at least three '/'-separated segments. For example,
        // "GoogleMonkeyTesting/user/pass" gives email "user" and password "pass".
        var monkeyCredentialsParameters = OriginManager.OriginParameter.Split('/');

        var email = monkeyCredentialsParameters[1];
        var password = monkeyCredentialsParameters[2];

        launchScreen.UpdateEmailAndPasswordInputs(email, password);

        API_AM_USER.Authenticate(email, password, "");
    }

    public static void HandleOnLoginSuccess()
    {
        // Unsubscribed first so a later Authenticate call does not run these handlers again.
        UnregisterLoginDelegates();
        RequestAllLoadings();
    }

    private static void RequestAllLoadings()
    {
        AMPlayerPrefs.AddTutorialStartedPrefIfNeeded();
        
        LoadingHandler.Instance.RequestAllLoading();
        LoadingScreen.SetIconMode(API_AM_Info.IsSpeed);
        LaunchScreen.Instance.SetIconMode(API_AM_Info.IsSpeed);
        
        // The origin parameter is cleared after opening the painter, so it opens only once.
        if(OriginManager.OriginParameter.Contains("amPainterLogin"))
        {
            ExternalAppDeepLinkingManager.Instance.OpenPainter();            
            OriginManager.OriginParameter = "";
        }
    }

    public static void HandleOnLoginFailed(int code, string message = null)
    {
        UnregisterLoginDelegates();
        // A null message falls back to the Error3 term, as in DisplayLaunchScreen.
        LoadingHandler.Instance.ShowLaunchScreenWithMessage(message ?? LocalizationManager.GetTermTranslation("Start/LoaderPrefabFullScreen/Bot/Error3"));
    }
    
    private static void UnregisterLoginDelegates()
    {
        API_AM_USER.OnLoginSuccess -= HandleOnLoginSuccess;
        API_AM_USER.OnLoginFailed -= HandleOnLoginFailed;
    }

    /// <summary>
    /// deleteLoginAndPassword keeps or erases stored credentials and the cloud save.
    /// goBackToLaunchScreen swaps the menu root for the start object.
    /// </summary>
    public static void Logout(int id, string logoutBaseURL, string token, bool deleteLoginAndPassword = true,
        bool goBackToLaunchScreen = true)
    {
        AM.SendEvent("Logout", -1);
        AudioManager.Instance.StartIntroTheme();
        WordOfTheDayReconnectionPopup.Instance.CleanContent();

        AMPlayerPrefs.DeleteAllAccountKeys();
        
        // The id, URL and token are stored so OnPushTokenUnregistered can delete tokens for the
        // same account once the unregister response arrives.
        API_AM_USER.UnregisterPushToken(id, logoutBaseURL, token);
        _lastID = id;
        _baseURL = logoutBaseURL;
        _token = token;
        API_AM_USER.OnPushTokenUnregistered += OnPushTokenUnregistered;

        // SwitchAccount, CreateAccountWithSwitch and ResetAccountFinished all pass false here, so
        // the next Connect can sign in from storage.
        if (deleteLoginAndPassword)
        {
            DeleteCloudSavesIfNeeded();
            DatabaseHandler.DeleteLoginAndPassword();
        }

        var loadingHandler = LoadingHandler.Instance;
        loadingHandler.gameNotificationHandler.Reset();

        if (goBackToLaunchScreen)
        {
            loadingHandler.EnableMenuRoot(false);
            loadingHandler.EnableStartObject(true);
        }

        AirlineInfo.ClearInfo();
        AMTools.ClearLocalizationValues();

        // Premium status is reset to NONE before Crashlytics is updated and listeners are
        // notified, so both see the logged-out state.
        API_AM_Info.PremiumStatus = API_AM_Info.PremiumSubscriptionStatus.NONE;
        CrashlyticsCustomKeys.SetAMPlusKey(API_AM_Info.IsAMPlus);
        API_AM_USER.InvokeAmPlusStatusUpdated();
    }

    private static void OnPushTokenUnregistered(APIJSON.GLOBAL.BaseMessage message)
    {
        // One-shot handler: it unsubscribes itself before deleting tokens with the values saved by
        // the most recent Logout or SaveAccountDetails.
        API_AM_USER.OnPushTokenUnregistered -= OnPushTokenUnregistered;
        API_AM_ACCOUNT.DeleteTokens(_lastID, _baseURL, _token);
    }

    private static void DeleteCloudSavesIfNeeded()
    {
        // Without an authenticated Play Games user there is no cloud save to remove.
        if (!Social.localUser.authenticated)
        {
            return;
        }

        var savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // Speed and pro accounts use separate save slots, "loginSpeed" and "login".
        var saveName = API_AM_Info.IsSpeed ? "loginSpeed" : "login";

        savedGameClient.OpenWithAutomaticConflictResolution(saveName,
            GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
            GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) =>
            {
                // The save is deleted only when opening it succeeds; any other status leaves it in
                // place.
                if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
                {
                    savedGameClient.Delete(game);
                }
            });
    }

    public static void SaveAccountDetails(int id, string baseURL, string token)
    {
        _lastID = id;
        _baseURL = baseURL;
        _token = token;
    }
    
    /// <summary>
    /// Logs out with the saved account values, keeping credentials and staying on the current
    /// screen. The empty Connect arguments then make Login authenticate from storage.
    /// </summary>
    public static void SwitchAccount()
    {
        Logout(_lastID, _baseURL, _token, false, false);
        LoadingHandler.ClearBFA();
        Connection.Connect("", "");
    }

    /// <summary>
    /// Logs out the current player, keeps stored credentials and returns to the launch screen, then
    /// opens the game-mode chooser with the tycoon preference.
    /// </summary>
    public static void CreateAccountWithSwitch(bool tycoon)
    {
        Logout(API_AM_Info._id_player, API_AM_Info.BASE_URL,
            API_AM_Info._access_token, false);

        LaunchScreen.Instance.OpenChooseGameModePopupWithPref(tycoon);
    }

    public static void ResetAccount()
    {
        // Both handlers stay subscribed until ResetAccountFinished, so a retry after a bad
        // connection still finishes the flow.
        API_AM_ACCOUNT.OnAccountReset += ResetAccountFinished;
        API_AM_USER.OnBadConnection += ResetHandleOnBadConnection;
        RequestResetAccount();
    }

    private static void RequestResetAccount()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        API_AM_ACCOUNT.ResetAccount();
    }

    private static void ResetHandleOnBadConnection()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
        // The popup is given RequestResetAccount as its retry action, which shows the loader and
        // sends the request again.
        ErrorPopup.DisplayConnectionError(RequestResetAccount);
    }

    private static void ResetAccountFinished(APIJSON.ACCOUNT.RESET.Reset reset)
    {
        API_AM_ACCOUNT.OnAccountReset -= ResetAccountFinished;
        API_AM_USER.OnBadConnection -= ResetHandleOnBadConnection;

        // Status 0 is treated as a server error. The loader is ended and the error is shown, with
        // no logout.
        if (reset.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0);
            ErrorPopup.DisplayErrorFromServer(reset);
            return;
        }

        StartLoader.StaticBeginLoading("");

        Logout(API_AM_Info._id_player, API_AM_Info.BASE_URL,
            API_AM_Info._access_token, false);

        // The session is cleared and Connect is called with empty arguments, so sign-in runs again
        // from stored credentials.
        Connect("", "");
    }

}
