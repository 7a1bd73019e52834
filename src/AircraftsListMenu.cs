/*
 * Popup listing the player's aircraft. Init selects the grid for buy mode and the saved display
 * mode, resets the filters and requests all aircraft; the reply fills _filter.savedContent, and
 * ApplyFilter yields the filtered array. OnAircraftsListChanged, subscribed to
 * _filter.OnFilterChanged, rebuilds the first page of 16 entries. Scrolling past 80% starts a
 * coroutine that adds the next page one entry per frame. The in-game time of the reply is stored
 * with the real UTC time, so later pages get a server time advanced by the elapsed real time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.BFA_AIRCRAFT;
using Helper;
using UnityEngine;

public class AircraftsListMenu : AMPopupStandard
{
    /// <summary>
    /// One element per pair of own mode and display mode. SelectAircraftModeData activates the
    /// matching one and empties and hides the rest.
    /// </summary>
    [SerializeField] private AircraftListModeData[] _aircraftListModeData;
    private AircraftListModeData _currentAircraftListModeData;

    [SerializeField] private NoPlanePopup _noPlanePopup;
    [SerializeField] private GameObject _wrongFiltersPopup;

    /// <summary>
    /// Current filtered list; the grid holds entries only for its first (_pageIndex + 1) * 16
    /// items.
    /// </summary>
    private SortableAircraftItem[] _filteredAircraftItems;
    private List<AircraftsListEntry> _aircraftListEntries;
    private int _pageIndex;

    private DateTime _serverDateTime;
    private DateTime _irlDateTime;
    /// <summary>
    /// Keeps ScrollChanged from starting another page while the coroutine is still adding one.
    /// </summary>
    private bool _loadingNextAircrafts;
    /// <summary>
    /// True from the API reply until the next list refresh. It separates "no aircraft at all"
    /// (NoPlanePopup) from "filters match nothing" (_wrongFiltersPopup).
    /// </summary>
    private bool _filterAppliedFromApiRequest;

    private readonly AircraftsListFilterHandler _filter = new AircraftsListFilterHandler();

    private int NAircraftMaxPerList => 16;

    private void InitializeFilters()
    {
        _filter.HubID = 0;
        _filter.nameFilter = string.Empty;
        _filter.typeFilter = 0;
        _filter.OwnMode = AircraftListModeData.OwnMode.Buy;
    }

    public override void Init()
    {
        base.Init();
        InitFooterListeners();
        SelectAircraftModeData(AircraftListModeData.OwnMode.Buy,
            SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name));
        // Forces the display switch button on when the saved preference is Vertical.
        for (int i = 0; i < savedFooter.Count; ++i)
        {
            if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
            {
                ((FooterSwitchDisplayButton) savedFooter[i]).ForceState(
                    SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) ==
                    ListData.DisplayMode.Vertical);
            }
        }

        // Filters are reset before the request, so the first filter run after the reply uses the
        // defaults.
        InitializeFilters();

        LoadAircrafts();
    }

    protected override void SetFooter()
    {
        footerStyle = "my_aircrafts";
        base.SetFooter();
    }

    private void InitFooterListeners()
    {
        // Removing first keeps repeated Init or StartAfterReset calls from stacking handlers.
        RemoveListeners();
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
        FooterSelectOwnModeButton.OnOwnModeChanged += OnOwnModeChanged;
        FooterSelectHubButton.OnHubChanged += _filter.HubChanged;
        _filter.OnFilterChanged += OnAircraftsListChanged;
    }

    private void LoadAircrafts()
    {
        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished += OnAircraftsRequestFinished;
        // The retry action resends only the request; the subscription above is still in place.
        SetRetryAction(StartLoadAircraftsRequest);
        StartLoadAircraftsRequest();
    }

    private void StartLoadAircraftsRequest()
    {
        FullScreenLoader.FiniteLoader.StaticBeginLoading();
        _loading = true;
        AM.API.Aircrafts.RequestAllAircraftsOptimized();
    }

    private void OnAircraftsRequestFinished(AircraftsListResult aircraftListResult)
    {
        // Unsubscribes at once, so any later reload has to subscribe again through LoadAircrafts.
        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftsRequestFinished;
        if (aircraftListResult.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(aircraftListResult);
            // After a server error, closing the error dialog also closes this popup.
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        _serverDateTime = aircraftListResult.GetInGameDateTime();
        // Captured together, so real time elapsed since the reply can be added to the server time.
        _irlDateTime = DateTime.UtcNow;

        InitializeCreateAircrafts(aircraftListResult.aircraftList);
    }

    private void OnOwnModeChanged(int category)
    {
        // 0 selects buy; any other value selects rental. The grid is switched before ApplyFilter,
        // so the results go into the right grid.
        if (category == 0)
        {
            SelectAircraftModeData(AircraftListModeData.OwnMode.Buy,
                _currentAircraftListModeData.ListDisplayMode);
            _filter.OwnMode = AircraftListModeData.OwnMode.Buy;
        }
        else
        {
            SelectAircraftModeData(AircraftListModeData.OwnMode.Rental,
                _currentAircraftListModeData.ListDisplayMode);
            _filter.OwnMode = AircraftListModeData.OwnMode.Rental;
        }

        _filter.ApplyFilter();
    }

    private void OnDisplayModeChanged(bool state)
    {
        AircraftListModeData.OwnMode aircraftOwnMode = _currentAircraftListModeData.AircraftOwnMode;
        SelectAircraftModeData(aircraftOwnMode, state ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical);
        // Passing the same array rebuilds only when the chosen grid is empty. Grids are cleared
        // when deactivated, so a newly chosen grid normally is.
        OnAircraftsListChanged(_filteredAircraftItems);
        SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name, state ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical);
    }

    private void SelectAircraftModeData(AircraftListModeData.OwnMode ownMode,
        ListData.DisplayMode displayMode)
    {
        // Detaches ScrollChanged from the old grid's scrollbars, so they no longer trigger paging.
        if (_currentAircraftListModeData != null)
        {
            if (_currentAircraftListModeData.Grid.G_ScrollView.horizontalScrollBar != null)
            {
                EventDelegate.Remove(_currentAircraftListModeData.Grid.G_ScrollView
                    .horizontalScrollBar.onChange, ScrollChanged);
            }

            if (_currentAircraftListModeData.Grid.G_ScrollView.verticalScrollBar != null)
            {
                EventDelegate.Remove(_currentAircraftListModeData.Grid.G_ScrollView.verticalScrollBar
                    .onChange, ScrollChanged);
            }
        }

        foreach (AircraftListModeData aircraftListModeData in _aircraftListModeData)
        {
            if (aircraftListModeData.AircraftOwnMode == ownMode &&
                aircraftListModeData.ListDisplayMode == displayMode)
            {
                _currentAircraftListModeData = aircraftListModeData;
            }
            else
            {
                aircraftListModeData.Grid.Clear();
                aircraftListModeData.Grid.SetActive(false);
            }
        }

        // Hooks only the scrollbar along the layout's scroll direction. _pageIndex restarts at 0
        // for the newly shown grid.
        EventDelegate.Add((displayMode == ListData.DisplayMode.Horizontal) ? _currentAircraftListModeData.Grid.G_ScrollView.horizontalScrollBar.onChange
            : _currentAircraftListModeData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);

        _currentAircraftListModeData.Grid.SetActive(true);
        _pageIndex = 0;
    }

    private void InitializeCreateAircrafts(SimpleAircraftProfile[] aircraftProfiles)
    {
        _filter.savedContent = new List<SortableAircraftItem>(aircraftProfiles.Length);
        _aircraftListEntries = new List<AircraftsListEntry>(NAircraftMaxPerList);
        foreach (SimpleAircraftProfile aircraftProfile in aircraftProfiles)
        {
            _filter.savedContent.Add(new SortableAircraftItem(aircraftProfile));
        }

        _loading = false;
        // Set before ApplyFilter, so the first refresh after this reply treats an empty result as
        // no aircraft rather than as filters excluding everything.
        _filterAppliedFromApiRequest = true;
        _filteredAircraftItems = _filter.ApplyFilter();
    }

    private void OnAircraftsListChanged(SortableAircraftItem[] result)
    {
        TimeSpan elapsedTimeSinceServerRequest = DateTime.UtcNow - _irlDateTime;
        // Extrapolated server time: a reply at 10:00 in-game followed by 90 real seconds gives
        // 10:01:30.
        DateTime updatedServerDatetime = _serverDateTime.Add(elapsedTimeSinceServerRequest);

        // Rebuilds only when the filter produced a different array or the grid is empty; otherwise
        // the existing entries are kept and only re-sorted. The loop visits every item but creates
        // entries for the first 16 only.
        if (_filteredAircraftItems != result || _currentAircraftListModeData.Grid.IsEmpty)
        {
            _pageIndex = 0;
            _filteredAircraftItems = result;
            _currentAircraftListModeData.Grid.Clear();
            _aircraftListEntries = new List<AircraftsListEntry>(result.Length);
            for (int i = 0; i < _filteredAircraftItems.Length; i++)
            {
                if (i < NAircraftMaxPerList)
                {
                    var infos = _currentAircraftListModeData.Grid.AddGameObject<AircraftsListEntry>(_currentAircraftListModeData.ItemPrefab);
                    // Each object is named with its list index; SortRule parses that name to keep
                    // grid order equal to filter order.
                    infos.Value.name = i.ToString();
                    _aircraftListEntries.Add(infos.Key);
                    infos.Key.SetAircraftProfileInfos(_filteredAircraftItems[i].AircraftProfile, updatedServerDatetime);
                }
            }
        }

        // Once the grid repositions, every created entry reveals its widgets.
        _currentAircraftListModeData.Grid.G_Grid.onReposition = ShowItemsAfterLoading;
        _currentAircraftListModeData.Grid.SetSortingMode(UIGrid.Sorting.Custom);
        _currentAircraftListModeData.Grid.SetCustomSorting(SortRule);
        _currentAircraftListModeData.Grid.ResetPosition();
        _currentAircraftListModeData.Grid.Sort();


        UpdateSavedFooters(Footer.CurrentFooterButtons);

        // Shows buy or rental wording depending on the current mode, but only for an empty list
        // right after the API reply.
        if (_aircraftListEntries.Count == 0 && _filterAppliedFromApiRequest)
        {
            _noPlanePopup.SetValues(_currentAircraftListModeData.AircraftOwnMode ==
                AircraftListModeData.OwnMode.Buy);
        }
        else
        {
            _noPlanePopup.gameObject.SetActive(false);
        }

        _wrongFiltersPopup.SetActive(result.Length == 0 && !_filterAppliedFromApiRequest);

        if (_filterAppliedFromApiRequest)
        {
            _filterAppliedFromApiRequest = false;
        }

        FullScreenLoader.FiniteLoader.StaticEndLoading();
    }

    private void ShowItemsAfterLoading()
    {
        foreach (AircraftsListEntry aircraftsListEntry in _aircraftListEntries)
        {
            aircraftsListEntry.EndLoading();
        }
    }

    /// <summary>
    /// Adds items from _pageIndex * 16 up to just before (_pageIndex + 1) * 16, one per frame. For
    /// page 1 that is indices 16 to 31, stopping early at the end of the array.
    /// </summary>
    private IEnumerator LoadNextAircrafts()
    {
        _loadingNextAircrafts = true;

        TimeSpan elapsedTimeSinceServerRequest = DateTime.UtcNow - _irlDateTime;
        DateTime updatedServerDatetime = _serverDateTime.Add(elapsedTimeSinceServerRequest);

        for (int i = _pageIndex * NAircraftMaxPerList; i < _filteredAircraftItems.Length; i++)
        {
            if (i < NAircraftMaxPerList * (_pageIndex + 1))
            {
                var infos = _currentAircraftListModeData.Grid.AddGameObject<AircraftsListEntry>(_currentAircraftListModeData.ItemPrefab);
                infos.Value.name = i.ToString();
                _aircraftListEntries.Add(infos.Key);
                infos.Key.SetAircraftProfileInfos(_filteredAircraftItems[i].AircraftProfile, updatedServerDatetime);
                yield return null;
            }
        }
        // Re-sorts and refreshes the scrollbar once the page is complete, then lifts the guard.
        _currentAircraftListModeData.Grid.Sort();
        _currentAircraftListModeData.Grid.RefreshScrollBar();
        _loadingNextAircrafts = false;
    }

    private int SortRule(Transform x, Transform y)
    {
        return (int.Parse(x.name) > int.Parse(y.name)) ? 1 : (-1);
    }

    private void ScrollChanged()
    {
        if (_loadingNextAircrafts)
        {
            return;
        }

        // Reads the vertical bar unless the layout is horizontal, and triggers at 80% of the
        // scroll range.
        if (((_currentAircraftListModeData.ListDisplayMode !=
              ListData.DisplayMode.Horizontal)
                ? _currentAircraftListModeData.Grid.G_ScrollView.verticalScrollBar.value
                : _currentAircraftListModeData.Grid.G_ScrollView.horizontalScrollBar.value) >= 0.8f)
        {
            // Equivalent to 16 * (_pageIndex + 1) < count, meaning items remain beyond those
            // loaded. With 40 items and _pageIndex 1: 48 < 56, so page 2 loads indices 32 to 39.
            // Next time 64 < 56 fails.
            if (NAircraftMaxPerList * (_pageIndex + 2) <
                _filteredAircraftItems.Length + NAircraftMaxPerList)
            {
                ++_pageIndex;
                StartCoroutine(LoadNextAircrafts());
            }
        }
    }

    private void RemoveListeners()
    {
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
        FooterSelectOwnModeButton.OnOwnModeChanged -= OnOwnModeChanged;
        FooterSelectHubButton.OnHubChanged -= _filter.HubChanged;
        AM.API.Aircrafts.OnAllAircraftsOptimizedRequestFinished -= OnAircraftsRequestFinished;
        _filter.OnFilterChanged -= OnAircraftsListChanged;
    }

    protected override void Clean()
    {
        base.Clean();
        RemoveListeners();
    }

    private void OnDestroy()
    {
        // Releases the filter's own subscriptions, which Clean does not touch.
        _filter.RemoveListeners();
    }

    public void AircraftSold(int id)
    {
        // Removes the sold aircraft from the unfiltered source only; the displayed list is not
        // rebuilt here.
        _filter.savedContent = _filter.savedContent.Where(aircraft => aircraft.GetID() != id).ToList();
    }

    public override void StartAfterReset()
    {
        // The loader is started before the base reset, then listeners are rebound and the list is
        // reloaded.
        FullScreenLoader.FiniteLoader.StaticBeginLoading();
        base.StartAfterReset();
        InitFooterListeners();
        LoadAircrafts();
    }
}
