/*
 * Runs the game-mode choice shown before registration: the tycoon button calls SelectMode(true)
 * and the pro button calls SelectMode(false), and that flag is stored in API_AM_Info.IsSpeed.
 * Selecting shows the loader, then either requests the server list first or subscribes at once.
 * After a successful subscribe, the account is authenticated with the returned email and password.
 * Each callback removes its own handlers from AM.API.User before acting, so a response reaches
 * this popup only once. The popup closes right after the requests start, so the callbacks run
 * while it is closed.
 */
using System.Collections.Generic;
using APIJSON.GLOBAL;
using FullScreenLoader;
using I2.Loc;
using UnityEngine;


public class ChooseGameModePopup : MicroPopup
{
    private const string LowNetworkTranslationKey = "Start/LowNetwork";
    private const string RegistrationErrorKey = "Start/LoaderPrefabFullScreen/Bot/Error18";
    private const string AcceleratedTimeKey = "Popup/Tuto/ChooseGameMode/AcceleratedTime";
    private const string ExampleTextKey = "Popup/Tuto/ChooseGameMode/ExampleText";

    /// <summary>
    /// Put in place of #VALUE in the professional example and the accelerated-time labels, so
    /// "#VALUE" becomes "7".
    /// </summary>
    private const int TimeMultiplier = 7;
    private const int ExampleHourTime = 7;

    [SerializeField] private GameObject _proDisabled;
    [SerializeField] private GameObject _tycoonDisabled;

    [Header("Labels")]
    [SerializeField] private UILabel _professionalExampleLabel;
    [SerializeField] private UILabel _tycoonExampleLabel;
    [SerializeField] private UILabel _acceleratedTimeLabel;

    [Header("Buttons")]
    [SerializeField] private UIElementToggler _proToggler;
    [SerializeField] private UIElementToggler _tycoonToggler;
    [SerializeField] private UIButton _proButton;
    [SerializeField] private UIButton _tycoonButton;

    [Header("Recommended")]
    [SerializeField] private GameObject _recommandedPro;
    [SerializeField] private GameObject _recommandedTycoon;

    public override void Open(string overrideTitleTranslationKey = "")
    {
        base.Open();
        TranslateLabels();

        // Clearing the lists before adding keeps one handler per button; without it each reopen
        // would add another, and one click would call SelectMode once for every past Open.
        _proButton.onClick.Clear();
        _tycoonButton.onClick.Clear();

        EventDelegate.Add(_proButton.onClick, () => SelectMode(false));
        EventDelegate.Add(_tycoonButton.onClick, () => SelectMode(true));
    }

    public void RecommendPro(bool recommend)
    {
        _recommandedPro.SetActive(recommend);
    }

    public void RecommendTycoon(bool recommend)
    {
        _recommandedTycoon.SetActive(recommend);
    }

    /// <summary>
    /// The toggler and the disabled overlay are always set to opposite states, so only one of them
    /// shows.
    /// </summary>
    public void EnableTycoon(bool enable)
    {
        _tycoonToggler.Enable(enable);
        _tycoonDisabled.SetActive(!enable);
    }

    public void EnablePro(bool enable)
    {
        _proToggler.Enable(enable);
        _proDisabled.SetActive(!enable);
    }

    /// <summary>
    /// Both example labels read the same term and differ only in the number put in: 7 for
    /// professional, 1 for tycoon.
    /// </summary>
    private void TranslateLabels()
    {
        _professionalExampleLabel.text = LocalizationManager
            .GetTermTranslation(ExampleTextKey)
            .Replace("#VALUE", TimeMultiplier.ToString());

        _tycoonExampleLabel.text = LocalizationManager.
            GetTermTranslation(ExampleTextKey)
            .Replace("#VALUE", 1.ToString());

        _acceleratedTimeLabel.text = LocalizationManager
            .GetTermTranslation(AcceleratedTimeKey)
            .Replace("#VALUE", TimeMultiplier.ToString());
    }

    public void SelectMode(bool isSpeed)
    {
        StartLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Start/RegisterInProgress"));

        // Apply choice
        API_AM_Info.IsSpeed = isSpeed;

        // The analytics step is sent only while the tutorial-started pref is unset.
        if (!AMPlayerPrefs.StartedTutorial)
        {
            AMTools.AnalyticsTrackEvent("step3_gamemode", parameters: new Dictionary<string, object>
            {
                { "selected_mode", isSpeed ? "tycoon" : "pro" },
            });
        }

        // With no server list yet, subscription waits for OnServerListGot; otherwise it is
        // requested here directly.
        if (AM.API.User.CurrentServerList == null)
        {
            AM.API.User.OnServerListGot += OnServerListGot;
            AM.API.User.OnServerListFailed += OnServerListRequestFailed;
            AM.API.User.RequestServerList();
        }
        else
        {
            AM.API.User.OnSubscribeSuccess += OnSubscribeSuccess;
            AM.API.User.OnSubscribeFailed += OnSubscribeFailed;
            AM.API.User.RequestSubscribe();
        }
        Close();
    }

    public void OnServerListGot()
    {
        // Removes both server-list handlers first, so a later list response cannot start a second
        // subscribe.
        CleanRequestServerDelegates();

        AM.API.User.OnSubscribeSuccess += OnSubscribeSuccess;
        AM.API.User.OnSubscribeFailed += OnSubscribeFailed;
        AM.API.User.RequestSubscribe();
    }

    /// <summary>
    /// Clears the loader, because no subscribe follows, and shows the no-server notice on the
    /// launch screen.
    /// </summary>
    public void OnServerListRequestFailed()
    {
        CleanRequestServerDelegates();
        StartLoader.StaticKillLoading();
        LaunchScreen.Instance.SetWelcomeText(LocalizationManager.GetTermTranslation("Start/NoServerFoundNotice"));
    }

    private void OnSubscribeSuccess(BaseMessage node, string email, string password)
    {
        AM.API.User.OnSubscribeSuccess -= OnSubscribeSuccess;
        AM.API.User.OnSubscribeFailed -= OnSubscribeFailed;

        // A status of 0 takes the failure path: error code 408 picks the low-network text, and any
        // other code picks the generic registration error.
        if (node.status == 0)
        {
            StartLoader.StaticKillLoading();
            LaunchScreen.Instance.SetWelcomeText(LocalizationManager.GetTermTranslation(node.errorCode == 408 ? LowNetworkTranslationKey : RegistrationErrorKey));
            return;
        }

        // Set GUEST accountKey
        SettingsPlayerPrefs.SetGuestKey("GUEST");

        // Log on OneSignal Manager
        OneSignal.SendTag("Guest", "Guest");

        // Connecting to user account
        AM.API.User.OnLoginSuccess += Connection.HandleOnLoginSuccess;
        // Login results are handled by Connection rather than this popup, which has already
        // closed.
        AM.API.User.OnLoginFailed += Connection.HandleOnLoginFailed;
        AM.API.User.Authenticate(email, password, $"Login after subscribe: {email}");

        // If tutorial is not started, add tutorial_started = true once
        AMPlayerPrefs.AddTutorialStartedPrefIfNeeded();
    }

    /// <summary>
    /// Mirrors the failure branch of OnSubscribeSuccess: handlers off, loader off, generic
    /// registration error shown.
    /// </summary>
    private void OnSubscribeFailed()
    {
        AM.API.User.OnSubscribeSuccess -= OnSubscribeSuccess;
        AM.API.User.OnSubscribeFailed -= OnSubscribeFailed;
        StartLoader.StaticKillLoading();
        LaunchScreen.Instance.SetWelcomeText(LocalizationManager.GetTermTranslation(RegistrationErrorKey));
    }

    private void CleanRequestServerDelegates()
    {
        AM.API.User.OnServerListGot -= OnServerListGot;
        AM.API.User.OnServerListFailed -= OnServerListRequestFailed;
    }

}
