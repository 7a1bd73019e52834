/*
 * Shows the server's aircraft list as a paged, scrollable popup with hub, category, sort and
 * buy-or-rent filters. Init subscribes to the hub and aircraft answers, builds hub buttons from
 * the first answer and requests page 1. SlowlyCreatePlanes turns each aircraft answer into rows
 * over several frames. A filter change destroys the rows, resets actualPage to 1 and requests
 * again with the stored hubID, category and orderby. Overscrolling the bottom appends the next
 * page, and pulling past the top reloads. Update keeps only rows near the scroll position active,
 * and Close removes the static subscriptions.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using APIJSON;
using APIJSON.HUBS;
using APIJSON.AIRCRAFTS;

/// <summary>
/// Aircraft list updater. Is an AMPopup.
/// This popup the list of all available aircrafts in the game and it updates it if needed.
/// </summary>
public class AircraftsListUpdater : AMPopup {
    /// <summary>
    /// Used for rows whose aircraft is not a rental; rentPlanePrefab is used for the others.
    /// </summary>
    [SerializeField] private GameObject planePrefab;
    [SerializeField] private GameObject rentPlanePrefab;
    [SerializeField] private GameObject panelHubs;
    [SerializeField] private GameObject hubPrefab;
    [SerializeField] private GameObject panelPlanes;
    [SerializeField] private Transform categories;
    [SerializeField] private GameObject allHubs;

    /// <summary>
    /// Hub buttons in creation order; each one after the first is anchored to the previous one.
    /// </summary>
    private List<GameObject> hubs;

    /// <summary>
    /// Rows of every page loaded since the last clear, in creation order; each row's name holds its
    /// running index.
    /// </summary>
    public List<GameObject> planes;
    public float xPosition;
    private int aircraftLimit = 10;
    /// <summary>
    /// -1 selects every hub: Init requests with -1, and RequestNewAircrafts highlights allHubs when
    /// this id is -1.
    /// </summary>
    private int hubID = -1;
    /// <summary>
    /// Page total from the last answer's paging; OnDragFinished loads further pages only while
    /// actualPage is below it.
    /// </summary>
    private int pageCount = 0;
    private string category = "all";
    private int actualPage = 1;
    private bool opened = true;
    private Vector3 bufferScrollVector;
    /// <summary>
    /// Number of rows kept active on each side of the row nearest the scroll position; see Update.
    /// </summary>
    public int optimizationCap = 8;
    private int baseIndice;
    private int bufferIndice;
    private GameObject bufferParent;
    private Vector3 saveRootScroll;
    private string orderby = "nameAsc";
    /// <summary>
    /// Shared in-game time of the most recent aircraft answer.
    /// </summary>
    public static DateTime lastRequestTime;
    /// <summary>
    /// True while SlowlyCreatePlanes runs, so Update does not hide rows that are still being laid
    /// out.
    /// </summary>
    internal bool processing = false;

    /// <summary>
    /// Wires the close button and the buy/rent slider, and forces Buy mode with the Bought column
    /// shown. Subscribes to the static mode and sort events, which Close removes again.
    /// </summary>
    public override void SetParameters() {
        base.SetParameters();
        this._loadingContainer = this.gameObject;

        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate {
            AMPopupManager.ClosePopup();
        });

        PlaneAcquisitionTypeStaticHandler.Init(transform.Find("Slider").GetComponent<UISlider>(), true);

        transform.Find("TableTitles/Bought").gameObject.SetActive(true);

        // Stops the guided tour only when the running tour is the buy-aircraft one.
        if (GuidedTourManager.instance.isGuidedVisiteInProgress && GuidedTourManager.instance.currentGuidedTour == FindObjectOfType<BuyAircraftGuidedTour>())
        {
            //Stop guided tour
            GuidedTourManager.instance.Stop();
        }

        PlaneAcquisitionTypeStaticHandler.planeAcquisitionType = PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy;

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += PlaneAcquisitionTypeStaticHandler_OnChangedToRental;

        Sort.OnOrderClicked += Sort_OnOrderClicked;
    }

    /// <summary>
    /// A new sort order discards every loaded page and starts again at page 1 with the current hub,
    /// category and mode.
    /// </summary>
    private void Sort_OnOrderClicked(string sortMode) {
        orderby = sortMode;
        foreach (GameObject plane in planes) {
            GameObject.DestroyImmediate(plane);
        }
        planes.Clear();
        actualPage = 1;

        // Springs the list back to its top so the new first page is seen from the start.
        SpringPanel.Begin(panelPlanes, Vector3.zero, 1000);

        // An indicator is spawned only when none exists. SlowlyCreatePlanes destroys it, and
        // OnDragFinished reads its absence as "no request in flight".
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this._loadingContainer, 1f, 11000);
        }

        AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental ? "true" : "false");
    }

    /// <summary>
    /// Rental mode swaps the column title to Rent and reloads from page 1 with the rental flag
    /// "true".
    /// </summary>
    void PlaneAcquisitionTypeStaticHandler_OnChangedToRental() {
        transform.Find("TableTitles/Bought").gameObject.SetActive(false);
        transform.Find("TableTitles/Rent").gameObject.SetActive(true);

        foreach (GameObject plane in planes) {
            GameObject.DestroyImmediate(plane);
        }
        planes.Clear();
        actualPage = 1;

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this._loadingContainer, 1f, 11000);
        }

        AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, "true");
    }

    /// <summary>
    /// Buy mode swaps the column title back to Bought and reloads from page 1 with the rental flag
    /// "false".
    /// </summary>
    void PlaneAcquisitionTypeStaticHandler_OnChangedToBuy() {
        transform.Find("TableTitles/Bought").gameObject.SetActive(true);
        transform.Find("TableTitles/Rent").gameObject.SetActive(false);

        foreach (GameObject plane in planes) {
            GameObject.DestroyImmediate(plane);
        }
        planes.Clear();
        actualPage = 1;

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this._loadingContainer, 1f, 11000);
        }

        AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, "false");
    }

    /// <summary>
    /// Runs the first load: page 1 of all hubs, category "all", name order, buy mode, plus one hubs
    /// request.
    /// </summary>
    public override void Init()
    {
        base.Init();

        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this.gameObject, 1f, 11000);
        }

        orderby = "nameAsc";
        processing = false;
        BugHandler.SetCurrentPosition("Liste des avions");
        _loading = true;
        planes = new List<GameObject>();
        // Removing before adding keeps exactly one subscription when Init runs more than once.
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
        AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;

        AM.API.Aircrafts.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
        AM.API.Aircrafts.OnAircraftsRequestFinished += OnAircraftsRequestFinished;

        panelPlanes.GetComponent<UIScrollView>().onDragFinished -= this.OnDragFinished;
        panelPlanes.GetComponent<UIScrollView>().onDragFinished += this.OnDragFinished;

        this.actualPage = 1;

        AM.API.Hubs.RequestHubs();
        // While false, a connection failure is reported as the combined list-and-hubs request;
        // RequestNewAircrafts sets it true.
        this._refresh = false;
        AM.API.User.OnBadConnection += this.HandleOnBadConnection;
        MainRouter.ComplexLoader.StartLoading();

        AM.API.Aircrafts.RequestAircrafts(-1, "all", 1, orderby, "false");
    }

    /// <summary>
    /// Reloads page 1 with the current filters and mode, discarding all rows; this is the
    /// pull-to-refresh path.
    /// </summary>
    public void RefreshAircraftList()
    {
        foreach (GameObject plane in planes) {
            GameObject.DestroyImmediate(plane);
        }
        planes.Clear();

        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this.gameObject, 1f, 11000);
        }

        actualPage = 1;
        processing = false;
        BugHandler.SetCurrentPosition("Liste des avions");
        _loading = true;

        AM.API.Aircrafts.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
        AM.API.Aircrafts.OnAircraftsRequestFinished += OnAircraftsRequestFinished;

        panelPlanes.GetComponent<UIScrollView>().onDragFinished -= this.OnDragFinished;
        panelPlanes.GetComponent<UIScrollView>().onDragFinished += this.OnDragFinished;

        MainRouter.ComplexLoader.StartLoading();

        AM.API.Aircrafts.RequestAircrafts(hubID, category, 1, orderby, PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy ? "false" : "true");
    }

    /// <summary>
    /// The SpringPanel is enabled only while the scroll view springs back from an overscroll. The
    /// direction of its target tells which edge was passed.
    /// </summary>
    void OnDragFinished() {
        if(panelPlanes.GetComponent<SpringPanel>().enabled) {
            if (panelPlanes.GetComponent<SpringPanel>().target.y > panelPlanes.transform.localPosition.y) {
                // Example on HD: target y 0 and position y -120 give a gap of 120, which exceeds
                // 100, so the list reloads. A gap of 40 does not reload.
                if (panelPlanes.GetComponent<SpringPanel>().target.y - panelPlanes.transform.localPosition.y > (AMTools.isHD ? 100 : 50)) {
                    // RefreshAircraftList subscribes again, so this removal leaves one
                    // subscription.
                    AM.API.Aircrafts.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
                    this.RefreshAircraftList();
                }
            }

            if (panelPlanes.GetComponent<SpringPanel>().target.y < panelPlanes.transform.localPosition.y) {
                // Example: with pageCount 3, pages 2 and 3 can be fetched and page 3 stops further
                // loads. A non-null indicator means a request is still pending.
                if (this._indicator == null && this.actualPage < this.pageCount) {
                    Debug.Log("Loading next planes");
                    this.actualPage++;
                    AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental ? "true" : "false");
                    panelPlanes.GetComponent<SpringPanel>().enabled = false;
                    if (_indicator == null) {
                        _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this._loadingContainer, 1f, 11000);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hands the error screen enough to repeat the failed request. It sends the whole-screen
    /// request before any hub or category pick, and the exact current list query after one.
    /// </summary>
    void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashtable = new Hashtable();
        if (!this._refresh)
        {
            hashtable.Add("Request", "AircraftListAndHub");
        }
        else
        {
            hashtable.Add("Request", "AircraftList");
            hashtable.Add("hubId", this.hubID);
            hashtable.Add("category", this.category);
            hashtable.Add("page", this.actualPage);
            hashtable.Add("orderby", this.orderby);
            hashtable.Add("rental", PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy ? "false" : "true");
        }
        errorHandler.OpenError(hashtable);
    }

    /// <summary>
    /// Undoes Init and SetParameters: drops the indicator's parent, removes every static
    /// subscription, and destroys rows and hub buttons.
    /// </summary>
    public override void Close()
    {
        if (this._indicator != null)
        {
            AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
        }
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
        AM.API.Aircrafts.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
        AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
        this.UnPopulatePlanes();
        this.UnPopulateHubs();

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;

        Sort.OnOrderClicked -= Sort_OnOrderClicked;
    }

    public void MinimizeAircrafts()
    {
        GetComponent<PopupMovement>().FromMidleToBackward();
    }

    /// <summary>
    /// Brings the popup forward and reloads page 1 with the current filters once the old rows are
    /// destroyed.
    /// </summary>
    public void MaximizeAircrafts()
	{
        BugHandler.SetCurrentPosition("Liste des avions");
        GetComponent<PopupMovement>().FromBackwardToMidle();
        MainRouter.ComplexLoader.StartLoading();
        UnPopulatePlanes();

        AM.API.Aircrafts.OnAircraftsRequestFinished -= OnAircraftsRequestFinished;
        AM.API.Aircrafts.OnAircraftsRequestFinished += OnAircraftsRequestFinished;

        StartCoroutine(WaitBeforeRefresh());
    }

    IEnumerator WaitBeforeRefresh()
    {
        // Object.Destroy completes at the end of the frame, so the request is sent after
        // UnPopulatePlanes' rows are gone.
        yield return new WaitForEndOfFrame();
        actualPage = 1;
        if(PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy) {
            AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, "false");
        } else {
            AM.API.Aircrafts.RequestAircrafts(hubID, category, actualPage, orderby, "true");
        }  
    }

    /// <summary>
    /// Removes each row's widget from the panel before destroying the row, then returns the scroll
    /// to the top.
    /// </summary>
    void UnPopulatePlanes()
    {
        if (planes != null)
        {
            for (int i = 0; i < planes.Count; i++)
            {
                panelPlanes.GetComponent<UIPanel>().RemoveWidget(planes[i].GetComponent<UIWidget>());
                UnityEngine.Object.Destroy(planes[i]);
            }
            // SpringPanel.Begin can throw when the popup is already being destroyed; the failure
            // is recorded as an info event and clearing continues.
            try {
                SpringPanel.Begin(panelPlanes, Vector3.zero, 1000f);
            } catch(Exception e) {
                GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Info, "AircraftListUpdater tried to UnPopulate Planes but popup was destroyed. Skipping");
            }     
            planes.Clear();
        }
    }

    void UnPopulateHubs()
    {
        if (hubs != null)
        {
            for (int i = 0; i < hubs.Count; i++)
            {
                UnityEngine.Object.Destroy(hubs[i]);
            }
            hubs.Clear();
        }
    }

    /// <summary>
    /// Builds one button per hub. The label is the name's text before the first '-' plus a slash,
    /// e.g. "ABC-North" becomes "ABC/". Each button is named by its 1-based position.
    /// </summary>
    void OnHubsRequestFinished(HubsRequest hubsRequest)
    {
        int num = hubsRequest.hubs.Length;
        Debug.Log("Creating " + num + " hubs");
        hubs = new List<GameObject>();
        for (int i = 0; i < num; i++)
        {
            GameObject hub = NGUITools.AddChild(panelHubs, hubPrefab);
            hub.name = (i + 1) + string.Empty;
            string[] split = hubsRequest.hubs[i].name.Split(new char[] { '-' });
            hub.GetComponentInChildren<UILabel>().text = split[0] + "/";

            // The first button anchors to the panel's left side, and each later one to the
            // previous button's right, so the buttons chain sideways.
            if (i == 0)
            {
                hub.GetComponent<UIAnchor>().side = UIAnchor.Side.Left;
                hub.GetComponent<UIAnchor>().container = panelHubs;
            }
            else
            {
                hub.GetComponent<UIAnchor>().side = UIAnchor.Side.Right;
                hub.GetComponent<UIAnchor>().container = hubs[i-1];
            }

            EventDelegate.Add(hub.GetComponent<UIEventTrigger>().onClick, delegate {
                RequestNewAircrafts(hub);
            });

            // Grey outline and zero fill make the unselected look; RequestNewAircrafts switches
            // the chosen hub to white and full fill.
            hub.transform.FindChild("Title").GetComponentInChildren<UISprite>().spriteName = "contour-gris";
            hub.GetComponent<UISprite>().fillAmount = 0f;
            panelHubs.GetComponent<UIPanel>().AddWidget(hub.GetComponent<UIWidget>());
            foreach (Transform t in hub.transform)
            {
                panelHubs.GetComponent<UIPanel>().AddWidget(hub.GetComponent<UIWidget>());
            }
            hub.GetComponent<HubInfo>().CreateHub(hubsRequest.hubs[i].flagPath, hubsRequest.hubs[i].id);
            hubs.Add(hub);
        }
        panelHubs.GetComponent<UIPanel>().Refresh();
        panelHubs.GetComponent<UIPanel>().SetDirty();

        // Unsubscribes after one answer, so hub buttons are built once per Init.
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
    }

    /// <summary>
    /// Handles a tap on a hub button (HubInfo) or a category button (AircraftCategory). It is
    /// ignored while a load runs (_loading), updates the highlight and stored filter, then reloads
    /// page 1.
    /// </summary>
    void RequestNewAircrafts(GameObject sender)
    {
        Debug.Log(this._loading);
        if (!this._loading)
        {
            actualPage = 1;

            this._refresh = true;
            this._loading = true;
            int hubID = -2;
            string category = "all";
            if (sender.GetComponent<HubInfo>())
            {
                AM.SendEvent("ChangingHubInPlanes", -1);
                hubID = sender.GetComponent<HubInfo>().GetID();
                this.hubID = hubID;
                // Highlights only the hub whose id matches and greys the rest and allHubs. When
                // the chosen id is -1, allHubs gets the highlight instead.
                for (int i = 0; i < hubs.Count; i++)
                {
                    if (hubs[i].GetComponent<HubInfo>().GetID() == this.hubID)
                    {
                        hubs[i].GetComponent<UISprite>().fillAmount = 1f;
                        hubs[i].GetComponent<UISprite>().MarkAsChanged();
                        hubs[i].transform.FindChild("Title").GetComponentInChildren<UISprite>().spriteName = "contour-blanc";
                        foreach (UILabel label in hubs[i].GetComponentsInChildren<UILabel>())
                        {
                            label.color = Color.white;
                        }
                        allHubs.GetComponent<UISprite>().fillAmount = 0f;
                        allHubs.transform.FindChild("Title").GetComponentInChildren<UISprite>().spriteName = "contour-gris";
                        foreach (UILabel label in allHubs.GetComponentsInChildren<UILabel>())
                        {
                            label.color = new Color(87f / 255f, 93f / 255f, 104f / 255f);
                        }
                    }
                    else
                    {
                        if (this.hubID == -1)
                        {
                            allHubs.GetComponent<UISprite>().fillAmount = 1f;
                            allHubs.transform.FindChild("Title").GetComponentInChildren<UISprite>().spriteName = "contour-blanc";
                            foreach (UILabel label in allHubs.GetComponentsInChildren<UILabel>())
                            {
                                label.color = Color.white;
                            }
                        }
                        hubs[i].GetComponent<UISprite>().fillAmount = 0f;
                        hubs[i].GetComponent<UISprite>().MarkAsChanged();
                        hubs[i].transform.FindChild("Title").GetComponentInChildren<UISprite>().spriteName = "contour-gris";
                        foreach (UILabel label in hubs[i].GetComponentsInChildren<UILabel>())
                        {
                            label.color = new Color(87f / 255f, 93f / 255f, 104f / 255f);
                        }
                    }
                }
            }
            if (sender.GetComponent<AircraftCategory>())
            {
                AM.SendEvent("ChangingCategoryInPlanes", -1);
                category = sender.GetComponent<AircraftCategory>().type;
                this.category = category;
                // Every category button except the sender goes black, and the sender goes blue,
                // including the colour it returns to after a press.
                foreach (Transform button in categories)
                {
                    if (button.gameObject != sender)
                    {
                        button.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                        button.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                    }
                    else
                    {
                        button.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                        button.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
                    }
                }
            }
            this.UnPopulatePlanes();
            actualPage = 1;
            if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy) {
                AM.API.Aircrafts.RequestAircrafts(this.hubID, this.category, actualPage, orderby, "false");
            } else {
                AM.API.Aircrafts.RequestAircrafts(this.hubID, this.category, actualPage, orderby, "true");
            }
        }
        if (_indicator == null)
        {
            Debug.Log("LOAD");
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this._loadingContainer, 1f, 11000);
        }
        MainRouter.ComplexLoader.StartLoading();
    }

    /// <summary>
    /// Row creation is deferred to a coroutine; pageCount and lastRequestTime are updated
    /// immediately from the answer.
    /// </summary>
    void OnAircraftsRequestFinished(AircraftsListResult aircraftsPage)
    {
        StartCoroutine(SlowlyCreatePlanes(aircraftsPage));
        pageCount = aircraftsPage.paging.pageCount;
        lastRequestTime = aircraftsPage.GetInGameDateTime();
    }

    /// <summary>
    /// Appends one answer's rows. Names continue from the panel's current child count, so page 2
    /// after 20 rows starts at "20". This keeps the grid order and Update's index valid across
    /// pages.
    /// </summary>
    IEnumerator SlowlyCreatePlanes(AircraftsListResult aircraftsListResult)
    {
        processing = true;
        int startingIndice = 0;
        AMTools.CallBackFunction<NullReferenceException>("AIrcraftsListUpdater.SlowlyCreatePlanes1", this.gameObject, null, delegate {
            startingIndice = panelPlanes.transform.childCount;
        });
        yield return new WaitForSeconds(0.5f);
        AircraftProfile[] aircrafts = aircraftsListResult.aircrafts;
        for (int i = 0; i < aircrafts.Length; i++)
        {
            // Yields a frame before rows 0, 20, 40 and so on, spreading instantiation of long
            // pages over frames.
            if (i % 20 == 0) {
                yield return null;
            }

            GameObject plane;
            if(!aircrafts[i].isRental) {
                plane = NGUITools.AddChild(panelPlanes, planePrefab);
            } else {
                plane = NGUITools.AddChild(panelPlanes, rentPlanePrefab);
            }
            plane.name = (startingIndice + i).ToString();
            plane.GetComponent<AircraftInTheList>().LoadInfos(aircrafts[i]);
     
            planes.Add(plane);
        }

        AMTools.CallBackFunction<NullReferenceException>("AIrcraftsListUpdater.SlowlyCreatePlanes2", this.gameObject, null, delegate {
            panelPlanes.GetComponent<UIPanel>().Refresh();
            panelPlanes.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
            // Orders rows by their numeric names; a row whose name is not a number compares as 0.
            panelPlanes.GetComponent<UIGrid>().onCustomSort = (Comparison<Transform>)((x, y) => {
                int pos_x, pos_y = 0;

                if (int.TryParse(x.name, out pos_x) && int.TryParse(y.name, out pos_y))
                {
                    if (int.Parse(x.name) > int.Parse(y.name))
                        return 1;
                    else
                        return -1;
                }
                return 0;
            });

            // Activates every row and its first child before Reposition so the grid lays out all
            // of them; Update hides far rows afterwards.
            planes.ForEach(x => {
                x.SetActive(true);
                x.transform.GetChild(0).gameObject.SetActive(true);
            });

            panelPlanes.GetComponent<UIGrid>().Reposition();
            panelPlanes.GetComponent<UIScrollView>().ResetPosition();
        });

        yield return new WaitForSeconds(0.5f);
        MainRouter.ComplexLoader.EndLoading();
        if (this._indicator != null)
        {
            AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
        }
        // Clearing _loading lets the next hub or category tap through, and clearing processing
        // resumes Update's hiding.
        this._loading = false;
        processing = false;
    }

    /// <summary>
    /// Keeps one selected row: every row except the sender is unselected.
    /// </summary>
    public void UnSelectOtherPlanes(GameObject sender)
    {
        for (int i = 0; i < planes.Count; i++)
        {
            if (planes[i] != sender)
            {
                planes[i].GetComponent<AircraftInTheList>().UnSelectThisPlane();
            }
        }
    }

    void Update() {
        if(processing) {
            return;
        }

        if(this.panelPlanes != null && this.planes != null && planes.Count != 0) {
            this.bufferScrollVector = panelPlanes.transform.localPosition;
            // Row index at the scroll position, with rows 90 units high on HD and 45 otherwise.
            // Example: HD, y 900 gives 10, clamped to the loaded rows.
            this.baseIndice = Mathf.RoundToInt((saveRootScroll.y + this.bufferScrollVector.y) / (AMTools.isHD ? 90 : 45));
            baseIndice = Mathf.Clamp(baseIndice, 0, planes.Count - 1);

            // With base 10 and cap 8, rows below 2 or above 18 are hidden, rows 3 to 17 are shown
            // again, and rows 2 and 18 keep their state.
            for (int i = 0; i < this.planes.Count; i++) {
                try {
                    this.bufferIndice = int.Parse(this.planes[i].name);
                    this.bufferParent = this.planes[i].gameObject;
                    if (this.bufferIndice < this.baseIndice - this.optimizationCap && this.bufferParent.activeInHierarchy) {
                        this.bufferParent.SetActive(false);
                    }
                    else if (this.bufferIndice > this.baseIndice + this.optimizationCap && this.bufferParent.activeInHierarchy) {
                        this.bufferParent.SetActive(false);
                    }
                    else if (!this.bufferParent.activeInHierarchy && this.bufferIndice > this.baseIndice - this.optimizationCap && this.bufferIndice < this.baseIndice + this.optimizationCap) {
                        this.bufferParent.SetActive(true);
                    }
                } catch (Exception e) {
                    // It's ok: sometimes the plane is currently being destroyed
                    Debug.Log("Plane is currently destroying");
                }
            }
        }
    }
}
