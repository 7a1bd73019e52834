/*
 * Fetches the wheel rules from the server, shows the standard or platinum wheel with its prizes
 * and multipliers, and either enables the play button or counts down to the next server midnight.
 * Playing may show an interstitial ad first and then sends a play request. The server result sets
 * the target angle, which DOTween spins for six seconds before the reward, agenda routes and
 * currency particles follow. Server event handlers are subscribed just before each request and
 * removed when its response arrives, or in Clean.
 */
using System;
using System.Collections;
using APIJSON.WHEELTCGAME;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using UnityEngine;

public class TCWheel : AMPopupStandard
{
    /// <summary>
    /// A gain strictly above this sets the flag that opens the rating popup when the popup closes.
    /// </summary>
    private const int ThresholdGainRatingPopup = 1000;
    
    [SerializeField]
    private UITexture _background;

    [Header("Wheel")]
    [SerializeField]
    private Transform _masterPivot;

    [SerializeField]
    private AnimationCurve _wheelCurve;

    [Header("Standard")]
    [SerializeField]
    private Wheel _standardWheel;

    [Header("Platinum")]
    [SerializeField]
    private Wheel _platinumWheel;

    [SerializeField]
    private GameObject _platinumCard;

    [Header("RightButtons")]
    [Header("Play")]
    [SerializeField]
    private GameObject _playParent;

    [SerializeField]
    private UILabel _adsLabel;

    [SerializeField]
    private GameObject _adsSprite;

    [SerializeField]
    private GameObject _amplusSprite;

    [Header("Already launched")]
    [SerializeField]
    private GameObject _alreadyLaunchedParent;

    [SerializeField]
    private UILabel _nextLaunch;

    [Header("Multipliers")]
    [SerializeField]
    private TCWheelMultiplier _multipliers;

    [Header("Reward")]
    [SerializeField]
    private GameObject _rewardParent;

    [SerializeField]
    private UILabel _rewardAndMultiplier;

    [SerializeField]
    private UILabel _rewardTotal;

    /// <summary>
    /// True from a tap on Play until EndRotation or a failed play response, so repeated taps are
    /// ignored.
    /// </summary>
    private bool _isPlaying;

    /// <summary>
    /// Prize slot count from the last rules response, used to turn indexScore into degrees.
    /// </summary>
    private int _wheelSections;

    private bool _updateRotate = false;

    /// <summary>
    /// Kept because EndRotation is called by the tween with no arguments but needs the gain.
    /// </summary>
    private PlayResult _savedResult;

    private string _waitString;

    private const int _circleDegrees = 360;

    /// <summary>
    /// Countdown target: midnight after the server time sent with the rules.
    /// </summary>
    private DateTime _tomorrowMidnightOnServer;

    private bool _wonMoreThanThresholdGain;

    /// <summary>
    /// Each particle stands for this many TC, e.g. a gain of 1000 emits 20 particles; integer
    /// division gives 0 below 50.
    /// </summary>
    private const int _particleRatioTC = 50;

    /// <summary>
    /// Ads apply only when PremiumStatus is not PREMIUM and IsAMPlus is false.
    /// </summary>
    private bool _hasAds => API_AM_Info.PremiumStatus != API_AM_Info.PremiumSubscriptionStatus.PREMIUM && API_AM_Info.IsAMPlus == false;

    public override void SetParameters()
    {
        base.SetParameters();
        AdHandler.AskAdPermissions();
    }


    public override void Init()
    {
        base.Init();
        _wonMoreThanThresholdGain = false;
        _background.width = PerformanceManager.OriginalResolution.ResolutionValue.width;
        _background.height = PerformanceManager.OriginalResolution.ResolutionValue.height;
        // Subscribed before the request so the response is caught; the handler removes itself,
        // giving one subscription per request.
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished += WheelTCGame_OnWheelTCGameRulesRequestFinished;
        // Registers RequestRules as the popup's retry action.
        SetRetryAction(new EventDelegate.Callback(RequestRules));
        RequestRules();
    }

    protected override void Clean()
    {
        // Both handlers are removed in case the popup closes while a request is pending.
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished -= WheelTCGame_OnWheelTCGameRulesRequestFinished;
        AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished -= WheelTCGame_OnWheelTCGamePlayRequestFinished;
        base.Clean();
    }

    public override void Close()
    {
        base.Close();
        // The flag is reset in Init, so only a big win during this opening triggers the rating
        // popup.
        if (_wonMoreThanThresholdGain)
        {
            RatingPopupManager.OpenRatingPopup();
        }
    }

    private void RequestRules()
    {
        // The loader is ended by the rules handler on both success and failure.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.WheelTCGame.RequestWheelTCGameRules();
    }


    private void WheelTCGame_OnWheelTCGameRulesRequestFinished(RulesResult rulesResult)
    {
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished -= WheelTCGame_OnWheelTCGameRulesRequestFinished;
        // Status 0 means failure: the server error is shown and dismissing it closes this popup.
        if (rulesResult.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(rulesResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            // The wheel is set up first so _wheelSections is known before any spin.
            DisplayWheel(rulesResult.rules.hasPlatinium, rulesResult.rules.winnings);
            _multipliers.SetMultiplier(rulesResult.rules.multiplierList, rulesResult.rules.multiplierBonus);
            SetLeftButtons(rulesResult.rules);
            SetWaitTime(rulesResult);
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        }
    }

    private void SetWaitTime(RulesResult rulesResult)
    {
        if (rulesResult.rules.isAllowToPlay == false)
        {
            var currentTime = rulesResult.irlDateTime.GetDateTime();
            _waitString = LocalizationManager.GetTermTranslation("Popup/TCWheelPopup/Wait");
            // E.g. server time 23:59:30 gives 00:00 next day, a 30-second countdown.
            _tomorrowMidnightOnServer = currentTime.Date.AddDays(1);
            
            StartCoroutine(UpdateWaitTime(currentTime));
        }
    }

    private IEnumerator UpdateWaitTime(DateTime currentTime)
    {
        var wait = new WaitForSeconds(1);
        // The time is advanced locally by one second per wait rather than reread, and the loop
        // runs past midnight so zero is shown before rules are asked for again.
        while (currentTime <= _tomorrowMidnightOnServer)
        {
            _nextLaunch.text = _waitString.Replace("#TIME", AMTools.FormatTime(_tomorrowMidnightOnServer - currentTime));
            currentTime = currentTime.AddSeconds(1);
            yield return wait;
        }

        //when the wait is finished, search for play
        AM.API.WheelTCGame.OnWheelTCGameRulesRequestFinished += WheelTCGame_OnWheelTCGameRulesRequestFinished;
        SetRetryAction(new EventDelegate.Callback(RequestRules));
        RequestRules();
    }

    private void SetLeftButtons(Rules rules)
    {
        _playParent.SetActive(rules.isAllowToPlay);
        _adsLabel.text = LocalizationManager.GetTermTranslation(_hasAds ? "Popup/TCWheelPopup/WatchAd" : "Popup/TCWheelPopup/NoAd");
        
        _adsSprite.SetActive(_hasAds);
        _amplusSprite.SetActive(_hasAds == false);
        // The play and already-launched panels are shown exclusively of each other.
        _alreadyLaunchedParent.SetActive(rules.isAllowToPlay == false);
    }

    public void Play()
    {
        if (_isPlaying)
        {
            return;
        }

        _isPlaying = true;
        // Hidden at once; it comes back only if the play request fails.
        _playParent.SetActive(false);
        
        //user has ads
        if (_hasAds)
        {
            //check if interstitial ad is available
            if (AdHandler.InterstitialAdAvailable())
            {
                // The play request waits until the ad is closed; OnVideoEvent checks the tag.
                AdHandler.OnInterstitialAdClosed += OnVideoEvent;
                AdHandler.instance.ShowInterstitialAd("tc_wheel");
            }
            else
            {
                // No ad available, so play is sent as without ads.
                AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
                SetRetryAction(new EventDelegate.Callback(RequestPlayNoAds));
                RequestPlayNoAds();
            }
        }
        //user has no ad => play
        else
        {
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
            SetRetryAction(new EventDelegate.Callback(RequestPlayNoAds));
            RequestPlayNoAds();
        }
    }

    /// <summary>
    /// withAds tells the server whether an ad was watched.
    /// </summary>
    private void RequestPlay(bool withAds)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_FW");
        AM.API.WheelTCGame.RequestWheelTCGamePlay(withAds);
    }

    private void RequestPlayNoAds()
    {
        RequestPlay(false);
    }
    private void RequestPlayWithAds()
    {
        RequestPlay(true);
    }

    private void OnVideoEvent(string videoTag)
    {
        // Closures of other ads leave the subscription in place.
        if (videoTag.Equals("tc_wheel"))
        {
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished += WheelTCGame_OnWheelTCGamePlayRequestFinished;
            RequestPlayWithAds();
            SetRetryAction(new EventDelegate.Callback(RequestPlayWithAds));
            AdHandler.OnInterstitialAdClosed -= OnVideoEvent;
        }
    }

    private void WheelTCGame_OnWheelTCGamePlayRequestFinished(PlayResult playResult)
    {
        // The loader started by RequestPlay is ended on both branches.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (playResult.status == 0)
        {
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished -= WheelTCGame_OnWheelTCGamePlayRequestFinished;
            ErrorPopup.DisplayErrorFromServer(playResult);
            // Restores the play button and clears the guard so the user can try again.
            _playParent.SetActive(true);
            _isPlaying = false;
        }
        else
        {
            if (playResult.result.gain > ThresholdGainRatingPopup)
            {
                _wonMoreThanThresholdGain = true;
            }
            
            _savedResult = playResult;

            var lastPosition = _masterPivot.localEulerAngles;
            // Six full turns backward plus indexScore sections forward, e.g. 8 sections and index
            // 3: 45° each, so -2160 + 135 = -2025°. Section angle uses integer division, so 7
            // sections give 51°.
            var objectiveRotation = Vector3.back * 6 * 360 + Vector3.forward * playResult.result.indexScore * (_circleDegrees / _wheelSections);
            _updateRotate = false;

            // LocalAxisAdd adds the angle to the current rotation; the six-second spin follows
            // _wheelCurve and calls EndRotation when done.
            _masterPivot.DOLocalRotate(objectiveRotation, 6, RotateMode.LocalAxisAdd).
                OnComplete(EndRotation).
                SetEase(_wheelCurve).
                OnStart(
                    () =>
                    {
                        AudioManager.Instance.PlayOneShot("event:/Specials/FW");
                    });
                
            LoadingHandler.Instance.gameNotificationHandler.RefreshTCWheel();
            // Removed only here on success, after the spin has started.
            AM.API.WheelTCGame.OnWheelTCGamePlayRequestFinished -= WheelTCGame_OnWheelTCGamePlayRequestFinished;
        }
    }
    
    private void EndRotation()
    {
        _rewardParent.SetActive(true);
        CurrenciesParticlesManagement.Instance.Clear();
        // The first label shows the base gain as the result's gain divided by its multiplierBonus,
        // e.g. 600 / 3 gives 200 shown with " x3".
        if (_multipliers.MultiplierBonus > 1)
        {
            _rewardAndMultiplier.text = AMTools.AddCurrencyAndFormat(_savedResult.result.gain / _savedResult.result.multiplierBonus, ":tc:") + " x" + _multipliers.MultiplierBonus;
        }
        else
        {
            _rewardAndMultiplier.gameObject.SetActive(false);
        }
        _rewardTotal.text = AMTools.AddCurrencyAndFormat(_savedResult.result.gain, ":tc:");

        // Clears the guard, but the play button stays hidden.
        _isPlaying = false;

        AM.API.Agenda.RequestRoute("home_wheelTCGame_play");
        AM.API.Agenda.RequestRoute("tcwheel_play");
        // The handler removes itself after the first finished route, then asks for ended
        // objectives.
        AM.API.Agenda.OnRequestRouteFinished += OnTCWheelObjectiveSent;
        // Particles start at the total label's position.
        CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.TravelCards, _rewardTotal.transform.position, _savedResult.result.gain / _particleRatioTC, null);
        CurrenciesParticlesManagement.Instance.Emit();

        AudioManager.Instance.PlayOneShot("event:/Specials/FW_win");
    }

    private void OnTCWheelObjectiveSent()
    {
        AM.API.Agenda.OnRequestRouteFinished -= OnTCWheelObjectiveSent;
        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

    private void DisplayWheel(bool hasPlatinium, int[] winnings)
    {
        // The platinum card is shown only with the platinum wheel.
        _platinumCard.SetActive(hasPlatinium);
        if (hasPlatinium)
        {
            _platinumWheel.Activate(winnings);
        }
        else
        {
            _standardWheel.Activate(winnings);
        }
        // Section count follows the winnings length, not the label count.
        _wheelSections = winnings.Length;
    }

    [Serializable]
    private class Wheel
    {
        [SerializeField]
        private GameObject _parent;

        [SerializeField]
        private UILabel[] _gains;

        [SerializeField]
        private LoadWithoutClippingHelper loadWithoutClippingHelper;
        
        public void Activate(int[] gains)
        {
            _parent.SetActive(true);
            // Driven by the label count, so gains needs at least as many entries as there are
            // labels.
            for (int i = 0; i < _gains.Length; i++)
            {
                _gains[i].text = AMTools.AddCurrencyAndFormat(gains[i], ":tc:");
            }

            // Called after the labels have their text, so widgets appear with final values.
            loadWithoutClippingHelper.ShowWidgets();
        }
    }
}
