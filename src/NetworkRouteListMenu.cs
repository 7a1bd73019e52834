/*
 * Popup that lists a hub's routes in pages of 16 rows. InitWithParams picks the saved display
 * mode, resets the filters and requests all lines of the hub. The reply fills the filter's saved
 * content and stores the filtered array. OnRouteListChanged rebuilds the grid's first page; it is
 * subscribed to the filter's change event and is also called on a display switch. Scrolling past
 * 0.8 of the active scroll bar loads the next page in a coroutine, and _loading keeps page loads
 * from overlapping. After a reset, the last clicked route is requested again and its row's demand
 * is updated in place.
 */
using APIJSON.BFA_LINE;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using APIJSON.BFA_HUBS;

public class NetworkRouteListMenu : AMPopupStandard
{
    /// <summary>
    /// One ListData per display mode. The entry matching the current mode becomes
    /// _currentNetworkRouteListData, and the others are cleared and hidden.
    /// </summary>
    public ListData[] NetworkRouteListDatases;
    private ListData _currentNetworkRouteListData;

    private readonly NetworkRouteListFilterHandler _filter = new NetworkRouteListFilterHandler();
    /// <summary>
    /// Rows exist only for indices below 16 * (_pageIndex + 1) of this array.
    /// </summary>
    private SortableNetworkRouteItem[] _filteredRouteItems;
    /// <summary>
    /// Rows created so far; used to show them after repositioning and to find a row by route id for
    /// refresh.
    /// </summary>
    private List<NetworkRouteListEntry> _routeListEntries;

    private int _pageIndex = 0;
    private int _hubId;

    /// <summary>
    /// Id of the route whose row was last clicked; set to -1 on init, before any click.
    /// </summary>
    private int _lastRouteVisitedId;

    [SerializeField] private GameObject _noLinePurchasedPopup;

    [SerializeField] private GameObject wrongFiltersPopup;


    protected override void SetFooter()
    {
        footerStyle = "network_route_list";
        base.SetFooter();

        // Removing before adding keeps a single subscription across repeated footer setups.
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        // The display preference is stored per popup type name and read again below to force the
        // footer switch into a matching state.
        SelectRouteModeData(SettingsPlayerPrefs.GetPopupDisplayPreference(this.GetType().Name));
        for (int i = 0; i < savedFooter.Count; i++)
        {
            if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
            {
                ((FooterSwitchDisplayButton)savedFooter[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(this.GetType().Name) == ListData.DisplayMode.Vertical);
            }
        }
        InitializeFilters();
        _lastRouteVisitedId = -1;

        // The unboxing cast throws if "hubId" is missing or holds something other than an int.
        LoadRoutes((int)hash["hubId"]);
    }

    private void LoadRoutes(int hubId)
    {
        _loading = true;
        _hubId = hubId;
        // This subscription is removed by OnLinesRequested or by Clean; the retry action re-sends
        // the request for the stored _hubId.
        AM.API.Lines.OnAllLinesOptimizedGot += OnLinesRequested;
        SetRetryAction(RequestRoutes);
        RequestRoutes();
    }

    private void RefreshRouteItem(int routeId)
    {
        // Only routes that already have a row are requested, so routes on pages not yet loaded, or
        // filtered out, are skipped.
        if (_routeListEntries != null && _routeListEntries.Any(x => x.RouteId == routeId))
        {
            RequestRouteToRefresh(routeId);
        }
    }
    private void RequestRouteToRefresh(int routeId)
    {
        // The retry re-sends the single-line request; the finish handler detaches itself after one
        // reply.
        SetRetryAction(() => RequestRoute(routeId));
        AM.API.Lines.OnLineRequestFinished += OnLineRequestToRefreshFinished;
        RequestRoute(routeId);
    }

    private void RequestRoutes()
    {
        FullScreenLoader.FiniteLoader.StaticBeginLoading();
        AM.API.Lines.RequestAllLinesOptimized(_hubId);
    }

    private void OnLinesRequested(APIJSON.BFA_LINE.RouteListResult json)
    {
        AM.API.Lines.OnAllLinesOptimizedGot -= OnLinesRequested;
        // Status 0 is a server failure: the loader is ended, the error is shown, and closing it
        // closes this popup. _loading stays true in that case.
        if (json.status == 0)
        {
            FullScreenLoader.FiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(json);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }
        InitializeCreateRoutes(json.routeList);
    }

    private void RequestRoute(int routeId)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Lines.RequestLine(routeId.ToString());
    }

    private void OnLineRequestToRefreshFinished(APIJSON.LINE.LineProfileResult lineProfileResult)
    {
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestToRefreshFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        if (lineProfileResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(lineProfileResult);
            return;
        }

        RefreshLineElement(lineProfileResult.line);
    }

    private void RefreshLineElement(APIJSON.LINE.LineProfile lineProfile)
    {
        // The lookup returns null when no created row matches, and then nothing is refreshed.
        if (_routeListEntries != null)
        {
            var lineElementToRefresh = _routeListEntries.FirstOrDefault(x => x.RouteId == lineProfile.id);
            lineElementToRefresh?.RefreshPaxInfo(lineProfile.remainingDemand.eco, lineProfile.remainingDemand.bus, lineProfile.remainingDemand.first, lineProfile.remainingDemand.cargo);
        }
    }

    private void InitializeCreateRoutes(Route[] routes)
    {
        // Route items are rebuilt from scratch on each load; a capacity of 16 matches one page.
        _filter.savedContent = new List<SortableNetworkRouteItem>(routes.Length);
        _routeListEntries = new List<NetworkRouteListEntry>(16);
        _pageIndex = 0;
        // The empty-hub popup is shown for a hub with no routes. OnRouteListChanged checks it so
        // the wrong-filters notice does not appear on top of it.
        _noLinePurchasedPopup.SetActive(routes.Length == 0);
        foreach (var route in routes)
        {
            _filter.savedContent.Add(new SortableNetworkRouteItem(route));
        }
        // _loading is cleared before the filter runs, so scrolling can load further pages once
        // rows exist.
        _loading = false;
        _filter.OnFilterChanged -= OnRouteListChanged;
        _filter.OnFilterChanged += OnRouteListChanged;
        _filteredRouteItems = _filter.ApplyFilter();
    }

    private void InitializeFilters()
    {
        _filter.typeFilter = 4;
        _filter.nameFilter = string.Empty;
    }

    private void OnRouteListChanged(SortableNetworkRouteItem[] result)
    {
        // Rows are rebuilt when a different array arrives or when the active grid has no rows.
        // With the same array and a filled grid, only the sorting and footer steps below run.
        if (_filteredRouteItems != result || _currentNetworkRouteListData.Grid.IsEmpty)
        {
            _pageIndex = 0;
            _filteredRouteItems = result;
            _currentNetworkRouteListData.Grid.Clear();
            _routeListEntries = new List<NetworkRouteListEntry>(result.Length);
            // The wrong-filters notice appears only when filtering left nothing and the empty-hub
            // popup is not showing.
            wrongFiltersPopup.SetActive(result.Length == 0 && !_noLinePurchasedPopup.activeInHierarchy);

            for (int i = 0; i < _filteredRouteItems.Length; i++)
            {
                // Only the first page of 16 rows is created here; LoadNextRoutes creates the later
                // pages.
                if (i < 16)
                {
                    var newlistItem = _currentNetworkRouteListData.Grid.AddGameObject<NetworkRouteListEntry>(_currentNetworkRouteListData.ItemPrefab);
                    // Each row is named after its index so that SortRule can order rows by
                    // position in the filtered array.
                    newlistItem.Value.name = i.ToString();
                    _routeListEntries.Add(newlistItem.Key);
                    newlistItem.Key.SetRouteProfile(_filteredRouteItems[i].Route, _hubId, _currentNetworkRouteListData.ListDisplayMode == ListData.DisplayMode.Vertical);
                    
                    int routeId = _filteredRouteItems[i].Route.id;
                    // routeId is copied into a local so each lambda keeps its own id instead of
                    // sharing the loop variable.
                    newlistItem.Key.SelectButton.uiButton.onClick.Add(new EventDelegate(() =>
                    {
                        OnGoToLineDetailsPage(routeId);
                    }));
                }
            }
        }
        // The rows become visible through EndLoading only after the grid has repositioned them.
        _currentNetworkRouteListData.Grid.G_Grid.onReposition += ShowItemsAfterLoading;
        _currentNetworkRouteListData.Grid.SetSortingMode(UIGrid.Sorting.Custom);
        _currentNetworkRouteListData.Grid.SetCustomSorting(SortRule);
        _currentNetworkRouteListData.Grid.ResetPosition();
        _currentNetworkRouteListData.Grid.Sort();
        UpdateSavedFooters(Footer.CurrentFooterButtons);

        // Ends the finite loader started in RequestRoutes.
        FullScreenLoader.FiniteLoader.StaticEndLoading();
    }

    private void OnGoToLineDetailsPage(int routeId)
    {
        _lastRouteVisitedId = routeId;
    }

    private void ShowItemsAfterLoading()
    {
        foreach (var routeListEntry in _routeListEntries)
        {
            routeListEntry.EndLoading();
        }
    }

    /// <summary>
    /// Names are compared as integers, so "10" sorts after "9" rather than before "2" as text
    /// would. Equal names give -1.
    /// </summary>
    private int SortRule(Transform x, Transform y)
    {
        if (int.Parse(x.name) > int.Parse(y.name))
            return 1;
        return -1;
    }

    private void SelectRouteModeData(ListData.DisplayMode displayMode)
    {
        if (_currentNetworkRouteListData != null)
        {
            // The scroll callback is detached from the old mode's bars, so only the active grid's
            // bar drives paging.
            if (_currentNetworkRouteListData.Grid.G_ScrollView.horizontalScrollBar != null)
            {
                EventDelegate.Remove(_currentNetworkRouteListData.Grid.G_ScrollView.horizontalScrollBar.onChange, ScrollChanged);
            }
            if (_currentNetworkRouteListData.Grid.G_ScrollView.verticalScrollBar != null)
            {
                EventDelegate.Remove(_currentNetworkRouteListData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
            }
        }
        foreach (var displayData in NetworkRouteListDatases)
        {
            if (displayData.ListDisplayMode == displayMode)
            {
                _currentNetworkRouteListData = displayData;
                // continue skips clearing the matched grid; every other grid is cleared and
                // deactivated.
                continue;
            }
            displayData.Grid.Clear();
            displayData.Grid.SetActive(false);
        }
        // Only one bar is watched: the horizontal bar in horizontal mode, the vertical bar
        // otherwise.
        EventDelegate.Add(displayMode == ListData.DisplayMode.Horizontal ? _currentNetworkRouteListData.Grid.G_ScrollView.horizontalScrollBar.onChange : _currentNetworkRouteListData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
        _currentNetworkRouteListData.Grid.SetActive(true);

        _pageIndex = 0;
    }

    private void ScrollChanged()
    {
        float scrollBarValue;
        if (_currentNetworkRouteListData.ListDisplayMode == ListData.DisplayMode.Horizontal)
            scrollBarValue = _currentNetworkRouteListData.Grid.G_ScrollView.horizontalScrollBar.value;
        else
            scrollBarValue = _currentNetworkRouteListData.Grid.G_ScrollView.verticalScrollBar.value;

        if (scrollBarValue > 0.8f)
        {
            // This equals 16 * (_pageIndex + 1) < count, meaning items remain past the loaded
            // pages. Example with 40 items: 32 < 56 loads page 1 (16–31), 48 < 56 loads page 2
            // (32–39), then 64 < 56 stops.
            if (!_loading && 16 * (_pageIndex + 2) < _filteredRouteItems.Length + 16)
            {
                _pageIndex++;
                StartCoroutine(LoadNextRoutes());
            }
        }
    }

    private IEnumerator LoadNextRoutes()
    {
        _loading = true;
        // The loop starts at the new page's first index; indices past this page fail the check
        // below and are skipped.
        for (int i = _pageIndex * 16; i < _filteredRouteItems.Length; i++)
        {
            if (i < 16 * (_pageIndex + 1))
            {
                var newlistItem = _currentNetworkRouteListData.Grid.AddGameObject<NetworkRouteListEntry>(_currentNetworkRouteListData.ItemPrefab);
                newlistItem.Value.name = i.ToString();
                newlistItem.Key.SetRouteProfile(_filteredRouteItems[i].Route, _hubId, _currentNetworkRouteListData.ListDisplayMode == ListData.DisplayMode.Vertical);
                _routeListEntries.Add(newlistItem.Key);
                int routeId = _filteredRouteItems[i].Route.id;
                newlistItem.Key.SelectButton.uiButton.onClick.Add(new EventDelegate(() =>
                {
                    OnGoToLineDetailsPage(routeId);
                }));
                // The coroutine yields a frame after each index that is a multiple of 5, which
                // spreads row creation over several frames.
                if (i % 5 == 0)
                    yield return null;
            }
        }
        // Sorting and the scroll bar refresh run once per page; _loading is cleared last so the
        // next page can load.
        _currentNetworkRouteListData.Grid.Sort();
        _currentNetworkRouteListData.Grid.RefreshScrollBar();
        _loading = false;
    }

    private void OnDisplayModeChanged(bool state)
    {
        // true maps to Horizontal and false to Vertical, and the same mapping is saved below.
        var dataIndex = (state) ? (int)ListData.DisplayMode.Horizontal : (int)ListData.DisplayMode.Vertical;
        SelectRouteModeData((ListData.DisplayMode)dataIndex);
        // The array is unchanged, so the rows are rebuilt only if the newly selected grid is
        // empty.
        OnRouteListChanged(_filteredRouteItems);
        SettingsPlayerPrefs.SavePopupDisplayPreference(this.GetType().Name, state ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical);
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        // Re-subscribes after a reset, because Clean removes these subscriptions.
        _filter.OnFilterChanged -= OnRouteListChanged;
        _filter.OnFilterChanged += OnRouteListChanged;
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
        // Requests the last clicked route again so its row's demand figures are current.
        RefreshRouteItem(_lastRouteVisitedId);
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Lines.OnAllLinesOptimizedGot -= OnLinesRequested;
        _filter.OnFilterChanged -= OnRouteListChanged;
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
    }

    private void OnDestroy()
    {
        _filter.RemoveListeners();
    }

    public void GoToLinePurchase()
    {
        var hub = (Hub)LoadingHandler.Hubs.GetHubWithId(_hubId).Target;
        Hashtable data = new Hashtable();
        data.Add("hub", hub);
        PopupOpener.HashOpenLineCreationContinentSelection(data);
    }
}
