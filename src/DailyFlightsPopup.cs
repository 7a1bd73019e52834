/*
 * Popup that shows each aircraft's flights for the day on an hour-by-hour grid. Init wires the
 * grid and scroll view, places the current-hour indicator, subscribes to planning responses and to
 * the filter-type footer, and then requests the first page. A failed response shows the server
 * error and closes the popup. A successful one adds one row per aircraft and one flight widget per
 * planning, placed against the hour cells and sized by duration. Page 1 clears the existing rows
 * first, and later pages append. Scrolling near the bottom requests the next page, guarded by
 * _loading, and Clean unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullScreenLoader;
using UnityEngine;

public class DailyFlightsPopup : AMPopupStandard
{
    /// <summary>
    /// Width of one hour cell, used for quarter-hour offsets: 56 / 4 = 14 units per 15 minutes.
    /// </summary>
    private const int CellWidth = 56;
    
    private const float FlightXOffset = -2f;
    private const float FlightYOffset = 5.5f;
    private const float MinimumFlightDuration = 2f;
    /// <summary>
    /// Added once for each extra hour a flight spans, so the widget also covers the gaps between
    /// hour cells.
    /// </summary>
    private const float SpaceBetweenHourCells = 3f;

    [Header("Daily flights popup")]
    //Inspector attributes
    [SerializeField] private ListData _listData;    // Contains all the dynamical parameters.

    UIGrid _grid; //The grid containing aircraft panels.
    UIScrollView _scrollView;
    [SerializeField] private GameObject _flightPrefab;
    [SerializeField] private UIGrid _hoursGrid;
    [SerializeField] private UILabel _currentHourLabel;
    [SerializeField] private Transform _hourIndicatorPanel;
    
    /// <summary>
    /// Pages are 1-based; page 1 is the one that clears the grid and resets the scroll.
    /// </summary>
    int _currentPage = 1;
    int _totalPagesCount = 0;
    string _flightsType = "all";
    DateTime _currentDate;
    /// <summary>
    /// Indexed by the footer's filter type: 0 gives "all", and an index of 5 or more would be out
    /// of range.
    /// </summary>
    string[] _types = {"all", "cc", "mc", "lc", "cg" };
    private System.Globalization.CultureInfo _cultureInfo;

    public override void Init()
    {
        base.Init();
        //Get the info for the gameObjects only found from hierarchy
        Helper.GridWithScrollView gridWithScrollView = _listData.Grid;
        _grid = gridWithScrollView.G_Grid;
        _scrollView = gridWithScrollView.G_ScrollView;
        // Scrolling drives the paging through ScrollChanged.
        EventDelegate.Add(_scrollView.verticalScrollBar.onChange, ScrollChanged);
        _cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(AMTools.GetUserLanguagePreference());
        InitHourIndicatorPanel();
        SetCurrentHour();
        
        AM.API.Planning.OnPlanningRequestFinished += OnPlanningRequestFinished;
        FooterSelectFilterTypeButton.OnFilterTypeChanged += ChangeFlightsType;
        // Retrying sends the request again with the current type and page.
        SetRetryAction(RequestDailyFlights);
        RequestDailyFlights();
    }

    private void ChangeFlightsType(int filterType)
    {
        // Resetting to page 1 makes the response clear the old rows instead of appending to them.
        _flightsType = _types[filterType];
        _currentPage = 1;
        RequestDailyFlights();
    }

    protected override void SetFooter()
    {
        footerStyle = "daily_flights";
        base.SetFooter();
    }

    private void InitHourIndicatorPanel()
    {
        SetCurrentHour();
        InitHourPanelPosition();
    }

    private void SetCurrentHour()
    {
        _currentDate = ClockUpdater.Instance.Date;
        string userlanguage = I2.Loc.LocalizationManager.CurrentLanguage;
        // English uses the 12-hour "hh:mm" format with no AM/PM marker, so 14:05 shows as "02:05";
        // other languages show 24-hour time.
        if (userlanguage == "English")
        {
            _currentHourLabel.text = _currentDate.ToString("hh:mm", _cultureInfo);
        }
        else
        {
            _currentHourLabel.text = _currentDate.ToString("HH:mm", _cultureInfo);
        }
    }

    //We want to set the indicator position at the current hour position.
    private void InitHourPanelPosition()
    {
        // Hour-grid children are in hour order, so child N is the cell for hour N (0 to 23);
        // cellSize is units per minute.
        Transform currentHourTransform = _hoursGrid.transform.GetChild(_currentDate.Hour);
        var cellSize = currentHourTransform.GetComponent<UIWidget>().width / 60f;
        _hourIndicatorPanel.position = new Vector3(currentHourTransform.position.x, _hourIndicatorPanel.position.y, 1f);
        
        Vector3 currentPos = _hourIndicatorPanel.localPosition;
        //We basically subtract what was added to the base panel (round the hour to the 00 of this hour)
        currentPos.x -= (cellSize * 30);
        
        int minutes = _currentDate.Minute;
        currentPos.x += minutes * cellSize;
        
        _hourIndicatorPanel.localPosition = currentPos;
    }
    
    private void RequestDailyFlights()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Planning.RequestPlanning(_flightsType, _currentPage);
    }

    private void OnPlanningRequestFinished(APIJSON.PLANNING.PlanningTypePage planningTypePage)
    {
        // Status 0 is treated as a failure: the loader stops, and closing the error popup also
        // closes this popup.
        if (planningTypePage.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(planningTypePage);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        FlightCreation(planningTypePage);
    }

    void FlightCreation(APIJSON.PLANNING.PlanningTypePage planningTypePage)
    {
        _totalPagesCount = planningTypePage.paging.pageCount;
        
        // Only the first page clears the rows; later pages add theirs below the existing ones.
        if (planningTypePage.paging.current <= 1)
        {
            NGUITools.DestroyChildren(_grid.transform);
        }

        if (!AMTools.IsNullEmpty(planningTypePage.planning.aircrafts))
        {
            foreach (var aircraft in planningTypePage.planning.aircrafts)
            {
                var aircraftElement =
                    NGUITools.AddChild(_grid.gameObject, _listData.ItemPrefab).GetComponent<DailyFlightAircraft>();
                aircraftElement.Init(aircraft);
                
                //This line will create flights components for flights using this aircraft
                foreach (var planning in aircraft.plannings)
                {
                    var dailyPlanningFlight =
                        NGUITools.AddChild(aircraftElement.gameObject, _flightPrefab).GetComponent<DailyPlanningFlight>();
                    dailyPlanningFlight.SetBackgroundColor(planning.line.color);
                    
                    // Only flights of at least two hours (7200 s) get the line name.
                    if (planning.dailyDuration >= 7200) // = 2H
                    {
                        dailyPlanningFlight.SetName(planning.line.name);
                    }

                    SetFlightPosition(planning, dailyPlanningFlight, aircraftElement);
                    SetFlightObjectSize(planning, dailyPlanningFlight);
                }
            }
        }

        //After everything created, update their positions.
        StartCoroutine(UpdatePosition());
    }

    //Find the one hour cell corresponding to the starting hour of this flight.
    //Then set the aircraft element position at this hour.
    private void SetFlightPosition(APIJSON.PLANNING.Planning flight, DailyPlanningFlight dailyPlanningFlight, DailyFlightAircraft aircraftElement)
    {
        // dailyTakeOffTime is in seconds; a negative value uses hour cell 0, and 37800 (10:30)
        // uses cell 10.
        var flightYellowCell = _hoursGrid.transform.GetChild(flight.dailyTakeOffTime < 0 ? 0 : (int)flight.dailyTakeOffTime / 3600);
        //We need to set the flight y position according to the aircraft panel.
        dailyPlanningFlight.transform.position = new Vector3(flightYellowCell.position.x, aircraftElement.transform.position.y);
        
        Vector3 newPos = dailyPlanningFlight.transform.localPosition;
        newPos.x += FlightXOffset;
        newPos.y += FlightYOffset;

        // The seconds past the hour choose a quarter-hour shift, tested in the order 45, 30, 15.
        // For example, 10:45 gives +14, 10:30 gives 0, 10:15 gives -14 and 10:00 gives -28, while
        // minutes such as 10:10 get no shift.
        if (flight.dailyTakeOffTime > 0)
        {
            int flightStartTime = (int)flight.dailyTakeOffTime % 3600;
            int offsetFactor = 0;

            if (flightStartTime == 0)
            {
                offsetFactor = -2;
            } else if (flightStartTime % (60 * 45) == 0)
            {
                offsetFactor = 1;
            } else if (flightStartTime % (60 * 30) == 0)
            {
                offsetFactor = 0;
            } else if (flightStartTime % (60 * 15) == 0)
            {
                offsetFactor = -1;
            }
            
            newPos.x += offsetFactor * (CellWidth / 4f);
        }
        else
        {
            // Integer division gives 28, the same shift as a flight on the hour; this branch
            // covers a take-off time of 0 or less.
            newPos.x -= (CellWidth / 2);
        }
        
        dailyPlanningFlight.transform.localPosition = newPos;
    }

    //Calculate the width of the flight and apply it to its UIWidget.
    private void SetFlightObjectSize(APIJSON.PLANNING.Planning flight, DailyPlanningFlight planningFlight)
    {
        // Counts whole hours only, so 5400 s (1.5 h) gives 1.
        int hourCount = (int)(flight.dailyDuration / 3600);
        //Calculate the size ratio of a flight compared to two hours (7200 = 2H).
        double flightSizeRatio = flight.dailyDuration / 7200.0;
        //Set the flight object size from its UIWidget, taking its duration ratio.
        SetFlightWidgetWidth(flight, planningFlight.ItemWidget, flightSizeRatio, hourCount);
    }

    private void SetFlightWidgetWidth(APIJSON.PLANNING.Planning flight, UIWidget widget, double flightSizeRatio, int hourCount)
    {
        // The prefab width stands for two hours. For example, with a width of 112 and 3 hours: 112
        // * 1.5 + 2 * 3 = 174. Under one hour, hourCount is 0, so 3 is subtracted. The cast
        // truncates the result.
        widget.width = (int)(widget.width * flightSizeRatio + ((hourCount - 1) * SpaceBetweenHourCells));
    }

    IEnumerator UpdatePosition()
    {
        // The grid is laid out first, and one frame is waited so that the positions settle before
        // the scroll view resets.
        _grid.Reposition();
        yield return null;
        // Only page 1 resets the scroll, so appended pages keep the user's position.
        if (_currentPage == 1)
        {
            _scrollView.ResetPosition();
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        // Clears the paging guard that ScrollChanged sets.
        _loading = false;
    }

    void ScrollChanged()
    {
        // When the scroll bar is at 90% or more, no request is pending and pages remain, the next
        // page is requested. For example, being on page 2 of 3 requests page 3; on page 3 nothing
        // is requested.
        if (_scrollView.verticalScrollBar.value >= 0.9f && !_loading && _currentPage < _totalPagesCount)
        {
            _loading = true;
            _currentPage++;
            RequestDailyFlights();
        }
    }

    /// <summary>
    /// Unsubscribes from the static events so that planning responses and filter changes no longer
    /// reach a closed popup.
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        FooterSelectFilterTypeButton.OnFilterTypeChanged -= ChangeFlightsType;
        AM.API.Planning.OnPlanningRequestFinished -= OnPlanningRequestFinished;
        FooterSelectFilterTypeButton.OnFilterTypeChanged -= ChangeFlightsType;
    }
}
