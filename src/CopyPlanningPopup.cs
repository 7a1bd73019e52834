/*
 * Runs a popup that copies one aircraft's weekly flight schedule onto other aircraft at the same
 * hub, each optionally shifted by a whole number of hours. InitWithParams stores the schedule and
 * requests the hub's aircraft; InitAircraftsCreation then fills the filter handler and builds a
 * paged, sortable list whose items report picks through the SelectedAircrafts add, modify and
 * remove methods. ConfirmSelection runs PrecomputeSchedulesShiffting, which fills plannings and
 * routeDemands, and then shows either the routes whose demand would go negative or a plain
 * confirmation list. ConfirmShift must run after that, because it reads both collections to build
 * the SET_MANY request. The server callback shows the outcome and then closes the popup or rewinds
 * the confirmation panel, and analytics events record how far the user got.
 */
using APIJSON;
using APIJSON.AIRCRAFTS;
using APIJSON.GLOBAL;
using APIJSON.PLANNING.SET_MANY;
using Aircraft = APIJSON.PLANNING.SET_MANY.Aircraft;
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class CopyPlanningPopup : AMPopupStandard
{
    /// <summary>
    /// One sort button in the list header. status 0 is inactive, 1 sorts ascending with
    /// FilterIndexAsc and 2 sorts descending with FilterIndexDesc.
    /// </summary>
    [Serializable]
    public struct Filter
    {
        public UISprite FilterSprite;

        public UILabel FilterLabel;

        public int status;

        public int FilterIndexAsc;

        public int FilterIndexDesc;

        /// <summary>
        /// Cycles 0 → 1 → 2 → 1, so once a button has been used it never returns to inactive by
        /// itself. Only ChangeFilter sets it back to 0, when another button is tapped.
        /// </summary>
        public void Tapped()
        {
            if (status == 0)
            {
                SetStatus(1);
            }
            else if (status == 1)
            {
                SetStatus(2);
            }
            else if (status == 2)
            {
                SetStatus(1);
            }
        }

        /// <summary>
        /// Stores the status and restyles the button. 0 shows a grey label on the outline sprite, 1
        /// shows a white label on the filled sprite, and 2 keeps the filled sprite but tints it
        /// grey to mark descending order. Any other value is stored but changes nothing on screen.
        /// </summary>
        public void SetStatus(int status)
        {
            this.status = status;
            if (status == 0)
            {
                FilterLabel.color = AMTools.HexToColor("#5A6570");
                FilterSprite.spriteName = "contour-gris";
                FilterSprite.color = Color.white;
            }
            else if (status == 1)
            {
                FilterLabel.color = Color.white;
                FilterSprite.spriteName = "bt_BG";
                FilterSprite.color = Color.white;
            }
            else if (status == 2)
            {
                FilterLabel.color = Color.white;
                FilterSprite.spriteName = "bt_BG";
                FilterSprite.color = Color.grey;
            }
        }
    }
    /// <summary>
    /// Remaining demand for one route on one weekday. It starts from the route's agenda and has
    /// each copied flight's capacity subtracted in PrecomputeSchedulesShiffting.
    /// </summary>
    public struct RouteDemand
    {
        public Planning.DAYS day;
        public int routeID;
        public Demand remainingDemand;
    }

    public Filter[] filters;

    /// <summary>
    /// The schedule being copied, read from the "planning" entry of the init parameters.
    /// PrecomputeSchedulesShiffting deep-copies it and never modifies this instance.
    /// </summary>
    private Planning m_planningToCopy;

    /// <summary>
    /// Image name of the hub flag that is waited for, so HubFlagLoaded can ignore textures cached
    /// for other requests.
    /// </summary>
    private string m_flagName;

    public UILabel HubIATALabel;

    public UITexture HubFlagUITexture;

    public UILabel RoutesIATALabel;

    public GameObject AircraftPrefab;

    public AMScrollList ScrollList;

    /// <summary>
    /// Holds the unfiltered aircraft list, the current sort and the reference aircraft (id,
    /// minRange, speed). ApplyFilter turns this into filteredAircrafts.
    /// </summary>
    private CopyAircraftFilterHandler m_aircraftCopyFilterHandler = new CopyAircraftFilterHandler();

    /// <summary>
    /// Used both to truncate the aircraft name in the title and as the number of list items created
    /// per page.
    /// </summary>
    private const int MAX_AIRCRAFT_NAME = 16;

    /// <summary>
    /// Greatest route distance in the copied schedule, computed by SetMinimumAircraftRange.
    /// </summary>
    private int m_minRange;

    public UIButton ConfirmCopyButton;

    /// <summary>
    /// Keyed by aircraft id. The int in the value is the shift in hours, which
    /// PrecomputeSchedulesShiffting multiplies by 3600 to get seconds, and which ConfirmShift's
    /// callback treats as "copy only" when it is 0.
    /// </summary>
    public Dictionary<int, KeyValuePair<string, int>> SelectedAircrafts;

    public TweenScale ConfirmationPopupTweenScale;

    public GameObject ConfirmationWarningGameObject;

    public GameObject ConfirmationNoWarningGameObject;

    public AMScrollList ConfirmationWarningScrollList;

    public AMScrollList ConfirmationNoWarningScrollList;

    public GameObject ConfirmationListItemPrefab;

    public GameObject BeforeServerRequestInterface;

    public GameObject DuringServerRequestInterface;

    public GameObject AfterServerRequestInterface;

    public UILabel AfterServerRequestLabel;

    public GameObject EmptyListContainer;

    public List<CopyPlanningAircraftItem> aircraftElements;

    /// <summary>
    /// Current sorted and filtered result. Each list item's GameObject name is its index in this
    /// array.
    /// </summary>
    private SortableAircraftCopy[] filteredAircrafts;

    /// <summary>
    /// Number of extra pages appended since the last rebuild. Page n covers indices 16n to 16n+15.
    /// </summary>
    private int pageIndex;

    /// <summary>
    /// These t_ flags only feed the analytics parameters sent in ReturnButtonUse and are never
    /// reset once they are set.
    /// </summary>
    private bool t_notAnyAircraft;

    private bool t_confirmSelectionDisplayed;

    private bool t_warningDemandDisplayed;

    private bool t_hasCompletedCopy;

    private List<RouteDemand> routeDemands;

    /// <summary>
    /// Shifted copy of the schedule per selected aircraft id. It is rebuilt on each
    /// ConfirmSelection and read by ConfirmShift.
    /// </summary>
    private Dictionary<int, Planning> plannings;

    /// <summary>
    /// Logs a churn event only if no server response to a copy has arrived. The flags report how
    /// far the user went. A Firebase initialisation failure is reported as a separate event, and
    /// any other logging exception is swallowed so the popup still closes.
    /// </summary>
    public override void ReturnButtonUse()
    {
        if (!t_hasCompletedCopy)
        {
            try
            {
                FirebaseAnalytics.LogEvent(
                    "CopySchedule_Churn",
                    new Parameter("Has_Display_Confirmation", t_confirmSelectionDisplayed ? "true" : "false"),
                    new Parameter("Has_Display_Remaining_Demand_Warning", t_warningDemandDisplayed ? "true" : "false"),
                    new Parameter("Aircraft_Selected_Count", SelectedAircrafts?.Count ?? 0),
                    new Parameter("Not_Any_Aircraft", t_notAnyAircraft ? "true" : "false"));
            }
            catch (Exception ex)
            {
                if (ex is Firebase.InitializationException fex)
                {
                    FirebaseAnalytics.LogEvent(
                        "FirebaseException",
                        new Parameter("Origin", "Planning168H"),
                        new Parameter("InitResult", fex.InitResult.ToString()));
                }
            }
        }

        AMPopupManager.ClosePopup();
    }

    public override void InitWithParams(Hashtable hash)
    {
        // Stored before base initialisation, so the schedule is already set if that initialisation
        // calls an override such as SetParameters.
        m_planningToCopy = hash["planning"] as Planning;
        base.InitWithParams(hash);

        _loading = true;
        // The loading indicator stays up until InitAircraftsCreation handles the aircraft list and
        // destroys the indicator's parent object.
        _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, RootPanel, 1f, 11000);

        AM.API.Aircrafts.RequestAllAircrafts(API_AM_Info.currentPlaneInPlanning.hub.id);
        AM.API.Aircrafts.OnAircraftsRequestFinished += InitAircraftsCreation;
    }

    /// <summary>
    /// Fills the title, the hub label and flag, and the list of route destinations.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();

        // Title

        PopupTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCopyPlanning/Title");

        string aircraftName = string.Empty;
        // Names shorter than 16 characters are kept as they are. A name of 16 or more keeps its
        // first 16 characters and gets "..." appended, so a 20-character name becomes 16
        // characters plus "...".
        if (API_AM_Info.currentPlaneInPlanning.name.Length < MAX_AIRCRAFT_NAME)
            aircraftName = API_AM_Info.currentPlaneInPlanning.name;
        else
            aircraftName = API_AM_Info.currentPlaneInPlanning.name.Substring(0, MAX_AIRCRAFT_NAME) + "...";

        PopupTitle.text = PopupTitle.text.Replace("#AIRCRAFTNAME#", aircraftName);

        if (API_AM_Info.IsSpeed)
            PopupTitle.text += " :time_ig:";

        // Origin Flag

        if (string.IsNullOrEmpty(API_AM_Info.currentPlaneInPlanning.hub.name))
        {
            // When the hub name is missing, the hub list is fetched and SetHubInfos runs from the
            // callback instead.
            AM.API.Hubs.OnHubsRequestFinished += Hubs_OnHubsRequestFinished;
            AM.API.Hubs.RequestHubs();
        }
        else
            SetHubInfos();

        // Routes used

        FindAndDisplayUsedRoutes();
    }

    /// <summary>
    /// Shows the part of the hub name before the first '-', so "XXX-Name" becomes "XXX /  ". It
    /// then loads the hub flag.
    /// </summary>
    void SetHubInfos()
    {
        HubIATALabel.text = API_AM_Info.currentPlaneInPlanning.hub.name.Split('-')[0] + " /  ";

        LoadFlag();
    }

    /// <summary>
    /// Replaces the cached hub with a copy of the matching server entry, then shows it. The handler
    /// unsubscribes after the first response even when no id matches, and in that case the label
    /// stays empty.
    /// </summary>
    void Hubs_OnHubsRequestFinished(APIJSON.HUBS.HubsRequest hubsRequest)
    {
        for (int i = 0; i < hubsRequest.hubs.Length; i++)
        {
            if (hubsRequest.hubs[i].id == API_AM_Info.currentPlaneInPlanning.hub.id)
            {
                API_AM_Info.currentPlaneInPlanning.hub = new APIJSON.AIRCRAFTS.Hub { id = hubsRequest.hubs[i].id, name = hubsRequest.hubs[i].name, flagPath = hubsRequest.hubs[i].flagPath, airportId = hubsRequest.hubs[i].airportId };
                SetHubInfos();
                break;
            }
        }

        AM.API.Hubs.OnHubsRequestFinished -= Hubs_OnHubsRequestFinished;
    }

    /// <summary>
    /// Keeps one distance per route, the one from its first flight found scanning Monday onwards,
    /// and stores the largest. For example, routes of 800 and 2500 give 2500. A schedule with no
    /// flights gives 0. Days whose list is null are skipped.
    /// </summary>
    void SetMinimumAircraftRange()
    {
        Dictionary<int, int> ranges = new Dictionary<int, int>();

        for (int day = 0; day < 7; day++)
        {
            List<FlightInfo> flightsOfTheDay = m_planningToCopy.WeekFlights[day];

            if (flightsOfTheDay == null)
                continue;

            for (int flight = 0; flight < flightsOfTheDay.Count; flight++)
            {
                if (!ranges.ContainsKey(flightsOfTheDay[flight].lineID))
                    ranges.Add(flightsOfTheDay[flight].lineID, flightsOfTheDay[flight].distance);
            }
        }

        m_minRange = ranges.Count > 0 ? ranges.Values.Max() : 0;
    }

    /// <summary>
    /// Collects one destination code per route and shows them joined as " A - B - C". The code is
    /// the text between the first '/' and the following '-' of the flight name, so a name of the
    /// form "X/Y-Z" yields "Y". A flight name without '/' throws at the Split index.
    /// </summary>
    void FindAndDisplayUsedRoutes()
    {
        Dictionary<int, string> t_usedRoutes = new Dictionary<int, string>();

        for (int day = 0; day < 7; day++)
        {
            List<FlightInfo> flightsOfTheDay = m_planningToCopy.WeekFlights[day];

            if (flightsOfTheDay == null)
                continue;

            for (int flight = 0; flight < flightsOfTheDay.Count; flight++)
            {
                if (!t_usedRoutes.ContainsKey(flightsOfTheDay[flight].lineID))
                    t_usedRoutes.Add(flightsOfTheDay[flight].lineID, flightsOfTheDay[flight].name.Split('/')[1].Split('-')[0]);
            }
        }

        StringBuilder stringBuilder = new StringBuilder();
        for (int route = 0; route < t_usedRoutes.Count; route++)
        {
            stringBuilder.Append(" " + t_usedRoutes.ElementAt(route).Value);

            // No separator after the last entry, so one route gives just " A".
            if (route < t_usedRoutes.Count - 1)
                stringBuilder.Append(" -");
        }

        RoutesIATALabel.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Uses the cached flag texture when there is one. Otherwise it subscribes to the cache event
    /// before starting the download, so the event for this texture can't be missed.
    /// </summary>
    void LoadFlag()
    {
        Texture2D t_cachedTexture = null;

        if (CacheHandler.IsItemExisting(AMTools.GetImageNameFromURL(API_AM_Info.currentPlaneInPlanning.hub.flagPath), out t_cachedTexture))
        {
            HubFlagUITexture.mainTexture = t_cachedTexture;
            return;
        }

        m_flagName = AMTools.GetImageNameFromURL(API_AM_Info.currentPlaneInPlanning.hub.flagPath);
        CacheHandler.OnTextureCached += HubFlagLoaded;
        CacheHandler.AddToCache(API_AM_Info.currentPlaneInPlanning.hub.flagPath, AMTools.GetImageNameFromURL(API_AM_Info.currentPlaneInPlanning.hub.flagPath));
    }

    /// <summary>
    /// Fires for every texture the cache stores. Only a matching name is applied, and the handler
    /// unsubscribes only then.
    /// </summary>
    void HubFlagLoaded(string name, Texture2D texture)
    {
        if (m_flagName == name)
        {
            HubFlagUITexture.mainTexture = texture;
            CacheHandler.OnTextureCached -= HubFlagLoaded;
        }
    }

    /// <summary>
    /// Runs once, when the hub's aircraft list arrives. It resets filters and selection, sets up
    /// the reference aircraft and builds the first page of the list.
    /// </summary>
    void InitAircraftsCreation(AircraftsListResult aircraftListResult)
    {
        FirebaseAnalytics.LogEvent(
            "CopySchedule_Open",
            new Parameter("Aircraft_Count_On_Hub", aircraftListResult.aircrafts.Length),
            new Parameter("Airline_Star_Count", AirlineInfo.Stars));

        m_aircraftCopyFilterHandler.savedContent = new List<SortableAircraftCopy>(aircraftListResult.aircrafts.Length);
        aircraftElements = new List<CopyPlanningAircraftItem>(MAX_AIRCRAFT_NAME);
        pageIndex = 0;

        // The first sort button starts in ascending state and the others inactive, while
        // typeFilter itself is reset to 0 below.
        for (int i = 0; i < filters.Length; i++)
        {
            if (i == 0)
                filters[i].SetStatus(1);
            else
                filters[i].SetStatus(0);
        }

        m_aircraftCopyFilterHandler.typeFilter = 0;
        m_aircraftCopyFilterHandler.nameFilter = string.Empty;
        m_aircraftCopyFilterHandler.categoryFilter = 0;
        m_aircraftCopyFilterHandler.CurrentAircraft.id = API_AM_Info.currentPlaneInPlanning.id;

        // If the current plane has no model, it takes the model from its own entry in the result.
        // If the plane isn't in the list, the model stays null and reading model.speed below
        // throws.
        if (API_AM_Info.currentPlaneInPlanning.model == null)
        {
            for (int i = 0; i < aircraftListResult.aircrafts.Length; i++)
            {
                AircraftProfile t_aircraftProfile = aircraftListResult.aircrafts[i];

                if (API_AM_Info.currentPlaneInPlanning.id == t_aircraftProfile.id)
                {
                    API_AM_Info.currentPlaneInPlanning.model = t_aircraftProfile.model;
                    break;
                }
            }
        }

        SetMinimumAircraftRange();
        m_aircraftCopyFilterHandler.CurrentAircraft.minRange = m_minRange;
        m_aircraftCopyFilterHandler.CurrentAircraft.speed = API_AM_Info.currentPlaneInPlanning.model.speed;

        filteredAircrafts = m_aircraftCopyFilterHandler.ApplyFilter();

        if (filteredAircrafts.Length == 0)
        {
            EmptyListContainer.SetActive(true);
            t_notAnyAircraft = true;
        }
        else
        {
            EmptyListContainer.SetActive(false);
            t_notAnyAircraft = false;
        }

        // Registers the paging handler. This is done only once, because this method unsubscribes
        // itself afterwards.
        EventDelegate.Add(ScrollList.scrollview.verticalScrollBar.onChange, ScrollChanged);

        SelectedAircrafts = new Dictionary<int, KeyValuePair<string, int>>();

        UpdateAircrafts();

        AM.API.Aircrafts.OnAircraftsRequestFinished -= InitAircraftsCreation;
        _loading = false;
        AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);

        // The confirm button starts disabled because SelectedAircrafts is empty at this point.
        SwitchConfirmButtonMode(false);
    }

    /// <summary>
    /// A second call with an already selected id is ignored and keeps the first mode.
    /// ModifySelectedAircraft is the way to change it.
    /// </summary>
    public void AddAircraftIDToSelectedList(int id, KeyValuePair<string, int> selectedMode)
    {
        if (!SelectedAircrafts.ContainsKey(id))
            SelectedAircrafts.Add(id, selectedMode);
    }

    /// <summary>
    /// Only updates ids that are already selected, so it never adds a selection.
    /// </summary>
    public void ModifySelectedAircraft(int id, KeyValuePair<string, int> selectedMode)
    {
        if (SelectedAircrafts.ContainsKey(id))
            SelectedAircrafts[id] = selectedMode;
    }

    public void RemoveAircraftIDFromSelectedList(int id)
    {
        if (SelectedAircrafts.ContainsKey(id))
            SelectedAircrafts.Remove(id);
    }

    /// <summary>
    /// Rebuilds the list from scratch with at most the first page (16 items) of filteredAircrafts
    /// and resets paging. It runs on init and after every sort change.
    /// </summary>
    void UpdateAircrafts()
    {
        NGUITools.DestroyChildren(ScrollList.panel.transform);

        pageIndex = 0;
        aircraftElements = new List<CopyPlanningAircraftItem>();

        for (int i = 0; i < filteredAircrafts.Length && i < MAX_AIRCRAFT_NAME; i++)
        {
            GameObject aircraftInterface = null;

            aircraftInterface = NGUITools.AddChild(ScrollList.panel.gameObject, AircraftPrefab);

            // The index is stored as the object name. The custom sort below and the item code rely
            // on it.
            aircraftInterface.name = i.ToString();

            aircraftElements.Add(aircraftInterface.GetComponent<CopyPlanningAircraftItem>());
        }

        ScrollList.grid.sorting = UIGrid.Sorting.Custom;
        ScrollList.grid.onCustomSort = null;
        // Compares the names as integers so that item "10" follows "9". An ordinal string sort
        // would put "10" before "2".
        ScrollList.grid.onCustomSort += delegate (Transform x, Transform y) { return int.Parse(x.name) <= int.Parse(y.name) ? -1 : 1; };

        ScrollList.grid.Reposition();

        StartCoroutine(RefreshScrollBar());
    }

    /// <summary>
    /// Appends the next page when the scrollbar passes 80% and items remain. The test reduces to 16
    /// × (pageIndex + 1) &lt; count. With 40 aircraft, pages 1 and 2 load, covering items 16 to 31
    /// and then 32 to 39, and with pageIndex 2 the test is 64 &lt; 56, which fails.
    /// </summary>
    void ScrollChanged()
    {
        if (ScrollList.scrollview.verticalScrollBar.value > 0.8f && MAX_AIRCRAFT_NAME * (pageIndex + 2) < filteredAircrafts.Length + MAX_AIRCRAFT_NAME)
        {
            // Disable the UIEventListener to avoid the drag for a while
            DestroyImmediate(ScrollList.scrollview.verticalScrollBar.thumb.GetComponent<UIEventListener>());
            // The listeners are removed before paging so that the drag in progress cannot keep
            // moving the bar while new items shift the bounds.
            DestroyImmediate(ScrollList.scrollview.verticalScrollBar.backgroundWidget.GetComponent<UIEventListener>());

            StartCoroutine(ReEnableScrollBar());

            pageIndex++;
            LoadNextAircrafts();
        }
    }

    /// <summary>
    /// Waits until no touch or left mouse button is held, checking once per frame, then restores
    /// the scrollbar's drag handling.
    /// </summary>
    IEnumerator ReEnableScrollBar()
    {
        while (Input.touchCount > 0 || Input.GetMouseButton(0))
            yield return null;

        ((UISlider)ScrollList.scrollview.verticalScrollBar).ResetDragEvent();
    }

    /// <summary>
    /// Creates only the items of the current page, from indices pageIndex × 16 up to the smaller of
    /// the next page start and the array length.
    /// </summary>
    void LoadNextAircrafts()
    {
        for (int i = pageIndex * MAX_AIRCRAFT_NAME; i < filteredAircrafts.Length; i++)
        {
            if (i < MAX_AIRCRAFT_NAME * (pageIndex + 1))
            {
                GameObject aircraftInterface = null;

                aircraftInterface = NGUITools.AddChild(ScrollList.panel.gameObject, AircraftPrefab);

                aircraftInterface.name = i.ToString();

                aircraftElements.Add(aircraftInterface.GetComponent<CopyPlanningAircraftItem>());
            }
        }

        ScrollList.grid.Reposition();

        StartCoroutine(SlowlyDisplayAircraftInfos());
        StartCoroutine(RefreshScrollBar());
    }

    /// <summary>
    /// Waits one frame, then enables each item whose content isn't enabled yet, one per frame, to
    /// spread the setup cost.
    /// </summary>
    IEnumerator SlowlyDisplayAircraftInfos()
    {
        yield return null;

        for (int i = 0; i < aircraftElements.Count; i++)
        {
            if (!aircraftElements[i].IsEnabled)
            {
                aircraftElements[i].EnableContent();

                yield return null;
            }
        }
    }

    /// <summary>
    /// Waits one frame so the items added and repositioned this frame are counted, then recomputes
    /// the scroll bounds and clamps the position.
    /// </summary>
    IEnumerator RefreshScrollBar()
    {
        yield return null;

        ScrollList.scrollview.InvalidateBounds();
        ScrollList.scrollview.RestrictWithinBounds(true);
        ScrollList.scrollview.UpdatePosition();
    }

    /// <summary>
    /// Advances the tapped button and resets all other buttons to inactive. Since Tapped always
    /// leaves status 1 or 2, every call reapplies the filter and rebuilds the list from page 0.
    /// </summary>
    public void ChangeFilter(int index)
    {
        for (int i = 0; i < filters.Length; i++)
        {
            if (i == index)
            {
                filters[i].Tapped();

                if (filters[i].status == 1)
                {
                    m_aircraftCopyFilterHandler.typeFilter = filters[i].FilterIndexAsc;
                    filteredAircrafts = m_aircraftCopyFilterHandler.ApplyFilter();
                    UpdateAircrafts();
                }
                else if (filters[i].status == 2)
                {
                    m_aircraftCopyFilterHandler.typeFilter = filters[i].FilterIndexDesc;
                    filteredAircrafts = m_aircraftCopyFilterHandler.ApplyFilter();
                    UpdateAircrafts();
                }
            }
            else
                filters[i].SetStatus(0);
        }
    }

    /// <summary>
    /// Disables the collider together with the visual state, so a disabled button can't be tapped
    /// at all.
    /// </summary>
    public void SwitchConfirmButtonMode(bool enabled)
    {
        if (!enabled)
        {
            ConfirmCopyButton.SetState(UIButtonColor.State.Disabled, false);
            ConfirmCopyButton.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            ConfirmCopyButton.SetState(UIButtonColor.State.Normal, false);
            ConfirmCopyButton.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Opens the confirmation panel and recomputes the shifted schedules and demands. If any
    /// route-day has negative remaining demand in any class, it lists those routes; otherwise it
    /// lists the selected aircraft.
    /// </summary>
    public void ConfirmSelection()
    {
        ConfirmationPopupTweenScale.PlayForward();
        t_confirmSelectionDisplayed = true;

        BeforeServerRequestInterface.SetActive(true);
        ConfirmationWarningGameObject.SetActive(false);
        ConfirmationNoWarningGameObject.SetActive(false);

        PrecomputeSchedulesShiffting();

        if (routeDemands.Count(arg => arg.remainingDemand.eco < 0 || arg.remainingDemand.business < 0 || arg.remainingDemand.first < 0 || arg.remainingDemand.cargo < 0) > 0)
        {
            t_warningDemandDisplayed = true;
            ConfirmationWarningScrollList.scrollview.ResetPosition();

            string[] t_notAnyDemandRoutes = GetOverusedRouteName();

            for (int i = 0; i < t_notAnyDemandRoutes.Length; i++)
                NGUITools.AddChild(ConfirmationWarningScrollList.panel.gameObject, ConfirmationListItemPrefab).GetComponent<UILabel>().text = t_notAnyDemandRoutes[i];

            ConfirmationWarningScrollList.grid.Reposition();

            ConfirmationWarningGameObject.SetActive(true);
        }
        else
        {
            ConfirmationNoWarningScrollList.scrollview.ResetPosition();

            string[] t_names = GetSelectedAircraftNames();

            for (int i = 0; i < t_names.Length; i++)
                NGUITools.AddChild(ConfirmationNoWarningScrollList.panel.gameObject, ConfirmationListItemPrefab).GetComponent<UILabel>().text = t_names[i];

            ConfirmationNoWarningScrollList.grid.Reposition();

            ConfirmationNoWarningGameObject.SetActive(true);
        }
    }

    public string[] GetSelectedAircraftNames()
    {
        List<string> t_names = new List<string>();

        return t_names.ToArray();
    }

    /// <summary>
    /// Returns one label per route whose demand goes negative on at least one day. The first such
    /// day found decides the label, for example "Route (Eco, Cargo)" when only economy and cargo
    /// are negative. Each class name is localised, and commas are placed using the count kept in
    /// num.
    /// </summary>
    public string[] GetOverusedRouteName()
    {
        Dictionary<int, string> t_notAnyDemandRoutes = new Dictionary<int, string>();

        for (int i = 0; i < routeDemands.Count; i++)
        {
            RouteDemand t_route = routeDemands[i];

            if (!t_notAnyDemandRoutes.ContainsKey(t_route.routeID))
            {
                if (t_route.remainingDemand.eco < 0 || t_route.remainingDemand.business < 0 || t_route.remainingDemand.first < 0 || t_route.remainingDemand.cargo < 0)
                {
                    // Find returns null if the route is missing from the agenda lines, and the
                    // name lookup that follows would then throw.
                    LineInfoAgenda lineInfoAgenda = LineAgendaProgUpdater.lines.Find(element => element.id == t_route.routeID);

                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append(lineInfoAgenda.name);
                    stringBuilder.Append(" (");
                    int num = 0;
                    if (t_route.remainingDemand.eco < 0)
                    {
                        stringBuilder.Append(I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAchatLignePays/LineSelected/Audit/Eco"));
                        num++;
                    }
                    if (t_route.remainingDemand.business < 0)
                    {
                        stringBuilder.Append((num > 0 ? ", " : "") + I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAchatLignePays/LineSelected/Audit/Aff"));
                        num++;
                    }
                    if (t_route.remainingDemand.first < 0)
                    {
                        stringBuilder.Append((num > 0 ? ", " : "") + I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAchatLignePays/LineSelected/Audit/Prem"));
                        num++;
                    }
                    if (t_route.remainingDemand.cargo < 0)
                    {
                        stringBuilder.Append((num > 0 ? ", " : "") + I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupAchatLignePays/LineSelected/Audit/Cargo"));
                        num++;
                    }
                    stringBuilder.Append(")");

                    t_notAnyDemandRoutes.Add(t_route.routeID, stringBuilder.ToString());
                }
            }
        }

        return t_notAnyDemandRoutes.Values.ToArray();
    }

    /// <summary>
    /// Clears the confirmation lists so that the next ConfirmSelection doesn't append to old
    /// entries.
    /// </summary>
    public void CloseConfirmationPopup()
    {
        ConfirmationPopupTweenScale.PlayReverse();
        NGUITools.DestroyChildren(ConfirmationWarningScrollList.panel.transform);
        NGUITools.DestroyChildren(ConfirmationNoWarningScrollList.panel.transform);

        ConfirmationWarningGameObject.SetActive(false);
        ConfirmationNoWarningGameObject.SetActive(false);
        AfterServerRequestInterface.SetActive(false);
    }

    /// <summary>
    /// Builds one request entry per shifted schedule. Each entry lists every route of the copied
    /// schedule with all of that route's take-off times across the week. It then shows the waiting
    /// view and sends the request as JSON.
    /// </summary>
    public void ConfirmShift()
    {
        APIJSON.PLANNING.SET_MANY.Planning t_setMany = new APIJSON.PLANNING.SET_MANY.Planning();

        t_setMany.aircrafts = new Aircraft[plannings.Count];

        // The route ids come from routeDemands, so they match the routes of the copied schedule.
        // Each id is added only once.
        List<int> t_allRoutes = new List<int>();

        for (int i = 0; i < routeDemands.Count; i++)
        {
            if (!t_allRoutes.Contains(routeDemands[i].routeID))
                t_allRoutes.Add(routeDemands[i].routeID);
        }

        int t_plannings = 0;

        foreach (var entry in plannings)
        {
            t_setMany.aircrafts[t_plannings] = new Aircraft();
            var t_aircraft = t_setMany.aircrafts[t_plannings];
            t_aircraft.id = entry.Key;
            t_aircraft.routes = new Route[t_allRoutes.Count];

            for (int j = 0; j < t_allRoutes.Count; j++)
            {
                t_aircraft.routes[j] = new Route();

                t_aircraft.routes[j].id = t_allRoutes[j];

                List<int> t_times = new List<int>();
                for (int day = 0; day < 7; day++)
                {
                    List<FlightInfo> flightsOfTheDay = entry.Value.WeekFlights[day];

                    if (flightsOfTheDay == null)
                        continue;

                    for (int flight = 0; flight < flightsOfTheDay.Count; flight++)
                    {
                        if (flightsOfTheDay[flight].lineID == t_aircraft.routes[j].id)
                            t_times.Add(flightsOfTheDay[flight].takeOffTime);
                    }
                }

                t_aircraft.routes[j].TakeOffTimes = t_times.ToArray();
            }

            t_plannings++;
        }

        BeforeServerRequestInterface.SetActive(false);
        DuringServerRequestInterface.SetActive(true);
        // The handler is subscribed before the request is sent. It unsubscribes itself once the
        // response is handled.
        AM.API.Planning.OnAircraftPlanningSetMany += Planning_OnAircraftPlanningSetMany;
        AM.API.Planning.SetManyAircraftPlanning(JsonUtility.ToJson(t_setMany));
    }

    /// <summary>
    /// Any response marks the copy as completed, so ReturnButtonUse no longer logs churn. A status
    /// of 0 shows the server error in the negative colour and rewinds the panel after 2 seconds.
    /// Any other status shows the success text and closes the popup after 1 second.
    /// </summary>
    void Planning_OnAircraftPlanningSetMany(BaseMessage response)
    {
        t_hasCompletedCopy = true;
        DuringServerRequestInterface.SetActive(false);
        AfterServerRequestInterface.SetActive(true);

        if (response.status == 0)
        {
            AfterServerRequestLabel.text = response.fullErrorMessage;
            AfterServerRequestLabel.color = API_AM_Info._negativeFigureColor;

            FirebaseAnalytics.LogEvent(
                "CopySchedule_ServerDenied",
                new Parameter("ErrorCode", response.errorCode.ToString()));

            StartCoroutine(EndConfirmation(false));
        }
        else
        {
            AfterServerRequestLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupCopyPlanning/Warning/EndedNormally");
            AfterServerRequestLabel.color = API_AM_Info._positiveFigureColor;

            bool t_isCopyOnly = true;
            // The copy counts as "copy only" when every selected aircraft has a shift of 0 hours.
            foreach (var t_selectedAircraft in SelectedAircrafts)
                if (t_selectedAircraft.Value.Value != 0)
                    t_isCopyOnly = false;

            FirebaseAnalytics.LogEvent(
                "CopySchedule_Applied",
                new Parameter("CopyOnly", t_isCopyOnly ? "true" : "false"));

            StartCoroutine(EndConfirmation(true));
        }

        AM.API.Planning.OnAircraftPlanningSetMany -= Planning_OnAircraftPlanningSetMany;
    }

    /// <summary>
    /// For each selected aircraft, deep-copies the schedule and shifts every take-off by that
    /// aircraft's hours, wrapping once past the end of the week. It then files each flight under
    /// the day its new time falls on, and subtracts every copied flight's capacity from the demand
    /// of its route and day.
    /// </summary>
    public void PrecomputeSchedulesShiffting()
    {
        plannings = new Dictionary<int, Planning>();

        // Take-off times are seconds from the start of the week. A full week is 7 × 86400 =
        // 604800.
        int daySeconds = 24 * 60 * 60;

        for (int i = 0; i < SelectedAircrafts.Count; i++)
        {
            Planning t_planning = AMTools.DeepCopy(m_planningToCopy);
            WeekFlights t_flights = t_planning.WeekFlights;

            for (int j = 0; j < 7; j++)
            {
                if (t_flights[j] != null)
                {
                    List<FlightInfo> dayFlights = t_flights[j];
                    for (int d = 0; d < dayFlights.Count; d++)
                    {
                        dayFlights[d].takeOffTime += SelectedAircrafts.ElementAt(i).Value.Value * 60 * 60;

                        // Example: a 5-hour shift on a flight at 601200 s gives 619200, which
                        // wraps to 14400 s (04:00 on day 0).
                        if (dayFlights[d].takeOffTime >= daySeconds * 7)
                            dayFlights[d].takeOffTime -= daySeconds * 7;
                    }

                    t_flights.Override((Planning.DAYS)j, dayFlights);
                }
            }

            t_planning.WeekFlights = t_flights;

            plannings.Add(SelectedAircrafts.ElementAt(i).Key, t_planning);
        }

        // We need to move flights to the correct day slots

        foreach (var t_plan in plannings)
        {
            List<FlightInfo> t_allflights = new List<FlightInfo>();

            for (int i = 0; i < 7; i++)
            {
                if (t_plan.Value.WeekFlights[i] != null)
                {
                    List<FlightInfo> fis = t_plan.Value.WeekFlights[i];
                    t_allflights.AddRange(fis);
                }
            }

            // Rebuilds the week, placing each flight under floor(takeOffTime / 86400). The flights
            // keep their original day-then-position order, not time order. For example, 14400 s
            // falls on day 0 and 90000 s on day 1.
            t_plan.Value.WeekFlights = new WeekFlights();

            for (int i = 0; i < t_allflights.Count(); i++)
            {
                int t_day = Mathf.FloorToInt(t_allflights[i].takeOffTime / (float)daySeconds);

                if (t_plan.Value.WeekFlights[t_day] == null)
                    t_plan.Value.WeekFlights.Add((Planning.DAYS)t_day, new List<FlightInfo>());

                t_plan.Value.WeekFlights[t_day].Add(t_allflights[i]);
            }
        }

        // Let's start calculating the new remaining demands after the process

        routeDemands = new List<RouteDemand>();

        // One entry per (day, route) of the original schedule, with starting demand taken from
        // that route's agenda for that day. A route missing from the agenda lines makes Find
        // return null and the access throws.
        for (int j = 0; j < 7; j++)
        {
            List<FlightInfo> t_usedFlights = m_planningToCopy.WeekFlights[j];

            if (t_usedFlights != null)
            {
                for (int r = 0; r < t_usedFlights.Count; r++)
                {
                    FlightInfo flight = t_usedFlights[r];

                    if (!routeDemands.Any(arg => (int)arg.day == j && arg.routeID == flight.lineID))
                    {
                        routeDemands.Add(new RouteDemand
                        {
                            day = (Planning.DAYS)j,
                            routeID = flight.lineID,
                            remainingDemand = LineAgendaProgUpdater.lines.Find(element => element.id == flight.lineID).remainingDemand[j]
                        });
                    }
                }
            }
        }

        // A copied flight is counted only if the original schedule flies its route on the flight's
        // new day. Flights moved to a day without such an entry match nothing and change no
        // demand.
        foreach (var entry in plannings)
        {
            for (int j = 0; j < 7; j++)
            {
                if (entry.Value.WeekFlights[j] != null)
                {
                    for (int flight = 0; flight < entry.Value.WeekFlights[j].Count; flight++)
                    {
                        FlightInfo info = entry.Value.WeekFlights[j][flight];

                        for (int value = 0; value < routeDemands.Count; value++)
                        {
                            RouteDemand t_value = routeDemands[value];

                            if ((int)t_value.day == j && t_value.routeID == info.lineID)
                            {
                                // First throws if a selected aircraft id isn't in the current
                                // filteredAircrafts, so the selection must come from the list as
                                // it is currently filtered.
                                var t_aircraft = filteredAircrafts.First(arg => arg.GetID() == entry.Key).AircraftCopyProfile;
                                t_value.remainingDemand = t_value.remainingDemand - new Demand(t_aircraft.ecoSeats, t_aircraft.busSeats, t_aircraft.firstSeats, t_aircraft.payload) * 2;
                                // RouteDemand is a struct, so the changed copy must be written
                                // back into the list, or the subtraction would be lost.
                                routeDemands[value] = t_value;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaves the result message on screen for 1 second on success or 2 seconds on failure. Success
    /// closes the popup; failure rewinds the confirmation panel so the user can retry or cancel.
    /// </summary>
    IEnumerator EndConfirmation(bool success)
    {
        yield return new WaitForSeconds(success ? 1f : 2f);

        if (success)
            AMPopupManager.ClosePopup();
        else
        {
            ConfirmationPopupTweenScale.PlayReverse();
            AfterServerRequestInterface.SetActive(false);
        }
    }

    /// <summary>
    /// Unsubscribes every handler this popup may have added, so no callback reaches a closed popup.
    /// Removing a handler that was never added does nothing.
    /// </summary>
    public override void Close()
    {
        CacheHandler.OnTextureCached -= HubFlagLoaded;
        AM.API.Hubs.OnHubsRequestFinished -= Hubs_OnHubsRequestFinished;
        AM.API.Aircrafts.OnAircraftsRequestFinished -= InitAircraftsCreation;
        base.Close();
    }

    private void OnDestroy()
    {
        m_aircraftCopyFilterHandler.RemoveListeners();
    }
}
