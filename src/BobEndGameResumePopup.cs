/*
 * Shows the results screen after a game ends and offers another round. Init stores the rules of
 * the game just played and sends the score to the server. A successful reply refreshes resources
 * and notifications, then requests fresh rules. Once the rules arrive, UpdatePanels fills the
 * labels and buttons. Replaying uses either an in-house coin spend after confirmation or a
 * rewarded ad whose completion starts a new game. Every request subscribes its handlers just
 * before it is sent, and each outcome unsubscribes them; Close removes all of them.
 */
using System;
using System.Collections;
using UnityEngine;
using APIJSON.MAINTENANCE;
using APIJSON;
using static AM; // AM is the API root class

public class BobEndGameResumePopup : MicroPopup
{
	private const float DebugAdEditorDelay = 2f;

    private const string AMC = ":amc:";
    private const string AdBobGameTag = "bob_game";
    private const string PlayAgainTcTranslationKey = "GameMaintenance/Game/Recap/PlayAgainTc";
    private const string TcConfirmationTitleKey = "GameMaintenance/IntroPopup/ConfirmationPopup/Title";
    private const string TcConfirmationDescriptionKey = "GameMaintenance/IntroPopup/ConfirmationPopup/Content";
    private const string NoAircraftToRepairDescriptionKey = "GameMaintenance/Game/PlaneRecap/AllPlanesFixed";
    private const string CantPlayTranslationKey = "GameMaintenance/IntroPopup/CantPlay";

    [Header("Managers")]
    [SerializeField] private BobGameManager _gameManager;
    [SerializeField] private BobGameUIManager _uiManager;
    [SerializeField] private BobAudioManager _audioManager;

    [Header("EndGameData")]
    [SerializeField] private BobScoreData _scoreData;

    [Header("Compute Panel")]
    [SerializeField] private UIGrid _computePanelGrid;
    [SerializeField] private UILabel _nBonusLabel;
    [SerializeField] private UILabel _nBounceLabel;
    [SerializeField] private UILabel _bonusRepareAmountLabel;
    [SerializeField] private UILabel _bounceRepareAmountLabel;
    [SerializeField] private UILabel _multiplierAmountLabel;
    [SerializeField] private GameObject _toolboxBonusObject;
    [SerializeField] private UILabel _toolboxBonusLabel;

    [Header("Middle Panel")]
    [SerializeField] private Color _labelActiveColor;
    [SerializeField] private Color _labelInactiveColor;
    [SerializeField] private UILabel _totalRepareAmountLabel;
    [SerializeField] private UILabel _repareAgeAmountLabel;
    [SerializeField] private UILabel _playAgainTcLabel;
    [SerializeField] private UILabel _amCoinsLabel;
    [SerializeField] private UILabel _infoLabel;

    [Header("Buttons")]
    [SerializeField] private UIButton _playAgainAdButton;
    [SerializeField] private UIButton _playAgainTcButton;

    /// <summary>
    /// Set only by OnBobEndGameLoaded; the panel updates and GoToCheckAirplanesPopup read it, so
    /// they must not run before the score reply arrives.
    /// </summary>
    private BobEndGameResume _bobEndData;
    /// <summary>
    /// Rules of the game just played, passed to Init; they drive the conversion rates and the
    /// toolbox bonus line, while _newGameRules decides whether and at what cost a new game can
    /// start.
    /// </summary>
    private BobRules _currentGameRules;
    private BobRules _newGameRules;
    private string _bobRulesErrorMessage;

    /// <summary>
    /// Reads _newGameRules, so it is only meaningful after OnBobRulesLoaded has stored them.
    /// </summary>
    private int NewGameCost { get { return _newGameRules.costToPlay; } }
    /// <summary>
    /// Both conditions must hold: authorised and at least one aircraft concerned.
    /// </summary>
    private bool CanPlayAgain { get { return _newGameRules.isAuthorizeToPlay && _newGameRules.nbOfAircraftsConcerned > 0; } }

    /// <summary>
    /// The rules must be stored before the request, because UpdateComputePanel reads them once the
    /// two server replies have come back.
    /// </summary>
    public void Init(BobRules bobRules)
    {
        _currentGameRules = bobRules;
        SendScoreToServer();
    }

    public override void Close()
    {
        base.Close();
        // Unsubscribing here keeps a late server or ad callback from touching this popup after it
        // is closed.
        CleanRequests();
        CleanAdRequest();
    }

    private void CleanRequests()
    {
        API.Maintenance.OnBobEndGameLoaded -= OnBobEndGameLoaded;
        API.Maintenance.OnBobEndGameTimeOut -= OnBobEndGameTimeOut;
        API.User.OnBadConnection -= HandleOnBadConnectionSendScore;
        API.User.OnBadConnection -= HandleOnBadConnectionLoadRules;
    }

    private void SendScoreToServer()
    {
        // Ended by OnBobEndGameLoaded on failure, by OnBobRulesLoaded on success, or by the
        // bad-connection handler.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        API.Maintenance.OnBobEndGameLoaded += OnBobEndGameLoaded;
        API.Maintenance.OnBobEndGameTimeOut += OnBobEndGameTimeOut;
        API.User.OnBadConnection += HandleOnBadConnectionSendScore;
        // The reply arrives through OnBobEndGameLoaded, OnBobEndGameTimeOut or the user
        // bad-connection event, whichever fires first.
        API.Maintenance.BobEndGame(_scoreData.BonusPoints, _scoreData.ObtsaclePoints, _scoreData.Multiplier, _scoreData.AMCoins, _scoreData.RepareBonusTaken);
    }

    private void OnBobEndGameLoaded(BobEndGameResult bobEndGameResult)
    {
        API.Maintenance.OnBobEndGameLoaded -= OnBobEndGameLoaded;
        API.Maintenance.OnBobEndGameTimeOut -= OnBobEndGameTimeOut;
        API.User.OnBadConnection -= HandleOnBadConnectionSendScore;
        // A status of 0 marks a failed request; the error popup's close action leaves the game,
        // because the result panels cannot be filled without the resume data.
        if (bobEndGameResult.status == 0)
        {

            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(bobEndGameResult);
            ErrorPopup.Instance.AddCloseAction(_gameManager.ExitGame);
            return;
        }

        // These refresh shared state such as resources, agenda objectives, the free-game
        // notification and badges, now that the server has recorded the game.
        ResourcesUpdater.UpdateResources();
        API.Agenda.RequestAgendaEndedObjectives();
        GameNotificationHandler.instance.DisableFreeBob();
        LoadingHandler.Instance.gameNotificationHandler.RefreshBob();

        _audioManager.PlayEndGameSound();
        BadgesManager.RefreshBadges();

        _bobEndData = bobEndGameResult.resume;
        // The loader stays up because StartLoadRulesRequest begins it again, and the panels wait
        // for the new rules.
        StartLoadRulesRequest();
    }

    /// <summary>
    /// A timeout takes the same path as a lost connection, offering a retry of the score upload.
    /// </summary>
    private void OnBobEndGameTimeOut()
    {
        HandleOnBadConnectionSendScore();
    }

    private void HandleOnBadConnectionSendScore()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // Re-allows the Android back/exit behaviour in case an earlier ad flow left it blocked.
        AndroidExit.DoNotClose = false;
        API.Maintenance.OnBobEndGameLoaded -= OnBobEndGameLoaded;
        API.Maintenance.OnBobEndGameTimeOut -= OnBobEndGameTimeOut;
        API.User.OnBadConnection -= HandleOnBadConnectionSendScore;
        // The retry calls SendScoreToServer, which subscribes the handlers again; that is why they
        // were removed just above.
        ErrorPopup.DisplayConnectionError(SendScoreToServer);
    }

    private void HandleOnBadConnectionLoadRules()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
        API.User.OnBadConnection -= HandleOnBadConnectionLoadRules;
        // The retry calls StartLoadRulesRequest, which subscribes its handlers again.
        ErrorPopup.DisplayConnectionError(StartLoadRulesRequest);
    }

    private void StartLoadRulesRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        API.Maintenance.OnBobRulesLoaded += OnBobRulesLoaded;
        API.User.OnBadConnection += HandleOnBadConnectionLoadRules;
        API.Maintenance.GetBobRules();
    }

    private void OnBobRulesLoaded(BobRulesResult bobRulesResult)
    {
        API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
        API.User.OnBadConnection -= HandleOnBadConnectionLoadRules;
        if (bobRulesResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(bobRulesResult);
            ErrorPopup.Instance.AddCloseAction(_gameManager.ExitGame);
            return;
        }

        _newGameRules = bobRulesResult.rulesOfTheGame;
        // Kept so that UpdateInfoLabel can add the server's reason under the cannot-play text.
        _bobRulesErrorMessage = bobRulesResult.fullErrorMessage;

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        UpdatePanels();
    }

    private void CleanAdRequest()
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        AdHandler.OnBadConnection -= AdHandler_OnBadConnection;
    }

    private void DisplayAdd()
    {
        // Removing earlier subscriptions first keeps a repeated tap from attaching the handlers
        // twice.
        CleanAdRequest();
        // Blocks the Android exit behaviour while the ad loads or plays; each ad outcome handler
        // sets it back to false.
        AndroidExit.DoNotClose = true;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(I2.Loc.LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/Ads/LoadingAds"));
        AdHandler.FetchRewardedAd();

        AdHandler.OnBadConnection += AdHandler_OnBadConnection;
        AdHandler.OnRewardedAdFetched += AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError += AdHandler_OnFetchRewardedError;
        // Ends the loader once the ad stops loading, whether or not the fetch succeeded.
        StartCoroutine(WaitWhileLoadingAdButtons());
    }

    private void AdHandler_OnRewardedAdFetched()
    {
        // Drops the fetch and error handlers, then listens only for the ad being shown and
        // completed.
        CleanAdRequest();
        AdHandler.OnRewardedVideoCompleted += OnVideoEvent;
        AdHandler.OnShowedRewardedAd += ShowedRewardedAd;
        AdHandler.instance.ShowRewardedAd(AdBobGameTag);
    }

    private IEnumerator WaitWhileLoadingAdButtons()
    {
        // Polls once per frame until the ad is no longer loading.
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
    /// Restores the theme music after the ad and starts a new game with the ad flag set to true,
    /// but only when the tag matches AdBobGameTag.
    /// </summary>
    private void OnVideoEvent(string videoTag)
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEvent;
        AndroidExit.DoNotClose = false;
        StartBobTheme();
        if (videoTag.Equals(AdBobGameTag))
            _gameManager.PlayNewGame(true);
    }

    private void AdHandler_OnFetchRewardedError(string errorCode)
    {
        StartBobTheme();
        AndroidExit.DoNotClose = false;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        CleanAdRequest();
        ErrorPopup.DisplayAdError(errorCode);
    }

    private void AdHandler_OnBadConnection()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        CleanAdRequest();
        AndroidExit.DoNotClose = false;
        ErrorPopup.DisplayConnectionError(null);
    }

    /// <summary>
    /// All four updates run synchronously between the loader calls.
    /// </summary>
    private void UpdatePanels()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        UpdateComputePanel();
        UpdateMiddlePanel();
        UpdateInfoLabel();
        UpdateButtons();
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    private void UpdateComputePanel()
    {
        // Counts of tickets and of obstacle objects collected, as reported by the server resume.
        _nBonusLabel.text = _bobEndData.billets + " x";
        _nBounceLabel.text = _bobEndData.objects + " x";
        _multiplierAmountLabel.text = "x" + _bobEndData.finalMultiplier;

        // Each amount is shown as a percentage with two decimals; see GetTicketRepareAmount and
        // GetBouncingRepareAmount for how it is derived.
        _bonusRepareAmountLabel.text =  AMTools.FormatDecimal(GetTicketRepareAmount(), 2) + "%";
        _bounceRepareAmountLabel.text = AMTools.FormatDecimal(GetBouncingRepareAmount(), 2) + "%";

        // A non-null end date in the played game's rules is taken to mean a travel card bonus was
        // active; its multiplier then appears in the toolbox line.
        bool hadTravelCard = _currentGameRules.travelCardBonus.endDate != null;
        _toolboxBonusObject.SetActive(hadTravelCard);
        if(hadTravelCard) _toolboxBonusLabel.text = " x " + _currentGameRules.travelCardBonus.multiplier;

        // Repositioning waits one frame, so the grid lays out after the visibility change made
        // above.
        StartCoroutine(UpdateComputeGridPosition());
    }

    private void UpdateMiddlePanel()
    {
        _totalRepareAmountLabel.text = AMTools.FormatDecimal(_bobEndData.repairRate, 2) + "%";
        // #AMOUNT is replaced by the new game's cost with thousands separators.
        _playAgainTcLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(PlayAgainTcTranslationKey).Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(NewGameCost));

        // The age-repair label is only recoloured, active when the resume says a piston was used;
        // the coins label goes active when more than zero coins were earned.
        _repareAgeAmountLabel.color = _bobEndData.withPiston ? _labelActiveColor : _labelInactiveColor;
        _amCoinsLabel.color = _bobEndData.amcoins > 0 ? _labelActiveColor : _labelInactiveColor;
        _amCoinsLabel.text = AMTools.AddCurrencyAndFormat(_bobEndData.amcoins, AMC);
    }

    /// <summary>
    /// The no-aircraft message takes priority over the not-authorised message; when play is
    /// possible the label is emptied.
    /// </summary>
    private void UpdateInfoLabel()
    {
        if (_newGameRules.nbOfAircraftsConcerned == 0)
        {
            _infoLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(NoAircraftToRepairDescriptionKey);
        }
        else if (!_newGameRules.isAuthorizeToPlay)
        {
            _infoLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(CantPlayTranslationKey) + Environment.NewLine + _bobRulesErrorMessage;
        }
        else
        {
            _infoLabel.text = "";
        }
    }

    /// <summary>
    /// Both replay buttons share one condition, so they are shown or hidden together.
    /// </summary>
    private void UpdateButtons()
    {
        _playAgainAdButton.gameObject.SetActive(CanPlayAgain);
        _playAgainTcButton.gameObject.SetActive(CanPlayAgain);
    }

    private void StartBobTheme()
    {
        _audioManager.PlayBobTheme();
    }

    public void GoToCheckAirplanesPopup()
    {
        // Passes the checked aircraft and the overall repair rate from the resume to the details
        // popup.
        _uiManager.ShowRepairDetailsPopup(_bobEndData.aircraftsChecked, _bobEndData.repairRate);
    }

    public void OpenTCConfirmationPopup()
    {
        ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
        // Action1 is given the coin check and then Close; action2 only closes. #AMOUNT in the
        // content shows the cost.
        popup.Open(TcConfirmationTitleKey);
        popup.SetAction1(CheckHasEnoughTcCoins);
        popup.SetAction1(popup.Close);
        popup.SetAction2(popup.Close);
        popup.ContentUILabel.text = I2.Loc.LocalizationManager.GetTermTranslation(TcConfirmationDescriptionKey).Replace("#AMOUNT", AMTools.FormatNumberWithSeparator(NewGameCost));
    }

    public void PlayAgainUsingTc()
    {
        OpenTCConfirmationPopup();
    }

    public void PlayAgainWatchingAdd()
    {
        DisplayAdd();
    }

    private void CheckHasEnoughTcCoins()
    {
        // With a cost of 50 and 30 cards held, the overlay is opened for 20 missing cards, and its
        // delegate leaves the game.
        if (ResourcesUpdater.travelCards >= NewGameCost)
        {
            _gameManager.PlayNewGame(false);
        }
        else
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.TravelCards, NewGameCost - ResourcesUpdater.travelCards, new EventDelegate(_gameManager.ExitGame));
        }
    }

    private float GetTicketRepareAmount()
    {
        // Tickets times the per-ticket wear percent; with 7 tickets at 2% each this gives 14%.
        return GetTicketRepareRate() * _bobEndData.billets;
    }

    /// <summary>
    /// Objects are first turned into tickets and then into wear percent. For example, with 1 ticket
    /// per 4 objects (0.25), 2% per ticket and 8 objects, the result is 0.25 × 2 × 8 = 4%.
    /// </summary>
    private float GetBouncingRepareAmount()
    {
        ObjectsToTicketConversion conversionToBilllet = _currentGameRules.explainConversion.objectsToBillet;
        // The explicit float casts keep the ratio fractional; 1 ticket for 4 objects gives 0.25,
        // not 0.
        float ticketToAirsCoin = (float)conversionToBilllet.billets / (float)conversionToBilllet.objects;

        return ticketToAirsCoin * GetTicketRepareRate() * _bobEndData.objects;
    }

    /// <summary>
    /// Wear percent granted per ticket; with relatedWearPercent 10 and billets 5 it is 2.
    /// </summary>
    private float GetTicketRepareRate()
    {
        TicketsToWearConversion ticketToWearConversion = _currentGameRules.explainConversion.billetsToWear;
        return ticketToWearConversion.relatedWearPercent / ticketToWearConversion.billets;
    }

    private IEnumerator UpdateComputeGridPosition()
    {
        yield return null;
        _computePanelGrid.Reposition();
    }
}
