/*
 * Shows a paged, sortable popup list of how workers are spread over hubs, lines or aircraft,
 * filled from the game API. Init wires the sort menu, the grid and the scroll view callbacks, then
 * loads the hub view. LoadBaseFilter subscribes the matching result handler and requests one page,
 * using the sort key from GetFilterName. Each handler unsubscribes itself and either rebuilds the
 * rows or appends to them, depending on _loadingNextPage. One frame later the grid is
 * repositioned, which orders rows through Compare and stripes them in RepositionDone; dragging
 * past the ends of the scroll view reloads page 1 or fetches the next page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.IATA;
using UnityEngine;

public class WorkersRepartitionUpdater : AMPopupStandard {
    /// <summary>
    /// Instantiated once per result row; it must carry a WorkersRepartitionElement, since the
    /// handlers, Compare and RepositionDone all fetch that component from each row.
    /// </summary>
    public GameObject workerReparitionPrefab;

    public UILabel entete1;

    public UILabel entete2;

    public UILabel entete3;

    public UIScrollView scrollView;

    public UIGrid grid;

    /// <summary>
    /// Indexed by SwitchEnteteName as 0 for hubs, 1 for lines and 2 for aircraft, so it needs at
    /// least three entries.
    /// </summary>
    public GameObject[] hMButtons;

    public UILabel filterSelectedLabel;

    public GameObject filterParent;

    public GameObject filterOpen;

    /// <summary>
    /// Holds "Hubs", "Lines" or "Aircrafts"; with any other value LoadBaseFilter updates nothing
    /// and sends no request.
    /// </summary>
    private string currentBaseFilter = "Hubs";

    /// <summary>
    /// The 1-based page last requested; it is reset to 1 whenever the list is rebuilt from scratch.
    /// </summary>
    private int currentPage = 1;

    /// <summary>
    /// The rows now in the grid; ClearList creates the list, and every first-page response calls it
    /// before adding rows.
    /// </summary>
    private List<GameObject> _WorkerReparitionObjects;

    /// <summary>
    /// The chosen sort, 0 to 5, shared by Compare and GetFilterName so that a local sort and the
    /// server's order agree; it starts at 0, name ascending.
    /// </summary>
    private int _sortingValue;

    /// <summary>
    /// Taken from the last response; compared with currentPage to choose between a local sort and a
    /// reload, and to stop paging past the end.
    /// </summary>
    private int _pageCount;

    /// <summary>
    /// Set by OnDragFinished and cleared by the next response, which then appends rows instead of
    /// clearing them and keeps the scroll position.
    /// </summary>
    private bool _loadingNextPage;

    public override void Init() {
        base.Init();
        foreach (Transform item in filterParent.transform) {
            // Each child of filterParent becomes a sort option, and its GameObject is handed to
            // SortByChoice, which reads the sort index from the object's name.
            var eventDelegate = new EventDelegate(this, "SortByChoice");
            eventDelegate.parameters[0].value = item.gameObject;
            EventDelegate.Add(item.GetComponent<UIEventTrigger>().onClick, eventDelegate);
        }
        // With custom sorting, every Reposition orders the rows through Compare.
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort += Compare;
        grid.onReposition += new UIGrid.OnReposition(RepositionDone);
        scrollView.onDragFinished += new UIScrollView.OnDragNotification(OnDragFinished);
        EventDelegate.Add(transform.Find("Close")
            .GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
        LoadBaseFilter("Hubs");
    }

    /// <summary>
    /// Switching to another kind of list restarts at page 1.
    /// </summary>
    public void ChangeBaseFilter(string baseFilter) {
        currentPage = 1;
        LoadBaseFilter(baseFilter);
    }

    public void LoadBaseFilter(string baseFilter) {
        currentBaseFilter = baseFilter;
        // One indicator is spawned per pending request and removed by the result handler;
        // OnDragFinished reads its absence as no request in flight.
        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f, 11000, 0);
        }
        SwitchEnteteName();
        // Each branch subscribes its handler and then requests page currentPage with the current
        // sort key; the handler removes itself once the response arrives.
        if (currentBaseFilter == "Hubs") {
            AM.API.IATA.OnWorkersRepartitionHubRequestFinished += new API_AM_IATA.OnWorkersRepartitionHubFinishedHandler(OnWorkersRepartitionHubRequestFinished);
            AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionHub);
            AM.API.IATA.RequestWorkersRepartitionHub(GetFilterName(), currentPage);
        }
        else if (currentBaseFilter == "Lines") {
            AM.API.IATA.OnWorkersRepartitionLineRequestFinished += new API_AM_IATA.OnWorkersRepartitionLineFinishedHandler(OnWorkersRepartitionLineRequestFinished);
            AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionLine);
            AM.API.IATA.RequestWorkersRepartitionLine(GetFilterName(), currentPage);
        }
        else if (currentBaseFilter == "Aircrafts") {
            AM.API.IATA.OnWorkersRepartitionAircraftRequestFinished += new API_AM_IATA.OnWorkersRepartitionAircraftFinishedHandler(OnWorkersRepartitionAircraftRequestFinished);
            AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionAircraft);
            AM.API.IATA.RequestWorkersRepartitionAircraft(GetFilterName(), currentPage);
        }
    }

    private void RefreshBaseFilter() {
        currentPage = 1;
        LoadBaseFilter(currentBaseFilter);
    }

    /// <summary>
    /// A null or empty list is replaced by a new one; otherwise each row is destroyed and the list
    /// emptied. Unity's Destroy only takes effect at the end of the frame, so the rows stay
    /// children of the grid until then.
    /// </summary>
    private void ClearList() {
        if (_WorkerReparitionObjects != null && _WorkerReparitionObjects.Count > 0) {
            foreach (var item in _WorkerReparitionObjects) {
                Destroy(item);
            }
            _WorkerReparitionObjects.Clear();
        }
        else {
            _WorkerReparitionObjects = new List<GameObject>();
        }
    }

    private void OnWorkersRepartitionHubRequestFinished(WorkersRepartitionHubResult result) {
        // A first page removes the old rows, while a next page adds its rows after those already
        // shown.
        if (!_loadingNextPage) {
            ClearList();
        }
        _pageCount = result.paging.pageCount;
        AM.API.IATA.OnWorkersRepartitionHubRequestFinished -= OnWorkersRepartitionHubRequestFinished;
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionHub);
        for (int i = 0; i < result.hubs.Length; i++) {
            GameObject go = NGUITools.AddChild(grid.gameObject, workerReparitionPrefab);
            go.GetComponent<WorkersRepartitionElement>().InitHub(result.hubs[i]);
            _WorkerReparitionObjects.Add(go);
        }
        // An appended page keeps the current scroll position, whereas a fresh list scrolls back to
        // its start.
        if (_loadingNextPage) {
            StartCoroutine(RefreshList(false));
        }
        else {
            StartCoroutine(RefreshList());
        }
        _loadingNextPage = false;
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Same steps as the hub handler, applied to line results.
    /// </summary>
    private void OnWorkersRepartitionLineRequestFinished(WorkersRepartitionLineResult result) {
        if (!_loadingNextPage) {
            ClearList();
        }
        _pageCount = result.paging.pageCount;
        AM.API.IATA.OnWorkersRepartitionLineRequestFinished -= OnWorkersRepartitionLineRequestFinished;
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionLine);
        for (int i = 0; i < result.lines.Length; i++) {
            GameObject go = NGUITools.AddChild(grid.gameObject, workerReparitionPrefab);
            go.GetComponent<WorkersRepartitionElement>().InitLine(result.lines[i]);
            _WorkerReparitionObjects.Add(go);
        }
        if (_loadingNextPage) {
            StartCoroutine(RefreshList(false));
        }
        else {
            StartCoroutine(RefreshList());
        }
        _loadingNextPage = false;
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Same steps as the hub handler, applied to aircraft results.
    /// </summary>
    private void OnWorkersRepartitionAircraftRequestFinished(WorkersRepartitionAircraftResult result) {
        if (!_loadingNextPage) {
            ClearList();
        }
        _pageCount = result.paging.pageCount;
        AM.API.IATA.OnWorkersRepartitionAircraftRequestFinished -= OnWorkersRepartitionAircraftRequestFinished;
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionAircraft);
        for (int i = 0; i < result.aircrafts.Length; i++) {
            GameObject go = NGUITools.AddChild(grid.gameObject, workerReparitionPrefab);
            go.GetComponent<WorkersRepartitionElement>().InitAircraft(result.aircrafts[i]);
            _WorkerReparitionObjects.Add(go);
        }
        if (_loadingNextPage) {
            StartCoroutine(RefreshList(false));
        }
        else {
            StartCoroutine(RefreshList());
        }
        _loadingNextPage = false;
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }

    private void SortByChoice(GameObject obj) {
        int sortingChoice;
        // A child whose name is not an integer is ignored, so clicking it changes nothing.
        if (!int.TryParse(obj.name, out sortingChoice)) {
            return;
        }
        _sortingValue = sortingChoice;
        var label = obj.GetComponent<UILabel>().text;
        // The label is cut to at most 12 characters; a 20-character label shows only its first 12.
        filterSelectedLabel.text = label.Substring(0, label.Length > 12 ? 12 : label.Length);
        filterOpen.SetActive(false);
        // Pages are appended one by one from page 1, so when currentPage equals _pageCount (for
        // example 1 of 1) every row is present and can be re-sorted locally. Otherwise page 1 is
        // requested again with the new server sort key.
        if (currentPage == _pageCount) {
            grid.Reposition();
        }
        else {
            RefreshBaseFilter();
        }
    }

    private IEnumerator RefreshList(bool resetScrollView = true) {
        // Waiting one frame lets destroyed rows disappear and new rows initialise before the grid
        // positions and sorts them.
        yield return null;
        grid.Reposition();
        if (resetScrollView) {
            // The scroll view is taken from the grid's parent, and ResetPosition returns it to its
            // start.
            grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    private void RepositionDone() {
        int i = 0;
        foreach (Transform child in grid.transform) {
            // The row index is y divided by cellHeight, and even rows show a background. With
            // cellHeight 60, y 0 gives 0 (shown), y -60 gives -1 % 2 = -1 (hidden), and y -120
            // gives -0, which equals 0 (shown). A y that is not an exact multiple hides the
            // background.
            if (child.localPosition.y / grid.cellHeight % 2 == 0) {
                child.GetComponent<WorkersRepartitionElement>().background.gameObject.SetActive(true);
            }
            else {
                child.GetComponent<WorkersRepartitionElement>().background.gameObject.SetActive(false);
            }
            i++;
        }
    }

    private void SwitchEnteteName() {
        if (currentBaseFilter == "Hubs") {
            // Each branch sets the three header labels and disables the tab of the current view
            // while enabling the other two.
            entete1.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/HubName");
            entete2.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/LinesNumber");
            entete3.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/AircraftsNumber");
            SetButtonState(hMButtons[0].GetComponent<UIButton>(), false);
            SetButtonState(hMButtons[1].GetComponent<UIButton>(), true);
            SetButtonState(hMButtons[2].GetComponent<UIButton>(), true);
        }
        else if (currentBaseFilter == "Lines") {
            entete1.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/LineName");
            entete2.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/Airport");
            entete3.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/AircraftsNumber");
            SetButtonState(hMButtons[0].GetComponent<UIButton>(), true);
            SetButtonState(hMButtons[1].GetComponent<UIButton>(), false);
            SetButtonState(hMButtons[2].GetComponent<UIButton>(), true);
        }
        else if (currentBaseFilter == "Aircrafts") {
            entete1.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/AircraftType");
            entete2.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/AircraftName");
            entete3.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupWorkersReparitition/Entete/FlyingOn");
            SetButtonState(hMButtons[0].GetComponent<UIButton>(), true);
            SetButtonState(hMButtons[1].GetComponent<UIButton>(), true);
            SetButtonState(hMButtons[2].GetComponent<UIButton>(), false);
        }
    }

    private void SetButtonState(UIButton button, bool enableBoxCollider) {
        if (enableBoxCollider) {
            // animateChildrens is turned off while the state changes and restored afterwards.
            // Normal is applied without the immediate flag and Disabled with it, and a disabled
            // tab also loses its BoxCollider so it cannot be clicked.
            button.animateChildrens = false;
            button.SetState(UIButtonColor.State.Normal, false);
            button.animateChildrens = true;
            button.GetComponent<BoxCollider>().enabled = true;
        }
        else {
            button.animateChildrens = false;
            button.SetState(UIButtonColor.State.Disabled, true);
            button.GetComponent<BoxCollider>().enabled = false;
            button.animateChildrens = true;
        }
    }

    private int Compare(Transform x, Transform y) {
        // Even indices sort ascending and odd ones descending by swapping x and y: 0 and 1 compare
        // desc1 text, 2 and 3 compare employeeCount, and 4 and 5 compare retailPrice. Any other
        // index returns 1.
        switch (_sortingValue) {
            case 0:
                return x.GetComponent<WorkersRepartitionElement>().desc1.text.CompareTo(y.GetComponent<WorkersRepartitionElement>().desc1.text);
            case 1:
                return y.GetComponent<WorkersRepartitionElement>().desc1.text.CompareTo(x.GetComponent<WorkersRepartitionElement>().desc1.text);
            case 2:
                return x.GetComponent<WorkersRepartitionElement>().employeeCount.CompareTo(y.GetComponent<WorkersRepartitionElement>().employeeCount);
            case 3:
                return y.GetComponent<WorkersRepartitionElement>().employeeCount.CompareTo(x.GetComponent<WorkersRepartitionElement>().employeeCount);
            case 4:
                return x.GetComponent<WorkersRepartitionElement>().retailPrice.CompareTo(y.GetComponent<WorkersRepartitionElement>().retailPrice);
            case 5:
                return y.GetComponent<WorkersRepartitionElement>().retailPrice.CompareTo(x.GetComponent<WorkersRepartitionElement>().retailPrice);
            default:
                return 1;
        }
    }

    public override void ReturnButtonUse() {
        AMPopupManager.ClosePopup();
    }

    private void OnDestroy() {
        // Removes every handler this popup may have added; removing a delegate that is not
        // subscribed leaves the event unchanged.
        AM.API.IATA.OnWorkersRepartitionHubRequestFinished -= OnWorkersRepartitionHubRequestFinished;
        AM.API.IATA.OnWorkersRepartitionLineRequestFinished -= OnWorkersRepartitionLineRequestFinished;
        AM.API.IATA.OnWorkersRepartitionAircraftRequestFinished -= OnWorkersRepartitionAircraftRequestFinished;
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionHub);
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionLine);
        AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionAircraft);
    }

    private string GetFilterName() {
        // Must follow the same index order as Compare, so that a server reload and a local sort
        // give the same order; an unknown index falls back to "nameAsc".
        switch (_sortingValue) {
            case 0:
                return "nameAsc";
            case 1:
                return "nameDesc";
            case 2:
                return "workersAsc";
            case 3:
                return "workersDesc";
            case 4:
                return "priceAsc";
            case 5:
                return "priceDesc";
            default:
                return "nameAsc";
        }
    }

    private void OnDragFinished() {
        // An enabled SpringPanel after a drag means the view is springing back from beyond an
        // edge, and comparing target.y with the current y gives the direction.
        if (scrollView.GetComponent<SpringPanel>() != null && scrollView.GetComponent<SpringPanel>().enabled) {
            if (scrollView.GetComponent<SpringPanel>().target.y > scrollView.transform.localPosition.y) {
                // For example, with target y 300 and current y 230, the gap of 70 reloads page 1
                // on a standard display but not on HD, which needs more than 100.
                if (scrollView.GetComponent<SpringPanel>().target.y - scrollView.transform.localPosition.y > (AMTools.IsHd ? 100 : 50)) {
                    RefreshBaseFilter();
                }
            }
            // A next page is requested only when no indicator is shown and pages remain; with
            // _pageCount 3 and currentPage 3, nothing happens.
            if (scrollView.GetComponent<SpringPanel>().target.y < scrollView.transform.localPosition.y &&
                _indicator == null && currentPage < _pageCount) {
                currentPage++;
                _loadingNextPage = true;
                // Disabling the SpringPanel halts the spring-back motion before the next page is
                // requested.
                scrollView.GetComponent<SpringPanel>().enabled = false;
                LoadBaseFilter(currentBaseFilter);
            }
        }
    }

    public void HandleOnBadConnectionHub() {
        Hashtable hash = new Hashtable();
        hash.Add("Request", "WorkersRepartitionHub");
        hash.Add("filter", "");
        hash.Add("page", 0);
    }

    public void HandleOnBadConnectionLine() {
        Hashtable hash = new Hashtable();
        hash.Add("Request", "WorkersRepartitionLine");
        hash.Add("filter", "");
        hash.Add("page", 0);
    }
    
    public void HandleOnBadConnectionAircraft() {
        Hashtable hash = new Hashtable();
        hash.Add("Request", "WorkersRepartitionAircraft");
        hash.Add("filter", "");
        hash.Add("page", 0);
    }
}
