using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_AIRCRAFT;
using APIJSON.GLOBAL;
using APIJSON.PLANNING.SET_MANY;
using Firebase.Analytics;
using Helper;
using I2.Loc;
using UnityEngine;
using Aircraft = APIJSON.PLANNING.SET_MANY.Aircraft;
using Parameter = Firebase.Analytics.Parameter;

public class PlanningCopyPlanningPopup : AMPopupStandard
{
    private const int MaxNameLengthForAircraft = 28;

    [Header("Top plane and list")]
    [SerializeField]
    private UILabel _originalPlaneNameAndModelLabel;

    [SerializeField]
    private UILabel _hubLabel;

    [SerializeField]
    private UITexture _hubFlag;

    [SerializeField]
    private List<CopyPlanningLineElement> _linesNamesAndFlags;

    [SerializeField]
    private GameObject _dotsLabel;

    [SerializeField] 
    private ListData _listData;
    private UIScrollView _scrollView;

    [Header("Buttons")]
    [SerializeField]
    private UIButton _confirmButton;

    [SerializeField]
    private GameObject _confirmButtonDisabled;

    [Header("Popups")]
    [SerializeField]
    private GameObject _noPlanePopup;

    [SerializeField]
    private CopyPlanningChangeWarningPopup _planningChangeWarningPopup;

    [SerializeField]
    private MicroPopup _copySuccessfulPopup;

    [SerializeField]
    private MicroPopup _copyErrorPopup;

    [SerializeField]
    private UIScrollBar _copyScrollBar;

    #region Private Members

    private readonly CopyAircraftFilterHandler _filter = new CopyAircraftFilterHandler();

    private Planning _planningToCopy;
    private SimpleAircraftProfile _aircraft;
    private List<LineInfoAgenda> _allLines;
    private List<PlanningCopyAircraftElement> _aircraftElements;

    private SortableAircraftCopy[] _filteredAircraftItems;

    private Dictionary<int, SelectedAircraft> _selectedAircrafts;

    private int _pageIndex;
    private bool _loadingNextAircrafts;
    #endregion


    [Serializable]
    private class CopyPlanningLineElement
    {
        public GameObject RootObject;

        public GameObject Separator;

        public UILabel IataLabel;

        public UITexture FlagTexture;
    }

    public class SelectedAircraft
    {
        // The selected aircraft itself
        public SimpleAircraftProfile Aircraft { get; }

        // The shift value : key is day, value is hour shift value
        public KeyValuePair<int, int> ShiftValue { get; }

        public SelectedAircraft(SimpleAircraftProfile aircraft, KeyValuePair<int, int> shiftValue)
        {
            Aircraft = aircraft;
            ShiftValue = shiftValue;
        }
    }

    /// <summary>
    /// Privat struct to store remaining demand for each line 
    /// </summary>
    private struct RouteDemand
    {
        public Planning.DAYS Day;
        public int RouteId;
        public Demand RemainingDemand;
    }

    private int _minRange;
    
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _planningToCopy = (Planning)hash["planning"];
        _aircraft = (SimpleAircraftProfile)hash["aircraft"];
        _allLines = (List<LineInfoAgenda>)hash["lines"];
        _selectedAircrafts = new Dictionary<int, SelectedAircraft>();

        _scrollView = _listData.Grid.G_ScrollView;
        EventDelegate.Add(_scrollView.verticalScrollBar.onChange, ScrollChanged);
        EventDelegate.Add(_confirmButton.onClick, ConfirmCopy);
        EnableConfirmButton(false);

        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished += OnAircraftRequestFinished;
        SetRetryAction(RequestAircraft);
        RequestAircraft();
    }

    private void RequestAircraft()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Aircrafts.RequestAllAircraftsOptimized(_aircraft.hub.id);
    }


    protected override void SetFooter()
    {
        footerStyle = "planning_copy";
        base.SetFooter();
    }

    private void InitTopPlane()
    {
        var originalPlaneMsg = LocalizationManager.GetTermTranslation("Popup/CopyPlanningPopup/FromAircraft");
        var placeHolderLength = originalPlaneMsg.Replace("#AIRCRAFT_NAME#", "").Length;
        _originalPlaneNameAndModelLabel.text =
            originalPlaneMsg.Replace("#AIRCRAFT_NAME#",
                ModelUtils.ShortenAircraftNameIfNeeded(_aircraft, MaxNameLengthForAircraft - placeHolderLength));
        
        _hubLabel.text = _aircraft.hub.airport.iata;
        WebTextureHelper.Instantiate(_aircraft.hub.airport.country.flagPath, _hubFlag).Load(0.25f);

        // Keep every line for all the week, and do not doubles
        var lines = new Dictionary<int, LineInfoAgenda>();
        foreach (var weekDay in _planningToCopy.WeekFlights.dayFlights)
        {
            foreach (var flight in weekDay.flights)
            {
                if (!lines.ContainsKey(flight.lineID))
                {
                    lines.Add(flight.lineID, _allLines.FirstOrDefault(line => line.id == flight.lineID));
                }
            }
        }

        // Next step is to count the availible lines to do, same as planning calendar
        var nbElements = _linesNamesAndFlags.Count;
        var count = 0;

        // Then instanciate all the lines and the flags of the lines in the list
        foreach (var l in lines)
        {
            if (count >= nbElements) break;
           
            var element = _linesNamesAndFlags[count];
            element.RootObject.SetActive(true);
            var split = l.Value.name.Split('/');
            element.IataLabel.text = split[split.Length - 1];
            WebTextureHelper.Instantiate(l.Value.CountryFlagPath, element.FlagTexture).Load(0.25f);
            if (element.Separator) element.Separator.SetActive(true);
            count++;
        }

        // By the way if there is more line than the limit planned in the prefab, we show the dots 
        if (lines.Count > nbElements) _dotsLabel.SetActive(true);
    }

    private void InitFilter()
    {
        _filter.typeFilter = 0; // All aircraft types
        _filter.nameFilter = string.Empty;
        _filter.categoryFilter = 0; // All aircraft categories

        // pass current selected aircraft to the filter
        _filter.CurrentAircraft.id = _aircraft.id;
        _filter.CurrentAircraft.minRange = _minRange;
        _filter.CurrentAircraft.speed = _aircraft.model.speed;
    }

    #region EVENTS JSON

    /// <summary>
    /// Response listener for the JSON list request
    /// </summary>
    /// <param name="aircraftListResult">The response, contains list of aircrafts</param>
    private void OnAircraftRequestFinished(AircraftsListResult aircraftListResult)
    {
        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftRequestFinished;
        FirebaseLog(aircraftListResult);
        InitializeCreateAircrafts(aircraftListResult);
    }

    private static void FirebaseLog(AircraftsListResult aircraftListResult)
    {
        FirebaseAnalytics.LogEvent("CopySchedule_Open", new Parameter("Aircraft_Count_On_Hub", aircraftListResult.aircraftList.Length), new Parameter("Airline_Star_Count", AirlineInfo.Stars));
    }

    /// <summary>
    /// Once all the aircrafts requested, loads the aircrafts into the popup and instantiate peices
    /// </summary>
    /// <param name="aircraftListResult">The aircrafts</param>
    private void InitializeCreateAircrafts(AircraftsListResult aircraftListResult)
    {
        // Verify the error
        if (aircraftListResult.status == BFARequestResult.ERROR_IN_CONNECTION)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(aircraftListResult);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }
        
        // Save the availible aircrafts into the filter
        _filter.savedContent = new List<SortableAircraftCopy>(aircraftListResult.aircraftList.Length);
        
        // Reset pagination
        _aircraftElements = new List<PlanningCopyAircraftElement>(16);
        _pageIndex = 0;

        foreach (var airplane in aircraftListResult.aircraftList)
        {
            _filter.savedContent.Add(new SortableAircraftCopy(airplane));
            if (_aircraft.id == airplane.id)
            {
                _aircraft = airplane;
            }
        }
           
        InitFilter();
        _filter.OnFilterChanged += OnAircraftsListChanged;
        _filteredAircraftItems = _filter.ApplyFilter();

        _scrollView.ResetPosition();
        InitTopPlane();
    }

    /// <summary>
    /// Response listener for the filter
    /// </summary>
    /// <param name="result">The availible data after filtering process</param>
    private void OnAircraftsListChanged(SortableAircraftCopy[] result)
    {
        // Reset pagination if the filter is changed 
        _pageIndex = 0;
        
        if (_filteredAircraftItems != result || _listData.Grid.IsEmpty)
        {
            _filteredAircraftItems = result;
            _listData.Grid.Clear();
            
            _aircraftElements = new List<PlanningCopyAircraftElement>(result.Length);
            for (var i = 0; i < _filteredAircraftItems.Length; i++)
            {
                if (i >= 16) break;
                
                var listCopy = _listData.Grid.AddGameObject<PlanningCopyAircraftElement>(_listData.ItemPrefab);
                listCopy.Value.name = i.ToString();
                _aircraftElements.Add(listCopy.Key);
                listCopy.Key.Init(this, _filteredAircraftItems[i].AircraftCopyProfile);
                listCopy.Key.SetDepth(i, _filteredAircraftItems.Length);

                // Set when text must appear above button
                if (_filteredAircraftItems.Length >= 4 && _filteredAircraftItems.Length < 6)
                {
                    if (i == _filteredAircraftItems.Length - 1 | i == _filteredAircraftItems.Length - 2)
                    {
                        listCopy.Key.SetDisplayMode(UIPopupListCustom.Position.Above);
                    }
                }
                else if (_filteredAircraftItems.Length >= 6)
                {
                    if (i == _filteredAircraftItems.Length - 1 | i == _filteredAircraftItems.Length - 2 | i == _filteredAircraftItems.Length - 3)
                    {
                        listCopy.Key.SetDisplayMode(UIPopupListCustom.Position.Above);
                    }
                }

                
            }
        }
        
        _listData.Grid.ResetPosition();
        _listData.Grid.Sort();
        _scrollView.ResetPosition();

        // End the loading if the scroll view is still open
        if (FullScreenLoader.BasicLoader.IsLoading)
            FullScreenLoader.InfiniteLoader.StaticEndLoading();

        _noPlanePopup.SetActive(_filteredAircraftItems.IsNullEmpty());
        UpdateSavedFooters(Footer.CurrentFooterButtons);
    }

    #endregion

    private void EnableConfirmButton(bool buttonEnabled)
    {
        if (buttonEnabled)
        {
            _confirmButton.gameObject.SetActive(true);
            _confirmButtonDisabled.SetActive(false);
        }
        else
        {
            _confirmButton.gameObject.SetActive(false);
            _confirmButtonDisabled.SetActive(true);
        }
    }

    #region Pagination method

    /// <summary>
    /// Deal with the added peices displaying when the scroll intervene
    /// </summary>
    private void ScrollChanged()
    {
        if (_loadingNextAircrafts || !(_scrollView.verticalScrollBar.value > 0.8f)) return;
        
        if (16 * (_pageIndex + 2) < _filteredAircraftItems.Length + 16)
        {
            _pageIndex++;
            StartCoroutine(LoadNextAircrafts());
        }
    }
    
    private IEnumerator LoadNextAircrafts()
    {
        _loadingNextAircrafts = true;
        for (var i = _pageIndex * 16; i < _filteredAircraftItems.Length; i++)
        {
            if (i >= 16 * (_pageIndex + 1)) break;

            var listCopy = _listData.Grid.AddGameObject<PlanningCopyAircraftElement>(_listData.ItemPrefab);
            listCopy.Value.name = i.ToString();
            _aircraftElements.Add(listCopy.Key);
            listCopy.Key.Init(this, _filteredAircraftItems[i].AircraftCopyProfile);
            listCopy.Key.SetDepth(i, _filteredAircraftItems.Length);

            // Set when text must appear above button
            if (_filteredAircraftItems.Length >= 4 && _filteredAircraftItems.Length < 6)
            {
                if (i == _filteredAircraftItems.Length - 1 | i == _filteredAircraftItems.Length - 2)
                {
                    listCopy.Key.SetDisplayMode(UIPopupListCustom.Position.Above);
                }
            }
            else if(_filteredAircraftItems.Length >= 6)
            {
                if (i == _filteredAircraftItems.Length - 1 | i == _filteredAircraftItems.Length - 2 | i == _filteredAircraftItems.Length - 3)
                {
                    listCopy.Key.SetDisplayMode(UIPopupListCustom.Position.Above);
                }
            }

            yield return null;
        }
        _listData.Grid.Sort();
        _listData.Grid.RefreshScrollBar();
        _loadingNextAircrafts = false;
    }
    
    #endregion

    /// <summary>
    /// Release the API and others event as usual in the popups
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftRequestFinished;
        _filter.OnFilterChanged -= OnAircraftsListChanged;
    }

    private void OnDestroy()
    {
        _filter.RemoveListeners();
    }

    #region public secondary peices methods

    /// <summary>
    /// Check if the aircraft is not already in the list, if not add it to the list
    /// </summary>
    /// <param name="id">The aircraft id</param>
    /// <param name="selectedAircraft">The Selected aircraft instance</param>
    public void AddAircraftInSelectedList(int id, SelectedAircraft selectedAircraft)
    {
        if (!_selectedAircrafts.ContainsKey(id))
        {
            _selectedAircrafts.Add(id, selectedAircraft);
        }

        EnableConfirmButton(!_selectedAircrafts.IsNullEmpty());
    }

    /// <summary>
    /// Check if the aircraft is already in the list, if so, set its value to the new value
    /// </summary>
    /// <param name="id">The aircraft id to update</param>
    /// <param name="selectedAircraft">The Selected aircraft instance</param>
    public void UpdateAircraftInSelectedList(int id, SelectedAircraft selectedAircraft)
    {
        if (_selectedAircrafts.ContainsKey(id))
        {
            _selectedAircrafts[id] = selectedAircraft;
        }
    }

    /// <summary>
    /// Check if the aircraft is already in the list, if so, remove it
    /// </summary>
    /// <param name="id">The aircraft ID</param>
    public void RemoveAircraftFromSelectedList(int id)
    {
        if (_selectedAircrafts.ContainsKey(id))
        {
            _selectedAircrafts.Remove(id);
        }

        EnableConfirmButton(!_selectedAircrafts.IsNullEmpty());
    }
    #endregion

    private void ConfirmCopy()
    {
        _planningChangeWarningPopup.Open(_selectedAircrafts);
    }

    public void ValidateCopy()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        var (routeDemands, plannings) = PrecomputeSchedulesShifting();
        ConfirmShift(routeDemands, plannings);
    }

    /// <summary>
    /// Compute all the shifting and return the planning AND the list of routes with their remaining demand
    /// </summary>
    /// <returns>(list of route, list of planning)</returns>
    private (List<RouteDemand>, Dictionary<int, Planning>) PrecomputeSchedulesShifting()
    {
        List<RouteDemand> routeDemands;
        var plannings = new Dictionary<int, Planning>();
        for (var i = 0; i < _selectedAircrafts.Count; i++)
        {
            // Save the original planning, this will allow to compute each aircraft shifting value
            var newPlanningToCopy = _planningToCopy.DeepCopy();
            // Shifting process
            var currentWeek = newPlanningToCopy.WeekFlights;
            for (var day = 0; day < 7; day++)
            {
                if (currentWeek[day] == null) continue;

                var dailyFlights = currentWeek[day];
                foreach (var flight in dailyFlights)
                {
                    flight.takeOffTime += _selectedAircrafts.ElementAt(i).Value.ShiftValue.Value * 3600;

                    // Minus one week if overpass the sunday
                    if (flight.takeOffTime >= 604800)
                    {
                        flight.takeOffTime -= 604800;
                    }
                }

                currentWeek.Override((Planning.DAYS)day, dailyFlights);
            }

            newPlanningToCopy.WeekFlights = currentWeek;
            plannings.Add(_selectedAircrafts.ElementAt(i).Key, newPlanningToCopy);
        }

        // Shifting again one time for each aircraft, get all flight in a list, then store them a the new sorted position
        // this method avoid overlapping problem
        foreach (var planning in plannings)
        {
            var allFlightInAList = new List<FlightInfo>();
            
            // First get all flights in a list
            for (var day = 0; day < 7; day++)
            {
                if (planning.Value.WeekFlights[day] == null) continue;

                var dailyFlights = planning.Value.WeekFlights[(Planning.DAYS)day];
                allFlightInAList.AddRange(dailyFlights);
            }

            // Then store new list by respecting the week day of take off time
            planning.Value.WeekFlights = new WeekFlights();
            foreach (var flight in allFlightInAList)
            {
                var day = Mathf.FloorToInt(flight.takeOffTime / 86400f);
                if (planning.Value.WeekFlights[day] == null)
                    planning.Value.WeekFlights.Add((Planning.DAYS)day, new List<FlightInfo>());
                planning.Value.WeekFlights[day].Add(flight);
            }
        }

        // Shifting is finished, load all the routes and the remaining demand for the current aircraft and store them in an easy mode to send to server
        routeDemands = new List<RouteDemand>();
        for (var day = 0; day < 7; day++)
        {
            var flights = _planningToCopy.WeekFlights[day];
            if (flights == null) continue;

            foreach (var flight in flights)
            {
                if (routeDemands.Any(arg => (int) arg.Day == day && arg.RouteId == flight.lineID)) continue;

                var routeDemand = new RouteDemand();
                routeDemand.Day = (Planning.DAYS) day;
                routeDemand.RouteId = flight.lineID;
                var line = _allLines.Find(element => element.id == flight.lineID);
                routeDemand.RemainingDemand = line.remainingDemand[day];
                routeDemands.Add(routeDemand);
            }
        }

        // And check there is the good number of flight on the day
        foreach (var planning in plannings)
        {
            for (var day = 0; day < 7; day++)
            {
                if (planning.Value.WeekFlights[day] == null) continue;

                for (var i = 0; i < planning.Value.WeekFlights[day].Count; i++)
                {
                    var flight = planning.Value.WeekFlights[day][i];
                    for (var j = 0; j < routeDemands.Count; j++)
                    {
                        var route = routeDemands[j];
                        if ((int) route.Day == day && route.RouteId == flight.lineID)
                        {
                            routeDemands[j] = route;
                            break;
                        }
                    }
                }
            }
        }

        return (routeDemands, plannings);
    }

    private void ConfirmShift(List<RouteDemand> routeDemands, Dictionary<int, Planning> plannings)
    {
        // Compute the planning in a json compatible format
        var planningToSendToServer = new APIJSON.PLANNING.SET_MANY.Planning {aircrafts = new Aircraft[plannings.Count]};

        var usedRoutes = new List<int>();
        foreach (var demand in routeDemands)
        {
            if (usedRoutes.Contains(demand.RouteId)) continue;
            usedRoutes.Add(demand.RouteId);
        }

        var k = 0;
        foreach (var (key, selectedPlaning) in plannings)
        {
            planningToSendToServer.aircrafts[k] = new Aircraft();
            var currentAircraftInPlanning = planningToSendToServer.aircrafts[k];

            // Set this aircraft ID
            currentAircraftInPlanning.id = key;
            
            // Then create routes for this aircraft 
            currentAircraftInPlanning.routes = new Route[usedRoutes.Count];

            // Compute the routes, with the take off times linked to this aircraft planning
            for (var j = 0; j < usedRoutes.Count; j++)
            {
                currentAircraftInPlanning.routes[j] = new Route {id = usedRoutes[j]};

                var allTakeOffTimeOfTheRoute = new List<int>();
                for (var i = 0; i < 7; i++)
                {
                    var dailyFlights = selectedPlaning.WeekFlights[i];
                    if (dailyFlights == null) continue;

                    foreach (var flight in dailyFlights)
                    {
                        if (flight.lineID != currentAircraftInPlanning.routes[j].id) continue;
                        allTakeOffTimeOfTheRoute.Add(flight.takeOffTime);
                    }
                }

                currentAircraftInPlanning.routes[j].TakeOffTimes = allTakeOffTimeOfTheRoute.ToArray();
            }

            k++;
        }

        // Send shifted flights
        AM.API.Planning.OnAircraftPlanningSetMany += OnPlanningCopied;
        SetRetryAction(() =>
        {
            RequestPlanningCopy(planningToSendToServer);
        });
        RequestPlanningCopy(planningToSendToServer);
    }
    
    private static void RequestPlanningCopy(APIJSON.PLANNING.SET_MANY.Planning planningToSendToServer)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Planning.SetManyAircraftPlanning(JsonUtility.ToJson(planningToSendToServer));
    }

    private void OnPlanningCopied(BaseMessage response)
    {
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (response.status == BFARequestResult.ERROR_IN_CONNECTION)
        {
            LogRequestError(response);
            _copyErrorPopup.Open("");
        }
        else
        {
            LogRequestSuccess(response);
            _copySuccessfulPopup.Open("");
        }

        AM.API.Planning.OnAircraftPlanningSetMany -= OnPlanningCopied;
    }

    private static void LogRequestError(BaseMessage response)
    {
        FirebaseAnalytics.LogEvent("CopySchedule_ServerDenied", new Parameter("ErrorCode", response.errorCode.ToString()));
    }

    private void LogRequestSuccess(BaseMessage response)
    {
        var copyOnly = true;

        foreach (var selectedAircraft in _selectedAircrafts)
        {
            if (selectedAircraft.Value.ShiftValue.Value != 0)
            {
                copyOnly = false;
            }
        }
        FirebaseAnalytics.LogEvent("CopySchedule_Applied", new Parameter("CopyOnly", copyOnly ? "true" : "false"));
    }

    public void CloseAfterValidation()
    {
        _copySuccessfulPopup.Close();
        AMPopupManager.ClosePopup();
    }
}
