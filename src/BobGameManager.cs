/*
 * Drives one round of the mini-game from server setup to its end. A new game first fetches the
 * rules, unless rules are passed in, and then requests a play session whose config and server time
 * feed InitGame. StartGame releases the nut, and the round ends in FinishGame. Each request
 * subscribes its result and bad-connection handlers before sending, and both handlers unsubscribe
 * them first, so a retry from the connection popup subscribes afresh. Debug mode skips the server,
 * reuses the held rules with an empty coin config, and restarts rounds by itself while tallying
 * scores.
 */
using System.Collections;
using UnityEngine;

public class BobGameManager : MonoBehaviour
{
    #region Editor

    [Header("Data")]
    [SerializeField]
    private BooleanVariable _gameIsStarted;

    [Header("Managers")]
    [SerializeField]
    private BobScoreManager _scoreManager;
    [SerializeField]
    private BobGameUIManager _uiManager;
    [SerializeField]
    private WrenchManager _wrenchManager;
    [SerializeField]
    private BobAudioManager _audioManager;
    [SerializeField]
    private BobCameraManager _cameraManager;
    [SerializeField]
    private BobInitGameManager _initManager;
    [SerializeField]
    private BobDestroyObstacleManager _destroyObstacleManager;

    [Header("Debug")]
    [SerializeField]
    private BobDebugData _debugData;

    #endregion

    #region Properties

    public BobGameUIManager UIManager => _uiManager;

    #endregion

    #region Fields

    private APIJSON.MAINTENANCE.GameConfig _gameConfig;
    private APIJSON.MAINTENANCE.BobRules _bobRules;
    /// <summary>
    /// Server time returned with the play result; it becomes the toolbox clock's current time.
    /// </summary>
    private System.DateTime _playRequestTime;

    private bool _hasSeenAdd;

    /// <summary>
    /// When true, FinishGame starts a new round instead of showing the end popup.
    /// </summary>
    private bool _isDebugMode;
    
    #endregion


    #region Public methods --------------------------------------------------------

    /// <summary>
    /// Full path: rules request, then play request, then InitGame. Debug mode is cleared so that
    /// FinishGame shows the end popup.
    /// </summary>
    public void PlayNewGame(bool hasSeenAdd)
    {
        _isDebugMode = false;
        _hasSeenAdd = hasSeenAdd;
        StartLoadRulesRequest();
    }

    /// <summary>
    /// Skips the rules request by using the given rules; the play request still runs before
    /// InitGame.
    /// </summary>
    public void PlayNewGame(bool hasSeenAdd, APIJSON.MAINTENANCE.BobRules bobRules)
    {
        _isDebugMode = false;
        _bobRules = bobRules;
        _hasSeenAdd = hasSeenAdd;
        StartPlayRequest();
    }

    /// <summary>
    /// Needs _bobRules and _gameConfig already set, either by the server callbacks or by
    /// PlayGameDebugMode. The loading overlay opened by the requests is closed at the end, inside
    /// the init manager.
    /// </summary>
    public void InitGame()
    {
        AudioManager.Instance.CurrentMiniGamePlayed = AudioManager.MiniGamePlaying.Bob;
        AudioManager.Instance.BobAudioManager = _audioManager;
        _audioManager.PlayBobTheme();
        
        _gameIsStarted.Value = false;
        _scoreManager.ResetScore();
        _wrenchManager.Init();
        _cameraManager.Init();
        _destroyObstacleManager.Init();
        _uiManager.InitGameUI();

        // The toolbox panel shows only when the rules carry a bonus end date, with its clock
        // running from the play request time.
        if(_bobRules.travelCardBonus.endDate != null)
            _uiManager.ShowWorkshopToolBoxPanel(_bobRules, _playRequestTime);
        else
            _uiManager.HideWorkshopToolBoxPanel();

        _initManager.InitGame(_gameConfig);
    }

    public void ResetGame()
    {
        // A restart passes true for hasSeenAdd and reloads the rules from the server.
        PlayNewGame(true);
    }

    public void StartGame()
    {
        // Set before release, because FinishGame returns early while this flag is false.
        _gameIsStarted.Value = true;
        _wrenchManager.ReleaseNut();

        _uiManager.ShowPlayButton(false);

        _cameraManager.FollowNut();
    }
    
    public void FinishGame()
    {
        // Only the first call after StartGame runs the end steps; later calls in the same round
        // return here.
        if(!_gameIsStarted.Value)
            return;

        _gameIsStarted.Value = false;

        // Update UI
        _uiManager.ShowRessourcePanel(true);
        BobGameCreator.ShowAM_ContentLayout(true);
        _uiManager.ShowScorePanel(false);
        _uiManager.ShowTipPanel(false);
        _uiManager.HideWorkshopToolBoxPanel();

        _destroyObstacleManager.Stop();

        if(!_isDebugMode)
            _uiManager.ShowEndGamePopup(_bobRules);
        else
            StartCoroutine(StartNewGameDebugRoutine());
    }

    /// <summary>
    /// Waits one frame after tallying before the reset, and then two seconds before releasing the
    /// nut again.
    /// </summary>
    private IEnumerator StartNewGameDebugRoutine()
    {
        RefreshDebugData();
        yield return null;
        InitGame();
        yield return new WaitForSeconds(2.0f);
        StartGame();
    }
    
    public void ExitGame()
    {
        _audioManager.StopBobTheme(true);
        // Drops the reference to this game's audio manager that InitGame set on the global one.
        AudioManager.Instance.BobAudioManager = null;
        BobGameCreator.StopGame();
    }

    private void OnDestroy()
    {
        // Unsubscribes the result handlers so the API events don't call into a destroyed object.
        CleanRequests();
    }

    #endregion

    #region Private methods -------------------------------------------------------
    
    #region Server requests

    private void CleanRequests()
    {
        AM.API.Maintenance.OnBobPlayLoaded -= OnBobPlayRequestFinished;
        AM.API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
    }

    private void StartPlayRequest()
    {
        // The loader is closed here on a failed status, or by the init manager once InitGame
        // completes.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Maintenance.OnBobPlayLoaded += OnBobPlayRequestFinished;
        AM.API.User.OnBadConnection += HandlePlayGameRequestBadConnection;
        AM.API.Maintenance.PlayBob(_hasSeenAdd);
    }

    private void OnBobPlayRequestFinished(APIJSON.MAINTENANCE.BobPlayResult bobPlayResult)
    {
        AM.API.User.OnBadConnection -= HandlePlayGameRequestBadConnection;
        AM.API.Maintenance.OnBobPlayLoaded -= OnBobPlayRequestFinished;

        // A status of 0 means failure: the server error is shown, and closing it exits the game.
        if (bobPlayResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(bobPlayResult);
            ErrorPopup.Instance.AddCloseAction(ExitGame);
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0.0f);
        }
        else
        {
            APIJSON.MAINTENANCE.BobSession lastSession = bobPlayResult.resume;
            _playRequestTime = bobPlayResult.irlDateTime.GetDateTime();
            _gameConfig = bobPlayResult.resume.gameConfig;
            
            InitGame();
        }
    }

    private void StartLoadRulesRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Maintenance.OnBobRulesLoaded += OnBobRulesLoaded;
        AM.API.User.OnBadConnection += HandleLoadBobRulesRequestionBadConnection;
        AM.API.Maintenance.GetBobRules();
    }

    private void OnBobRulesLoaded(APIJSON.MAINTENANCE.BobRulesResult bobRulesResult)
    {
        AM.API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
        AM.API.User.OnBadConnection -= HandleLoadBobRulesRequestionBadConnection;

        if (bobRulesResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0.0f);
            ErrorPopup.DisplayErrorFromServer(bobRulesResult);
            ErrorPopup.Instance.AddCloseAction(ExitGame);
        }
        else
        {
            // Rules are stored before the play request because InitGame reads them afterwards.
            _bobRules = bobRulesResult.rulesOfTheGame;
            StartPlayRequest();
        }
    }

    private void HandleLoadBobRulesRequestionBadConnection()
    {
        AM.API.Maintenance.OnBobRulesLoaded -= OnBobRulesLoaded;
        AM.API.User.OnBadConnection -= HandleLoadBobRulesRequestionBadConnection;
        
        // The retry callback subscribes both handlers again and resends the request.
        ErrorPopup.DisplayConnectionError(new EventDelegate.Callback(StartLoadRulesRequest));
    }

    private void HandlePlayGameRequestBadConnection()
    {
        AM.API.Maintenance.OnBobPlayLoaded -= OnBobPlayRequestFinished;
        AM.API.User.OnBadConnection -= HandlePlayGameRequestBadConnection;

        ErrorPopup.DisplayConnectionError(new EventDelegate.Callback(StartPlayRequest));
    }
    
    #endregion

    #region Debugging

    public void PlayGameDebugMode()
    {
        // Runs a round with no server call, using a config with an empty coin list so no coins are
        // placed, plus the rules already held.
        _isDebugMode = true;
        _gameConfig = GetDebugConfig();
        _bobRules = GetDebugRules();
        _debugData.Init();

        InitGame();
        StartGame();
    }

    public void StopDebugMode()
    {
        _isDebugMode = false;
    }

    private void RefreshDebugData()
    {
        // Adds the finished round's score to the debug totals. Multipliers 1, 2 and 4 are counted
        // in slots 0, 1 and 2, and any other value is not counted.
        BobScoreData lastScore = _scoreManager.GetScoreData();

        _debugData.NGame++;
        _debugData.BonusPoints += lastScore.BonusPoints;
        _debugData.ObtsaclePoints += lastScore.ObtsaclePoints;

        if(lastScore.Multiplier == 1)
            _debugData.Multipliers[0]++;

        if (lastScore.Multiplier == 2)
            _debugData.Multipliers[1]++;

        if (lastScore.Multiplier == 4)
            _debugData.Multipliers[2]++;
    }

    private APIJSON.MAINTENANCE.GameConfig GetDebugConfig()
    {
        return new APIJSON.MAINTENANCE.GameConfig()
        {
            amcoins = new APIJSON.MAINTENANCE.AmCoinConfig[0],
        };
    }

    private APIJSON.MAINTENANCE.BobRules GetDebugRules()
    {
        return _bobRules;
    }

    #endregion

    #endregion
}
