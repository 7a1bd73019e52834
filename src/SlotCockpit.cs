/*
 * Runs the slot-machine popup: Init asks for ad permissions, sets up the audio, records each
 * reel's sprite names and requests the rules, whose answer fills the ticket, cost, game and
 * winnings fields. Play sends a spin only when the rules allow it, tickets and games remain and no
 * spin is running. RequestResult lowers the ticket count on screen and asks the server; the answer
 * replaces the counts, sets the winnings text and particles, and starts LaunchAnimations, which
 * stops the three reels on the server's symbols, plays the win feedback and, while autoplay is on,
 * calls Play again. Tickets can also be won through a rewarded ad or bought with AM coins, and
 * each of these answers replaces _ticketsCount with the server's count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using I2.Loc;
using APIJSON.COCKPITASOUS;
using AdinCube;

/// <summary>
/// Slot.
/// </summary>
public class SlotCockpit : AMPopupStandard
{

    /// <summary>
    /// One reel: it steps through the children of a wrapped grid by centering each in turn, then
    /// settles on the symbol the server chose.
    /// </summary>
    [Serializable]
    private class Slot
    {

        [SerializeField]
        private UIWrapContent _grid;

        [SerializeField]
        private UICenterOnChild _centerOnChild;

        /// <summary>
        /// The index of the centered child. It runs past the child count while the reel settles and
        /// is set back to the winning index afterwards, so the next spin starts from that symbol.
        /// </summary>
        private int currentCenter = 0;

        /// <summary>
        /// Kept parallel to _sprites. InitSprites must fill it before StartAnimation, which writes
        /// into it by index.
        /// </summary>
        private List<string> _spriteNames = new List<string>();

        [SerializeField]
        private UISprite[] _sprites;

        public bool IsAnimationFinished
        {
            get;
            private set;
        }

        public string GetSpriteName(int serverIndex)
        {
            // Server symbol indexes start at 1, so server index 1 maps to _spriteNames[0].
            return _spriteNames[serverIndex - 1];
        }

        public void InitSprites()
        {
            for (int i = 0; i < _sprites.Length; i++)
            {
                _spriteNames.Add(_sprites[i].spriteName);
            }
        }

        /// <summary>
        /// Each step adds 0.1 to the elapsed count and waits 0.1 s, so a duration of 1.0 gives
        /// about ten steps, each of which moves one child further.
        /// </summary>
        private IEnumerator ScrollForAWhile(int index, float scrollDuration)
        {
            //Scroll in circle:
            float timeElapsed = 0.0f;
            while (timeElapsed < scrollDuration)
            {
                timeElapsed += 0.1f;
                // The modulo wraps the reel, so with 6 children the center goes 4, 5, 0, 1 and so
                // on.
                currentCenter = (currentCenter + 1) % _grid.transform.childCount;
                _centerOnChild.CenterOn(_grid.transform.GetChild(currentCenter));
                yield return new WaitForSeconds(0.1f);

            }
            DisplayWinnings(index);
        }

        public void StartAnimation(int index, float scrollDuration)
        {
            IsAnimationFinished = false;
            for (int i = 0; i < _sprites.Length; i++)
            {
                // Names are read again from the sprites before blurring, so the clear names
                // restored later are the current ones.
                _spriteNames[i] = _sprites[i].spriteName;
                // During the spin every symbol shows its "_flou" variant of the sprite.
                _sprites[i].ApplySprite(_spriteNames[i] + "_flou");
            }

            // A stiffer spring is used while spinning and a softer one (4) while settling.
            _centerOnChild.springStrength = 8f;
            _centerOnChild.StartCoroutine(ScrollForAWhile(index, scrollDuration));
        }

        private void DisplayWinnings(int index)
        {
            _centerOnChild.springStrength = 4f;

            for (int i = 0; i < _sprites.Length; i++)
            {
                _sprites[i].ApplySprite(_spriteNames[i]);
            }

            AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "slot", 1f);

            _centerOnChild.StartCoroutine(ManuallyCenterOn(index));
        }

        private IEnumerator ManuallyCenterOn(int index)
        {

            // After the spin currentCenter is always below the child count, so index plus the
            // count lies ahead of it and the reel always steps forward; with 6 children,
            // currentCenter 4 and index 2, the target is 8 and the centered children are 5, 0, 1
            // and 2.
            int target = index + _grid.transform.childCount;
            UIScrollView mScrollView = NGUITools.FindInParents<UIScrollView>(_centerOnChild.gameObject);
            Vector3 lastScrollPosition = Vector3.zero;

            while (currentCenter < target)
            {
                currentCenter++;
                _centerOnChild.CenterOn(_grid.transform.GetChild(currentCenter % _grid.transform.childCount));
                yield return new WaitForSeconds(0.1f);
            }


            // Back within range for the next spin's modulo stepping.
            currentCenter = index;

            // Waits until the scroll view's position stays the same across a 0.1 s sample before
            // the final recenter; if the view already sits at the origin, the first check passes
            // at once.
            while (lastScrollPosition != mScrollView.transform.localPosition)
            {
                lastScrollPosition = mScrollView.transform.localPosition;
                yield return new WaitForSeconds(0.1f);
            }

            _centerOnChild.Recenter();

            // LaunchAnimations polls this flag for all three reels before showing the winnings.
            IsAnimationFinished = true;
        }
    }

    [Serializable]
    private class WinningsData
    {
        public int[] lots
        {
            get;
            private set;
        }

        public string typeLabel
        {
            get;
            private set;
        }

        public string amountLabel
        {
            get;
            private set;
        }

        public WinningsData(int[] _lots, string _typeLabel, string _amountLabel)
        {
            lots = _lots;
            typeLabel = _typeLabel;
            amountLabel = _amountLabel;
        }
    }

    /// <summary>
    /// The levels stored in importanceJackpot choose the end sound and the wait after a spin.
    /// </summary>
    private const int NO_GAIN = 0;
    private const int NORMAL_GAIN = 1;
    private const int JACKPOT = 2;

    [Header("Games Left")]
    [SerializeField]
    private UILabel _remainingGames;

    [Header("Middle Panel")]
    [SerializeField]
    private UILabel _tickets;

    [SerializeField]
    private UILabel _winnings;

    [SerializeField]
    private PossibleWinningsElement _possibleWinnings;

    [SerializeField]
    private UIClock _exceptionalWinnings;

    [SerializeField]
    private UILabel costToPlayLabel;

    [SerializeField]
    private UIElementToggler _playButtonToggler;

    [SerializeField]
    private UIElementToggler _leverToggler;

    [Header("AutoPlay")]
    [SerializeField]
    private GameObject _autoPlay;

    [SerializeField]
    private GameObject _autoPause;

    [SerializeField]
    private TweenPosition _autoTween;

    [SerializeField]
    private TweenColor _colorFrame;

    [Header("Bottom buttons")]
    [SerializeField]
    private UILabel _ticketsWithVideo;

    [SerializeField]
    private UILabel _ticketsWithAMCMiddle;

    [SerializeField]
    private UILabel _ticketsWithAMCRight;

    [SerializeField]
    private UILabel _costAMCForTicketsMiddle;

    [SerializeField]
    private UILabel _costAMCForTicketsRight;

    [SerializeField]
    private NotEnoughTickets _noTicketsPopup;

    [SerializeField]
    private PossibleWinnings _possibleWinningsPopup;

    [Header("AmPlus")]
    [SerializeField]
    private GameObject _amPlusGainsObject;

    [SerializeField]
    private UILabel _amPlusGainPercentage;

    /// <summary>
    /// The first cost and ticket pair is the middle exchange button and comes from the base rules
    /// fields; the pairs ending in 2 are the right button and come from amCoinExchangeOptions[1].
    /// </summary>
    private int nbAmCoinsToUseToWinTickets;
    private int nbAmCoinsToUseToWinTickets2;
    private int nbTicketsToWinWithAmCoins;
    private int nbTicketsToWinWithAmCoins2;
    private int nbTicketsToWinWithAds;

    /// <summary>
    /// Each currency's amount is divided by its ratio to get the particle count, cut down to a
    /// whole number: 70 000 dollars give 2 particles, and 20 000 give none.
    /// </summary>
    private const int _particleRatioDollars = 35000;
    private const int _particleRatioRDollars = 25000;
    private const int _particleRatioTC = 50;

    /// <summary>
    /// Set by the result handler and read by LaunchAnimations once the reels have stopped.
    /// </summary>
    private int importanceJackpot;

    private bool watchingAd;

    /// <summary>
    /// True from the moment a spin is requested until its animation ends or the request fails; Play
    /// refuses to start a spin while it is set.
    /// </summary>
    private bool _isPlaying = false;

    private bool isFromPopup;

    private DateTime serverDateTime;

    private bool isAllowToPlay;

    private int costToPlay;

    private int _ticketsCount;

    private int nbGameLeft;

    private int maxGameByDay;

    private bool _isAutoOn;

    private bool _isAutoPaused;

    private Winnings[] _winningsData;

    private bool _isVipAmPlus;

    [SerializeField]
    private Slot[] _slots;

    /// <summary>
    /// Time of the last rotation of the possible-winnings display, in Time.time seconds.
    /// </summary>
    private float _lastUpdate;

    /// <summary>
    /// Nothing in this class changes this index, so only the gains of the first winnings entry are
    /// rotated.
    /// </summary>
    private int _indexWinnings;

    private int _indexGains;

    public override void Init()
    {
        base.Init();

        AdHandler.AskAdPermissions();

        AudioManager.Instance.CurrentMiniGamePlayed = AudioManager.MiniGamePlaying.SlotCockpit;
        AudioManager.Instance.SetLobbyMusicMode(true);

        AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "menu", 0f);

        // A persistent flag recording that this popup has been shown.
        PlayerPrefs.SetString("MDJCASDisplayed", "true");

        // Sprite names are recorded once here, before any spin can write into them.
        foreach (Slot s in _slots)
        {
            s.InitSprites();
        }

        // The handler is subscribed before the request goes out, and the retry action resends only
        // the request.
        AM.API.CockpitASous.OnCockpitASousRulesRequestFinished += OnCockpitASousRulesRequestFinished;
        SetRetryAction(RequestRules);
        RequestRules();

        AudioManager.Instance.PlayOneShot("event:/Feedbacks/menu_slot");
    }

    protected override void Clean()
    {
        base.Clean();

        AM.API.CockpitASous.OnCockpitASousResultRequestFinished -= OnCockpitASousResultRequestFinished;
        AM.API.CockpitASous.OnCockpitASousRulesRequestFinished -= OnCockpitASousRulesRequestFinished;
    }

    public override void Close()
    {
        base.Close();
        AudioManager.Instance.SetLobbyMusicMode(false);
        AudioManager.Instance.StopSound("event:/Specials/slot_machine", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        ResourcesUpdater.UpdateResources();
        CurrenciesParticlesManagement.Instance.DestroyParticleSystem();

    }

    private void RequestRules()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.CockpitASous.RequestCockpitASousRules();
    }

    private void OnCockpitASousRulesRequestFinished(SimpleJSON.JSONNode json)
    {
        // The SimpleJSON node is turned back into text and read into RulesResult; the handler
        // unsubscribes straight away, so only one rules answer is handled.
        RulesResult rulesResult = JsonUtility.FromJson<RulesResult>(json.ToString());
        AM.API.CockpitASous.OnCockpitASousRulesRequestFinished -= OnCockpitASousRulesRequestFinished;

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

        if (rulesResult.status == 0)
        {
            // A refusal shows the server's error and closes this popup when the error is
            // dismissed.
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            ErrorPopup.DisplayErrorFromServer(rulesResult);
        }
        else
        {
            serverDateTime = rulesResult.irlDateTime.GetDateTime();
            isAllowToPlay = rulesResult.rules.isAllowToPlay;
            _ticketsCount = rulesResult.rules.nbOfTickets;
            _tickets.text = AMTools.FormatNumberWithSeparator(_ticketsCount);
            _ticketsWithVideo.text = AMTools.FormatNumberWithSeparator(rulesResult.rules.nbTicketsToWinWithVideo);
            _ticketsWithAMCMiddle.text = AMTools.FormatNumberWithSeparator(rulesResult.rules.nbTicketsToWinWithAmCoins);
            // The right-hand exchange reads the second entry of amCoinExchangeOptions, so the
            // rules must list at least two options.
            _ticketsWithAMCRight.text = AMTools.FormatNumberWithSeparator(rulesResult.rules.amCoinExchangeOptions[1].tickets);
            _costAMCForTicketsMiddle.text = AMTools.AddCurrencyAndFormat(rulesResult.rules.nbAmCoinsToUseToWinTickets, ":amc:");
            _costAMCForTicketsRight.text = AMTools.AddCurrencyAndFormat(rulesResult.rules.amCoinExchangeOptions[1].cost, ":amc:");
            costToPlayLabel.text = AMTools.FormatNumberWithSeparator(rulesResult.rules.costToPlay);
            costToPlay = rulesResult.rules.costToPlay;
            nbAmCoinsToUseToWinTickets = rulesResult.rules.nbAmCoinsToUseToWinTickets;
            nbAmCoinsToUseToWinTickets2 = rulesResult.rules.amCoinExchangeOptions[1].cost;
            nbTicketsToWinWithAds = rulesResult.rules.nbTicketsToWinWithVideo;
            nbTicketsToWinWithAmCoins = rulesResult.rules.nbTicketsToWinWithAmCoins;
            nbTicketsToWinWithAmCoins2 = rulesResult.rules.amCoinExchangeOptions[1].tickets;
            nbGameLeft = rulesResult.rules.nbRemainingGames;
            maxGameByDay = rulesResult.rules.maxGameByDay;
            _remainingGames.text = AMTools.FormatNumberWithSeparator(nbGameLeft) + "/" + AMTools.FormatNumberWithSeparator(maxGameByDay);
            _winningsData = rulesResult.rules.winnings;

            // The event clock is shown only when an exceptional event exists with an end date that
            // is not before the in-game date; its countdown is then started from the real-world
            // server time.
            _exceptionalWinnings.gameObject.SetActive(rulesResult.rules.exceptionalEvent != null && rulesResult.rules.exceptionalEvent.endDate != null && rulesResult.rules.exceptionalEvent.endDate.GetDateTime() >= rulesResult.GetInGameDateTime());

            // This is checked after SetActive, so the clock is initialized only when its parents
            // are active too.
            if (_exceptionalWinnings.gameObject.activeInHierarchy)
            {
                _exceptionalWinnings.Init(rulesResult.irlDateTime.GetDateTime(), rulesResult.rules.exceptionalEvent.startDate.GetDateTime(), rulesResult.rules.exceptionalEvent.endDate.GetDateTime(), "Popup/SlotCockpitPopup/Event", "#TIME");
            }

            _isVipAmPlus = rulesResult.rules.isVip;

            // With a bonus of 20, the label reads "Boost AM+" followed by "+20%" on a second line;
            // it is shown only to AM+ players.
            _amPlusGainPercentage.text = string.Format("Boost AM+\n+{0}%", rulesResult.rules.vipBonus);
            _amPlusGainsObject.SetActive(_isVipAmPlus);
            _possibleWinningsPopup.SetWinnings(_winningsData, _isVipAmPlus);
        }
    }

    void Update()
    {
        // Rotates at most once every 10 s once the winnings are known; _lastUpdate starts at 0, so
        // the first rotation comes on the first frame after the rules arrive if 10 s have passed
        // since startup.
        if (!_winningsData.IsNullEmpty() && Time.time - _lastUpdate >= 10f)
        {
            _lastUpdate = Time.time;

            Gains[] gains = _winningsData[_indexWinnings].gains;

            if (!gains.IsNullEmpty())
            {
                // The index moves before it is used, so with 3 gains the display shows gains 1, 2,
                // 0, 1 and so on, and with a single gain always gain 0.
                _indexGains = (_indexGains + 1) % gains.Length;

                _possibleWinnings.Init(_winningsData[_indexWinnings].gains[_indexGains], true, _isVipAmPlus);
            }
        }
    }

    /// <summary>
    /// Only the autoplay state and its visuals are reset; a spin already running ends normally but
    /// does not start another, because _isAutoOn is now false.
    /// </summary>
    private void StopAutoPlay()
    {
        _isAutoOn = false;
        _autoPlay.SetActive(true);
        _autoPause.SetActive(false);
        _autoTween.PlayReverse();
        _colorFrame.PlayReverse();
    }

    /// <summary>
    /// Plays the auto play method.
    /// </summary>
    public void AutoPlay()
    {
        // The same button toggles autoplay: pressing it while autoplay is on stops it.
        if (_isAutoOn)
        {
            StopAutoPlay();
            return;
        }

        _isAutoOn = true;
        _autoPlay.SetActive(false);
        _autoPause.SetActive(true);
        _autoTween.PlayForward();
        _colorFrame.PlayForward();
        // The first spin starts at once; if Play refuses it, Play calls StopAutoPlay and undoes
        // the state set here.
        Play();
    }

    /// <summary>
    /// Plays the method.
    /// </summary>
    public void Play()
    {
        // All four conditions must hold: spinning allowed by the server, at least one ticket, no
        // spin running and at least one game left today.
        if (isAllowToPlay && _ticketsCount > 0 && !_isPlaying && nbGameLeft > 0)
        {
            RequestResult();
        }
        else
        {
            // With no tickets the not-enough-tickets popup offers the ad reward; with no games
            // left an information popup gives the daily maximum; any other refusal, such as a spin
            // already running, shows nothing.
            if (_ticketsCount == 0)
            {
                _noTicketsPopup.OpenNotEnoughTickets(nbTicketsToWinWithAds);
            }
            else
            {
                if (nbGameLeft == 0)
                {
                    MicroPopup micro = HomePopupManager.InformationPopup();
                    micro.SetContent(LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/NoGamesLeft").Replace("#NBGAME", AMTools.FormatNumberWithSeparator(maxGameByDay)));
                    micro.Open("MicroPopup/InformationPopup/Title");
                }
            }
            // Every refused play stops autoplay, so autoplay ends by itself once tickets or games
            // run out.
            StopAutoPlay();
        }
    }

    private void SetPlaying(bool isPlaying)
    {
        // Both the play button and the lever are disabled while a spin runs or autoplay is on.
        _playButtonToggler.Enable(!isPlaying);
        _leverToggler.Enable(!isPlaying);
    }

    /// <summary>
    /// Requests the result.
    /// </summary>
    private void RequestResult()
    {
        _isPlaying = true;
        // _isPlaying is true here, so both controls are disabled until the spin ends.
        SetPlaying(_isPlaying || _isAutoOn);
        AudioManager.Instance.PlaySound("event:/Specials/slot_machine");

        // A ticket is taken from the display before the server answers; the error path adds it
        // back and a success replaces the count with the server's.
        _tickets.text = AMTools.FormatNumberWithSeparator(--_ticketsCount);
        _winnings.gameObject.SetActive(false);
        AM.API.CockpitASous.OnCockpitASousResultRequestFinished += OnCockpitASousResultRequestFinished;
        // The retry resends only the request, so a retry does not take a second ticket or
        // subscribe again.
        SetRetryAction(StartRequestResult);
        StartRequestResult();
    }

    private void StartRequestResult()
    {
        AM.API.CockpitASous.RequestCockpitASousResult();
    }

    private void OnCockpitASousResultRequestFinished(PlayResults playResults)
    {
        // Unsubscribed first, so one request is handled once.
        AM.API.CockpitASous.OnCockpitASousResultRequestFinished -= OnCockpitASousResultRequestFinished;

        if (playResults.status == 0)
        {
            // On refusal the ticket taken locally is given back, autoplay stops, the controls are
            // enabled again, and the popup closes when the error is dismissed.
            _tickets.text = AMTools.FormatNumberWithSeparator(++_ticketsCount);
            ErrorPopup.DisplayErrorFromServer(playResults);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            _isPlaying = false;
            StopAutoPlay();
            SetPlaying(_isPlaying || _isAutoOn);
            return;
        }
        else
        {
            //update agenda
            AM.API.Agenda.RequestAgendaEndedObjectives();
            AM.API.Agenda.RequestAgendaObjectiveList();
            // The server's ticket count is stored now, but the label keeps the lowered value until
            // the reels stop and LaunchAnimations writes it.
            _ticketsCount = playResults.result.nbOfTickets;
            isAllowToPlay = playResults.result.isAllowToPlay;
            GameNotificationHandler.instance.SetCockpitAllowedToPlay(isAllowToPlay);
            // StartCoroutine runs the coroutine only up to its first wait, and importanceJackpot
            // is read after that wait, so the value set below in this handler is the one used.
            StartCoroutine(LaunchAnimations(playResults.result.wheels));

            // The games-left count is lowered locally rather than read from the answer; at 0 it
            // stays 0 and the notification is told 0.
            if (nbGameLeft > 0)
            {
                nbGameLeft--;
                _remainingGames.text = AMTools.FormatNumberWithSeparator(nbGameLeft) + "/" + AMTools.FormatNumberWithSeparator(maxGameByDay);
                GameNotificationHandler.instance.UpdateCockpitLeftGame(nbGameLeft);
            }
            else
            {
                GameNotificationHandler.instance.UpdateCockpitLeftGame(0);
            }

            // Earlier particles are cleared before this result's particles are set up; they are
            // emitted once the reels stop.
            CurrenciesParticlesManagement.Instance.Clear();

            if (playResults.result.gain.gainAmount > 0)
            {
                if (!playResults.result.gain.isJackpot)
                {
                    importanceJackpot = NORMAL_GAIN;

                    switch (playResults.result.gain.gainType)
                    {
                        case "d":
                            // The gain label loses its first character and the dollar sign becomes
                            // the icon tag, so a label "+2 000$" shows "2 000:dollars:".
                            _winnings.text = playResults.result.gain.gainLabel.Substring(1, playResults.result.gain.gainLabel.Length - 1).Replace("$", ":dollars:");
                            // For AM+ players the text is wrapped in the NGUI color tag
                            // [ffd400]...[-].
                            _winnings.text = !_isVipAmPlus ? _winnings.text : "[ffd400]" + _winnings.text + "[-]";
                            CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.Dollars, _winnings.transform.position, (int)(playResults.result.gain.gainAmount / _particleRatioDollars));
                            break;
                        case "rd":
                            // Replacing "R$" here turns the reserve-dollar sign into its icon tag,
                            // so a label "+500R$" shows "500:rdollars:".
                            _winnings.text = playResults.result.gain.gainLabel.Substring(1, playResults.result.gain.gainLabel.Length - 1).Replace("R$", ":rdollars:");
                            _winnings.text = !_isVipAmPlus ? _winnings.text : "[ffd400]" + _winnings.text + "[-]";
                            CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.RDollars, _winnings.transform.position, (int)(playResults.result.gain.gainAmount / _particleRatioRDollars));
                            break;
                        case "tr":
                            _winnings.text = playResults.result.gain.gainLabel.Substring(1, playResults.result.gain.gainLabel.Length - 1).Replace("TC", ":tc:");
                            _winnings.text = !_isVipAmPlus ? _winnings.text : "[ffd400]" + _winnings.text + "[-]";
                            CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.TravelCards, _winnings.transform.position, (int)(playResults.result.gain.gainAmount / _particleRatioTC));
                            break;
                        // Any other gain type is treated as tickets: the particle count is the
                        // gain amount itself, the particles head for the ticket label, and no AM+
                        // color is added.
                        default:
                            _winnings.text = playResults.result.gain.gainLabel.Substring(1, playResults.result.gain.gainLabel.Length - 1);
                            CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.Tickets, _winnings.transform.position, (int)playResults.result.gain.gainAmount, _tickets.transform);
                            break;
                    }
                }
                else
                {
                    // A jackpot is always shown and emitted as dollars, whatever the gain type.
                    importanceJackpot = JACKPOT;

                    string amount = playResults.result.gain.gainLabel.Substring(1, playResults.result.gain.gainLabel.Length - 1).Replace("$", ":dollars:");
                    _winnings.text = !_isVipAmPlus ? amount : "[ffd400]" + amount + "[-]";

                    CurrenciesParticlesManagement.Instance.Init(CurrenciesParticlesManagement.CurrencyType.Dollars, _winnings.transform.position, (int)(playResults.result.gain.gainAmount / _particleRatioDollars));
                }
            }
            else
            {
                importanceJackpot = NO_GAIN;
                // With no gain the label is shown whole, without dropping its first character.
                _winnings.text = playResults.result.gain.gainLabel;
            }
        }
    }

    /// <summary>
    /// Called when the jackpot reward popup is closed; it releases the autoplay wait in
    /// LaunchAnimations.
    /// </summary>
    private void UnpauseAutoplay()
    {
        _isAutoPaused = false;
        RewardPopupManager.CloseSmallReward();
    }

    /// <summary>
    /// Launchs the animations.
    /// </summary>
    /// <param name="results">Results.</param>
    private IEnumerator LaunchAnimations(int[] results)
    {
        // The reels get spin times of 1, 2 and 3 s, so they stop from left to right; the server's
        // 1-based symbols become 0-based child indexes, so a result of 3 stops on child 2.
        float delay = 1.0f;
        _slots[0].StartAnimation(results[0] - 1, delay);
        delay += 1f;
        _slots[1].StartAnimation(results[1] - 1, delay);
        delay += 1f;
        _slots[2].StartAnimation(results[2] - 1, delay);

        // The wait covers the longest spin time, 3 s, and the loop below then covers the reels'
        // settling.
        yield return new WaitForSeconds(delay);

        //wait for slots to finish animations
        while (!_slots[0].IsAnimationFinished || !_slots[1].IsAnimationFinished || !_slots[2].IsAnimationFinished)
        {
            yield return null;
        }

        _winnings.gameObject.SetActive(true);

        // No gain fades the machine sound out, a normal gain plays the win cue before the fade,
        // and a jackpot plays the big-win cue and opens the reward popup.
        switch (importanceJackpot)
        {
            case NO_GAIN:
                AudioManager.Instance.StopSound("event:/Specials/slot_machine", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                break;
            case NORMAL_GAIN:
                AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "slot", 0f);
                AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "win", 1f);
                AudioManager.Instance.StopSound("event:/Specials/slot_machine", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                break;
            case JACKPOT:            
                AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "bigWin", 1f);
                RewardPopupManager.ShowReward(

                    RewardPopupManager.RewardType.Jackpot,
                    new EventDelegate.Callback(UnpauseAutoplay),
                    null,
                    null,
                    "",
                    LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/YouWon").Replace("#AMOUNT", _winnings.text),
                    ""
                );

                // Autoplay waits on this flag until UnpauseAutoplay clears it.
                _isAutoPaused = true;
                break;
        }

        CurrenciesParticlesManagement.Instance.Emit();

        // Cleared before the waits below, but the controls are only enabled again by SetPlaying
        // further down.
        _isPlaying = false;

        // After a jackpot under autoplay the loop waits for the reward popup to close; otherwise a
        // normal gain adds a 1 s pause and no gain continues at once.
        if (importanceJackpot == JACKPOT && _isAutoOn)
        {

            while (_isAutoPaused)
            {
                yield return null;
            }
        }
        else
        {
            if (importanceJackpot == NORMAL_GAIN)
                yield return new WaitForSeconds(1f);
        }

        // The server's ticket count is only shown now, after the spin.
        _tickets.text = AMTools.FormatNumberWithSeparator(_ticketsCount);
        // With autoplay on, the controls stay disabled between spins.
        SetPlaying(_isPlaying || _isAutoOn);
        AudioManager.Instance.SetSoundParam("event:/Specials/slot_machine", "slot", 0f);

        //Autoplay
        if (_isAutoOn)
        {
            // Autoplay waits for the currency particles to finish, then 1 s, then calls Play,
            // which may refuse and stop autoplay.
            while (CurrenciesParticlesManagement.Instance.IsCurrentParticleSystemRunning())
            {
                yield return null;
            }

            yield return new WaitForSeconds(1f);

            Play();
        }
    }

    /// <summary>
    /// Launchs the video.
    /// </summary>
    public void LaunchVideo()
    {
        // The fetch handlers are subscribed for this request only, and the coroutine ends the
        // loader once no rewarded ad is loading; isFromPopup picks the completion handler and the
        // retry target later.
        AndroidExit.DoNotClose = true;
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/Ads/LoadingAds"));
        watchingAd = true;
        isFromPopup = false;

        AdHandler.OnRewardedAdFetched += AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError += AdHandler_OnFetchRewardedError;
        AdHandler.OnBadConnection += AdHandler_OnBadConnection;
        AdHandler.FetchRewardedAd();
        StartCoroutine(WaitWhileLoadingAdButtons());
    }

    /// <summary>
    /// Launchs the video from popup.
    /// </summary>
    public void LaunchVideoFromPopup()
    {
        AndroidExit.DoNotClose = true;
        // Same flow as LaunchVideo, but the not-enough-tickets popup is closed first and the
        // completion handler also closes the information popup.
        _noTicketsPopup.Close();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/Ads/LoadingAds"));
        watchingAd = true;
        isFromPopup = true;

        AdHandler.OnRewardedAdFetched += AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError += AdHandler_OnFetchRewardedError;
        AdHandler.OnBadConnection += AdHandler_OnBadConnection;
        AdHandler.FetchRewardedAd();
        StartCoroutine(WaitWhileLoadingAdButtons());
    }

    /// <summary>
    /// Called on every fetch outcome, so the fetch handlers never outlive one request.
    /// </summary>
    private void CleanFetchAdRequest()
    {
        AdHandler.OnRewardedAdFetched -= AdHandler_OnRewardedAdFetched;
        AdHandler.OnFetchRewardedError -= AdHandler_OnFetchRewardedError;
        AdHandler.OnBadConnection -= AdHandler_OnBadConnection;
    }

    /// <summary>
    /// Waits the while ads loading.
    /// </summary>
    /// <returns>The while ads loading.</returns>
    private IEnumerator WaitWhileLoadingAdButtons()
    {
        while (AdHandler.IsRewardedAdLoading)
        {
            yield return null;
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
    }

    /// <summary>
    /// Ad_s the handler on bad connection.
    /// </summary>
    private void AdHandler_OnBadConnection()
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        CleanFetchAdRequest();
        AndroidExit.DoNotClose = false;
        if (isFromPopup)
        {
            // The retry repeats whichever launch started the request.
            SetRetryAction(LaunchVideoFromPopup);
        }
        else
        {
            SetRetryAction(LaunchVideo);
        }
        ErrorPopup.DisplayConnectionError(RetryAction);
    }

    private void AdHandler_OnRewardedVideoShowError(string adTag)
    {
        AndroidExit.DoNotClose = false;
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        // Both completion handlers are removed since either one may have been added; this popup
        // closes when the error is dismissed.
        AdHandler.OnRewardedVideoCompleted -= OnVideoEventButton;
        AdHandler.OnRewardedVideoCompleted -= OnVideoEventFromPopup;
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
        AdHandler.OnRewardedVideoShowError -= AdHandler_OnRewardedVideoShowError;
        ErrorPopup.DisplayStandardError();
        ErrorPopup.Instance.AddCloseAction(Close);
    }

    /// <summary>
    /// Ad_s the handler on rewarded ad fetched.
    /// </summary>
    private void AdHandler_OnRewardedAdFetched()
    {
        CleanFetchAdRequest();
        // Once fetched, the fetch handlers give way to the show handlers, and the completion
        // handler is chosen by where the ad was launched from.
        AdHandler.OnShowedRewardedAd += ShowedRewardedAd;
        if (isFromPopup)
        {
            AdHandler.OnRewardedVideoCompleted += OnVideoEventFromPopup;
        }
        else
        {
            AdHandler.OnRewardedVideoCompleted += OnVideoEventButton;
        }

        AdHandler.OnRewardedVideoShowError += AdHandler_OnRewardedVideoShowError;

        AdHandler.instance.ShowRewardedAd("cockpitasous");

    }

    /// <summary>
    /// Ad_s the handler on fetch rewarded error.
    /// </summary>
    /// <param name="errorCode">Error code.</param>
    private void AdHandler_OnFetchRewardedError(string errorCode)
    {
        AndroidExit.DoNotClose = false;
        CleanFetchAdRequest();
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        ErrorPopup.DisplayAdError(errorCode);
        ErrorPopup.Instance.AddCloseAction(Close);
    }

    /// <summary>
    /// Ons the video event from popup.
    /// </summary>
    private void OnVideoEventFromPopup(string tag)
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEventFromPopup;
        AdHandler.OnRewardedVideoShowError -= AdHandler_OnRewardedVideoShowError;
        // Only a completion tagged "cockpitasous" credits tickets; other tags still remove the
        // handlers.
        if (tag == "cockpitasous")
        {
            HomePopupManager.InformationPopup().Close();
            AddTicketFromAds(Rewarded.GetLastDisplayedNetwork());
            watchingAd = false;
        }
    }

    /// <summary>
    /// Ons the video event button.
    /// </summary>
    private void OnVideoEventButton(string tag)
    {
        AdHandler.OnRewardedVideoCompleted -= OnVideoEventButton;
        AdHandler.OnRewardedVideoShowError -= AdHandler_OnRewardedVideoShowError;
        if (tag == "cockpitasous")
        {
            AddTicketFromAds(Rewarded.GetLastDisplayedNetwork());
            watchingAd = false;
        }
    }

    private void AddTicketFromAds(string vendor)
    {
        // The retry action resends only the validation request, so tickets are not credited twice
        // for one ad.
        SetRetryAction(RequestValidateAds);
        RequestValidateAds();
    }

    private void RequestValidateAds()
    {
        // Subscribed on each request; the handler removes itself on the answer.
        AM.API.CockpitASous.OnCockpitASousValidateAdsRequestFinished += OnCockpitASousValidateAdsRequestFinished;
        AM.API.CockpitASous.RequestCockpitASousValidateAds();
    }

    private void OnCockpitASousValidateAdsRequestFinished(ValidateAds validateAds)
    {
        AndroidExit.DoNotClose = false;
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

        AM.API.CockpitASous.OnCockpitASousValidateAdsRequestFinished -= OnCockpitASousValidateAdsRequestFinished;

        if (validateAds.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(validateAds);
        }
        else
        {
            // The ticket count is replaced by the server's; the message gives the per-video amount
            // from the rules, not a difference the server reports.
            _ticketsCount = validateAds.data.nbOfTickets;
            _tickets.text = AMTools.FormatNumberWithSeparator(_ticketsCount);
            MicroPopup micro = HomePopupManager.InformationPopup();
            micro.SetContent(LocalizationManager.GetTermTranslation("Popup/SlotCockpitPopup/Reward/Description").Replace("#NBTICKET", AMTools.FormatNumberWithSeparator(nbTicketsToWinWithAds)));
            micro.Open("Popup/SlotCockpitPopup/Reward/Title");
        }
    }

    /// <summary>
    /// Showeds the rewarded ad.
    /// </summary>
    /// <param name="tag">Tag.</param>
    private static void ShowedRewardedAd(string tag)
    {
        // Ends the loader once the ad is on screen and removes itself, so it runs once per ad.
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
        AdHandler.OnShowedRewardedAd -= ShowedRewardedAd;
    }

    /// <summary>
    /// Buies the tickets middle.
    /// </summary>
    public void BuyTicketsMiddle()
    {
        if (ResourcesUpdater.amCoins < nbAmCoinsToUseToWinTickets)
        {
            // The shortfall is the cost minus the coins held, cut to a whole number; with a cost
            // of 50 and 30 coins, 20 are reported as missing.
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, nbAmCoinsToUseToWinTickets - (int)ResourcesUpdater.amCoins);
        }
        else
        {
            ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
            popup.SetContent(LocalizationManager.GetTermTranslation("Poup/SlotCockpitPopup/BuyTickets/Desc").Replace("#NBTICKETS", nbTicketsToWinWithAmCoins.ToString()).Replace("#NBAMCOINS", nbAmCoinsToUseToWinTickets.ToString()));
            popup.SetAction2(popup.Close);
            popup.SetAction1(RequestTicketsMiddle);
            // The retry is set before confirming, so a failed exchange resends the middle option.
            SetRetryAction(RequestTicketsMiddle);

            popup.Open("Poup/SlotCockpitPopup/BuyTickets/Title");
        }
    }


    private void RequestTicketsMiddle()
    {
        // The shared confirmation popup is closed before the loader starts.
        HomePopupManager.ConfirmationPopup().Close();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.CockpitASous.OnCockpitASousExchangeRequestFinished += OnCockpitASousExchangeRequestFinished;
        AM.API.CockpitASous.RequestCockpitASousExchange();
    }


    /// <summary>
    /// Buies the tickets right.
    /// </summary>
    public void BuyTicketsRight()
    {
        // Same flow as BuyTicketsMiddle, but for the second exchange option's cost and tickets.
        if (ResourcesUpdater.amCoins < nbAmCoinsToUseToWinTickets2)
        {
            MissingResourcesOverlay.OpenMissingResource(MissingResourcesOverlay.ResourceType.AMCoins, nbAmCoinsToUseToWinTickets2 - (int)ResourcesUpdater.amCoins);
        }
        else
        {
            ConfirmationPopup popup = HomePopupManager.ConfirmationPopup();
            popup.SetContent(LocalizationManager.GetTermTranslation("Poup/SlotCockpitPopup/BuyTickets/Desc").Replace("#NBTICKETS", nbTicketsToWinWithAmCoins2.ToString()).Replace("#NBAMCOINS", nbAmCoinsToUseToWinTickets2.ToString()));
            popup.SetAction1(RequestTicketsRight);
            popup.SetAction2(popup.Close);
            SetRetryAction(RequestTicketsRight);

            popup.Open("Poup/SlotCockpitPopup/BuyTickets/Title");
        }
    }

    private void RequestTicketsRight()
    {
        HomePopupManager.ConfirmationPopup().Close();
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.CockpitASous.OnCockpitASousExchangeRequestFinished += OnCockpitASousExchangeRequestFinished;
        AM.API.CockpitASous.RequestCockpitASousExchange2();
    }

    /// <summary>
    /// Both exchange options end here; the handler removes itself, so each request is handled once.
    /// </summary>
    private void OnCockpitASousExchangeRequestFinished(Exchange exchangeResult)
    {
        AM.API.CockpitASous.OnCockpitASousExchangeRequestFinished -= OnCockpitASousExchangeRequestFinished;

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);

        if (exchangeResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(exchangeResult);
        }
        else
        {
            // The server's ticket count replaces the local one, and resources are refreshed to
            // show the coins spent.
            _ticketsCount = exchangeResult.exchangeResult.nbOfTickets;
            _tickets.text = AMTools.FormatNumberWithSeparator(_ticketsCount);
            ResourcesUpdater.UpdateResources();
        }
    }
}
