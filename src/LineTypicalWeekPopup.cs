/*
 * Shows a route's typical week. InitWithParams reads the hub and route, shows both flags and the
 * IATA pair, then requests the line's efficiency. On success it stores per-day fillings and
 * aircraft, draws a bar graph with four values per day, enables only the day buttons with a
 * flight, and rebuilds the aircraft grid. Clicking a day requests the line profile, then opens the
 * typical-day popup for that weekday. Each request subscribes its callback before sending,
 * unsubscribes on the result, and registers itself as the retry action. Clean removes both
 * subscriptions.
 */
using System.Collections;
using UnityEngine;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_LINE;

public class LineTypicalWeekPopup : AMPopupStandard
{
    #region Serialize Fields

    [Header("Route Info")] [SerializeField]
    private UITexture _hubOneFlag;

    [SerializeField] private UITexture _hubTwoFlag;
    [SerializeField] private UILabel _routeNameLabel;

    /// <summary>
    /// Passed unchanged to every day's graph element.
    /// </summary>
    [Header("GraphBar")] [SerializeField] private int _warningThreshold;
    [SerializeField] private GraphBarDisplay _graphBarDisplay;
    [SerializeField] private LineTypicalWeekDayGraphElement[] _dayGraphElements;
    /// <summary>
    /// Indexed in parallel with _dayTogglers, so it must be at least as long.
    /// </summary>
    [SerializeField] private GameObject[] _noFlightThisDayObjects;

    [Header("Day buttons")] [SerializeField]
    private UIElementToggler[] _dayTogglers;

    [Header("Aircraft Panel")] [SerializeField]
    private GameObject _aircraftPrefab;

    [SerializeField] private UIGrid _grid;
    [SerializeField] private UIScrollView _scrollView;

    [Header("No Flight")] [SerializeField] private GameObject _noScheduledFlightTopObject;
    [SerializeField] private GameObject _noAircraftPanel;

    #endregion

    private string _hubFlagPath;

    private Hub _hub;
    private Route _route;

    private APIJSON.LINE.FillingByDay[] _fillingByDays;
    private APIJSON.LINE.Aircraft[] _aircrafts;

    /// <summary>
    /// Set by the day button, and converted to an API index only in GoToTypicalDayPopup.
    /// </summary>
    private int _weekDaySelected;

    public override void Init()
    {
        base.Init();
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        _hub = (Hub) hash["hub"];
        _hubFlagPath = _hub.airport.country.flagPath;
        _route = (Route) hash["route"];

        InitPopup();
    }


    private void InitPopup()
    {
        InitRouteInfoPanel();
        StartLineEfficiencyRequest();
    }

    private void InitRouteInfoPanel()
    {
        Helper.WebTextureHelper.Instantiate(_hubFlagPath, _hubOneFlag).Load();
        Helper.WebTextureHelper.Instantiate(_route.airportTwo.country.flagPath, _hubTwoFlag).Load();

        _routeNameLabel.text = string.Format("{0} / {1}", _route.airportOne.iata, _route.airportTwo.iata);
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        // Re-requests with the stored route. The panels are rebuilt when the result arrives.
        StartLineEfficiencyRequest();
    }

    #region Panels Update

    private void UpdatePanels()
    {
        UpdateTopPanel();
        UpdateAircraftPanel();
    }

    #region Top Panel

    private void UpdateTopPanel()
    {
        // The banner appears when the aircraft list is null or empty.
        _noScheduledFlightTopObject.SetActive(!HasSomeFlights);

        UpdateGraphDisplay();
        UpdateDailyNoFlightInfo();
    }

    private void UpdateDailyNoFlightInfo()
    {
        for (int i = 0; i < _dayTogglers.Length; i++)
        {
            bool hasFlight = HasFlight(i);
            _dayTogglers[i].Enable(hasFlight);
            // A day's marker shows only when some aircraft exist but none flies that day. When no
            // aircraft exist at all, the top banner covers it. Toggles for days without flights
            // are disabled either way.
            _noFlightThisDayObjects[i].SetActive(!hasFlight && HasSomeFlights);
        }
    }

    private void UpdateGraphDisplay()
    {
        float[] graphData = GetBarGraphData();

        _graphBarDisplay.Init(graphData);
        UpdateGraphElements(graphData);
    }

    private void UpdateGraphElements(float[] graphData)
    {
        for (int i = 0; i < _dayGraphElements.Length; i++)
        {
            // Day i takes entries 4i through 4i+3, so day 2 reads 8–11. _fillingByDays must have
            // an entry for every day element.
            float[] dayGraphData = new float[]
            {
                graphData[i * 4],
                graphData[i * 4 + 1],
                graphData[i * 4 + 2],
                graphData[i * 4 + 3]
            };

            _dayGraphElements[i].Init(dayGraphData, _warningThreshold, HasCargo);
        }
    }

    #endregion

    #region Aircraft Panel

    private void UpdateAircraftPanel()
    {
        _noAircraftPanel.SetActive(!HasSomeFlights);

        // Clears the grid before filling it, so repeated updates do not duplicate aircraft.
        ResetAircraftGrid();
        InitAircraftGrid();
    }

    private void InitAircraftGrid()
    {
        if (HasSomeFlights)
        {
            foreach (var aircraft in _aircrafts)
            {
                LineTypicalWeekPlaneElement planeElement =
                    NGUITools.AddChild(_grid.gameObject, _aircraftPrefab)
                        .GetComponent<LineTypicalWeekPlaneElement>();


                // Activated explicitly, so the prefab's own active state does not matter.
                planeElement.gameObject.SetActive(true);

                planeElement.Init(aircraft, _hub, _route, _scrollView);
            }

            StartCoroutine(UpdateGridPosition());
        }
    }

    private void ResetAircraftGrid()
    {
        foreach (var child in _grid.GetChildList())
        {
            // Unity defers Destroy to the end of the frame, which is why UpdateGridPosition waits
            // a frame before measuring.
            Destroy(child.gameObject);
        }
    }

    private IEnumerator UpdateGridPosition()
    {
        _grid.Reposition();

        // After one frame the destroyed children are gone, so the scroll view's bounds reflect
        // only the new elements.
        yield return null;

        _scrollView.InvalidateBounds();
        _scrollView.RestrictWithinBounds(true);
        _scrollView.ResetPosition();
    }

    #endregion

    #endregion

    #region Requests

    private void StartLineEfficiencyRequest()
    {
        AM.API.Lines.OnLineEfficiencyFinished += OnLineEfficiencyRequestFinished;
        // The retry action resends the request without subscribing again, so a retry cannot double
        // the handler.
        SetRetryAction(RequestLineEfficiency);
        RequestLineEfficiency();
    }

    private void RequestLineEfficiency()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Lines.RequestLineEfficiency(_route.id);
    }

    private void OnLineEfficiencyRequestFinished(APIJSON.LINE.LineEfficiencyResult result)
    {
        AM.API.Lines.OnLineEfficiencyFinished -= OnLineEfficiencyRequestFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // Status 0 marks failure. The server error is shown, and this popup closes when that error
        // is dismissed.
        if (result.status == 0)
        {
            //We display the error message
            ErrorPopup.DisplayErrorFromServer(result);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            _fillingByDays = result.fillingByDay;
            _aircrafts = result.aircrafts;
            UpdatePanels();
        }
    }


    private void CleanRequests()
    {
        AM.API.Lines.OnLineEfficiencyFinished -= OnLineEfficiencyRequestFinished;
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;
    }

    private void StartRequestLineRequest()
    {
        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinished;
        SetRetryAction(RequestLineRequest);
        RequestLineRequest();
    }

    private void RequestLineRequest()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Lines.RequestLine(_route.id.ToString());
    }

    private void OnLineRequestFinished(APIJSON.LINE.LineProfileResult lineProfileResult)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;

        // On failure only the error is shown, and this popup stays open.
        if (lineProfileResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(lineProfileResult);
            return;
        }

        GoToTypicalDayPopup(lineProfileResult);
    }

    #endregion

    #region Utilities

    private float[] GetBarGraphData()
    {
        // The day count comes from the server response, not a fixed seven.
        int graphElementCount = _fillingByDays.Length;
        float[] graphData = new float[graphElementCount * 4];

        int index = 0;
        for (int i = 0; i < graphElementCount; i++)
        {
            graphData[index++] = _fillingByDays[i].percentages.eco;
            graphData[index++] = _fillingByDays[i].percentages.bus;
            graphData[index++] = _fillingByDays[i].percentages.first;
            graphData[index++] = _fillingByDays[i].percentages.cargo;
        }

        return graphData;
    }

    /// <summary>
    /// Each aircraft's flightByDay must have an entry for every toggler index.
    /// </summary>
    private bool HasFlight(int day)
    {
        if (!HasSomeFlights)
        {
            return false;
        }

        foreach (var aircraft in _aircrafts)
        {
            if (aircraft.flightByDay[day].hasFlight)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Event Trigger

    public void GoToPlanningAircraftSelectionPopup()
    {
        Hashtable args = new Hashtable();
        args.Add("hub", _hub);
        args.Add("route", _route);

        PopupOpener.HashOpenPlanningAircraftSelection(args);
    }

    public void OnDayButtonClicked(int weekday)
    {
        _weekDaySelected = weekday;
        StartRequestLineRequest();
    }

    private void GoToTypicalDayPopup(APIJSON.LINE.LineProfileResult lineProfileResult)
    {
        // Shifts the weekday back by one with wraparound. Weekday 1 maps to 0 and weekday 0 maps
        // to 6.
        int index = (7 + _weekDaySelected - 1) % 7;
        Hashtable args = new Hashtable();
        args.Add("hub", _hub);
        args.Add("line", lineProfileResult.line);
        args.Add("weekdaySelected",
            _weekDaySelected);
        args.Add("timestamp", lineProfileResult.GetInGameDateTime());
        args.Add("dayPax", _fillingByDays[index].percentages);
        args.Add("dayAPIIndex", index);
        PopupOpener.HashOpenLineTypicalDay(args);
    }

    #endregion

    protected override void Clean()
    {
        base.Clean();
        // Removes both callbacks so a late result does not reach a closed popup.
        CleanRequests();
    }

    private bool HasCargo => AirlineInfo.HasCargo;
    /// <summary>
    /// Stays false until a successful efficiency result supplies at least one aircraft.
    /// </summary>
    private bool HasSomeFlights => _aircrafts != null && _aircrafts.Length != 0;
}
