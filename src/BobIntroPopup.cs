/*
 * Pre-game popup that fetches the current rules from the server and shows whether the player can
 * start. It also shows what a start costs and whether a workshop toolbox bonus is running. Init
 * sends the rules request, and its reply fills the description, the buttons and the workshop
 * panel. Starting a game goes through one of three paths: a direct free start, a confirmed spend
 * of in-house coins, or a rewarded ad. Each path ends in PlayBob, which starts the game and closes
 * all popups. Clean removes the rules and ad subscriptions when the popup is torn down.
 */
using System;
using System.Collections;
using UnityEngine;
using APIJSON.MAINTENANCE;
using static AM; // AM is the API root class

public class BobIntroPopup : AMPopupStandard
{
    private const float DebugAdEditorDelay = 2f;
    /// <summary>
    /// Multiplier shown in the pitch for the toolbox when the player does not own one; a running
    /// bonus shows the server's multiplier instead.
    /// </summary>
    private const int ToolBoxBaseMultiplier = 3;

    private const string AdBobGameTag = "bob_game";
    private const string LoadingAdsKey = "Popup/SlotCockpitPopup/Ads/LoadingAds";
    private const string DescriptionTranslationKey = "GameMaintenance/IntroPopup/Description";
    private const string CantPlayTranslationKey = "GameMaintenance/IntroPopup/CantPlay";
    private const string AlreadyPlayedDescriptionTranslationKey = "GameMaintenance/IntroPopup/AlreadyPlayedDescription";
    private const string UseTcTranslationKey = "GameMaintenance/IntroPopup/UseTCButton";
    private const string WaitTranslationKey = "GameMaintenance/IntroPopup/Wait";
    private const string ToolBoxTranslationKey = "GameMaintenance/IntroPopup/BoxToolDescription";
    private const string ToolBoxHaveTranslationKey = "GameMaintenance/IntroPopup/HaveToolBox/Description";
    private const string NoAircraftTranslationKey = "GameMaintenance/IntroPopup/NoAircraft";
    private const string TcConfirmationTitleKey = "GameMaintenance/IntroPopup/ConfirmationPopup/Title";
    private const string TcConfirmationDescriptionKey = "GameMaintenance/IntroPopup/ConfirmationPopup/Content";

    [Header("Labels")]
    [SerializeField] private UILabel _useTCLabel;
    [SerializeField] private UILabel _description;

    [Header("Buttons")]
    [SerializeField] private UIStateSwitcher _playButtonSwitcher;
    [SerializeField] private GameObject _useTcCoinsObject;

    [Header("Workshop Bonus")]
    [SerializeField] private UIStateSwitcher _workshopPanelSwitcher;
    [SerializeField] private GameObject _workshopPanel;
    [SerializeField] private UILabel _haveToolBoxLabel;
    [SerializeField] private UILabel _haveNotToolBoxLabel;
    [SerializeField] private UIClock _workshopClock;

    /// <summary>
    /// Every field below is filled by OnBobRulesLoaded; the Init* methods read them, so they must
    /// run only after that reply.
    /// </summary>
    private BobRules _bobRules;
    private DateTime _requestTime;
    private string _bobRulesErrorMessage;
    private TimeSpan _remainingWaitingTime;

    /// <summary>
    /// Both conditions must hold: authorised by the server and at least one aircraft concerned.
    /// </summary>
    private bool CanPlay { get { return _bobRules.isAuthorizeToPlay && _bobRules.nbOfAircraftsConcerned > 0; } }

    public override void Init()
    {
        base.Init();
        RequestBobRules();
        // Ad permissions are requested up front, so a later DisplayAdd can fetch an ad.
        AdHandler.AskAdPermissions();
    }

    private void InitPopup()
    {
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_bob");
        InitDescription();
        InitButtons();
        InitWorkshopPanel();
    }

    private void InitDescription()
    {
        // Checks run in priority order: not authorised (with the server's reason), no aircraft, a
        // free game with the aircraft count, and otherwise the already-played text with the time
        // left until the next free game.
        string result = "";

        if (!_bobRules.isAuthorizeToPlay)
        {
            result = I2.Loc.LocalizationManager.GetTermTranslation(CantPlayTranslationKey);
            result += Environment.NewLine + _bobRulesErrorMessage;
        }
        else if (_bobRules.nbOfAircraftsConcerned == 0)
        {
            result = I2.Loc.LocalizationManager.GetTermTranslation(NoAircraftTranslationKey);
        }
        else if (_bobRules.isFreeGame)
        {
            result = I2.Loc.LocalizationManager.GetTermTranslation(DescriptionTranslationKey).Replace("#NBPLANE#", AMTools.FormatNumberWithSeparator(_bobRules.nbOfAircraftsConcerned));
        }
        else
        {
            result = I2.Loc.LocalizationManager.GetTermTranslation(AlreadyPlayedDescriptionTranslationKey).Replace("#TIME#", AMTools.FormatTime(_remainingWaitingTime, false));
        }

        _description.text = result;
    }

    private void InitButtons()
    {
        // The coin button appears only when a game can start and it is not free; the play switcher
        // state is Normal for a free game and Active otherwise.
        _playButtonSwitcher.gameObject.SetActive(CanPlay);
        _useTcCoinsObject.SetActive(!_bobRules.isFreeGame && CanPlay);

        if (CanPlay)
        {
            _playButtonSwitcher.SetState(_bobRules.isFreeGame ? UIStateSwitcher.State.Normal : UIStateSwitcher.State.Active);
            _useTCLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(UseTcTranslationKey).Replace("#PRICE#", AMTools.FormatNumberWithSeparator(_bobRules.costToPlay));
        }
    }

    private void InitWorkshopPanel()
    {
        // A running travel card bonus (non-null end date) takes priority. Its clock starts at the
        // server time of the reply and spans the bonus start and end dates. Otherwise the toolbox
        // offer appears if the workshop has one available, and the panel is hidden if neither
        // applies.
        if (_bobRules.travelCardBonus.endDate != null)
        {
            _workshopPanel.SetActive(true);
            _workshopPanelSwitcher.SetState(UIStateSwitcher.State.Active);
            _haveToolBoxLabel.text = I2.Loc.LocalizationManager.GetTranslation(ToolBoxHaveTranslationKey).Replace("#VALUE", (_bobRules.travelCardBonus.multiplier.ToString()));
            _workshopClock.Init(_requestTime, _bobRules.travelCardBonus.startDate.GetDateTime(), _bobRules.travelCardBonus.endDate.GetDateTime());
        }
        else if (_bobRules.workshop.hasSuperBobAvailable)
        {
            _workshopPanel.SetActive(true);
            _workshopPanelSwitcher.SetState(UIStateSwitcher.State.Normal);
            _haveNotToolBoxLabel.text = I2.Loc.LocalizationManager.GetTranslation(ToolBoxTranslationKey).Replace("#VALUE", (ToolBoxBaseMultiplier).ToString());
        }
        else
        {
            _workshopPanel.SetActive(false);
        }
    }

    protected override void Clean()
    {
        base.Clean();
        CleanRequests();
    }

    private void CleanRequests()
    {
        CleanAdRequest();
        API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
    }

    private void RequestBobRules()
    {
        // The handler is subscribed only once here; StartRequestBobRules is given as the retry
        // action, so a retry resends the request without subscribing again.
        API.Maintenance.OnBobRulesLoaded += OnBobRulesLoaded;
        SetRetryAction(StartRequestBobRules);
        StartRequestBobRules();
    }

    private void StartRequestBobRules()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        API.Maintenance.GetBobRules();
    }

    private void OnBobRulesLoaded(BobRulesResult bobRulesResult)
    {
        API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
        // A status of 0 marks failure; closing the error popup also closes this popup, since there
        // are no rules to show.
        if (bobRulesResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(bobRulesResult);
            ErrorPopup.Instance.AddCloseAction(AMPopupManager.ClosePopup);
        }
        else
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            // The server's time is kept so that the workshop clock counts from it rather than from
            // the device clock.
            _requestTime = bobRulesResult.irlDateTime.GetDateTime();
            _bobRules = bobRulesResult.rulesOfTheGame;
            _bobRulesErrorMessage = bobRulesResult.fullErrorMessage;
            DateTime nextFreeGame = bobRulesResult.rulesOfTheGame.nextFreeGame.GetDateTime();
            DateTime irl = bobRulesResult.GetIrlDateTime();
            // Time until the next free game, taken as the difference between two server-supplied
            // times; it is shown in the already-played description.
            _remainingWaitingTime = nextFreeGame - irl;
            InitPopup();
        }
    }

    public void UseTcCoins()
    {
        OpenTCConfirmationPopup();
    }

    private void CheckHasEnoughTcCoins()
    {
        int cost = _bobRules.costToPlay;

        // When cards are short, the overlay is asked for the difference; a cost of 50 with 30 held
        // requests 20.
        if (ResourcesUpdater.travelCards >= cost)
        {
            PlayBobWithoutAdd();
        }
        else
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, cost - ResourcesUpdater.travelCards);
        }
    }

    public void GoToWorkshop()
    {
        PopupOpener.OpenShopWorkshop();
    }

    public void OpenTCConfirmationPopup()
    {
        ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
        // Action1 is given the coin check and then Close; action2 only closes. #AMOUNT in the
        // content is the cost to play.
        popup.SetAction1(CheckHasEnoughTcCoins);
        popup.SetAction1(popup.Close);
        popup.SetAction2(popup.Close);
        popup.ContentUILabel.text = I2.Loc.LocalizationManager.GetTermTranslation(TcConfirmationDescriptionKey).Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(_bobRules.costToPlay));
        popup.Open(TcConfirmationTitleKey);
    }

    public void PlayBobWithoutAdd()
    {
        PlayBob(false);
    }

    private void PlayBob(bool withAd)
    {
        // The rules are passed to the game creator; every popup is then closed so that the game
        // takes over the screen.
        BobGameCreator.StartGame(withAd, _bobRules);
        AMPopupManager.CloseAllPopup();
    }

    private void CleanAdRequest()
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        AdHandler.OnBadConnection -= AdHandler_OnBadConnection;
    }

    public void DisplayAdd()
    {
        // Earlier subscriptions are cleared first, so a repeated tap cannot attach the handlers
        // twice; the exit block set next is lifted by the completion, bad-connection and
        // fetch-error handlers.
        CleanAdRequest();
        AndroidExit.DoNotClose = true;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(I2.Loc.LocalizationManager.GetTermTranslation(LoadingAdsKey));
        AdHandler.FetchRewardedAd();

        AdHandler.OnBadConnection += AdHandler_OnBadConnection;
        AdHandler.OnRewardedAdFetched += AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError += AdHandler_OnFetchRewardedError;
        // Ends the loader once the ad is no longer loading, whether the fetch succeeded or failed.
        StartCoroutine(WaitWhileLoadingAdButtons());
    }

    private void AdHandler_OnBadConnection()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        CleanAdRequest();
        AndroidExit.DoNotClose = false;
        ErrorPopup.DisplayConnectionError(null);
    }

    private void AdHandler_OnRewardedAdFetched()
    {
        // Once an ad is fetched, only the shown and completed events stay subscribed before the ad
        // plays under AdBobGameTag.
        CleanAdRequest();
        AdHandler.OnRewardedVideoCompleted += OnVideoEvent;
        AdHandler.OnShowedRewardedAd += ShowedRewardedAd;
        AdHandler.instance.ShowRewardedAd(AdBobGameTag);
    }

    private IEnumerator WaitWhileLoadingAdButtons()
    {
        while (AdHandler.IsRewardedAdLoading)
        {
            yield return null;
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    private void ShowedRewardedAd(string videoTag)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
    }

    /// <summary>
    /// The game starts only when the completed ad carries AdBobGameTag; the handler unsubscribes
    /// itself in every case.
    /// </summary>
    private void OnVideoEvent(string videoTag)
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        AndroidExit.DoNotClose = false;
        if (videoTag.Equals(AdBobGameTag))
            PlayBob(true);
    }

    private void AdHandler_OnFetchRewardedError(string errorCode)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        CleanAdRequest();
        AndroidExit.DoNotClose = false;
        ErrorPopup.DisplayAdError(errorCode);
    }
}
