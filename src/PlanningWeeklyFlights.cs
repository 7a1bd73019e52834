/*
 * Runs a weekly flight-planning screen for one aircraft. Existing flights become draggable widgets
 * on seven day rows and an hour grid, and snap tables turn widget positions into take-off times
 * counted in seconds from the start of the week. Per-day remaining route demand is kept in step
 * with every add, move, delete, auto-plan and delete-all. Each server change follows one pattern:
 * set OperationInProgress, subscribe success and failure handlers on AM.API.Planning, register a
 * retry action on the parent popup, send the request, then in either handler update local state,
 * unsubscribe and clear the flag. Init must run first, and SetLineListEntries must be called
 * before any handler runs, since they read _lineListEntries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Script;
using UnityEngine;
using UnityEngine.Events;

public class PlanningWeeklyFlights : MonoBehaviour
{
    /// <summary>
    /// Pause in seconds after each generated flight in CreateAutomaticFlights, so auto-planned
    /// flights appear one after another instead of all in one frame.
    /// </summary>
    private const float DelayBetweenFlightCreationWhenAutoPlanning = 0.02f;
    /// <summary>
    /// Seconds in a week: 7 × 24 × 3600 = 604800. Take-off times are counted from the start of the
    /// first day row, so this is the upper bound of the planning window. It is also the wrap point
    /// that AreFlightsIntersecting and ScheduleAutomaticFlight use for a flight that runs from the
    /// last day into the first.
    /// </summary>
    private const int EndOfSunday = 7 * 24 * 3600;
    private const float MinimumFlightDuration = 2f;
    /// <summary>
    /// Pixel gap between neighbouring hour cells. SetFlightWidgetWidth adds it once per hour after
    /// the first, so a multi-hour widget also covers the gaps it crosses.
    /// </summary>
    private const float SpaceBetweenHourCells = 2f;
    /// <summary>
    /// Horizontal offset added to an hour cell's x when a widget is placed on it, both in
    /// SetFlightObjectPosition and after snapping in SnapAddedOrMoveInfo.
    /// </summary>
    private const float HourGridXOffset = 5f;
    /// <summary>
    /// Tint given to every cell of the selected day row; GridNotSelectedColor restores the row that
    /// loses the selection.
    /// </summary>
    private static readonly Color32 GridSelectedColor = new Color32(42, 108, 170, 255);
    private static readonly Color32 GridNotSelectedColor = new Color32(30, 63, 94, 255);

    /// <summary>
    /// Gradient colours for the day-name buttons. SetDaysButtonsColor picks the selected pair for
    /// the button whose day equals _selectedDay and the unselected pair for all the others.
    /// </summary>
    private static readonly Color32 ButtonUnselectedTop = new Color32(54, 129, 169, 255);
    private static readonly Color32 ButtonUnselectedBottom = new Color32(40, 69, 91, 255);
    private static readonly Color32 ButtonSelectedTop = new Color32(19, 41, 61, 255);
    private static readonly Color32 ButtonSelectedBottom = new Color32(19, 41, 61, 255);

    /// <summary>
    /// Popup whose retry action is replaced before every server request, so a retry always resends
    /// the most recent request with the same FlightInfo or take-off list.
    /// </summary>
    [SerializeField]
    private AMPopup _parentPopup;

    [Header("Plane & line Info")]
    [SerializeField]
    private UILabel _aircraftNameLabel;
    [SerializeField]
    private UILabel _lineAndHubLabel;
    [SerializeField]
    private UISprite _lineLabelBackground;

    [Header("Aircraft configuration")]
    [SerializeField]
    private UILabel _aircraftSeatsLabel;
    [SerializeField]
    private UILabel _aircraftCargoLabel;
    [SerializeField]
    private GameObject _aircraftCargoContainer;

    [Header("Day Demand")]
    [SerializeField]
    private UILabel _remainingDemandLabel;
    [SerializeField]
    private GameObject _noDaySelectedContainer;
    [SerializeField]
    private UITable _demandMasterTable;
    [SerializeField]
    private GameObject _demandTable;
    [SerializeField]
    private UILabel _dayEcoLabel;
    [SerializeField]
    private UILabel _dayBusinessLabel;
    [SerializeField]
    private UILabel _dayFirstLabel;
    [SerializeField]
    private UILabel _dayCargoLabel;
    [SerializeField]
    private GameObject _dayCargoContainer;

    [Header("New Demand")]
    [SerializeField]
    private GameObject _newDemandTable;
    [SerializeField]
    private UILabel _dayNewEcoLabel;
    [SerializeField]
    private UILabel _dayNewBusinessLabel;
    [SerializeField]
    private UILabel _dayNewFirstLabel;
    [SerializeField]
    private UILabel _dayNewCargoLabel;
    [SerializeField]
    private GameObject _dayNewCargoContainer;

    /// <summary>
    /// One entry per line in the side list, supplied through SetLineListEntries. Success handlers
    /// find the entry for a flight's line by id and call UpdateDemandInfo so the list shows the new
    /// remaining demand.
    /// </summary>
    private List<PlanningWeeklyFlightLineElement> _lineListEntries;

    [Header("Days and hours grids")]
    [SerializeField]
    private List<UIGrid> _dayGrids;
    /// <summary>
    /// Day-name buttons are ordered opposite to the DAYS values: child i stands for day childCount
    /// - 1 - i, both in InitDaysButtonsActions and in SetDaysButtonsColor.
    /// </summary>
    [SerializeField]
    private UIGrid _daysNameGrid;
    /// <summary>
    /// Row currently tinted as selected, or null. SelectDayGrid compares against it so that
    /// choosing the same day again does nothing.
    /// </summary>
    private UIGrid _selectedDayGrid;
    /// <summary>
    /// Day whose remaining demand is shown. None hides the demand table and, while nothing is being
    /// added or moved, shows the "no day selected" container.
    /// </summary>
    private Planning.DAYS _selectedDay = Planning.DAYS.None;
    [SerializeField]
    private UIGrid _hoursGrid;
    [SerializeField]
    private GameObject _flightsStartTimePanel;
    [SerializeField]
    private List<UISprite> _flightsStartTimeOutlineSprites;

    /// <summary>
    /// Snap tables filled once by FillSnapLists. The day table maps each row's local y to the start
    /// of that day in seconds (i × 86400). The hour table maps the local x of each quarter-hour
    /// point to seconds into the day. Lookups always use keys returned by FindClosestSnapPoint, so
    /// the float keys match exactly.
    /// </summary>
    private readonly Dictionary<float, int> _daySnapList = new Dictionary<float, int>();
    private readonly Dictionary<float, int> _hourSnapList = new Dictionary<float, int>();

    [Header("Flights")]
    [SerializeField]
    private GameObject _flightPrefab;

    /// <summary>
    /// Every flight widget on the grid, whether loaded, added, moved or auto-planned. Server
    /// callbacks find their widget here by matching Flight.takeOffTime.
    /// </summary>
    private List<PlanningFlight> _weeklyFlights;
    [SerializeField]
    private DeleteFlightPanel _deleteFlightPanel;

    public List<UISprite> FlightsStartTimeOutlineSprites => _flightsStartTimeOutlineSprites;

    public GameObject FlightsStartTimePanel => _flightsStartTimePanel;
    /// <summary>
    /// Label found inside _flightsStartTimePanel during Init.
    /// </summary>
    public UILabel FlightsStartTimeLabel { get; set; }

    public APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile Aircraft { get; set; }
    public List<LineInfoAgenda> AllLines { get; set; }
    public LineInfoAgenda SelectedLine { private get; set; }
    public Planning Planning { get; set; }

    /// <summary>
    /// Demand one flight uses on its day: capacity doubled for the round trip. For example, 150 eco
    /// seats take 300 from the day's eco demand when a flight is added, and give 300 back when it
    /// is deleted.
    /// </summary>
    private int _aircraftRoundtripEcoDemand;
    private int _aircraftRoundtripBusinessDemand;
    private int _aircraftRoundtripFirstDemand;
    private int _aircraftRoundtripCargoDemand;

    /// <summary>
    /// True while a server request or an auto-planning run is pending. DeleteFlight,
    /// SnapAddedOrMoveInfo and DeleteAllFlights refuse to act while it is set, and
    /// SaveNewFlightPosition discards the dragged position instead.
    /// </summary>
    public bool OperationInProgress { get; set; }
    /// <summary>
    /// When MoveInProgress or AddingFlight is set, the demand panel switches to "new demand" mode
    /// and SundayMondayManagement is forwarded to the modified flight.
    /// </summary>
    public bool MoveInProgress { get; set; }
    /// <summary>
    /// Widget currently being added, moved or deleted. It is set by MoveToAddFlightMode,
    /// DeleteFlight and SnapAddedOrMoveInfo, and read by UpdateDayDemand to compare days during a
    /// move.
    /// </summary>
    public PlanningFlight CurrentlyBeingModifiedFlight { private get; set; }
    public bool AddingFlight { get; set; }

    /// <summary>
    /// Widgets created by the current auto-planning run, in creation order. Their take-off times
    /// are sent in one request, server ids are written back into them on success, and all of them
    /// are undone on failure. ScheduleAutomaticFlight treats element 0 as the earliest flight for
    /// the week-wrap check.
    /// </summary>
    private List<PlanningFlight> _automaticFlights;

    /// <summary>
    /// Class chosen for the last auto-planning run. OnAircraftAutoPlanningSaved uses it to sort
    /// unplanned days into its two messages.
    /// </summary>
    private PlanningAutoPlanningPopup.ClassName _lastPreferredClass;

    /// <summary>
    /// Earliest time of day, in seconds, at which auto-planning lets a flight leave.
    /// LaunchAutoPlanning converts it from hours, so 6 becomes 21600.
    /// </summary>
    private int _autoPlanningBaseTakeOffTime;

    [Header("Popups")]
    [SerializeField]
    private MicroPopup _postAutoPlanningInfoPopup;
    [SerializeField]
    private ConfirmationPopup _deletePlanningPopup;

    /// <summary>
    /// Stores the inputs and hides the delete and start-time panels, then fills the aircraft, line
    /// and demand displays, wires the day buttons and builds one widget per stored flight.
    /// InitPlaneAndLineInfo must run before UpdateLineAndHubLabel and UpdateDayDemand, because it
    /// sets SelectedLine and the round-trip demand values they read.
    /// </summary>
    public void Init(APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile aircraft, List<LineInfoAgenda> allLines, Planning planning)
    {
        // at init => plane informations are copied to local
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AMTools.UpdateTimeTranslationsIfNeeded();
        Aircraft = aircraft;
        AllLines = allLines;
        Planning = planning;
        _deleteFlightPanel.gameObject.SetActive(false);

        FlightsStartTimeLabel = _flightsStartTimePanel.GetComponentInChildren<UILabel>();
        _flightsStartTimePanel.SetActive(false);

        InitPlaneAndLineInfo();
        UpdateLineAndHubLabel();
        UpdateDayDemand();

        InitDaysButtonsActions();
        InitPlanning();
    }

    /// <summary>
    /// Makes the planning's own line the selected line, fills the aircraft name and configuration,
    /// and derives the round-trip demand values from seat and payload counts.
    /// </summary>
    private void InitPlaneAndLineInfo()
    {
        // at open (init) => current line is the same line as the selected (in lineslist)
        SelectedLine = Planning.LineInfos;
        _aircraftNameLabel.text = ModelUtils.ShortenAircraftNameIfNeeded(Aircraft, 31, true);
        InitAircraftConfiguration();

        // Each capacity is doubled because one planned flight is counted as a round trip on its
        // day. For example, 20 business seats consume 40 business demand.
        _aircraftRoundtripEcoDemand = Aircraft.ecoSeats * 2;
        _aircraftRoundtripBusinessDemand = Aircraft.busSeats * 2;
        _aircraftRoundtripFirstDemand = Aircraft.firstSeats * 2;
        _aircraftRoundtripCargoDemand = Aircraft.payload * 2;
    }

    private void InitAircraftConfiguration()
    {
        // For example, 120 eco, 20 business and 8 first seats produce "148 (120, 20, 8)".
        int seatsCount = Aircraft.ecoSeats + Aircraft.busSeats + Aircraft.firstSeats;
        _aircraftSeatsLabel.text = $"{seatsCount} ({Aircraft.ecoSeats}, {Aircraft.busSeats}, {Aircraft.firstSeats})";
        // withColor is false, so the aircraft's payload is not coloured the way demand numbers
        // are.
        UpdateCargoInfo(_aircraftCargoLabel, Aircraft.payload, _aircraftCargoContainer, false);
    }

    public void UpdateLineAndHubLabel()
    {
        _lineAndHubLabel.text = SelectedLine.name;
        LineInfoAgenda.ColorStruct lineColor = SelectedLine.lineColor;
        _lineLabelBackground.color = new Color(lineColor.r, lineColor.g, lineColor.b);
    }

    /// <summary>
    /// Rebuilds the demand panel for _selectedDay. The title gets the localized day name appended
    /// when a day is chosen. The line's remaining demand is deep-copied, so the preview subtraction
    /// never changes the stored values. One round trip is subtracted only when adding, or when
    /// moving a flight to a day other than its current day. For example, 500 remaining eco with 150
    /// seats gives a preview of 500 - 300 = 200.
    /// </summary>
    public void UpdateDayDemand()
    {
        UpdateDemandTable();

        _remainingDemandLabel.text = LocalizationManager.GetTermTranslation("Popup/PlanningWeeklyFlightsPopup/RemainingDemand") +
                                     (_selectedDay == Planning.DAYS.None ? "" : " " + LocalizedDay.GetLocalizedDayName(Planning.DaysToDayOfWeek(_selectedDay)));
        if (_selectedDay == Planning.DAYS.None) return;
        Demand remainingDemand = SelectedLine.remainingDemand[(int)_selectedDay];
        Demand newDemand = AMTools.DeepCopy(remainingDemand);
        // A move within the same day frees and takes the same demand, so the preview then equals
        // the current remaining demand.
        if (AddingFlight || (MoveInProgress && _selectedDay != CurrentlyBeingModifiedFlight.Flight.flightDay))
        {
            newDemand.eco -= _aircraftRoundtripEcoDemand;
            newDemand.business -= _aircraftRoundtripBusinessDemand;
            newDemand.first -= _aircraftRoundtripFirstDemand;
            newDemand.cargo -= _aircraftRoundtripCargoDemand;
        }
        UpdateDemandLabels(remainingDemand);
        UpdateNewDemandLabels(newDemand);
    }

    /// <summary>
    /// Sets which parts of the panel are visible. The hint needs no day and no drag, the demand
    /// table needs a day, and the new-demand table and title label depend on whether an add or move
    /// is under way. It then repositions the table so the hidden parts leave no gaps.
    /// </summary>
    private void UpdateDemandTable()
    {
        _noDaySelectedContainer.SetActive(_selectedDay == Planning.DAYS.None && !AddingFlight && !MoveInProgress);
        _demandTable.gameObject.SetActive(_selectedDay != Planning.DAYS.None);
        _newDemandTable.gameObject.SetActive(AddingFlight || MoveInProgress);
        _remainingDemandLabel.gameObject.SetActive(!AddingFlight && !MoveInProgress);
        _demandMasterTable.Reposition();
    }

    private void UpdateDemandLabels(Demand remainingDemand)
    {
        AMTools.SetNumberTextAndColor(_dayEcoLabel, remainingDemand.eco);
        AMTools.SetNumberTextAndColor(_dayBusinessLabel, remainingDemand.business);
        AMTools.SetNumberTextAndColor(_dayFirstLabel, remainingDemand.first);
        UpdateCargoInfo(_dayCargoLabel, remainingDemand.cargo, _dayCargoContainer);
    }

    private void UpdateNewDemandLabels(Demand newDemand)
    {
        AMTools.SetNumberTextAndColor(_dayNewEcoLabel, newDemand.eco);
        AMTools.SetNumberTextAndColor(_dayNewBusinessLabel, newDemand.business);
        AMTools.SetNumberTextAndColor(_dayNewFirstLabel, newDemand.first);
        UpdateCargoInfo(_dayNewCargoLabel, newDemand.cargo, _dayNewCargoContainer);
    }

    /// <summary>
    /// Shows, in the main demand labels, the selected day's remaining demand minus one round trip
    /// for the added or moved flight. Nothing is subtracted when no day is selected or when the
    /// selected day is the flight's previous day, because a same-day move uses no extra demand.
    /// </summary>
    public void ForceUpdateDemandOnSelectedDayAfterAddOrMove(PlanningFlight flight)
    {
        UpdateDemandTable();
        if (_selectedDay == Planning.DAYS.None || _selectedDay == flight.PreviousFlightInfo.flightDay) return;
        Demand newDemand = AMTools.DeepCopy(SelectedLine.remainingDemand[(int)_selectedDay]);
        newDemand.eco -= _aircraftRoundtripEcoDemand;
        newDemand.business -= _aircraftRoundtripBusinessDemand;
        newDemand.first -= _aircraftRoundtripFirstDemand;
        newDemand.cargo -= _aircraftRoundtripCargoDemand;
        UpdateDemandLabels(newDemand);
    }

    /// <summary>
    /// Shows cargo only for airlines that have cargo; otherwise the whole container is hidden and
    /// the label is left as it was. Negative values are coloured unless withColor is false.
    /// </summary>
    private static void UpdateCargoInfo(UILabel cargoLabel, int cargoValue, GameObject cargoContainer, bool withColor = true)
    {
        if (AirlineInfo.HasCargo)
        {
            AMTools.SetNumberTextAndColor(cargoLabel, cargoValue, " t", withColor);
            cargoContainer.SetActive(true);
            return;
        }

        cargoContainer.SetActive(false);
    }

    /// <summary>
    /// Hooks each day-name button to SelectDayGrid. dayCopy gives every lambda its own index; a C#
    /// for-loop variable is shared across iterations, so capturing i would make every button use
    /// the final count. With seven buttons, child 0 selects (DAYS)6 and child 6 selects (DAYS)0.
    /// </summary>
    private void InitDaysButtonsActions()
    {
        for (int i = 0; i < _daysNameGrid.transform.childCount; i++)
        {
            Transform child = _daysNameGrid.GetChild(i);
            var dayCopy = i;
            EventDelegate.Add(child.GetComponent<UIButton>().onClick, () => SelectDayGrid((Planning.DAYS)(_daysNameGrid.transform.childCount - 1 - dayCopy)));
        }
    }

    /// <summary>
    /// Creates a widget for each stored flight of every day, cloned from the prefab under the
    /// prefab's parent. FillSnapLists must come first, because SetFlightObjectPosition snaps
    /// quarter-hour offsets through _hourSnapList.
    /// </summary>
    private void InitPlanning()
    {
        FillSnapLists();

        _weeklyFlights = new List<PlanningFlight>();

        foreach (DayFlights dayFlights in Planning.WeekFlights.dayFlights)
        {
            foreach (FlightInfo flight in dayFlights.flights)
            {
                //Create flights using the current line
                var planningFlight = NGUITools.AddChild(_flightPrefab.transform.parent.gameObject,
                    _flightPrefab).GetComponent<PlanningFlight>();
                planningFlight.PlanningWeeklyFlights = this;
                planningFlight.Flight = flight;
                SetFlightObjectSize(flight, planningFlight);
                // The Sunday/Monday handling runs after sizing and before positioning, letting the
                // widget set up how it shows a flight that crosses the week boundary.
                InitSundayMondayIfNeeded(flight, planningFlight);
                SetFlightObjectPosition(flight, planningFlight);
                SetFlightName(flight, planningFlight);
                SetFlightColor(flight, planningFlight);
                _weeklyFlights.Add(planningFlight);
            }
        }
    }

    /// <summary>
    /// Builds both snap tables from the grids' current local positions. Dictionary.Add throws on a
    /// duplicate key, so the tables must be filled only once per instance, and every row y and
    /// quarter-point x must be distinct.
    /// </summary>
    private void FillSnapLists()
    {
        for (var i = 0; i < _dayGrids.Count; i++)
        {
            var grid = _dayGrids[i];
            _daySnapList.Add(grid.transform.localPosition.y, i * 24 * 3600);
        }

        List<Transform> hourGridChildList = _hoursGrid.GetChildList();
        for (var i = 0; i < hourGridChildList.Count; i++)
        {
            var hourGameObject = hourGridChildList[i];
            // Despite its name, this value is a quarter of the cell width: each hour cell gets
            // four snap points, 15 minutes apart. For example, cell 8 at x=100 with width 80 gives
            // keys 100, 120, 140 and 160, mapped to 28800, 29700, 30600 and 31500 seconds.
            var halfPeriodWidth = hourGameObject.GetComponent<UIWidget>().width / 4f;
            Vector3 hourCellPosition = hourGameObject.localPosition;
            var minuteCounter = 0;
            for (var j = 0; j < 4; j++)
            {
                _hourSnapList.Add(hourCellPosition.x, i * 3600 + minuteCounter * 60);
                hourCellPosition = new Vector3(hourCellPosition.x + halfPeriodWidth, hourCellPosition.y);
                minuteCounter += 15;
            }
        }
    }

    /// <summary>
    /// Scales the prefab widgets from a two-hour baseline: ratio = duration / 7200, plus hourCount
    /// from integer division. A 3-hour flight (10800 s) gives ratio 1.5 and hourCount 3. A 100 px
    /// widget becomes 150 + 2 × 2 = 154 px.
    /// </summary>
    private static void SetFlightObjectSize(FlightInfo flight, PlanningFlight planningFlight)
    {
        var hourCount = flight.duration / 3600;
        var flightSizeRatio = flight.duration / (2.0f * 3600);
        foreach (var widget in planningFlight.ItemWidgets)
        {
            SetFlightWidgetWidth(widget, flightSizeRatio, hourCount);
        }
    }

    private static void SetFlightWidgetWidth(UIWidget widget, in float flightSizeRatio, in int hourCount)
    {
        // The int cast truncates. For flights under one hour, hourCount is 0, so the gap term
        // becomes -SpaceBetweenHourCells.
        widget.width = (int)(widget.width * flightSizeRatio + (hourCount - 1) * SpaceBetweenHourCells);
    }

    private static void InitSundayMondayIfNeeded(FlightInfo flight, PlanningFlight planningFlight)
    {
        planningFlight.SundayMondayManagement(flight.flightDay);
    }

    /// <summary>
    /// Find the correct position of the grid containing hour cells then add the position of the correct hour cell.
    /// If the flight starts at minute x then it will be offseted.
    /// </summary>
    public void SetFlightObjectPosition(FlightInfo flight, PlanningFlight planningFlight)
    {
        // The row is chosen by flightDay, which gives y; x comes from the hour cell at the same
        // index in _hoursGrid. The loop acts only on index hour = dailyTakeOffTime / 3600. If hour
        // is at or past the row's child count, x stays 0.
        UIGrid dayGrid = _dayGrids[(int)flight.flightDay];
        Vector3 flightPosition = new Vector3(0f, dayGrid.transform.localPosition.y);
        var hour = flight.dailyTakeOffTime / 3600;
        for (var i = 0; i < dayGrid.transform.childCount; i++)
        {
            if (i != hour) continue;
            Transform hourGridChild = _hoursGrid.transform.GetChild(i);
            flightPosition += new Vector3(hourGridChild.localPosition.x + HourGridXOffset, 0f);
            // minute holds the seconds past the hour (0–3599), not minutes. On an exact hour, the
            // cell x plus HourGridXOffset is final.
            var minute = flight.dailyTakeOffTime % 3600;
            if (minute == 0) break;

            //Calculate the minute offsets
            var minuteOffset = 0;
            // Converts the seconds past the hour into a quarter index: 2700 gives 3, 1800 gives 2,
            // 900 gives 1. Any other value gives 0. Within 0–3599, each of the three values
            // matches only its own branch.
            if (minute % 2700 == 0) minuteOffset += 3;
            else if (minute % 1800 == 0) minuteOffset += 2;
            else if (minute % 900 == 0) minuteOffset += 1;

            float minuteSize = hourGridChild.GetComponent<UIWidget>().width / 4f;
            // For example, 14:30 has 1800 s past the hour. With an 80 px cell, the x moves by 2 ×
            // (20 - 1) = 38. It is then snapped to the nearest quarter point and HourGridXOffset
            // is applied again after the snap.
            flightPosition.x += minuteOffset * (minuteSize - 1f);
            flightPosition.x = FindHourClosestSnapPosition(flightPosition.x) + HourGridXOffset;
            break;
        }

        planningFlight.SetPosition(flightPosition);
    }

    private static void SetFlightName(FlightInfo flightInfo, PlanningFlight planningFlight)
    {
        planningFlight.SetName(flightInfo.name);
    }

    private static void SetFlightColor(FlightInfo flightInfo, PlanningFlight planningFlight)
    {
        planningFlight.SetBackgroundColor(flightInfo.color);
    }

    /// <summary>
    /// Changes the highlighted day row and the day buttons, then refreshes demand. None clears the
    /// highlight and button state without calling UpdateDayDemand. Choosing the already selected
    /// row returns at once, so demand is not recomputed.
    /// </summary>
    public void SelectDayGrid(Planning.DAYS flightDay)
    {
        if (flightDay == Planning.DAYS.None)
        {
            UnselectCurrentDayGrid();
            _selectedDayGrid = null;
            _selectedDay = Planning.DAYS.None;
            SetDaysButtonsColor();
            return;
        }

        UIGrid dayGridToSelect = _dayGrids[(int)flightDay];
        if (_selectedDayGrid && _selectedDayGrid.Equals(dayGridToSelect)) return;

        UnselectCurrentDayGrid();
        SelectDayGrid(dayGridToSelect);

        _selectedDay = flightDay;

        UpdateDayDemand();

        SetDaysButtonsColor();
    }

    /// <summary>
    /// Private overload that only tints the row and remembers it. _selectedDay is set by the
    /// caller.
    /// </summary>
    private void SelectDayGrid(UIGrid takeOffDayGrid)
    {
        SetGridColor(takeOffDayGrid, GridSelectedColor);
        _selectedDayGrid = takeOffDayGrid;
    }

    /// <summary>
    /// Restores the previous row's tint when one exists. The Unity object bool check is also false
    /// for a destroyed grid.
    /// </summary>
    private void UnselectCurrentDayGrid()
    {
        if (_selectedDayGrid) SetGridColor(_selectedDayGrid, GridNotSelectedColor);
    }

    private static void SetGridColor(UIGrid grid, Color32 color)
    {
        foreach (Transform dayCell in grid.GetChildList())
        {
            dayCell.GetComponent<UISprite>().color = color;
        }
    }

    /// <summary>
    /// Forwards Sunday/Monday handling to the modified widget only while an add or move is under
    /// way. Comparing with false uses Unity's object bool conversion, which also treats a destroyed
    /// widget as absent.
    /// </summary>
    private void SundayMondayManagement(Planning.DAYS flightDay)
    {
        if (CurrentlyBeingModifiedFlight == false || (!MoveInProgress && !AddingFlight)) return;
        CurrentlyBeingModifiedFlight.SundayMondayManagement(flightDay);
    }

    /// <summary>
    /// Walks the buttons in child order and maps each to day childCount - 1 - i. The selected day's
    /// button gets the pressed sprite as its normal sprite and the dark gradient; every other
    /// button gets the disabled sprite and the lighter gradient.
    /// </summary>
    private void SetDaysButtonsColor()
    {
        List<Transform> dayButtonChildList = _daysNameGrid.GetChildList();
        for (var i = 0; i < dayButtonChildList.Count; i++)
        {
            Component dayButton = dayButtonChildList[i];
            var buttonDay = _daysNameGrid.transform.childCount - 1 - i;
            //find the button component
            var uiButton = dayButton.GetComponent<UIButton>();
            var uiSprite = dayButton.GetComponent<UISprite>();
            uiButton.normalSprite = _selectedDay == (Planning.DAYS)buttonDay
                ? uiButton.pressedSprite
                : uiButton.disabledSprite;
            uiSprite.gradientTop = _selectedDay == (Planning.DAYS)buttonDay
                ? ButtonSelectedTop
                : ButtonUnselectedTop;
            uiSprite.gradientBottom = _selectedDay == (Planning.DAYS)buttonDay
                ? ButtonSelectedBottom
                : ButtonUnselectedBottom;
        }
    }

    /// <summary>
    /// The footer is hidden whenever the delete drop zone is shown and comes back when it is
    /// hidden.
    /// </summary>
    public void ShowDeleteFlightPanel(bool show)
    {
        _deleteFlightPanel.gameObject.SetActive(show);
        Footer.ShowFooter(!show);
    }

    /// <summary>
    /// Tests the mouse pointer position, not the widget bounds, against the deletion area.
    /// </summary>
    public bool FlightIsOverDeletePanel()
    {
        return _deleteFlightPanel.ObjectIsInDeletionArea(Input.mousePosition);
    }

    /// <summary>
    /// Ignored while another request is pending. A flight still being added exists only locally, so
    /// its widget is just destroyed. A saved flight is made invisible with alpha 0 instead of
    /// destroyed, so that OnFlightDeletedFailed can show it again and put it back in place.
    /// </summary>
    public void DeleteFlight(PlanningFlight planningFlight)
    {
        if (OperationInProgress)
        {
            return;
        }

        if (AddingFlight)
        {
            Destroy(planningFlight.gameObject);
            AddingFlight = false;
            return;
        }

        OperationInProgress = true;
        CurrentlyBeingModifiedFlight = planningFlight;
        planningFlight.GetComponent<UIWidget>().alpha = 0f;
        AM.API.Planning.OnAircraftPlanningDeleteSingle += OnFlightDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteSingleFailed += OnFlightDeletedFailed;
        // The FlightInfo is captured, so a retry asks to delete the same flight id.
        var flight = planningFlight.Flight;
        _parentPopup.SetRetryAction(() => RequestFlightDeletion(flight));
        RequestFlightDeletion(flight);
    }

    private static void RequestFlightDeletion(FlightInfo flight)
    {
        AM.API.Planning.DeleteAircraftPlanningSingle(API_AM_Info.currentPlaneDisplayedInPlanning, flight.flightID, flight);
    }

    /// <summary>
    /// Finds the widget by take-off time, removes the flight from Planning and _weeklyFlights, and
    /// gives one round trip of demand back to the flight's own line on that day. That line is
    /// looked up in AllLines by lineID and may differ from SelectedLine. It then refreshes the list
    /// entry and panel, and destroys the widget.
    /// </summary>
    private void OnFlightDeleted(SimpleJSON.JSONNode json, FlightInfo flight)
    {
        PlanningFlight planningFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime);
        var removedFlight = planningFlight.Flight;
        Planning.RemoveFlight(removedFlight.flightDay, removedFlight);
        _weeklyFlights.Remove(planningFlight);

        var weekDay = (int)flight.flightDay;

        LineInfoAgenda flightLine = AllLines.FirstOrDefault(line => line.id == removedFlight.lineID);
        flightLine.remainingDemand[weekDay].eco += _aircraftRoundtripEcoDemand;
        flightLine.remainingDemand[weekDay].business += _aircraftRoundtripBusinessDemand;
        flightLine.remainingDemand[weekDay].first += _aircraftRoundtripFirstDemand;
        flightLine.remainingDemand[weekDay].cargo += _aircraftRoundtripCargoDemand;

        PlanningWeeklyFlightLineElement flightLineElement = _lineListEntries.FirstOrDefault(element => element.Line.id == flightLine.id);
        if (flightLineElement) flightLineElement.UpdateDemandInfo();

        UpdateDayDemand();

        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.PLANNING_DELETE_FLIGHT);
        AM.API.Planning.OnAircraftPlanningDeleteSingle -= OnFlightDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= OnFlightDeletedFailed;
        // DestroyImmediate removes the widget in this frame, after all reads of planningFlight are
        // done.
        DestroyImmediate(planningFlight.gameObject);
        OperationInProgress = false;
    }

    /// <summary>
    /// Makes the hidden widget visible again and moves it back to its stored slot, since it was
    /// dropped on the delete panel.
    /// </summary>
    private void OnFlightDeletedFailed(SimpleJSON.JSONNode json, FlightInfo flight)
    {
        PlanningFlight planningFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime);
        planningFlight.GetComponent<UIWidget>().alpha = 1f;
        SetFlightObjectPosition(flight, planningFlight);
        MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.PLANNING_DELETE_FLIGHT);
        AM.API.Planning.OnAircraftPlanningDeleteSingle -= OnFlightDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= OnFlightDeletedFailed;
        OperationInProgress = false;
    }

    /// <summary>
    /// Does nothing while a move is under way. Otherwise it creates a widget for SelectedLine with
    /// no day, zero times and a random temporary id. Random.Range with int bounds excludes the
    /// maximum, so the id is 0 to int.MaxValue - 1. The widget is then put in the ADD move state,
    /// and its drop is later saved through SaveNewFlightPosition.
    /// </summary>
    public void MoveToAddFlightMode()
    {
        if (MoveInProgress)
        {
            return;
        }

        AddingFlight = true;

        var planningFlight = NGUITools.AddChild(
            _flightPrefab.transform.parent.gameObject,
            _flightPrefab
        ).GetComponent<PlanningFlight>();

        CurrentlyBeingModifiedFlight = planningFlight;

        planningFlight.PlanningWeeklyFlights = this;
        var flightToAdd = new FlightInfo(
            SelectedLine.id,
            SelectedLine.name,
            0,
            0,
            SelectedLine.duration,
            SelectedLine.lineColor,
            UnityEngine.Random.Range(0, int.MaxValue),
            Planning.DAYS.None,
            SelectedLine.distance);

        planningFlight.Flight = flightToAdd;
        SetFlightObjectSize(flightToAdd, planningFlight);
        SetFlightName(flightToAdd, planningFlight);
        SetFlightColor(flightToAdd, planningFlight);
        planningFlight.MoveToMoveState((int)MoveType.ADD);
    }

    /// <summary>
    /// Converts a drag position into seconds from the start of the week without changing any state.
    /// For example, row index 2 snaps to 172800 and an x nearest the 14:45 point gives 53100, so
    /// the total is 225900.
    /// </summary>
    public int GetTempTakeOffTime(Vector3 flightPosition)
    {
        Vector2 closestSnapPoint = new Vector2(FindHourClosestSnapPosition(flightPosition.x), FindDayClosestSnapPosition(flightPosition.y));
        return _daySnapList[closestSnapPoint.y] + _hourSnapList[closestSnapPoint.x];
    }

    /// <summary>
    /// Decides what a drop means. While a request is pending, the widget goes back to its previous
    /// position. During an add, the drop is saved as a new flight and add mode ends. Otherwise it
    /// is saved as a move.
    /// </summary>
    public void SaveNewFlightPosition(PlanningFlight planningFlight)
    {
        if (OperationInProgress)
        {
            planningFlight.DiscardPosition();
            return;
        }

        if (AddingFlight)
        {
            SaveAddInfo(planningFlight);
            AddingFlight = false;
            return;

        }

        SaveMoveInfo(planningFlight);
    }

    /// <summary>
    /// Ends the drag state of the widget being added, if any. The gameObject null check uses
    /// Unity's overloaded comparison, which is also true for a destroyed object.
    /// </summary>
    public void TryToAddFlight()
    {
        if (CurrentlyBeingModifiedFlight != null && CurrentlyBeingModifiedFlight.gameObject != null)
        {
            CurrentlyBeingModifiedFlight.MoveToNormalState();
        }
    }


    /// <summary>
    /// Snaps the widget, stores its new times, and sends the move. The retry action resends the
    /// same FlightInfo with its new take-off time.
    /// </summary>
    private void SaveMoveInfo(PlanningFlight planningFlight)
    {
        SnapAddedOrMoveInfo(planningFlight);

        AM.API.Planning.OnAircraftPlanningMoved += OnFlightMoved;
        AM.API.Planning.OnAircraftPlanningMoveFailed += OnFlightMovedFailed;
        var flightInfo = planningFlight.Flight;

        _parentPopup.SetRetryAction(() => RequestMoveFlight(flightInfo));
        RequestMoveFlight(flightInfo);
    }

    private static void RequestMoveFlight(FlightInfo flightInfo)
    {
        AM.API.Planning.MoveAircraftPlanning(
            API_AM_Info.currentPlaneDisplayedInPlanning,
            flightInfo.takeOffTime,
            flightInfo.flightID,
            flightInfo);
    }

    /// <summary>
    /// Ignored while a request is pending. Otherwise it sets OperationInProgress, keeps a clone of
    /// the old FlightInfo in PreviousFlightInfo for demand bookkeeping and rollback, then snaps the
    /// widget's reference point to the nearest day row and quarter hour. It writes day, daily time
    /// and weekly time into the flight.
    /// </summary>
    private void SnapAddedOrMoveInfo(PlanningFlight planningFlight)
    {
        if (OperationInProgress)
        {
            return;
        }

        OperationInProgress = true;

        CurrentlyBeingModifiedFlight = planningFlight;

        CurrentlyBeingModifiedFlight.PreviousFlightInfo =
            (FlightInfo)planningFlight.Flight.Clone();

        Vector3 flightPosition = planningFlight.GetItemToConsiderPosition();

        Vector2 closestSnapPoint = new Vector2(FindHourClosestSnapPosition(flightPosition.x),
            FindDayClosestSnapPosition(flightPosition.y));

        // For example, a row value of 259200 gives day index 3. An hour value of 30600 gives
        // dailyTakeOffTime 30600 and takeOffTime 289800.
        planningFlight.Flight.flightDay = (Planning.DAYS)(_daySnapList[closestSnapPoint.y] / 86400);
        planningFlight.Flight.dailyTakeOffTime = _hourSnapList[closestSnapPoint.x];
        planningFlight.Flight.takeOffTime = _daySnapList[closestSnapPoint.y] + _hourSnapList[closestSnapPoint.x];

        // The y is the row's own local y, taken straight from the snap key, and x gets the same
        // offset SetFlightObjectPosition uses.
        closestSnapPoint.x += HourGridXOffset;
        planningFlight.SetPosition(closestSnapPoint);
    }

    /// <summary>
    /// The new widget is added to _weeklyFlights before the server answers, so OnFlightAdded and
    /// OnFlightAddedFailed can find it by take-off time and later overlap checks include it.
    /// </summary>
    private void SaveAddInfo(PlanningFlight planningFlight)
    {
        SnapAddedOrMoveInfo(planningFlight);

        _weeklyFlights.Add(CurrentlyBeingModifiedFlight);

        AM.API.Planning.OnAircraftPlanningSaved += OnFlightAdded;
        AM.API.Planning.OnAircraftPlanningSaveFailed += OnFlightAddedFailed;
        var flightInfo = planningFlight.Flight;
        _parentPopup.SetRetryAction(() => RequestAddFlight(flightInfo));
        RequestAddFlight(flightInfo);
    }

    private static void RequestAddFlight(FlightInfo flightInfo)
    {
        AM.API.Planning.SaveAircraftPlanning(API_AM_Info.currentPlaneDisplayedInPlanning, flightInfo.takeOffTime, flightInfo.lineID, flightInfo);
    }

    /// <summary>
    /// Finds the widget by its new take-off time. For the moved flight's line, it returns one round
    /// trip of demand to the previous day and takes one from the new day, so a same-day move
    /// changes nothing. Demand is adjusted only when that line has a side-list entry; after that,
    /// the list entry and panel are refreshed.
    /// </summary>
    private void OnFlightMoved(APIJSON.PLANNING.PlanningMoveResult planningMoved, FlightInfo flight)
    {
        PlanningFlight planningFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime);
        var movedFlight = planningFlight.Flight;

        var previousDay = (int)planningFlight.PreviousFlightInfo.flightDay;
        var newDay = (int)flight.flightDay;

        LineInfoAgenda flightLine = AllLines.FirstOrDefault(line => line.id == movedFlight.lineID);
        PlanningWeeklyFlightLineElement flightLineElement = _lineListEntries.FirstOrDefault(element => element.Line.id == flightLine.id);
        if (flightLineElement)
        {
            LineInfoAgenda line = flightLineElement.Line;
            line.remainingDemand[previousDay].eco += _aircraftRoundtripEcoDemand;
            line.remainingDemand[previousDay].business += _aircraftRoundtripBusinessDemand;
            line.remainingDemand[previousDay].first += _aircraftRoundtripFirstDemand;
            line.remainingDemand[previousDay].cargo += _aircraftRoundtripCargoDemand;

            line.remainingDemand[newDay].eco -= _aircraftRoundtripEcoDemand;
            line.remainingDemand[newDay].business -= _aircraftRoundtripBusinessDemand;
            line.remainingDemand[newDay].first -= _aircraftRoundtripFirstDemand;
            line.remainingDemand[newDay].cargo -= _aircraftRoundtripCargoDemand;

            flightLineElement.UpdateDemandInfo();
        }

        UpdateDayDemand();

        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.PLANNING_MOVE_FLIGHT);
        AM.API.Planning.OnAircraftPlanningMoved -= OnFlightMoved;
        AM.API.Planning.OnAircraftPlanningMoveFailed -= OnFlightMovedFailed;

        OperationInProgress = false;
    }

    /// <summary>
    /// Restores the FlightInfo saved in PreviousFlightInfo and moves the widget back to it. The
    /// widget is found by the failed flight's take-off time.
    /// </summary>
    private void OnFlightMovedFailed(APIJSON.PLANNING.PlanningMoveResult planningMove, FlightInfo flight)
    {
        PlanningFlight planningFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime);
        planningFlight.Flight = planningFlight.PreviousFlightInfo;
        SetFlightObjectPosition(planningFlight.Flight, planningFlight);

        UpdateDayDemand();

        MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.PLANNING_MOVE_FLIGHT);
        AM.API.Planning.OnAircraftPlanningMoved -= OnFlightMoved;
        AM.API.Planning.OnAircraftPlanningMoveFailed -= OnFlightMovedFailed;

        OperationInProgress = false;
    }

    /// <summary>
    /// Replaces the temporary random id with the server's id, takes one round trip of demand from
    /// the flight's line on its day, and records the flight in Planning. OnFlightAddedEvent is
    /// raised only after all local state has been updated.
    /// </summary>
    private void OnFlightAdded(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight)
    {
        var weekDay = (int)flight.flightDay;

        FlightInfo addedFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime).Flight;
        addedFlight.flightID = planningAdd.planning.id;

        LineInfoAgenda flightLine = AllLines.FirstOrDefault(line => line.id == addedFlight.lineID);
        flightLine.remainingDemand[weekDay].eco -= _aircraftRoundtripEcoDemand;
        flightLine.remainingDemand[weekDay].business -= _aircraftRoundtripBusinessDemand;
        flightLine.remainingDemand[weekDay].first -= _aircraftRoundtripFirstDemand;
        flightLine.remainingDemand[weekDay].cargo -= _aircraftRoundtripCargoDemand;

        PlanningWeeklyFlightLineElement flightLineElement = _lineListEntries.FirstOrDefault(element => element.Line.id == flightLine.id);
        if (flightLineElement) flightLineElement.UpdateDemandInfo();

        Planning.AddFlight(flight.flightDay, addedFlight);

        UpdateDayDemand();

        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.PLANNING_ADD_FLIGHT);
        AM.API.Planning.OnAircraftPlanningSaved -= OnFlightAdded;
        AM.API.Planning.OnAircraftPlanningSaveFailed -= OnFlightAddedFailed;

        OnFlightAddedEvent.Invoke();
        OperationInProgress = false;
    }

    /// <summary>
    /// Finds the new widget by take-off time, drops every list entry with its temporary id, and
    /// destroys it. No demand is restored, because none was taken before the server confirmed.
    /// </summary>
    private void OnFlightAddedFailed(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight)
    {
        PlanningFlight addedPlanningFlight = _weeklyFlights.Find(x => x.Flight.takeOffTime == flight.takeOffTime);
        _weeklyFlights.RemoveAll(x => x.Flight.flightID == addedPlanningFlight.Flight.flightID);
        DestroyImmediate(addedPlanningFlight.gameObject);

        UpdateDayDemand();

        MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.PLANNING_ADD_FLIGHT);
        AM.API.Planning.OnAircraftPlanningSaved -= OnFlightAdded;
        AM.API.Planning.OnAircraftPlanningSaveFailed -= OnFlightAddedFailed;
        OperationInProgress = false;
    }

    private float FindHourClosestSnapPosition(float flightPositionX)
    {
        return FindClosestSnapPoint(_hourSnapList, flightPositionX);
    }

    private float FindDayClosestSnapPosition(float flightPositionY)
    {
        return FindClosestSnapPoint(_daySnapList, flightPositionY);
    }

    /// <summary>
    /// Linear scan that returns the key nearest to the position. On a tie, the first key enumerated
    /// wins because the comparison is strict. An empty table returns float.MaxValue. For example,
    /// with keys 100, 120 and 140, position 131 returns 140.
    /// </summary>
    private static float FindClosestSnapPoint(in Dictionary<float, int> snapList, float positionToSnap)
    {
        var minDist = new KeyValuePair<float, float>(float.MaxValue, float.MaxValue);
        foreach (var snapPoint in snapList)
        {
            var distance = Math.Abs(positionToSnap - snapPoint.Key);
            if (distance < minDist.Value) minDist = new KeyValuePair<float, float>(snapPoint.Key, distance);
        }

        return minDist.Key;
    }

    /// <summary>
    /// Returns the first flight in _weeklyFlights that overlaps the candidate, or null. A flight
    /// whose FlightInfo Equals the candidate's is skipped, so a widget never collides with itself.
    /// </summary>
    public PlanningFlight FlightIntersectAnotherFlight(PlanningFlight planningFlight)
    {
        FlightInfo flight1Info = planningFlight.Flight;
        foreach (PlanningFlight other in _weeklyFlights)
        {
            if (flight1Info.Equals(other.Flight) || !AreFlightsIntersecting(planningFlight, other)) continue;
            return other;
        }

        return null;
    }

    /// <summary>
    /// flight1 uses its temporary take-off time from the drag or schedule, and flight2 its stored
    /// take-off time. The overlap branches are: start inside, end inside, flight1 covering flight2,
    /// and the two week-wrap cases. Touching ends do not overlap. For example, flight2 starts at
    /// 594000 and lasts 14400, so it ends at 608400, which is past 604800. Since 608400 % 604800 =
    /// 3600, a flight1 starting at 1800 overlaps it.
    /// </summary>
    private bool AreFlightsIntersecting(PlanningFlight flight1, PlanningFlight flight2)
    {
        FlightInfo flight1Info = flight1.Flight;
        FlightInfo flight2Info = flight2.Flight;

        var flight1Start = flight1.TempTakeOffHour;
        var flight1End = flight1.TempTakeOffHour + flight1Info.duration;
        var flight2Start = flight2Info.takeOffTime;
        var flight2End = flight2Info.takeOffTime + flight2Info.duration;

        return (
                   flight1Start > flight2Start &&
                   flight1Start < flight2End
               ) ||
               (
                   flight1End > flight2Start &&
                   flight1End < flight2End
               ) ||
               (
                   flight1Start <= flight2Start &&
                   flight1End >= flight2End
               )
               ||
               (
                   flight2End > EndOfSunday &&
                   flight1Start < flight2End % EndOfSunday //Sunday and Monday
               ) ||
               (
                   flight1End > EndOfSunday &&
                   flight2Start < flight1End % EndOfSunday //Sunday and Monday
               );
    }

    /// <summary>
    /// Raised at the very start of LaunchAutoPlanning, before any flight is generated.
    /// </summary>
    public event OnAutoPlanningHandler OnAutoPlanning;

    public delegate void OnAutoPlanningHandler();

    /// <summary>
    /// Stores the chosen class and the base hour converted to seconds, starts a fresh list of
    /// generated flights, and runs the generation and save as a coroutine.
    /// </summary>
    public void LaunchAutoPlanning(PlanningAutoPlanningPopup.ClassName className, int autoPlanningBaseTakeOffTime)
    {
        OnAutoPlanning?.Invoke();

        _lastPreferredClass = className;
        _autoPlanningBaseTakeOffTime = autoPlanningBaseTakeOffTime * 3600;
        _automaticFlights = new List<PlanningFlight>();
        StartCoroutine(AutoPlanningCoroutine(className));
    }

    /// <summary>
    /// Holds OperationInProgress for the whole run. It subscribes the save handlers only after
    /// every flight has been generated, then sends a single save request whose retry resends the
    /// same list.
    /// </summary>
    private IEnumerator AutoPlanningCoroutine(PlanningAutoPlanningPopup.ClassName className)
    {
        OperationInProgress = true;

        yield return StartCoroutine(CreateAutomaticFlights(className));

        AM.API.Planning.OnAircraftPlanningSavedAuto += OnAircraftAutoPlanningSaved;
        AM.API.Planning.OnAircraftPlanningSaveAutoFailed += OnAutoPlanningSaveFailed;

        _parentPopup.SetRetryAction(SaveAutoPlanning);
        SaveAutoPlanning();
    }

    /// <summary>
    /// Sends only the take-off times of the generated flights, with SelectedLine's id. The server's
    /// reply is matched back to the widgets by those times.
    /// </summary>
    private void SaveAutoPlanning()
    {
        AM.API.Planning.SaveAircraftPlanningAuto(
            API_AM_Info.currentPlaneDisplayedInPlanning,
            _automaticFlights.Select(f => f.Flight.takeOffTime).ToArray(),
            SelectedLine.id);
    }


    /// <summary>
    /// Generate flights one after another depending on the class selected by the user.
    /// If there is space in the demand we plan a new flight otherwise we wait until there is the next week.
    /// </summary>
    private IEnumerator CreateAutomaticFlights(PlanningAutoPlanningPopup.ClassName className)
    {
        // Each pass asks ScheduleAutomaticFlight for a free slot with enough demand, starting from
        // where the last flight ended. Each placed flight takes its demand and is added to
        // Planning and _weeklyFlights at once, so the next pass sees it as taken. For example, a
        // base time of 21600 and a 3-hour line place the first flight at 21600 and start the next
        // search at 32400.
        var takeOffTime = _autoPlanningBaseTakeOffTime;
        while (takeOffTime < EndOfSunday)
        {
            GameObject flightGameObject = NGUITools.AddChild(_flightPrefab.transform.parent.gameObject, _flightPrefab);
            var planningFlight = flightGameObject.GetComponent<PlanningFlight>();
            planningFlight.PlanningWeeklyFlights = this;
            // The day and times given here are placeholders; ScheduleAutomaticFlight overwrites
            // them before the widget is placed.
            var flightToAdd = new FlightInfo(
                SelectedLine.id,
                SelectedLine.name,
                0,
                0,
                SelectedLine.duration,
                SelectedLine.lineColor,
                UnityEngine.Random.Range(0, int.MaxValue),
                Planning.DAYS.Monday,
                SelectedLine.distance);

            planningFlight.Flight = flightToAdd;
            SetFlightObjectSize(flightToAdd, planningFlight);
            SetFlightName(flightToAdd, planningFlight);
            SetFlightColor(flightToAdd, planningFlight);

            //Find the available day and start time for the automatic flight
            (int startTime, bool hasNoMoreSpaceInAllPlanning) = ScheduleAutomaticFlight(planningFlight, takeOffTime, className);

            // The run stops only when scheduling reports no room and the flight would run past the
            // end of the week. The unused widget is destroyed, and the flights already placed are
            // kept for the save.
            if (hasNoMoreSpaceInAllPlanning && startTime + flightToAdd.duration > EndOfSunday)
            {
                Destroy(flightGameObject); //Delete the planning flight created if there is no more space 
                yield break;
            }

            SetFlightObjectPosition(flightToAdd, planningFlight);

            //If the flight is on Sunday and Monday
            if (startTime + flightToAdd.duration >= EndOfSunday)
            {
                //Use the sunday mondayy logic to copy the flight
                planningFlight.SundayMondayManagement(flightToAdd.flightDay);
            }

            //Update demand of the remaining demand before adding the flight
            SelectedLine.remainingDemand[(int)flightToAdd.flightDay].eco -= _aircraftRoundtripEcoDemand;
            SelectedLine.remainingDemand[(int)flightToAdd.flightDay].business -= _aircraftRoundtripBusinessDemand;
            SelectedLine.remainingDemand[(int)flightToAdd.flightDay].first -= _aircraftRoundtripFirstDemand;
            SelectedLine.remainingDemand[(int)flightToAdd.flightDay].cargo -= _aircraftRoundtripCargoDemand;

            _automaticFlights.Add(planningFlight);
            _weeklyFlights.Add(planningFlight);

            Planning.AddFlight(flightToAdd.flightDay, flightToAdd);

            // The next search starts at this flight's end. ScheduleAutomaticFlight raises it to
            // the base time if that end falls earlier in the day.
            takeOffTime = startTime + flightToAdd.duration;
            yield return new WaitForSeconds(DelayBetweenFlightCreationWhenAutoPlanning);
        }
    }

    /// <summary>
    /// Returns the chosen start and whether no more room is left. Each pass raises the start to the
    /// day's base time, stores it on the widget and flight, and checks overlap, including the wrap
    /// against the run's first flight. If there is an overlap, it jumps to the other flight's end.
    /// Otherwise UpdateStartTimeOrReturn checks demand and may move to the next day. It returns
    /// (start, false) only when a free slot with enough demand is found.
    /// </summary>
    private (int, bool) ScheduleAutomaticFlight(PlanningFlight planningFlight, int startTime, PlanningAutoPlanningPopup.ClassName className)
    {
        var firstWeek = true;
        while (startTime < EndOfSunday)
        {
            FlightInfo flight = planningFlight.Flight;

            //Find the start time of the flight (hour, day)
            Planning.DAYS flightDay = (Planning.DAYS)(startTime / 86400);
            // For example, with base 21600, a start of 90000 is 3600 s into day 1. That is before
            // the base time, so the start becomes 86400 + 21600 = 108000.
            if (startTime % 86400 < _autoPlanningBaseTakeOffTime)
            {
                startTime = (int)flightDay * 86400 + _autoPlanningBaseTakeOffTime;
                flightDay = (Planning.DAYS)(startTime / 86400);
            }

            planningFlight.TempTakeOffHour = startTime;
            flight.takeOffTime = startTime;
            flight.dailyTakeOffTime = startTime % 86400;

            //Loop ended prior to mondays flights
            if ((int)flightDay > (int)Planning.DAYS.Sunday)
            {
                return (startTime, true);
            }

            flight.flightDay = flightDay;

            //Check if the flight intersect another flight in the planning
            PlanningFlight flightIntersecting = FlightIntersectAnotherFlight(planningFlight);

            //If the new flight is Monday maybe it intersects the last added flight (Monday)
            if (!flightIntersecting && startTime + planningFlight.Flight.duration > EndOfSunday && _automaticFlights.Count > 0)
            {
                //Monday flight will always be the first flight in the monday flights list
                PlanningFlight flightFromTheList = _automaticFlights[0];
                flightIntersecting = AreFlightsIntersecting(planningFlight, flightFromTheList) ? flightFromTheList : null;
            }

            if (flightIntersecting)
            {
                //Stop the planning at the end of sundays if it's not possible to schedule the flight
                if (startTime + planningFlight.Flight.duration > EndOfSunday)
                {
                    return (EndOfSunday, true);
                }

                FlightInfo intersectedFlight = flightIntersecting.Flight;
                // Jumps the candidate to the end of the blocking flight and tries again from
                // there.
                startTime = intersectedFlight.takeOffTime + intersectedFlight.duration;
                if (firstWeek)
                {
                    // Only the first overlap of a search wraps modulo a week. A blocker ending at
                    // 608400 then sends the search to 3600 instead of past the end of the week.
                    startTime %= EndOfSunday;
                    firstWeek = false;
                }

                continue;
            }

            // Once a candidate is free of overlap, later overlaps in the same search no longer
            // wrap.
            firstWeek = false;
            (bool stopAndReturn, bool mustContinue) result;
            // Checks the day's remaining demand for the chosen class only; the other classes are
            // still reduced when the flight is placed.
            switch (className)
            {
                case PlanningAutoPlanningPopup.ClassName.Eco:
                    result = UpdateStartTimeOrReturn(flight, ref startTime,
                        SelectedLine.remainingDemand[(int)flight.flightDay].eco, _aircraftRoundtripEcoDemand);
                    if (result.mustContinue) continue;
                    if (result.stopAndReturn) return (startTime, true);
                    break;

                case PlanningAutoPlanningPopup.ClassName.Business:
                    result = UpdateStartTimeOrReturn(flight, ref startTime,
                        SelectedLine.remainingDemand[(int)flight.flightDay].business,
                        _aircraftRoundtripBusinessDemand);
                    if (result.mustContinue) continue;
                    if (result.stopAndReturn) return (startTime, true);
                    break;

                case PlanningAutoPlanningPopup.ClassName.First:
                    result = UpdateStartTimeOrReturn(flight, ref startTime,
                        SelectedLine.remainingDemand[(int)flight.flightDay].first,
                        _aircraftRoundtripFirstDemand);
                    if (result.mustContinue) continue;
                    if (result.stopAndReturn) return (startTime, true);
                    break;

                case PlanningAutoPlanningPopup.ClassName.Cargo:
                    result = UpdateStartTimeOrReturn(flight, ref startTime,
                        SelectedLine.remainingDemand[(int)flight.flightDay].cargo,
                        _aircraftRoundtripCargoDemand);
                    if (result.mustContinue) continue;
                    if (result.stopAndReturn) return (startTime, true);
                    break;
            }

            return (startTime, false);
        }

        return (startTime, true);
    }

    /// <returns>Stop and return. Continue to next flight</returns>
    private (bool stopAndReturn, bool mustContinue) UpdateStartTimeOrReturn(FlightInfo flightInfo, ref int startTime, int demand, int roundTripDemand)
    {
        // A day qualifies only if one more round trip keeps its demand at or above zero. For
        // example, 250 remaining eco against 300 needed sends the search to the next day, or ends
        // it on the last day.
        if (demand - roundTripDemand < 0)
        {
            if (flightInfo.flightDay < Planning.DAYS.Sunday)
            {
                startTime = ((int)flightInfo.flightDay + 1) * 3600 * 24 + _autoPlanningBaseTakeOffTime;
                return (false, true);
            }

            startTime = EndOfSunday;
            return (true, false);
        }

        // The -1 makes a flight that ends exactly at midnight count as ending on its own day.
        var flightEndTime = startTime + flightInfo.duration - 1;
        if (WeNeedToGoToNextDay(flightInfo, flightEndTime))
        {
            startTime = ((int)flightInfo.flightDay + 1) * 3600 * 24 + _autoPlanningBaseTakeOffTime;
            return (false, true);
        }

        return (false, false);
    }

    /// <summary>
    /// A flight up to 24 h long moves to the next day when it ends on a later day, after the base
    /// time. Longer flights may end on the day after next before they move. For example, with base
    /// 21600, a day-0 flight ending at 107999 has 21599 s into day 1, which is not past 21600, so
    /// it stays.
    /// </summary>
    private bool WeNeedToGoToNextDay(FlightInfo flightInfo, int endTime)
    {
        if (flightInfo.duration <= 3600 * 24)
        {
            return (endTime / 86400 > (int)flightInfo.flightDay) && (endTime % 86400 > _autoPlanningBaseTakeOffTime);
        }

        return (endTime / 86400 > ((int)flightInfo.flightDay) + 1) &&
               (endTime % 86400 > _autoPlanningBaseTakeOffTime);
    }

    /// <summary>
    /// Writes server ids into the generated widgets and into Planning by matching take-off times.
    /// It counts the distinct days that got flights, and sorts every day without one by whether the
    /// preferred class's demand could fit another round trip. Then it shows the result popup,
    /// notifies success if any day was planned, refreshes demand and unsubscribes.
    /// </summary>
    private void OnAircraftAutoPlanningSaved(APIJSON.PLANNING.PlanningAddAuto planningAdd)
    {
        var updatedFlightIDs = planningAdd.planning;
        foreach (APIJSON.PLANNING.AddPlanning updatedFlight in updatedFlightIDs)
        {
            FlightInfo automaticFlight = _automaticFlights.FirstOrDefault(f =>
                    Math.Abs(f.Flight.takeOffTime - updatedFlight.takeOffTime) < 0.001f)?.Flight;
            if (automaticFlight != null) automaticFlight.flightID = updatedFlight.id;

            for (var i = 0; i < Planning.WeekFlights.Count; i++)
            {
                FlightInfo plannedFlight = Planning.WeekFlights[(Planning.DAYS)i]?.FirstOrDefault(f => Math.Abs(f.takeOffTime - updatedFlight.takeOffTime) < 0.001f);
                if (plannedFlight != null) plannedFlight.flightID = updatedFlight.id;
            }
        }

        var daysPlanified = new List<Planning.DAYS>();
        var daysAdded = 0;
        foreach (PlanningFlight automaticFlight in _automaticFlights)
        {
            if (daysPlanified.Contains(automaticFlight.Flight.flightDay)) continue;
            daysPlanified.Add(automaticFlight.Flight.flightDay);
            daysAdded++;
        }

        // Updating labels about planned/unplanned flights
        List<string> daysNotPlanified = new List<string>();
        List<string> daysMissingDemand = new List<string>();
        for (var day = (int)Planning.DAYS.Monday; day <= (int)Planning.DAYS.Sunday; day++)
        {
            if (!daysPlanified.Contains((Planning.DAYS)day))
            {
                // Days where the preferred class cannot fit another round trip go to the Content1
                // list; other unplanned days go to the Content2 list.
                if ((int)_lastPreferredClass == (int)PlanningAutoPlanningPopup.ClassName.Eco && SelectedLine.remainingDemand[day].eco - _aircraftRoundtripEcoDemand < 0 ||
                    ((_lastPreferredClass == PlanningAutoPlanningPopup.ClassName.Business) && SelectedLine.remainingDemand[day].business - _aircraftRoundtripBusinessDemand < 0) ||
                    ((_lastPreferredClass == PlanningAutoPlanningPopup.ClassName.First) && SelectedLine.remainingDemand[day].first - _aircraftRoundtripFirstDemand < 0) ||
                    ((_lastPreferredClass == PlanningAutoPlanningPopup.ClassName.Cargo) && SelectedLine.remainingDemand[day].cargo - _aircraftRoundtripCargoDemand < 0))
                {
                    daysNotPlanified.Add(LocalizedDay.GetLocalizedDayName(Planning.DaysToDayOfWeek((Planning.DAYS)day)));
                }
                else
                {
                    daysMissingDemand.Add(LocalizedDay.GetLocalizedDayName(Planning.DaysToDayOfWeek((Planning.DAYS)day)));
                }
            }
        }

        // The popup opens only when at least one day got no flight. The first message is followed
        // by a blank line only when it is not empty.
        if (daysNotPlanified.IsNotEmpty() || daysMissingDemand.IsNotEmpty())
        {
            var line1 = "";
            var line2 = "";
            line1 = GetDaysStringLineFromList(daysNotPlanified, line1, "Content1");
            line2 = GetDaysStringLineFromList(daysMissingDemand, line2, "Content2");
            _postAutoPlanningInfoPopup.UpdatePopupContentLabel((line1.IsNullEmpty() ? "" : line1 + "\n\n") + line2);
            _postAutoPlanningInfoPopup.Open();
        }

        if (daysAdded > 0) MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.PLANNING_AUTOPLANNING);
        PlanningWeeklyFlightLineElement line =
            _lineListEntries.FirstOrDefault(element => element.Line.id == SelectedLine.id);
        if (line) line.UpdateDemandInfo();

        UpdateDayDemand();

        AM.API.Planning.OnAircraftPlanningSavedAuto -= OnAircraftAutoPlanningSaved;
        AM.API.Planning.OnAircraftPlanningSaveAutoFailed -= OnAutoPlanningSaveFailed;
        OperationInProgress = false;
    }

    /// <summary>
    /// Joins the day names with " / " and puts them in place of #DAYS# in the translated term named
    /// by contentName. For example, the names for day 0 and day 2 become "Mon / Wed" in the
    /// message. An empty list returns the line argument unchanged.
    /// </summary>
    private static string GetDaysStringLineFromList(List<string> daysNotPlanified, string line1, string contentName)
    {
        if (daysNotPlanified.IsNotEmpty())
        {
            var daysString = "";
            var daysCount = daysNotPlanified.Count;
            for (var i = 0; i < daysCount; i++)
            {
                daysString += daysNotPlanified[i] + (i == daysCount - 1 ? "" : " / ");
            }

            line1 = LocalizationManager.GetTermTranslation(
                    "Popup/PlanningWeeklyFlightsPopup/PostAutoPlanningInfoPopup/" + contentName)
                .Replace("#DAYS#", daysString);
        }

        return line1;
    }

    /// <summary>
    /// Undoes the generated flights locally over several frames, then unsubscribes and clears the
    /// flag. Clearing the flag does not wait for the undo coroutine to finish.
    /// </summary>
    private void OnAutoPlanningSaveFailed(APIJSON.PLANNING.PlanningAddAuto planningAdd)
    {
        MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.PLANNING_AUTOPLANNING);

        StartCoroutine(DestroyAutoPlanningFlights());

        AM.API.Planning.OnAircraftPlanningSavedAuto -= OnAircraftAutoPlanningSaved;
        AM.API.Planning.OnAircraftPlanningSaveAutoFailed -= OnAutoPlanningSaveFailed;
        OperationInProgress = false;
    }

    /// <summary>
    /// Yields at i = 0, 5, 10, …, so the removal is spread over frames. For each generated flight,
    /// it gives one round trip of demand back to SelectedLine on that flight's day, removes the
    /// flight from Planning and _weeklyFlights, and destroys its widget.
    /// </summary>
    private IEnumerator DestroyAutoPlanningFlights()
    {
        for (var i = 0; i < _automaticFlights.Count; i++)
        {
            if (i % 5 == 0) yield return null;
            PlanningFlight planningFlightToDestroy = _automaticFlights[i];
            FlightInfo flightToDestroy = planningFlightToDestroy.Flight;

            var weekDay = (int)flightToDestroy.flightDay;

            SelectedLine.remainingDemand[weekDay].eco += _aircraftRoundtripEcoDemand;
            SelectedLine.remainingDemand[weekDay].business += _aircraftRoundtripBusinessDemand;
            SelectedLine.remainingDemand[weekDay].first += _aircraftRoundtripFirstDemand;
            SelectedLine.remainingDemand[weekDay].cargo += _aircraftRoundtripCargoDemand;

            Planning.RemoveFlight(flightToDestroy.flightDay, flightToDestroy);
            _weeklyFlights.Remove(planningFlightToDestroy);

            Destroy(planningFlightToDestroy.gameObject);
        }
    }

    /// <summary>
    /// Ignored while another request is pending. Otherwise it closes the confirmation popup and
    /// sends the delete-all request, with a retry that repeats it.
    /// </summary>
    public void DeleteAllFlights()
    {
        if (OperationInProgress) return;
        _deletePlanningPopup.Close();
        OperationInProgress = true;
        AM.API.Planning.OnAircraftPlanningDeleteAll += OnPlanningDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteAllFailed += OnPlanningDeletedFailed;
        _parentPopup.SetRetryAction(RequestPlanningDeletion);
        RequestPlanningDeletion();
    }

    /// <summary>
    /// The full-screen loader starts on every attempt and is ended by whichever handler answers.
    /// </summary>
    private void RequestPlanningDeletion()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Planning.DeleteAircraftPlanningAll(Aircraft.id.ToString());
    }

    private void OnPlanningDeletedFailed(SimpleJSON.JSONNode json)
    {
        MainRouter.InGameNotifHandler.NotifyFailed(InGameNotifHandler.Type.PLANNING_DELETE_PLANNING);
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AM.API.Planning.OnAircraftPlanningDeleteAll -= OnPlanningDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteAllFailed -= OnPlanningDeletedFailed;
        OperationInProgress = false;
    }

    /// <summary>
    /// Destroys every widget and clears the list. It then gives each stored flight's line back one
    /// round trip of demand on that flight's day, and only then empties Planning. The demand loop
    /// reads Planning.WeekFlights, so RemoveAllFlights must stay after it.
    /// </summary>
    private void OnPlanningDeleted(SimpleJSON.JSONNode json)
    {
        MainRouter.InGameNotifHandler.NotifySuccess(InGameNotifHandler.Type.PLANNING_DELETE_PLANNING);
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        foreach (PlanningFlight planningFlight in _weeklyFlights)
        {
            if (planningFlight.gameObject != null)
            {
                Destroy(planningFlight.gameObject);
            }
        }

        _weeklyFlights.Clear();

        foreach (DayFlights allDayFlight in Planning.WeekFlights.dayFlights)
        {
            foreach (var flight in allDayFlight.flights)
            {
                LineInfoAgenda line = AllLines.FirstOrDefault(l => l.id == flight.lineID);
                if (line != null)
                {
                    UpdateRouteDemand(flight, line);
                }
            }
        }

        UpdateDayDemand();
        Planning.RemoveAllFlights();
        AM.API.Planning.OnAircraftPlanningDeleteAll -= OnPlanningDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteAllFailed -= OnPlanningDeletedFailed;
        OperationInProgress = false;
    }

    /// <summary>
    /// Flights with no day are skipped. The line is matched to its side-list entry by id, and only
    /// an existing entry is refreshed.
    /// </summary>
    private void UpdateRouteDemand(FlightInfo flight, LineInfoAgenda line)
    {
        if (flight.flightDay == Planning.DAYS.None) return;

        var weekDay = (int)flight.flightDay;

        line.remainingDemand[weekDay].eco += _aircraftRoundtripEcoDemand;
        line.remainingDemand[weekDay].business += _aircraftRoundtripBusinessDemand;
        line.remainingDemand[weekDay].first += _aircraftRoundtripFirstDemand;
        line.remainingDemand[weekDay].cargo += _aircraftRoundtripCargoDemand;

        PlanningWeeklyFlightLineElement flightLineElement = _lineListEntries.FirstOrDefault(element => element.Line.id == line.id);
        if (flightLineElement) flightLineElement.UpdateDemandInfo();
    }

    [Header("Animation")]
    [SerializeField]
    private TweenPosition leftArrowTween;
    [SerializeField]
    private TweenPosition rightArrowTween;

    public UnityEvent OnFlightAddedEvent;

    /// <summary>
    /// Runs the two arrow tweens only while a dragged flight is over the delete panel.
    /// </summary>
    public void StartOrStopDeleteAnimation(bool isOverPanel)
    {
        leftArrowTween.enabled = isOverPanel;
        rightArrowTween.enabled = isOverPanel;
    }

    public void SetLineListEntries(List<PlanningWeeklyFlightLineElement> lineListEntries)
    {
        _lineListEntries = lineListEntries;
    }

    /// <summary>
    /// Removes every handler this class subscribes to on AM.API.Planning. Removing a handler that
    /// is not subscribed leaves a C# event unchanged, so this can be called at any point.
    /// </summary>
    public void Clean()
    {
        AM.API.Planning.OnAircraftPlanningSaved -= OnFlightAdded;
        AM.API.Planning.OnAircraftPlanningSaveFailed -= OnFlightAddedFailed;

        AM.API.Planning.OnAircraftPlanningDeleteSingle -= OnFlightDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteSingleFailed -= OnFlightDeletedFailed;

        AM.API.Planning.OnAircraftPlanningMoved -= OnFlightMoved;
        AM.API.Planning.OnAircraftPlanningMoveFailed -= OnFlightMovedFailed;

        AM.API.Planning.OnAircraftPlanningSavedAuto -= OnAircraftAutoPlanningSaved;
        AM.API.Planning.OnAircraftPlanningSaveAutoFailed -= OnAutoPlanningSaveFailed;

        AM.API.Planning.OnAircraftPlanningDeleteAll -= OnPlanningDeleted;
        AM.API.Planning.OnAircraftPlanningDeleteAllFailed -= OnPlanningDeletedFailed;
    }
}
