/*
 * Shows a startup popup with two kinds of page: a reconnection summary of the airline's flights,
 * income, ranking and travel card wheel since the last session, and a carousel of "word of the
 * day" messages that can link to other screens, URLs or promo codes. Two initializers fill the
 * content, one from the airline profile and wheel game and one from the message array, and each
 * sets a static flag. DisplayCoroutine waits for both flags, then opens on the first message, or
 * on the summary when there are none. Carousel paging works by reordering grid children and
 * tweening the grid, with timed auto-scrolling that pauses after manual navigation. Close reports
 * seen message ids and may chain a subscription or star reward popup; CleanContent resets
 * everything for a new session.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using System.Linq;
using Firebase.Crashlytics;
using UnityEngine;
using Vectrosity;
using Helper;
using APIJSON.AIRLINE;
using APIJSON.ALERTS;
using APIJSON.LOADING;
using static AM; // AM is the API root class
using DG.Tweening;
using I2.Loc;

/// <summary>
/// Single-instance popup; Awake keeps the first instance in Instance and destroys any later
/// duplicate GameObject.
/// </summary>
public class WordOfTheDayReconnectionPopup : MicroPopup
{
    public static WordOfTheDayReconnectionPopup Instance { get; private set; }

    /// <summary>
    /// Static readiness flags, set by InitializeWordOfTheDayList and InitializeReconnection and
    /// cleared only by CleanContent; ContentInitialized waits on both.
    /// </summary>
    private static bool _wordOfTheDayInitialized;
    private static bool _reconnectionInitialized;
    /// <summary>
    /// Seconds between automatic page changes, also used as the first delay when the carousel
    /// starts.
    /// </summary>
    private const float AutomaticScrollingFrequency = 6f;
    /// <summary>
    /// Seconds of pause after the player pages by hand before auto-scrolling resumes, counted down
    /// in Update.
    /// </summary>
    private const float PlayerFocusTimer = 12f;
    /// <summary>
    /// Width of one message page in the grid's local units, used both for the slide distance and
    /// for placing a moved page beside its neighbours.
    /// </summary>
    private const float WordOfTheDayWidth = 1520;
    private const float SlideTransitionDuration = 0.8f;
    private APIJSON.AIRLINE.Profile _reconnectionProfile;
    private List<WordOfTheDay> _wordOfTheDayList;
    private List<WebTextureHelper> _webTextureHelperList;
    private List<WordOfTheDayContent> _wordOfTheDayContentList;
    private List<UISprite> _pageIndicatorList;
    /// <summary>
    /// Ids of unread messages displayed this session, sent to the alerts API on Close.
    /// </summary>
    private List<int> _seenWordOfTheDayList;
    private WheelTCGame _wheelTcGame;
    private ElementResizer _elementResizer;
    private PageType _currentPageType;
    /// <summary>
    /// _pagePositiveDelta and _pageNegativeDelta count net forward and backward moves; one forward
    /// move from the start gives +1 and -1, and placement of the recycled page is scaled by them.
    /// </summary>
    private int _currentPage, _numberOfPages, _pageNegativeDelta, _pagePositiveDelta;
    /// <summary>
    /// While above zero and the popup is open, Update counts this down and restarts auto-scrolling
    /// when it reaches zero.
    /// </summary>
    private float _cooldownBeforeResumingAutomaticScrolling;
    /// <summary>
    /// _actionAfterClose is true when Close is followed by navigation elsewhere; Close then skips
    /// the subscription and star reward popups.
    /// </summary>
    private bool _popupOpened, _starPopupShown, _nextDirection, _actionAfterClose;

    /// <summary>
    /// Shared static yield instruction so every display coroutine waits until both content sets are
    /// ready.
    /// </summary>
    private static readonly WaitUntil ContentInitialized = new WaitUntil(() => _wordOfTheDayInitialized && _reconnectionInitialized);
    private static readonly WaitForSeconds DelayBeforeDisplay = new WaitForSeconds(0.5f);
    private static readonly Color PageIndicatorBaseColor = new Color32(184, 190, 196, 255);
    /// <summary>
    /// True until the first Close and again after CleanContent; it chooses the first-open delay,
    /// the one-time navigation setup and whether a later reconnection refresh opens directly.
    /// </summary>
    private static bool _firstTimeOpening = true;

    [Header("Reconnection Content")]
    [SerializeField] private UITable _informationsUiTable;
    [SerializeField] private UITable _moreInformationFlightUiTable;
    [SerializeField] private TCWheelMultiplier _tcWheelMultiplier;
    [SerializeField] private UILabel _flightsLabel;
    [SerializeField] private UILabel _passengersLabel;
    [SerializeField] private UILabel _cargoLabel;
    [SerializeField] private UILabel _incidentsLabel;
    [SerializeField] private UILabel _incomeLabel;
    [SerializeField] private UILabel _turnoverLabel;
    [SerializeField] private UILabel _rankingLabel;
    [SerializeField] private UILabel _structuralFundsLabel;
    [SerializeField] private GameObject _reconnectionContentObject;
    [SerializeField] private GameObject _incidentsObject;
    [SerializeField] private GameObject _tcWheelMultipliersObject;
    [SerializeField] private GameObject _tcWheelAlreadyPlayedObject;

    [Header("Word Of The Day Content")]
    [SerializeField] private UIGrid _wordOfTheDayGrid;
    [SerializeField] private GameObject _textualWordOfTheDayObject;
    [SerializeField] private GameObject _imageWordOfTheDayObject;

    [Header("Navigation items")]
    [SerializeField] private UIGrid _pageIndicatorGrid;
    [SerializeField] private UIButton _mainButton;
    [SerializeField] private UIButton _nextButton;
    [SerializeField] private UIButton _previousButton;
    [SerializeField] private UILabel _mainButtonLabel;
    [SerializeField] private GameObject _pageIndicatorPrefab;
    [SerializeField] private GameObject _nextButtonObject, _previousButtonObject, _skipButtonObject, _backButtonObject;

    private bool _isReconnection;

    /// <summary>
    /// Stores the profile and wheel game and fills the summary labels. After the popup has been
    /// closed once and while it is not open, a new reconnection payload opens the summary page at
    /// once without waiting for messages.
    /// </summary>
    public void InitializeReconnection(Airline airline, WheelTCGame travelCardsWheelGame)
    {
        _reconnectionProfile = airline.profile;
        _wheelTcGame = travelCardsWheelGame;
        SetReconnectionContent();
        _reconnectionInitialized = true;
        if (!_firstTimeOpening && !_popupOpened)
        {
            DisplayReconnectionAfterPlayerInactivity();
        }
    }
    
    /// <summary>
    /// Keeps only entries with a message or an image, then creates one grid child per kept entry,
    /// an image prefab when an image URL exists and a text prefab otherwise. Content, texture
    /// helper and message lists stay index-aligned, so index i refers to the same message in all
    /// three. The readiness flag is set even for a null or empty array, so the popup can still open
    /// on the summary.
    /// </summary>
    public void InitializeWordOfTheDayList(WordOfTheDay[] wordOfTheDayArray)
    {
        if (wordOfTheDayArray is {Length: > 0})
        {
            _wordOfTheDayList = new List<WordOfTheDay>(wordOfTheDayArray.Length);
            for (int i = 0; i < wordOfTheDayArray.Length; ++i)
            {
                if (wordOfTheDayArray[i].message.IsNotNullEmpty() || wordOfTheDayArray[i].image.IsNotNullEmpty())
                {
                    _wordOfTheDayList.Add(wordOfTheDayArray[i]);
                }
            }
            _webTextureHelperList = new List<WebTextureHelper>(_wordOfTheDayList.Count);
            _wordOfTheDayContentList = new List<WordOfTheDayContent>(_wordOfTheDayList.Count);
            for (int i = 0; i < _wordOfTheDayList.Count; ++i)
            {
                // Always true here since the first loop already filtered, which keeps the Add
                // calls and the [i] reads below on the same index.
                if (_wordOfTheDayList[i].message.IsNotNullEmpty() || _wordOfTheDayList[i].image.IsNotNullEmpty())
                {
                    _wordOfTheDayContentList.Add(_wordOfTheDayList[i].image.IsNotNullEmpty() ? NGUITools.AddChild(_wordOfTheDayGrid.transform, _imageWordOfTheDayObject).GetComponent<WordOfTheDayContent>() : NGUITools.AddChild(_wordOfTheDayGrid.transform, _textualWordOfTheDayObject).GetComponent<WordOfTheDayContent>());
                    // Text-only messages get a null placeholder so the list stays aligned; the
                    // null-conditional call below skips them.
                    _webTextureHelperList.Add(_wordOfTheDayList[i].image.IsNotNullEmpty() ? WebTextureHelper.Instantiate(_wordOfTheDayList[i].image, _wordOfTheDayContentList[i].GetTexture()) : null);
                    _webTextureHelperList[i]?.Load(1f, false, this);
                    _wordOfTheDayContentList[i].SetText(_wordOfTheDayList[i].message);
                    _wordOfTheDayContentList[i].SetRedirectionLink(_wordOfTheDayList[i].link);
                }
            }
            _wordOfTheDayGrid.Reposition();
        }
        _wordOfTheDayInitialized = true;
        // Navigation buttons and page indicators are built only before the first close; later
        // calls reuse the existing ones.
        if (_firstTimeOpening)
        {
            SetNavigationButtons();
        }
    }
    
    private void DisplayThisPopup()
    {
        StartCoroutine(DisplayCoroutine());
    }
    
    /// <summary>
    /// Entry point for both public openers. An origin parameter sends the player to that category
    /// instead, and the popup stays closed if it, a tutorial ending or any other popup is already
    /// showing. Content is chosen before Open so the header and buttons are already correct when
    /// the popup appears.
    /// </summary>
    private IEnumerator DisplayCoroutine()
    {
        yield return ContentInitialized;
        if (OriginManager.OriginParameter.IsNotNullEmpty())
        {
            OriginManager.OpenReceivedCategory();
            yield break;
        }
        if  (IsOpen() || TutoManager.IsFromTutoEnd || AMPopupManager.instance.popupOpenList.Count > 0)
        {
            yield break;
        }
        if (_wordOfTheDayList?.Count > 0)
        {
            DisplayWordOfTheDay(_currentPage, true);
            LaunchAutomaticScrolling(AutomaticScrollingFrequency);
        }
        else
        {
            DisplayReconnection();
        }
        // Yielding null waits only one frame; the half-second delay applies only to the first
        // opening of a session.
        yield return _firstTimeOpening ? DelayBeforeDisplay : null;
        CloseEverythingElseBeforeOpening();
        Open("");
        _popupOpened = true;
        _informationsUiTable.Reposition();
    }

    /// <summary>
    /// Sets the page type before RefreshPopupHeader, which reads it to choose the title key.
    /// </summary>
    private void DisplayReconnection()
    {
        _currentPageType = PageType.Reconnection;
        _mainButtonLabel.text = LocalizationManager.GetTermTranslation("BaseTranslation/Ok");
        RefreshPopupHeader();
        UpdateNavigationButtons(true);
        ShowReconnectionContent(true);
        ShowWordOfTheDayContent(false);
        UpdatePageIndicators();
        _informationsUiTable.Reposition();
    }
    
    /// <summary>
    /// Returns with nothing changed when the entry is null, startup notifications are disabled, or
    /// it has neither image nor message. The call order matters: ShowReconnectionContent resets the
    /// main button to a plain close with an OK label, so UpdateWordOfTheDayContent must run after
    /// it to add the link action.
    /// </summary>
    private void DisplayWordOfTheDay(int wordOfTheDayIndex, bool noSlide = false)
    {
        if (_wordOfTheDayList[wordOfTheDayIndex] == null || !AirlineInfo.ShouldDisplayStartupNotif || (_wordOfTheDayList[wordOfTheDayIndex].image.IsNullEmpty() && _wordOfTheDayList[wordOfTheDayIndex].message.IsNullEmpty()))
        {
            return;
        }
        _currentPageType = PageType.WordOfTheDay;
        if (!noSlide)
        {
            SlideTransition();
        }
        // Only unread messages are recorded, and they are reported as seen only when the popup
        // closes.
        if (!_wordOfTheDayList[wordOfTheDayIndex].read)
        {
            UpdateReadWordOfTheDayList(_wordOfTheDayList[wordOfTheDayIndex].id);
        }
        RefreshPopupHeader();
        UpdateNavigationButtons(false);
        ShowWordOfTheDayContent(true);
        ShowReconnectionContent(false);
        UpdateWordOfTheDayContent(_wordOfTheDayContentList[wordOfTheDayIndex]);
        UpdatePageIndicators();
    }

    /// <summary>
    /// Same guards as DisplayCoroutine but synchronous, with no wait on the readiness flags and
    /// always on the summary page; it is reached from InitializeReconnection after the first close.
    /// </summary>
    private void DisplayReconnectionAfterPlayerInactivity()
    {
        if (OriginManager.OriginParameter.IsNotNullEmpty())
        {
            OriginManager.OpenReceivedCategory();
            return;
        }
        if  (IsOpen() || TutoManager.IsFromTutoEnd || AMPopupManager.instance.popupOpenList.Count > 0)
        {
            return;
        }
        DisplayReconnection();
        CloseEverythingElseBeforeOpening();
        Open("");
        _popupOpened = true;
        _informationsUiTable.Reposition();
    }

    /// <summary>
    /// Also resets the main button to a single Close listener with the OK label, whichever way show
    /// is set.
    /// </summary>
    private void ShowReconnectionContent(bool show)
    {
        _mainButton.onClick.Clear();
        _mainButton.onClick.Add(new EventDelegate(Close));
        _mainButtonLabel.text = LocalizationManager.GetTermTranslation("BaseTranslation/Ok");
        _reconnectionContentObject.SetActive(show);
    }

    /// <summary>
    /// Toggles every message page, not just the current one; the grid position decides which page
    /// is visible.
    /// </summary>
    private void ShowWordOfTheDayContent(bool show)
    {
        for (int i = 0; i < (_wordOfTheDayContentList?.Count ?? 0); ++i)
        {
            _wordOfTheDayContentList[i]?.Show(show);
        }
    }
    
    /// <summary>
    /// Fades one page out over 0.4s, refreshes the header, buttons and indicators at the blank
    /// point, then fades back in over 0.5s.
    /// </summary>
    private void FadeOutAndIn(int wordOfTheDayIndex)
    {
        UIWidget wordOfTheDayWidget = _wordOfTheDayContentList[wordOfTheDayIndex].GetWidget();
        DOTween.To(x => wordOfTheDayWidget.alpha = x, 1f, 0f, 0.4f).OnComplete(delegate
        {
            RefreshPopupHeader();
            UpdateNavigationButtons(false);
            ShowReconnectionContent(false);
            UpdatePageIndicators();
            DOTween.To(x => wordOfTheDayWidget.alpha = x, 0f, 1f, 0.5f);
        });
    }
    
    /// <summary>
    /// Stops every pending Invoke, including auto-scrolling, and clears the resume cooldown so
    /// Update cannot restart it while closed. A guest outside the tutorial gets the subscription
    /// popup, but only on the first close of the session and not when the close leads elsewhere.
    /// </summary>
    public override void Close()
    {
        base.Close();
        CancelInvoke();
        _cooldownBeforeResumingAutomaticScrolling = 0;
        if (AMTools.IsGuest() && !API_AM_Info.IsInTuto && _firstTimeOpening && !_actionAfterClose)
        {
            HomePopupManager.SubscriptionPopup()?.Open("");
        }
        if (_seenWordOfTheDayList?.Count > 0)
        {
            AM.API.Alerts.MarkAsSeen(_seenWordOfTheDayList);
        }
        // With SubscriptionPopup() returning null, the comparison null == false is false, so the
        // star popup is shown only when a subscription popup exists and is not open. CleanContent
        // does not reset _starPopupShown.
        if (_reconnectionProfile != null && _reconnectionProfile.hasNewStar && !_starPopupShown)
        {
            if (HomePopupManager.SubscriptionPopup()?.IsOpen() == false && !_actionAfterClose)
            {
                OpenStarRewardPopup(_reconnectionProfile);
            }
        }
        // Clearing _firstTimeOpening here is what lets later InitializeReconnection calls open the
        // summary directly.
        _popupOpened = _firstTimeOpening = _actionAfterClose = false;
        HandleCredentialChanges();
    }
    
    /// <summary>
    /// Back from the summary closes the popup; back from a message page goes to the summary.
    /// </summary>
    protected override void BackAction()
    {
        if (_isReconnection)
        {
            Close();
        }
        else
        {
            GoToReconnectionScreen();
        }
    }

    private void Awake()
    {
        if (_elementResizer == null)
        {
            _elementResizer = GetComponent<ElementResizer>();
        }
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Counts the pause down only while the popup is open; LaunchAutomaticScrolling with no delay
    /// pages forward at once and then repeats every six seconds.
    /// </summary>
    private void Update()
    {
        if (_popupOpened && _cooldownBeforeResumingAutomaticScrolling > 0)
        {
            _cooldownBeforeResumingAutomaticScrolling -= Time.deltaTime;
            if (_cooldownBeforeResumingAutomaticScrolling <= 0)
            {
                LaunchAutomaticScrolling();
            }
        }
    }
    
    /// <summary>
    /// Routes the main, close and background buttons to Close, and builds one indicator per message
    /// with the current page highlighted. _numberOfPages is set here, so paging and button
    /// visibility depend on this running once after the message list is known.
    /// </summary>
    private void SetNavigationButtons()
    {
        InitBackgroundAndCloseButtons();
        _mainButton.onClick.Clear();
        _mainButton.onClick.Add(new EventDelegate(Close));
        CloseWidgetButton.onClick.Clear();
        CloseWidgetButton.onClick.Add(new EventDelegate(Close));
        BackgroundWidgetButton.onClick.Clear();
        BackgroundWidgetButton.onClick.Add(new EventDelegate(Close));
        _numberOfPages = _wordOfTheDayList?.Count ?? 0;
        _pageIndicatorList = new List<UISprite>(_numberOfPages);
        for (int i = 0; i < _numberOfPages; ++i)
        {
            _pageIndicatorList.Add(NGUITools.AddChild(_pageIndicatorGrid.transform, _pageIndicatorPrefab).GetComponent<UISprite>());
            _pageIndicatorList[i].color = i == _currentPage ? AMColors.BaseDarkColor : PageIndicatorBaseColor;
        }
        _pageIndicatorGrid.Reposition();
    }

    /// <summary>
    /// On the summary page the back button appears only when there are messages to return to. On
    /// message pages next and previous need at least two pages; skip and the indicators always
    /// show.
    /// </summary>
    private void UpdateNavigationButtons(bool isReconnection)
    {
        _isReconnection = isReconnection;
        if (isReconnection)
        {
            _nextButtonObject.SetActive(false);
            _previousButtonObject.SetActive(false);
            _skipButtonObject.SetActive(false);
            _pageIndicatorGrid.gameObject.SetActive(false);
            _backButtonObject.SetActive(_numberOfPages > 0);
        }
        else
        {
            _nextButtonObject.SetActive(_numberOfPages > 1);
            _previousButtonObject.SetActive(_numberOfPages > 1);
            _skipButtonObject.SetActive(true);
            _pageIndicatorGrid.gameObject.SetActive(true);
            _backButtonObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Moves the first grid child to the end and offsets the child now at index 0 by the positive
    /// delta, so the grid can keep sliding left through the pages in a loop. The page index wraps
    /// by modulo, for example 3 pages: (2 + 1) % 3 = 0. Auto-scroll calls leave the timer running;
    /// manual calls pause it.
    /// </summary>
    public void GoToNextPage(bool fromAutoScrolling = false)
    {
        if (!fromAutoScrolling)
        {
            CancelAutomaticScrolling();
        }
        _wordOfTheDayGrid.transform.GetChild(0).SetAsLastSibling();
        _nextDirection = true;
        --_pageNegativeDelta;
        ++_pagePositiveDelta;
        _wordOfTheDayGrid.transform.GetChild(0).transform.localPosition = new Vector3(WordOfTheDayWidth * _pagePositiveDelta, 0, 0);
        _currentPage = (_currentPage + 1) % _numberOfPages;
        DisplayWordOfTheDay(_currentPage);
    }
    
    /// <summary>
    /// Mirror of GoToNextPage: the last child moves to the front and is placed to the left by the
    /// negative delta. The index wraps by hand, so page 0 of 3 becomes page 2.
    /// </summary>
    public void GoToPreviousPage()
    {
        CancelAutomaticScrolling();
        _wordOfTheDayGrid.transform.GetChild(_numberOfPages - 1).SetAsFirstSibling();
        _nextDirection = false;
        --_pagePositiveDelta;
        ++_pageNegativeDelta;
        _wordOfTheDayGrid.transform.GetChild(0).transform.localPosition = new Vector3(-WordOfTheDayWidth * _pageNegativeDelta, 0, 0);
        _currentPage = _currentPage - 1 >= 0 ? _currentPage - 1 : _numberOfPages - 1;
        DisplayWordOfTheDay(_currentPage);
    }

    /// <summary>
    /// Slides the whole grid one page width left for next or right for previous over 0.8s. Main,
    /// next and previous buttons stay disabled until the tween completes, so taps cannot stack
    /// moves mid-slide.
    /// </summary>
    private void SlideTransition()
    {
        _mainButton.enabled = _nextButton.enabled = _previousButton.enabled = false;
        Vector3 gridPosition = _wordOfTheDayGrid.transform.localPosition;
        _wordOfTheDayGrid.transform.DOLocalMove(new Vector3(_nextDirection ? (gridPosition.x - WordOfTheDayWidth) : (gridPosition.x + WordOfTheDayWidth), 0, 0), SlideTransitionDuration).OnComplete(delegate { _mainButton.enabled = _nextButton.enabled = _previousButton.enabled = true; });
    }
    
    /// <summary>
    /// Passing true sets the cooldown to zero, so auto-scrolling stays stopped while the summary is
    /// shown.
    /// </summary>
    public void GoToReconnectionScreen()
    {
        CancelAutomaticScrolling(true);
        DisplayReconnection();
    }
    
    /// <summary>
    /// Returns without a slide and restarts auto-scrolling with the full six-second first delay.
    /// </summary>
    public void GoBackToWordOfTheDay()
    {
        DisplayWordOfTheDay(_currentPage, true);
        LaunchAutomaticScrolling(AutomaticScrollingFrequency);
    }
    
    private void UpdatePageIndicators()
    {
        for (int i = 0; i < _pageIndicatorList.Count; ++i)
        {
            _pageIndicatorList[i].color = i == _currentPage ? AMColors.BaseDarkColor : PageIndicatorBaseColor;
        }
    }
 
    /// <summary>
    /// Invoked by name from InvokeRepeating and CancelInvoke, so renaming it needs those strings
    /// changed too.
    /// </summary>
    private void AutomaticScrolling()
    {
        GoToNextPage(true);
    }
    
    /// <summary>
    /// With one page or none, no timer is started.
    /// </summary>
    private void LaunchAutomaticScrolling(float delay = 0f)
    {
        if (_numberOfPages > 1)
        {
            InvokeRepeating("AutomaticScrolling", delay, AutomaticScrollingFrequency);
        } 
    }
    
    /// <summary>
    /// A manual page change pauses scrolling for PlayerFocusTimer seconds; a skip to the summary
    /// sets no cooldown, so scrolling is not resumed.
    /// </summary>
    private void CancelAutomaticScrolling(bool fromSkip = false)
    {
        CancelInvoke("AutomaticScrolling");
        _cooldownBeforeResumingAutomaticScrolling = fromSkip ? 0f : PlayerFocusTimer;
    }
    
    /// <summary>
    /// The main button is shown only for messages with a link, and its listeners run in order:
    /// Close first, then the destination. Tapping the content itself does the same through the
    /// content trigger. _actionAfterClose is set before the switch and cleared again for empty or
    /// unrecognised links, so Close only skips the follow-up popups when a destination will open.
    /// </summary>
    private void UpdateWordOfTheDayContent(WordOfTheDayContent wordOfTheDayContent)
    {
        _mainButton.gameObject.SetActive(wordOfTheDayContent.GetRedirectionLink().IsNotNullEmpty());
        _mainButtonLabel.text = LocalizationManager.GetTermTranslation(wordOfTheDayContent.GetRedirectionLink().IsNullEmpty() ? "BaseTranslation/Ok" : "Popup/WordOfTheDay/Button/GoThere");
        _mainButton.onClick.Clear();
        _mainButton.onClick.Add(new EventDelegate(Close));
        _actionAfterClose = true;
        switch (wordOfTheDayContent.GetRedirectionLink())
        {
            case "gazette":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenGazette(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenGazette(fromNotification: true); }));
                break;
            }
            case "cockpitasous":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenSlotCockpit(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenSlotCockpit(fromNotification: true); }));
                break;
            }
            case "packs":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopPacks));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopPacks(); }));
                break;
            }
            case "workshop":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopWorkshop));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopWorkshop(); }));
                break;
            }
            case "shoptc":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopTravelCards));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopTravelCards(); }));
                break;
            }
            case "shopamc":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopAmCoins));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopAmCoins(); }));
                break;
            }
            case "cardholder":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopCardsWallet));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopCardsWallet(); }));
                break;
            }
            case "amplus":
            {
                _mainButton.onClick.Add(new EventDelegate(PopupOpener.OpenShopAmPlus));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenShopAmPlus(); }));
                break;
            }
            case "sponsorship":
            {
                break;
            }
            case "carnetmaintenance":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenCarnetMaintenance(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenCarnetMaintenance(fromNotification: true); }));
                break;
            }
            case "gamemaintenance":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenBobIntro(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenBobIntro(fromNotification: true); }));
                break;
            }
            case "minigame":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenTCWheel(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenTCWheel(fromNotification: true); }));
                break;
            }
            case "staff":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenStaffGeneralInformations(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenStaffGeneralInformations(fromNotification: true); }));
                break;
            }
            case "liveryShop":
            {
                _mainButton.onClick.Add(new EventDelegate(delegate() {PopupOpener.OpenLiveryMarket(fromNotification: true);}));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); PopupOpener.OpenLiveryMarket(fromNotification: true); }));
                break;
            }
            case "storePainter":
            {
                _mainButton.onClick.Add(new EventDelegate(ExternalAppDeepLinkingManager.Instance.OpenPainter));
                wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); ExternalAppDeepLinkingManager.Instance.OpenPainter(); }));
                break;
            }
            case null:
            case "":
            {
                _actionAfterClose = false;
                break;
            }
            default:
            {
                // Links starting with "http" open in the in-app browser with fixed bar styling
                // instead of leaving the app.
                if (wordOfTheDayContent.GetRedirectionLink().CustomStartsWith("http"))
                {
                    InAppBrowser.DisplayOptions displayOptions = new InAppBrowser.DisplayOptions
                    {
                        displayURLAsPageTitle = false,
                        backButtonText = "Back",
                        pageTitle = "Word of the day",
                        barBackgroundColor = "#BFCBE9",
                        textColor = "#000000"
                    };
                    _mainButton.onClick.Add(new EventDelegate(delegate () {InAppBrowser.OpenURL(wordOfTheDayContent.GetRedirectionLink(), displayOptions);}));
                    wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate() { Close(); InAppBrowser.OpenURL(wordOfTheDayContent.GetRedirectionLink(), displayOptions); }));
                }
                else if (wordOfTheDayContent.GetRedirectionLink().CustomStartsWith("code="))
                {
                    // For "code=" links the button label becomes the gift text and the
                    // five-character prefix is removed before the rest is passed as a promo code;
                    // for example "code=ABC" gives "ABC".
                    _mainButtonLabel.text = LocalizationManager.GetTermTranslation("Popup/WordOfTheDay/Button/GetGift");
                    _mainButton.onClick.Add(new EventDelegate(delegate ()
                    {
                        PromoCodeHandlerFromScheme.UsePromoCode(wordOfTheDayContent.GetRedirectionLink().Remove(0, 5));
                    }));
                    wordOfTheDayContent.SetTriggerOnContent(new EventDelegate(delegate ()
                    {
                        Close();
                        PromoCodeHandlerFromScheme.UsePromoCode(wordOfTheDayContent.GetRedirectionLink().Remove(0, 5));
                    }));
                }
                else
                {
                    _actionAfterClose = false;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Each setter fills one block of the summary; the tables are repositioned before and after so
    /// the layout follows blocks whose size changed.
    /// </summary>
    private void SetReconnectionContent()
    {
        _informationsUiTable.Reposition();
        SetReconnectionFlights();
        SetReconnectionIncome();
        SetReconnectionRanking();
        SetReconnectionTravelCardsWheelMultipliers();
        SetReconnectionLayout();
        _moreInformationFlightUiTable.Reposition();
        _informationsUiTable.Reposition();
    }

    /// <summary>
    /// With no flightsSince data the labels keep their previous text and no jingle plays. The
    /// incidents row is hidden when the count is zero, and #NB in the translated text is replaced
    /// by the formatted count.
    /// </summary>
    private void SetReconnectionFlights()
    {
        if (_reconnectionProfile?.flightsSince == null)
        {
            return;
        }
        AudioManager.Instance.PlayOneShot("event:/Feedbacks/login_jingle");
        _flightsLabel.text = AMTools.FormatNumberWithSeparator(_reconnectionProfile.flightsSince.flightsCount);
        _passengersLabel.text = AMTools.FormatNumberWithSeparator(_reconnectionProfile.flightsSince.paxCarried);
        _cargoLabel.text = AMTools.FormatNumberWithSeparator(_reconnectionProfile.flightsSince.payloadCarried);
        _incidentsObject.SetActive(_reconnectionProfile.flightsSince.nbOfIncident > 0);
        _incidentsLabel.text = LocalizationManager.GetTermTranslation("Popup/ReconnectionPopup/Incidents").Replace("#NB", AMTools.FormatNumberWithSeparator(_reconnectionProfile.flightsSince.nbOfIncident));
    }

    /// <summary>
    /// The benefit arrives as a string and is parsed with double.Parse, so a non-numeric value
    /// throws here. A money-drop sound plays from 3,000,000 upward. The income colour depends on
    /// the sign of the airline's current money, not on the parsed benefit.
    /// </summary>
    private void SetReconnectionIncome()
    {
        if (_reconnectionProfile?.flightsSince?.flightsBenefSince == null)
        {
            return;
        }
        double flightsBenefit = double.Parse(_reconnectionProfile.flightsSince.flightsBenefSince);
        if (flightsBenefit >= 3000000)
        {
            AudioManager.Instance.PlayOneShot("event:/Specials/MoneyDrop");
        }
        _incomeLabel.text = AMTools.AddCurrencyAndFormat(flightsBenefit, ":dollars:", false);
        _incomeLabel.color = _reconnectionProfile.money < 0L ? AMColors.NegativeNumberColor : AMTools.HexToColor("#fec00d");
        _turnoverLabel.text = LocalizationManager.GetTermTranslation("Popup/ReconnectionPopup/CA").Replace("#AMOUNT", AMTools.AddCurrencyAndFormat(_reconnectionProfile.flightsCa, ":dollars:", false));
    }

    /// <summary>
    /// Shows rank as "rank / maxRank" with separators and puts the structural profit into the
    /// translated #AMOUNT placeholder.
    /// </summary>
    private void SetReconnectionRanking()
    {
        if (_reconnectionProfile == null)
        {
            return;
        }
        _rankingLabel.text = AMTools.FormatNumberWithSeparator(_reconnectionProfile.rank) + " / " +
                          AMTools.FormatNumberWithSeparator(_reconnectionProfile.maxRank);
        _structuralFundsLabel.text = LocalizationManager.GetTermTranslation("Popup/ReconnectionPopup/TS").Replace(
            "#AMOUNT",
            AMTools.AddCurrencyAndFormat(_reconnectionProfile.structuralProfit, ":dollars:", false));
    }

    /// <summary>
    /// Shows the multipliers when the wheel can still be played, or the already-played block
    /// otherwise; the multiplier widget is filled either way.
    /// </summary>
    private void SetReconnectionTravelCardsWheelMultipliers()
    {
        _tcWheelMultipliersObject.SetActive(_wheelTcGame.isAllowToPlay);
        _tcWheelAlreadyPlayedObject.SetActive(!_wheelTcGame.isAllowToPlay);
        _tcWheelMultiplier.SetMultiplier(_wheelTcGame.multiplierList, _wheelTcGame.multiplierBonus);
    }

    /// <summary>
    /// Gives the resizer three visibility flags: flights count above zero (false when flightsSince
    /// is null), non-zero money, and non-zero structural profit.
    /// </summary>
    private void SetReconnectionLayout()
    {
        if (_reconnectionProfile == null)
        {
            return;
        }
        _elementResizer.SetSize(_reconnectionProfile.flightsSince?.flightsCount > 0, _reconnectionProfile.money != 0L, _reconnectionProfile.structuralProfit != 0L);
    }
    
    /// <summary>
    /// The header title key follows _currentPageType, so the type must be set before this is
    /// called.
    /// </summary>
    private void RefreshPopupHeader()
    {
        HeaderInfo.HeaderTitleTranslationKey = _currentPageType == PageType.Reconnection ? "Popup/ReconnectionPopup/Title" : "Popup/ReconnectionPopup/WordOfTheDay";
        HeaderInfo.ApplyHeader();
    }
    
    /// <summary>
    /// These four shortcuts set _actionAfterClose before Close so the subscription and star popups
    /// do not cover the screen being opened.
    /// </summary>
    public void OpenDailyFlights()
    {
        _actionAfterClose = true;
        Close();
        PopupOpener.OpenDailyFlights(fromNotification: true);
    }
    
    public void OpenRanking()
    {
        _actionAfterClose = true;
        Close();
        PopupOpener.OpenOverlayRanking();
    }
    
    public void OpenFinancialHistory()
    {
        _actionAfterClose = true;
        Close();
        PopupOpener.OpenAccountBook(fromNotification: true);
    }
    
    public void OpenTravelCardsWheel()
    {
        _actionAfterClose = true;
        Close();
        PopupOpener.OpenTCWheel(fromNotification: true);
    }

    /// <summary>
    /// Returns the popup to its pre-session state: clears data, destroys indicator and page
    /// children one at a time until both grids are empty, zeroes paging counters, recentres the
    /// grid and clears the readiness flags. Both initializers must run again before the popup can
    /// open, and navigation is rebuilt because _firstTimeOpening is set back to true.
    /// </summary>
    public void CleanContent()
    {
        _reconnectionProfile = null;
        _wheelTcGame = null;
        _wordOfTheDayList?.Clear();
        _webTextureHelperList?.Clear();
        _seenWordOfTheDayList?.Clear();
        while (_pageIndicatorGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(_pageIndicatorGrid.transform.GetChild(0));
        }
        _pageIndicatorList?.Clear();
        while (_wordOfTheDayGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(_wordOfTheDayGrid.transform.GetChild(0));
        }
        _wordOfTheDayContentList?.Clear();
        _currentPage = _numberOfPages = _pagePositiveDelta = _pageNegativeDelta = 0;
        _wordOfTheDayInitialized = _reconnectionInitialized = _actionAfterClose = false;
        _wordOfTheDayGrid.transform.localPosition = Vector3.zero;
        _firstTimeOpening = true;
    }

    public void OpenFromSettings()
    {
        DisplayThisPopup();
    }

    public void OpenFromTransitionToHomepage()
    {
        DisplayThisPopup();
    }
    
    /// <summary>
    /// Runs only for the guest account that matches the stored tutorial airline id. Missing keys
    /// are seeded, with LastIDAsked set five days in the past so the two-hour check passes on the
    /// first run. When the mail is unchanged, at least two hours have passed and the player is not
    /// in the tutorial, LastIDAsked is moved to now.
    /// </summary>
    public static void HandleCredentialChanges()
    {
        if (SettingsPlayerPrefs.HasGuestKey && PlayerPrefs.HasKey("TutoAirlineID") && PlayerPrefs.GetInt("TutoAirlineID") == API_AM_Info._id_player)
        {
            if (!PlayerPrefs.HasKey("LastIDAsked"))
            {
                PlayerPrefs.SetString("LastIDAsked", DateTime.UtcNow.AddDays(-5).ToString(CultureInfo.InvariantCulture));
            }
            if (!PlayerPrefs.HasKey("MailChanged"))
            {
                PlayerPrefs.SetInt("MailChanged", 0);
                PlayerPrefs.SetInt("PasswordChanged", 0);
            }
            try
            {
                DateTime lastIDAsked =  DateTime.Parse(PlayerPrefs.GetString("LastIDAsked"), CultureInfo.InvariantCulture);
                if (PlayerPrefs.HasKey("MailChanged") && PlayerPrefs.GetInt("MailChanged") == 0 && (DateTime.UtcNow-lastIDAsked).TotalHours >= 2f && !API_AM_Info.IsInTuto)
                {
                    PlayerPrefs.SetString("LastIDAsked", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                }
            }
            catch(Exception e)
            {
                Crashlytics.LogException(new DateCustomException("The date key LastIDAsked couldn't be parsed in Reconnection, value is: " +PlayerPrefs.GetString("LastIDAsked") + ", deleting now!", e));
                PlayerPrefs.DeleteKey("LastIDAsked");
            }
        }
    }
    
    /// <summary>
    /// Converts the star count into a reward tier by integer division: 1 to 5 stars give tier 0, 6
    /// to 10 give tier 1, and 7 stars give (7 - 1) / 5 = 1. Math.Max keeps the tier at zero for
    /// negative counts.
    /// </summary>
    private void OpenStarRewardPopup(APIJSON.AIRLINE.Profile profile)
    {
        RewardPopupManager.ShowStarRewardPopup(Math.Max(0, (profile.stars - 1) / 5));
        _starPopupShown = true;
    }
    
    /// <summary>
    /// Closes all popups, flight details, tooltips and both side overlay panels so nothing else is
    /// shown over or under this popup.
    /// </summary>
    private static void CloseEverythingElseBeforeOpening()
    {
        AMPopupManager.CloseAllPopup(true);
        FlightsInit.CloseDetailFlightStatic();
        FlightsInit.CloseTooltip();
        RightOverlayPanelManager.StaticCloseIfOpened();
        LeftOverlayPanelManager.StaticCloseIfOpened();
    }

    /// <summary>
    /// The list is created on first use with room for every page, and ids already present are not
    /// added again, so each message is reported once per session.
    /// </summary>
    private void UpdateReadWordOfTheDayList(int id)
    {
        _seenWordOfTheDayList ??= new List<int>(_numberOfPages);
        if (!_seenWordOfTheDayList.Contains(id))
        {
            _seenWordOfTheDayList.Add(id);
        }
    }
    
    /// <summary>
    /// Which kind of page is shown; used for the header title.
    /// </summary>
    private enum PageType
    {
        Reconnection,
        WordOfTheDay
    }
}
