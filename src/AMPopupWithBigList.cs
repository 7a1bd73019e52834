/*
 * Shows a filtered collection in one of two grids, horizontal or vertical, and creates the item
 * objects 14 at a time instead of all at once. SetParameters must run first: it caches each grid
 * and scroll view, hooks both scroll bars and picks the display mode saved for this popup type.
 * InitializeFilterData fills the filter from API objects and subscribes to filter and
 * display-switch events. OnListChanged then rebuilds the shown grid with its first page.
 * ScrollChanged adds later pages through LoadNextPage once the scroll bar passes 0.8. Each page
 * ends in UpdatePosition, which repositions the grid and clears the _loading flag that blocks
 * overlapping loads.
 */
using System.Collections;
using System.Collections.Generic;
// using Utility;

public abstract class AMPopupWithBigList<TElement, TApiObject, TSortableElement> : AMPopupStandard
    where TElement : ListElement where TSortableElement : SortableContent
{
    /// <summary>
    /// Page size shared by page counting, page slicing and the first page built in OnListChanged.
    /// </summary>
    private const int NumberOfLinesDisplayedPerPage = 14;

    #region Lists

    [UnityEngine.Header("Horizontal & vertical lists")]
    [UnityEngine.SerializeField]
    protected ListData HorizontalListData;
    private UIGrid _horizontalGrid;
    private UIScrollView _horizontalScrollView;
    [UnityEngine.SerializeField]
    protected ListData VerticalListData;
    private UIGrid _verticalGrid;
    private UIScrollView _verticalScrollView;
    /// <summary>
    /// Decided by reference: the displayed list is whichever ListData _currentListData points at.
    /// </summary>
    private bool HorizontalListDisplayed { get { return _currentListData == HorizontalListData; } }
    private ListData _currentListData;

    /// <summary>
    /// Number of pages already created in each grid; OnListChanged sets the displayed one to 1 and
    /// the other to 0.
    /// </summary>
    private int _currentHorizontalPage;
    private int _currentVerticalPage;
    private int _totalPageCount;

    #endregion

    #region Popup Elements

    [UnityEngine.Header("Popup")]
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _noElementEditFiltersPopup;

    #endregion

    /// <summary>
    /// Components created for the current grid, in creation order; replaced with a new list on
    /// every mode switch or rebuild.
    /// </summary>
    protected List<TElement> Items;
    /// <summary>
    /// Current filter result; page p holds indices 14*p to 14*p+13.
    /// </summary>
    protected TSortableElement[] FilteredLineItems;

    /// <summary>
    /// Fills one freshly created grid entry (component and its game object) with the data of one
    /// filtered element.
    /// </summary>
    protected abstract void
        InitNewFilteredItem(KeyValuePair<TElement, UnityEngine.GameObject> entry, TSortableElement sortableElement);

    protected abstract FilterHandler<TSortableElement> GetFilter();
    protected abstract TSortableElement NewSortableElement(TApiObject apiObject);

    public override void SetParameters()
    {
        base.SetParameters();

        // The loader started here is ended by ShowItemsAfterRepositioning, or killed by
        // OnListChanged when the result is empty.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        _horizontalGrid = HorizontalListData.Grid.G_Grid;
        _horizontalScrollView = HorizontalListData.Grid.G_ScrollView;
        EventDelegate.Add(_horizontalScrollView.horizontalScrollBar.onChange, ScrollChanged);
        _verticalGrid = VerticalListData.Grid.G_Grid;
        _verticalScrollView = VerticalListData.Grid.G_ScrollView;
        EventDelegate.Add(_verticalScrollView.verticalScrollBar.onChange, ScrollChanged);

        // The preference is stored per concrete popup type; any value other than Horizontal
        // selects the vertical list.
        SwitchDisplayMode(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) ==
            ListData.DisplayMode.Horizontal);

        for (var i = 0; i < savedFooter.Count; i++)
        {
            // Exact type match, so subclasses of the switch button are skipped; the button is
            // forced to true when the saved mode is vertical.
            if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
            {
                ((FooterSwitchDisplayButton)savedFooter[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) ==
                    ListData.DisplayMode.Vertical);
            }
        }
    }

    protected void SetTotalPageCount(IReadOnlyCollection<object> currentLinesArray)
    {
        // Ceiling division: 30 items give 30/14 = 2 plus 1 for the remainder, so 3 pages; 28 give
        // 2; 0 give 0.
        _totalPageCount = currentLinesArray.Count / NumberOfLinesDisplayedPerPage +
                          (currentLinesArray.Count % NumberOfLinesDisplayedPerPage == 0 ? 0 : 1);
    }

    private IEnumerator LoadNextPage(bool horizontal, bool loadEverythingInOneFrame)
    {
        _loading = true;

        var currentPage = horizontal ? _currentHorizontalPage : _currentVerticalPage;
        var currentGridWithScrollView = _currentListData.Grid;
        //The last page will not be full
        var itemsCountForThisPage = NumberOfLinesDisplayedPerPage;
        // Can be negative once every item already exists, hence the clamp to 0 below; with 30
        // items and page 2 it is 30 - 28 = 2.
        var remainingItemsCount = FilteredLineItems.Length - NumberOfLinesDisplayedPerPage * currentPage;
        if (remainingItemsCount < itemsCountForThisPage)
        {
            itemsCountForThisPage = UnityEngine.Mathf.Max(remainingItemsCount, 0);
        }

        for (var i = 0; i < itemsCountForThisPage; i++)
        {
            var entry = currentGridWithScrollView.AddGameObject<TElement>(_currentListData.ItemPrefab);
            // Names restart at 0 on every page, since i counts within the page.
            entry.Value.name = i.ToString();
            Items.Add(entry.Key);
            InitNewFilteredItem(entry, FilteredLineItems[NumberOfLinesDisplayedPerPage * currentPage + i]);

            // Scroll-triggered loads spread creation over frames, one item per frame; the first
            // vertical page is built in a single frame.
            if (!loadEverythingInOneFrame)
            {
                yield return null;
            }
        }

        if (horizontal)
        {
            _currentHorizontalPage++;
        }
        else
        {
            _currentVerticalPage++;
        }

        // _loading stays true until UpdatePosition finishes, so ScrollChanged cannot start another
        // page meanwhile.
        StartCoroutine(UpdatePosition(horizontal));
        yield return null;
    }

    private IEnumerator UpdatePosition(bool horizontal)
    {
        var grid = horizontal ? _horizontalGrid : _verticalGrid;
        var currentScrollView = horizontal ? _horizontalScrollView : _verticalScrollView;

        //Remove it before maybe adding it a second time to be sure that we added it before repositioning
        grid.onReposition -= ShowItemsAfterRepositioning;
        grid.onReposition += ShowItemsAfterRepositioning;
        // The handler is subscribed exactly once before Reposition, so ShowItemsAfterRepositioning
        // runs when the grid finishes.
        grid.Reposition();

        var currentPage = horizontal ? _currentHorizontalPage : _currentVerticalPage;
        yield return null;
        // Only after the first page is the scroll view sent back to its start; later pages keep
        // the user's scroll position.
        if (currentPage == 1)
        {
            currentScrollView.ResetPosition();
        }
        _loading = false;
    }

    /// <summary>
    /// Called by the grid's onReposition; reveals every created item and ends the loader begun in
    /// SetParameters.
    /// </summary>
    private void ShowItemsAfterRepositioning()
    {
        foreach (var item in Items)
        {
            item.EndLoading();
        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    private void ScrollChanged()
    {
        var horizontal = HorizontalListDisplayed;
        var scrollBarValue = horizontal
            ? _horizontalScrollView.horizontalScrollBar.value
            : _verticalScrollView.verticalScrollBar.value;
        var currentPage = horizontal ? _currentHorizontalPage : _currentVerticalPage;

        // Loads only near the end of the list (value 0.8 or more), never during another load, and
        // only while pages remain: with 3 pages, a counter of 3 stops it.
        if (scrollBarValue < 0.8f || _loading || currentPage >= _totalPageCount)
        {
            return;
        }

        StartCoroutine(LoadNextPage(horizontal, false));
    }

    /// <summary>
    /// If we're switching to vertical mode and the page for it isn't created yet, create it
    /// </summary>
    private bool NeedToLoadFirstVerticalPage(bool state)
    {
        // state false means the vertical list was chosen.
        return !state && _currentVerticalPage == 0;
    }

    private void LoadNextVerticalPage()
    {
        StartCoroutine(LoadNextPage(false, true));
    }

    private void SwitchDisplayMode(bool horizontal)
    {
        // Page counters are not touched here; OnListChanged resets them.
        _currentListData = horizontal ? HorizontalListData : VerticalListData;

        if (horizontal)
        {
            _horizontalScrollView.gameObject.SetActive(true);
            _verticalScrollView.gameObject.SetActive(false);
            // The list being hidden is cleared, so only the shown grid holds objects.
            VerticalListData.Grid.Clear();
        }
        else
        {
            _verticalScrollView.gameObject.SetActive(true);
            _horizontalScrollView.gameObject.SetActive(false);
            HorizontalListData.Grid.Clear();
        }

        Items = new List<TElement>();
        SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name,
            horizontal ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical);
    }

    /// <summary>
    /// Makes one sortable element per API object, in input order, then keeps the filter's first
    /// result.
    /// </summary>
    protected void InitializeFilterData(IReadOnlyCollection<TApiObject> apiObjects)
    {
        var filter = GetFilter();
        filter.savedContent = new List<TSortableElement>(apiObjects.Count);
        Items = new List<TElement>();

        foreach (var apiObject in apiObjects)
        {
            filter.savedContent.Add(NewSortableElement(apiObject));
        }

        // The button event is static; Clean removes both subscriptions and StartAfterReset adds
        // them again.
        filter.OnFilterChanged += OnListChanged;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
        FilteredLineItems = filter.ApplyFilter();
    }

    /// <summary>
    /// Called with the new mode; true selects horizontal.
    /// </summary>
    private void OnDisplayModeChanged(bool state)
    {
        SwitchDisplayMode(state);

        // The vertical page is built synchronously in one frame, so the vertical grid is no longer
        // empty when OnListChanged runs.
        if (NeedToLoadFirstVerticalPage(state))
            LoadNextVerticalPage();

        // Passing the same array means OnListChanged rebuilds only if the newly shown grid is
        // empty, for example the horizontal grid cleared by an earlier switch.
        OnListChanged(FilteredLineItems);
    }

    private void OnListChanged(TSortableElement[] result)
    {
        _loading = true;
        var current = _currentListData.Grid;
        // Reference comparison: a new filter array or an empty grid triggers a rebuild; otherwise
        // the existing objects stay and only counters and layout are refreshed.
        if (FilteredLineItems != result || current.IsEmpty)
        {
            FilteredLineItems = result;
            current.Clear();
            Items = new List<TElement>(result.Length);

            if (FilteredLineItems.Length == 0)
            {
                if (_noElementEditFiltersPopup)
                {
                    _noElementEditFiltersPopup.SetActive(true);
                }
                FullScreenLoader.InfiniteLoader.StaticKillLoading();
                return;
            }

            if (_noElementEditFiltersPopup)
            {
                _noElementEditFiltersPopup.SetActive(false);
            }

            // Only the first page, at most 14 items, is created here; the rest come from
            // scrolling.
            for (var i = 0; i < FilteredLineItems.Length; i++)
            {
                if (i >= NumberOfLinesDisplayedPerPage)
                {
                    break;
                }
                var entry = current.AddGameObject<TElement>(_currentListData.ItemPrefab);
                entry.Value.name = i.ToString();
                Items.Add(entry.Key);
                InitNewFilteredItem(entry, FilteredLineItems[i]);
            }
        }
        _currentHorizontalPage = HorizontalListDisplayed ? 1 : 0;
        _currentVerticalPage = HorizontalListDisplayed ? 0 : 1;
        UpdateSavedFooters(Footer.CurrentFooterButtons);
        SetTotalPageCount(FilteredLineItems);

        // Removes the handler from both grids; UpdatePosition then adds it back only on the
        // displayed one.
        _verticalGrid.onReposition -= ShowItemsAfterRepositioning;
        _horizontalGrid.onReposition -= ShowItemsAfterRepositioning;
        StartCoroutine(UpdatePosition(HorizontalListDisplayed));
    }

    protected override void Clean()
    {
        // Removed before the base class clears the saved footer buttons; the matching additions
        // are in StartAfterReset.
        GetFilter().OnFilterChanged -= OnListChanged;
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
        base.Clean();
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();

        GetFilter().OnFilterChanged += OnListChanged;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
    }
}
