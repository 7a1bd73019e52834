/*
 * Shows the flights scheduled on one line for a chosen day, page by page, and how much of the
 * line's demand those flights leave unserved. InitWithParams reads the line, its id, a starting
 * timestamp and hub data from the hashtable, then fills the static header. Every day change, page
 * change or reset then goes through RequestFlights, which subscribes OnShowFlightsEnded before
 * sending the API request. The response rebuilds the grid and the remaining-demand labels from the
 * demand in _line. The day moves at most six days either side of the start, tracked by _dayOffset
 * alongside _timestamp, and Clean removes the API subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using APIJSON.LINE;
using Helper;
// using Helper.Extensions;
using I2.Loc;
using UnityEngine;

public class LineFlights : AMPopupStandard
{
    [Header("Objects Links")]
    [SerializeField] private GameObject[] _cargoObjects;
    [SerializeField] private UILabel _currentDate;
    [SerializeField] private UILabel _shortDate;
    [SerializeField] private UITable _lineDemandTable;
    [SerializeField] private UITexture _hubFlag;
    [SerializeField] private UITexture _destFlag;
    [SerializeField] private UILabel _lineLabel;
    [SerializeField] private LineFlightElement _lineFlightPrefab;
    [SerializeField] private GridWithScrollView _grid;

    [Header("Navigation Buttons")]
    [SerializeField] private Button _previousButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private Button _todayButton;

    [Header("Button styles")]
    public UISpriteStyleData buttonMainStyle;
    public UISpriteStyleData buttonInactiveStyle;
    public UISpriteStyleData selectorSpecialStyle;

    /// <summary>
    /// Bounds for _dayOffset. AddDay doesn't clamp, so the range holds only because
    /// UpdateButtonsStyles disables the next or previous collider once an edge is reached.
    /// </summary>
    private const int MAX_DAY_OFFSET = 6;
    private const int MIN_DAY_OFFSET = -6;
    /// <summary>
    /// One-based page index sent with each request. It goes back to 1 through RefreshLineFlights,
    /// JumpToDDay, or when the user drags back up.
    /// </summary>
    private int _page = 1;
    /// <summary>
    /// Taken from the last response's paging data; OnUserReleasedList uses it to stop asking for
    /// pages past the last one.
    /// </summary>
    private int _pageCount;

    private LineProfile _line;
    private string _lineID;
    /// <summary>
    /// Timestamp of the displayed day, moved one day at a time by AddDay. _initialTimestamp keeps
    /// the starting value so JumpToDDay can return to it.
    /// </summary>
    private int _timestamp;
    private int _initialTimestamp;
    /// <summary>
    /// Number of days between _timestamp and _initialTimestamp, kept in step by AddDay and
    /// JumpToDDay and read for button states and the calendar prefix.
    /// </summary>
    private int _dayOffset;
    private string _hubFlagPath;
    private string _hubIata;
    [Header("Seats Remaining")]
    [SerializeField] private PaxRepartition _totalDemand;
    [SerializeField] private PaxRepartition _remainingDemand;
    private bool _displaySwitch;
    private List<LineFlightElement> _savedFlights;



    #region Unity Lifecycle
    private void Awake()
    {
        // Paging is driven by releasing a drag on the list, so this handler is wired once here.
        _grid.G_ScrollView.onDragFinished = OnUserReleasedList;
    }

    public override void StartAfterReset()
    {
        RefreshLineFlights();
        base.StartAfterReset();
    }
    #endregion
    
    
    
    /// <summary>
    /// Reloads the first page for the current day without changing _timestamp or _dayOffset.
    /// </summary>
    private void RefreshLineFlights()
    {
        _page = 1;
        UpdateButtonsStyles();
        UpdateCalendar();
        RequestFlights();
    }

    #region Initialization
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _line = (LineProfile)hash["line"];
        _lineID = hash["lineId"].ToString();
        // The hashtable value must be a boxed int for this cast to succeed. Both fields start
        // equal, which is the state JumpToDDay restores.
        _initialTimestamp = _timestamp = (int) hash["timestamp"];
        _hubFlagPath = hash["hubFlagPath"].ToString();
        _hubIata = (string) hash["hubIata"];
        
        // RequestFlights replaces this retry action with ShowFlights as soon as it runs.
        SetRetryAction(RequestFlights);
        
        SetLineInfos();
        UpdateCalendar();
        SetNextDayButton();
        SetPreviousDayButton();
        RequestFlights();

        // Applies the same today-button state as UpdateButtonsStyles, leaving the next and
        // previous buttons untouched.
        _todayButton.collider.enabled = _dayOffset != 0;
        _todayButton.StyleApplier.SetStyle( _dayOffset == 0 ? selectorSpecialStyle : buttonMainStyle);
        _displaySwitch = false;
    }
    #endregion
    
    /// <summary>
    /// Fills the total-demand row straight from the line profile. The cargo figure gets a "T"
    /// suffix wrapped in one of two color tags, chosen by whether cargo demand is above zero.
    /// </summary>
    private void SetStartingDemandLabels()
    {
        _totalDemand.ecoPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.eco, false, false, true);
        _totalDemand.busPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.bus, false, false, true);
        _totalDemand.firstPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.first, false, false, true);
        _totalDemand.cargoPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.cargo, false, false, true) +
                                          (_line.demand.cargo > 0 ? "[66ff00]T[-]" : "[fe070f]T[-]");
    }

    #region Grid List
    /// <summary>
    /// On drag release, decides whether to go back to page 1 or load the next page by comparing the
    /// spring's target with the scroll view's current position.
    /// </summary>
    private void OnUserReleasedList()
    {
        var spring = _grid.GetSpring();
        var scrollViewPosition = (_grid.G_ScrollView).transform.localPosition;
        // Without an active spring there is no target to compare, so nothing is loaded.
        if (spring == null || !spring.enabled) return;
        // Going back needs a target more than 100 units above the current position on any page but
        // the first. For example, target 350 against position 200 on page 3 reloads page 1.
        if (_page != 1 && spring.target.y > scrollViewPosition.y && spring.target.y - scrollViewPosition.y > 100f) // Remonter
        {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
            _grid.Clear();
            _page = 1;
            RequestFlights();
        }
        // A target below the current position loads the next page while more remain. The spring is
        // disabled so it stops moving the list while that page loads.
        if (spring.target.y < scrollViewPosition.y && _page < _pageCount)
        {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
            _page++;
            spring.enabled = false;
            RequestFlights();
        }
    }
    #endregion
    
    #region Lines

    private void SetLineInfos()
    {
        // Both flags load into their textures. The hub flag path comes from the hashtable and the
        // destination path from the line profile.
        var company = WebTextureHelper.Instantiate(_hubFlagPath, _hubFlag, null);
        company.Load(1f, true, null);
        var destination = WebTextureHelper.Instantiate(_line.flagPath, _destFlag, null);
        destination.Load(1f, true, null);
        _lineLabel.text = _line.name;
        for (var i = 0; i < _cargoObjects.Length; i++)
        {
            _cargoObjects[i].SetActive(AirlineInfo.HasCargo);
        }
        SetStartingDemandLabels();
        // Re-lays out the demand table once its labels hold their new text.
        _lineDemandTable.Reposition();
    }

    #endregion
    
    #region Flights
    /// <summary>
    /// Subscribes the response handler before sending. The retry action then points at ShowFlights,
    /// so a retry resends without subscribing again, because the handler is removed only when a
    /// response arrives.
    /// </summary>
    private void RequestFlights()
    {
        AM.API.Lines.OnShowFlightEnded += OnShowFlightsEnded;
        SetRetryAction(ShowFlights);
        ShowFlights();
    }

    private void ShowFlights()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        // The day's timestamp, as a string, is sent together with the page number.
        AM.API.Lines.ShowFlight(_lineID, _timestamp.ToString(), _page);
    }

    /// <summary>
    /// Compares two transforms by their names parsed as dates. It returns 1 only when both names
    /// parse and x is later; every other case returns -1, including equal dates or a name that
    /// doesn't parse.
    /// </summary>
    private static int Sort(Transform x, Transform y)
    {
        DateTime dateX;
        DateTime dateY;
        if (DateTime.TryParse(x.name, out dateX) && DateTime.TryParse(y.name, out dateY))
        {
            if (dateX > dateY)
                return 1;
        }
        return -1;
    }
    private void OnShowFlightsEnded(APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult json)
    {
        // Unsubscribes first so the handler runs once per request.
        AM.API.Lines.OnShowFlightEnded -= OnShowFlightsEnded;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // A zero status is a server error: the error popup is shown, and closing it also closes
        // this popup.
        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(json);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }
        // Each response replaces the grid content and starts the seat totals from zero, so
        // remaining demand reflects only the flights in this response.
        _grid.Clear();
        _pageCount = json.paging.pageCount;
        var additionalSeats = new AdditionalSeats();
        for (int i = 0; i < json.flights.Length; i++)
        {
            KeyValuePair<LineFlightElement, GameObject> item = _grid.AddGameObject<LineFlightElement>(_lineFlightPrefab.gameObject);
            // Rows are named after their take-off date, a form the Sort comparer above can parse.
            item.Value.name = json.flights[i].takeOffTime.date;
            // Seats and payload are added at twice their value, and the remaining figures are
            // running totals. With eco demand 500, a first flight of 150 eco seats leaves 500 −
            // 300 = 200, and a second of 100 leaves 200 − 200 = 0. These values can go negative.
            additionalSeats.ecoAddedSeats += json.flights[i].aircraft.seats.eco * 2;
            additionalSeats.businessAddedSeats += json.flights[i].aircraft.seats.business * 2;
            additionalSeats.firstAddedSeats += json.flights[i].aircraft.seats.first * 2;
            additionalSeats.cargoAddedSeats += json.flights[i].aircraft.payload * 2;

            int ecoRemain = _line.demand.eco - additionalSeats.ecoAddedSeats;
            int busRemain = _line.demand.bus - additionalSeats.businessAddedSeats;
            int firstRemain = _line.demand.first - additionalSeats.firstAddedSeats;
            int cargoRemain = _line.demand.cargo - additionalSeats.cargoAddedSeats;
            item.Key.Init(json.flights[i], _hubIata, _line.id);
            item.Key.InitDemandLeft(ecoRemain, busRemain, firstRemain, cargoRemain);
        }
        // After the loop, the labels show what is left once every flight in the response is
        // counted. With no flights, they equal the total demand.
        _remainingDemand.ecoPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.eco - additionalSeats.ecoAddedSeats, false, false, true);
        _remainingDemand.busPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.bus - additionalSeats.businessAddedSeats, false, false, true);
        _remainingDemand.firstPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.first - additionalSeats.firstAddedSeats, false, false, true);
        _remainingDemand.cargoPaxLabel.text = AMTools.FormatNumberWithSeparator(_line.demand.cargo - additionalSeats.cargoAddedSeats, false, false, true) +
                                             (_line.demand.cargo - additionalSeats.cargoAddedSeats > 0 ? "[66ff00]T[-]" : "[fe070f]T[-]");
        _grid.Sort();
        _grid.ResetPosition();
    }

    /// <summary>
    /// Running sums of doubled capacity per class, started fresh for each response.
    /// </summary>
    private struct AdditionalSeats
    {
        public int ecoAddedSeats;
        public int businessAddedSeats;
        public int firstAddedSeats;
        public int cargoAddedSeats;
    }
    #endregion
    
    #region Calendar

    private void SetNextDayButton()
    {
        _nextButton.ClearAllEvents();
        // Events are cleared first so repeated InitWithParams calls don't stack extra day changes
        // on a single click.
        _nextButton.AddEvent(() => AddDay(1));
    }

    private void SetPreviousDayButton()
    {
        _previousButton.ClearAllEvents();
        _previousButton.AddEvent(() => AddDay(-1));
    }

    private void AddDay(int amount)
    {
        _dayOffset += amount;
        // Steps through DateTime so the move is exactly one calendar day, then converts back to
        // the int timestamp.
        _timestamp = AMTools.TimeStamp(AMTools.TimestampToDatetime(_timestamp).AddDays(amount));
        UpdateButtonsStyles();
        UpdateCalendar();
        RequestFlights();
    }

    private void UpdateButtonsStyles()
    {
        // At +6 or -6 the matching arrow gets the inactive style and loses its collider. The today
        // button is disabled only when already on the starting day.
        _nextButton.StyleApplier.SetStyle(_dayOffset == MAX_DAY_OFFSET ? buttonInactiveStyle : buttonMainStyle);
        _previousButton.StyleApplier.SetStyle(_dayOffset == MIN_DAY_OFFSET ? buttonInactiveStyle : buttonMainStyle);
        _nextButton.collider.enabled = _dayOffset < MAX_DAY_OFFSET;
        _previousButton.collider.enabled = _dayOffset > MIN_DAY_OFFSET;
        _todayButton.collider.enabled = _dayOffset != 0;
        _todayButton.StyleApplier.SetStyle( _dayOffset == 0 ? selectorSpecialStyle : buttonMainStyle);
    }

    /// <summary>
    /// Returns to the starting day and the first page.
    /// </summary>
    public void JumpToDDay()
    {
        _page = 1;
        _dayOffset = 0;
        _timestamp = _initialTimestamp;
        UpdateButtonsStyles();
        UpdateCalendar();
        RequestFlights();
    }

    private void UpdateCalendar()
    {
        var prefix = string.Empty;
        // Only offsets 0, 1 and -1 get a word prefix; other days show the bare date.
        switch(_dayOffset)
        {
            case 0:
                prefix = LocalizationManager.GetTermTranslation("WeekDays/Today/Text") + " ";
                break;
            case 1:
                prefix = LocalizationManager.GetTermTranslation("WeekDays/Tomorrow/Text") + " ";
                break;
            case -1:
                prefix = LocalizationManager.GetTermTranslation("WeekDays/Yesterday/Text") + " ";
                break;
        }
        // "d" is the short date pattern of the culture built from the user's language preference.
        _currentDate.text = prefix + AMTools.TimestampToDatetime(_timestamp).ToString("d", CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference()));
        if (_dayOffset == 0)
        {
            _shortDate.text = LocalizationManager.GetTermTranslation("WeekDays/D");
        }
        else
        {
            // The format "+0;-#" always shows a sign: offset 3 gives "+3" and -2 gives "-2". Zero
            // is handled by the branch above.
            _shortDate.text = LocalizationManager.GetTermTranslation("WeekDays/D") + _dayOffset.ToString("+0;-#");
        }
    }
    #endregion

    #region Clean

    protected override void Clean()
    {
        base.Clean();
        // Drops the subscription so a response arriving after close doesn't reach this popup.
        AM.API.Lines.OnShowFlightEnded -= OnShowFlightsEnded;
    }

    #endregion

    /// <summary>
    /// Serializable so the inspector can assign the four labels. One instance holds total demand
    /// and the other remaining demand.
    /// </summary>
    [Serializable]
    private struct PaxRepartition
    {
        public UILabel ecoPaxLabel;
        public UILabel busPaxLabel;
        public UILabel firstPaxLabel;
        public UILabel cargoPaxLabel;
    }
}
