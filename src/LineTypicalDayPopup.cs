/*
 * Popup listing the flights of one line on one weekday, paged from the server, with that day's
 * passenger demand split. InitWithParams reads the hub, line, day percentages, weekday index and a
 * reference timestamp from the hashtable. It turns the weekday into the timestamp of that day's
 * next occurrence after the date, draws the graphs and requests page 1. Each flights response
 * rebuilds the grid and subtracts running flight capacity from the line demand, both for every row
 * and for the end-of-day summary. After a reset the popup first re-fetches line efficiency to
 * refresh the day percentages, then requests the flights again. Dragging the scroll view past its
 * ends either reloads page 1 or loads the next page.
 */
using System;
using System.Collections;
using APIJSON.BFA_HUBS;
using APIJSON.LINE;
using APIJSON.FLIGHT.FlightDetail;
using Helper;
using I2.Loc;
using UnityEngine;

public class LineTypicalDayPopup : AMPopupStandard
{
    [SerializeField]
    private LineTypicalDayFlightElement _lineFlightPrefab;

    [Header("Links")]
    [SerializeField]
    private PaxRepartition _remainingEndOfDayDemand;
    [SerializeField]
    private GameObject _cargoObjectRemainingDemand;

    [Header("Left Panel")]
    [SerializeField]
    private UILabel _leftPanelTitle;
    [SerializeField]
    private GraphBarDisplay _currentDayGraphDisplay;
    [SerializeField]
    private LineTypicalWeekDayGraphElement _typicalWeekDayGraphElement;
    [SerializeField]
    private UILabel _noFlightLabel;
    [SerializeField]
    private UILabel _graphLabel;
    [SerializeField]
    private GridWithScrollView _gridWithScrollView;

    private Hub _currentHub;
    private APIJSON.LINE.LineProfile _currentLine;
    /// <summary>
    /// Holds the weekday number from the hashtable until InitWithParams replaces it with a
    /// timestamp for that day; this value is sent as the day of the flights request.
    /// </summary>
    private int _timestampWeekdaySelected;
    /// <summary>
    /// One-based page; _pageCount comes from each flights response and bounds paging in
    /// OnUserDragFinished.
    /// </summary>
    private int _currentPage;
    private int _pageCount;
    /// <summary>
    /// Cap passed, together with the percentages, to the week-day graph element.
    /// </summary>
    private const int CappedPaxValue = 200;

    private Pax _dayPaxPercent;
    /// <summary>
    /// Index into the line efficiency fillingByDay array and the weekday used for the title, 0 for
    /// Monday through 6 for Sunday.
    /// </summary>
    private int _dayAPIIndex;

    private const string PaxDemandPerDayTitleTopLeftKey = "Popup/LineTypicalDay/PaxDemandePerDay";
    private const string MondayKey = "WeekDays/Day1";
    private const string TuesdayKey = "WeekDays/Day2";
    private const string WednesdayKey = "WeekDays/Day3";
    private const string ThursdayKey = "WeekDays/Day4";
    private const string FridayKey = "WeekDays/Day5";
    private const string SaturdayKey = "WeekDays/Day6";
    private const string SundayKey = "WeekDays/Day7";

    private void Awake()
    {
        // Paging is driven from the end of each drag.
        _gridWithScrollView.G_ScrollView.onDragFinished = OnUserDragFinished;
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        _cargoObjectRemainingDemand.SetActive(AirlineInfo.HasCargo);
        _currentHub = (Hub) hash["hub"];
        _currentLine = (APIJSON.LINE.LineProfile) hash["line"];
        _dayPaxPercent = (Pax) hash["dayPax"];
        _dayAPIIndex = (int) hash["dayAPIIndex"];
        _timestampWeekdaySelected = (int) hash["weekdaySelected"];

        if (DateTime.TryParse(hash["timestamp"].ToString(), out DateTime firstLineDate))
        {
            // For weekday 3 on a Wednesday (DayOfWeek 3) the offset is 0 and becomes 7, so the
            // same weekday next week. For weekday 1 on a Friday (5) it is -4 and becomes 3, the
            // following Monday. The target is always 1 to 7 days after the parsed date.
            int dayOffset = _timestampWeekdaySelected - (int) firstLineDate.DayOfWeek;
            
            if (dayOffset <= 0)
            {
                dayOffset += 7;
            }

            _timestampWeekdaySelected = AMTools.TimeStamp(firstLineDate.AddDays(dayOffset));
        }
        else
        {
            // An unparsable timestamp shows a standard error that closes the popup, and no graphs
            // are drawn and no requests start.
            ErrorPopup.DisplayStandardError();
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        // The title term carries a #DAY placeholder, which is replaced by the translated weekday
        // name.
        _leftPanelTitle.text = LocalizationManager.GetTermTranslation(PaxDemandPerDayTitleTopLeftKey)
            .Replace("#DAY", LocalizationManager.GetTermTranslation(GetDayTranslationKey()));
        UpdateGraphDisplay();

        _currentPage = 1;
        StartRequestFlights();
    }

    public override void StartAfterReset()
    {
        // The refresh starts the line efficiency request; its handler updates the graphs and only
        // then requests flights.
        RefreshPopupContent();
        base.StartAfterReset();
        _cargoObjectRemainingDemand.SetActive(AirlineInfo.HasCargo);
    }

    private void UpdateGraphDisplay()
    {
        // Both graph displays receive the values in the order eco, business, first, cargo.
        float[] percentPaxDistribution = new float[]
        {
            _dayPaxPercent.eco,
            _dayPaxPercent.bus,
            _dayPaxPercent.first,
            _dayPaxPercent.cargo
        };
            
        _currentDayGraphDisplay.Init(percentPaxDistribution);
        _typicalWeekDayGraphElement.Init(percentPaxDistribution, CappedPaxValue, AirlineInfo.HasCargo);
    }

    private void StartRequestFlights()
    {
        // The handler unsubscribes on each response, so each call here adds one subscription for
        // one pending request.
        AM.API.Lines.OnShowFlightEnded += OnFlightsRequestedEnded;
        SetRetryAction(RequestFlights);
        RequestFlights();
    }

    private void RequestFlights()
    {
        // Each request shows the loader, and OnFlightsRequestedEnded ends it.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.ShowFlight(_currentLine.id.ToString(), _timestampWeekdaySelected.ToString(), _currentPage);
    }
    
    private void StartLineEfficiencyRequest()
    {
        AM.API.Lines.OnLineEfficiencyFinished += OnLineEfficiencyRequestFinished;
        SetRetryAction(RequestLineEfficiency);
        RequestLineEfficiency();
    }

    private void RequestLineEfficiency()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
        AM.API.Lines.RequestLineEfficiency(_currentLine.id);
    }

    private void OnFlightsRequestedEnded(Line_ShowFlightsResult json)
    {
        AM.API.Lines.OnShowFlightEnded -= OnFlightsRequestedEnded;

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // On a zero status the server error is shown, and closing it closes this popup; the grid
        // keeps its previous rows.
        if (json.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(json);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            // The grid holds only the current page, and the added-seat totals start at zero, so
            // remaining demand is computed per page.
            _gridWithScrollView.Clear();
            _pageCount = json.paging.pageCount;
            AdditionalSeats additionalSeats = new AdditionalSeats();
            int flightCount = json.flights.Length;
            
            for (int i = 0; i < flightCount; i++)
            {
                var lineFlightElement = _gridWithScrollView.AddGameObject<LineTypicalDayFlightElement>(_lineFlightPrefab.gameObject);
                lineFlightElement.Value.name = json.flights[i].takeOffTime.date;

                // Totals build up across flights, so each row shows the demand left after it and
                // the earlier flights of this page. With eco demand 500 and flights of 100 and 150
                // eco seats, each counted twice, the rows show 300 and 0.
                additionalSeats.ecoAddedSeats += json.flights[i].aircraft.seats.eco * 2;
                additionalSeats.businessAddedSeats += json.flights[i].aircraft.seats.business * 2;
                additionalSeats.firstAddedSeats += json.flights[i].aircraft.seats.first * 2;
                additionalSeats.cargoAddedSeats += json.flights[i].aircraft.payload * 2;

                int ecoRemaining = _currentLine.demand.eco - additionalSeats.ecoAddedSeats;
                int businessRemaining = _currentLine.demand.bus - additionalSeats.businessAddedSeats;
                int firstRemaining = _currentLine.demand.first - additionalSeats.firstAddedSeats;
                int cargoRemaining = _currentLine.demand.cargo - additionalSeats.cargoAddedSeats;

                // Initialize runs before UpdateRemainingDemand for the same row.
                lineFlightElement.Key.Initialize(json.flights[i], _currentHub, _currentLine.id);

                lineFlightElement.Key.UpdateRemainingDemand(
                    ecoRemaining,
                    businessRemaining,
                    firstRemaining,
                    cargoRemaining
                    );
            }

            // The summary repeats the final totals, so a page with no flights shows the full line
            // demand.
            _remainingEndOfDayDemand.ecoPaxLabel.text =
                AMTools.FormatNumberWithSeparator(_currentLine.demand.eco - additionalSeats.ecoAddedSeats);
            _remainingEndOfDayDemand.busPaxLabel.text =
                AMTools.FormatNumberWithSeparator(_currentLine.demand.bus - additionalSeats.businessAddedSeats);
            _remainingEndOfDayDemand.firstPaxLabel.text =
                AMTools.FormatNumberWithSeparator(_currentLine.demand.first - additionalSeats.firstAddedSeats);
            _remainingEndOfDayDemand.cargoPaxLabel.text =
                AMTools.FormatNumberWithSeparator(_currentLine.demand.cargo - additionalSeats.cargoAddedSeats) +
                (_currentLine.demand.cargo - additionalSeats.cargoAddedSeats > 0 ? "[66ff00]T[-]" : "[fe070f]T[-]");

            _gridWithScrollView.Sort();
            _gridWithScrollView.ResetPosition();
            // The empty-state label appears only when this page returned no flights.
            _noFlightLabel.gameObject.SetActive(flightCount == 0);
        }
    }

    private void OnLineEfficiencyRequestFinished(LineEfficiencyResult result)
    {
        AM.API.Lines.OnLineEfficiencyFinished -= OnLineEfficiencyRequestFinished;

        // On failure the loader is ended here. On success it stays until the flights request that
        // follows has finished.
        if (result.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(result);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        FillingByDay[] lineEfficiencyResult = result.fillingByDay;
        // The day's percentages from the efficiency result replace those passed in the hashtable;
        // fillingByDay must have an entry at _dayAPIIndex.
        _dayPaxPercent = lineEfficiencyResult[_dayAPIIndex].percentages;
        UpdateGraphDisplay();

        StartRequestFlights();
    }

    private void RefreshPopupContent()
    {
        // Reset page
        _currentPage = 1;
        StartLineEfficiencyRequest();
    }

    private void OnUserDragFinished()
    {
        var uiSpringPanel = _gridWithScrollView.GetSpring();
        Vector3 scrollViewPosition = _gridWithScrollView.G_ScrollView.transform.localPosition;

        // Paging reacts only when the grid's spring panel exists and is active after the drag.
        if (uiSpringPanel == null || !uiSpringPanel.enabled)
        {
            return;
        }

        // A spring target more than 100 units above the current position reloads from page 1 when
        // a later page is shown. A target below the current position loads the next page while
        // pages remain, disabling the spring first.
        if (_currentPage != 1 && uiSpringPanel.target.y > scrollViewPosition.y
            && uiSpringPanel.target.y - scrollViewPosition.y > 100)
        {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);

            _gridWithScrollView.Clear();
            _currentPage = 1;
            StartRequestFlights();
        }

        if (uiSpringPanel.target.y < scrollViewPosition.y && _currentPage < _pageCount)
        {
            FullScreenLoader.InfiniteLoader.StaticBeginLoading(string.Empty);
            _currentPage++;
            uiSpringPanel.enabled = false;
            StartRequestFlights();
        }
    }

    private string GetDayTranslationKey()
    {
        // Any index outside 0 to 5 falls through to Sunday.
        return _dayAPIIndex switch
        {
            0 => MondayKey,
            1 => TuesdayKey,
            2 => WednesdayKey,
            3 => ThursdayKey,
            4 => FridayKey,
            5 => SaturdayKey,
            _ => SundayKey,
        };
    }

    /// <summary>
    /// Running capacity totals for one flights response, already doubled for each flight.
    /// </summary>
    private struct AdditionalSeats
    {
        public int ecoAddedSeats;
        public int businessAddedSeats;
        public int firstAddedSeats;
        public int cargoAddedSeats;
    }
    
    /// <summary>
    /// Serializable so the four labels can be assigned in the Unity inspector.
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
