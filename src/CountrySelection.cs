/*
 * Loads one continent's countries from the API, lists them in a horizontal or vertical layout, and
 * raises OnCountrySelected when one is tapped. Initialize must run first: it caches the grid and
 * scroll view references, subscribes to the country response and the footer display toggle, then
 * sends the request. The response handler sorts the countries by name and picks a layout. Each
 * layout build clears the other grid, adds one item per frame, then repositions the grid, whose
 * reposition callback ends item loading and hides the full-screen loader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
// using API_SERVICES;
// using APIJSON.AIRPORT;
using APIJSON;
using APIJSON.COUNTRY;
using System.Linq;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_AIRCRAFT;
using Country = APIJSON.COUNTRY.Country;
using I2.Loc;
using DG.Tweening;

public class CountrySelection : MonoBehaviour
{
    [Header("Horizontal & vertical lists")]
    [SerializeField] protected ListData HorizontalListData;
    [SerializeField] protected ListData VerticalListData;
    /// <summary>
    /// Popup whose footers are searched for the display switch button so its state can match the
    /// saved layout.
    /// </summary>
    [SerializeField] AMPopup _parentPopup;

    #region Properties

    /// <summary>
    /// The table carries the keys "hub", "country" and "aircraft", filled in SelectCountry.
    /// </summary>
    public delegate void OnCountrySelectedHandler(Hashtable hash);

    public event OnCountrySelectedHandler OnCountrySelected;

    #endregion

    #region Privates and Publics fields
    Hub _hub;
    string _continent;
    SimpleAircraftProfile _aircraft;

    /// <summary>
    /// OrderBy is deferred, so the sort runs again each time CreateItems enumerates this sequence.
    /// </summary>
    IOrderedEnumerable<Country> countries;

    bool _isHorizontal;

    UIGrid _horizontalGrid;
    UIScrollView _horizontalScrollView;

    UIGrid _verticalGrid;
    UIScrollView _verticalScrollView;

    /// <summary>
    /// Items built by the current layout pass; DisplayItems calls EndLoading on each one.
    /// </summary>
    List<LineCreationCountryElement> elements;
    #endregion

    #region Private methods

    void CountrySelected(Hashtable hash)
    {
        OnCountrySelected?.Invoke(hash);
    }

    #endregion

    #region Public methods

    public void Initialize(Hub hub, string continent, SimpleAircraftProfile aircraft)
    {
        _hub = hub;
        _continent = continent;
        _aircraft = aircraft;

        _horizontalGrid = HorizontalListData.Grid.G_Grid;
        _horizontalScrollView = HorizontalListData.Grid.G_ScrollView;
        _verticalGrid = VerticalListData.Grid.G_Grid;
        _verticalScrollView = VerticalListData.Grid.G_ScrollView;

        // Both subscriptions are removed in Unsubscribe; the country one is also removed by the
        // handler itself once a response arrives.
        AM.API.Country.OnCountryRequestFinished += OnCountryFinished;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;

        RequestCountry(continent);
    }

    /// <summary>
    /// Requests the country from API.
    /// </summary>
    /// <param name="continent">Continent to request.</param>
    public void RequestCountry(string continent)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Country.RequestCountry(continent);
    }

    /// <summary>
    /// Orders the received countries and displays them
    /// </summary>
    /// <param name="continents">Made by API</param>
    private void OnCountryFinished(Continents continents)
    {
        // Unsubscribes before anything else, so a later RequestCountry call gets no handling here
        // unless the handler is subscribed again.
        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;

        // A status of 0 is handled as failure: the loader is hidden, the server error is shown,
        // and closing the error popup closes the current popup too.
        if (continents.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
            ErrorPopup.DisplayErrorFromServer(continents);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        // Only the first entry of the response list is used.
        countries = continents.list[0].countries.OrderBy(x => x.name);

        elements = new List<LineCreationCountryElement>();

        if (!API_AM_Info.IsInTuto)
        {
            // The saved preference is keyed by the runtime class name, so a subclass stores its
            // own choice.
            OnDisplayModeChanged(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) == ListData.DisplayMode.Horizontal);

            List<FooterButtonBehaviour> footers = _parentPopup.GetFooters();
            for (int i = 0; i < footers.Count; i++)
            {
                // Exact type match, so subclasses of FooterSwitchDisplayButton are skipped;
                // ForceState gets true when the saved mode is Vertical.
                if (footers[i].GetType() == typeof(FooterSwitchDisplayButton))
                {
                    ((FooterSwitchDisplayButton)footers[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) == ListData.DisplayMode.Vertical);
                }
            }
        }
        else
        {
            // During the tutorial the horizontal layout is always used.
            OnDisplayModeChanged(true);
        }
    }

    /// <summary>
    /// Yields after each item, so 40 countries are spread over 40 frames; the loader stays up until
    /// DisplayItems runs.
    /// </summary>
    private IEnumerator CreateItems(ListData.DisplayMode displayMode)
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");

        UIGrid grid = displayMode == ListData.DisplayMode.Horizontal ? _horizontalGrid : _verticalGrid;
        GameObject countryPrefab = displayMode == ListData.DisplayMode.Horizontal ? HorizontalListData.ItemPrefab : VerticalListData.ItemPrefab;
        ListData list = displayMode == ListData.DisplayMode.Horizontal ? HorizontalListData : VerticalListData;
        list.Grid.Clear();

        foreach (var country in countries)
        {
            LineCreationCountryElement instance = NGUITools.AddChild(grid.gameObject, countryPrefab).GetComponent<LineCreationCountryElement>();
            instance.Init(country);
            // Each foreach iteration has its own country variable, so every button selects the
            // country it was built for.
            instance.button.onClick.Add(new EventDelegate(delegate ()
            {
                SelectCountry(country);
            }));

            elements.Add(instance);
            yield return null;
        }

        StartCoroutine(UpdatePosition(displayMode));
    }

    void DisplayItems()
    {
        foreach (LineCreationCountryElement element in elements)
        {
            element.EndLoading();
        }

        FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
    }

    private IEnumerator UpdatePosition(ListData.DisplayMode displayMode)
    {
        UIGrid grid = displayMode == ListData.DisplayMode.Horizontal ? _horizontalGrid : _verticalGrid;
        UIScrollView currentScrollView = displayMode == ListData.DisplayMode.Horizontal ? _horizontalScrollView : _verticalScrollView;

        // Removing the callback from both grids before adding it to the active one keeps
        // DisplayItems registered once, on the grid being shown.
        _horizontalGrid.onReposition -= DisplayItems;
        _verticalGrid.onReposition -= DisplayItems;

        grid.onReposition += DisplayItems;

        grid.Reposition();

        _horizontalScrollView.gameObject.SetActive(displayMode == ListData.DisplayMode.Horizontal);
        _verticalScrollView.gameObject.SetActive(displayMode == ListData.DisplayMode.Vertical);

        // Waits one frame after activating the scroll view before resetting its scroll position.
        yield return null;

        currentScrollView.ResetPosition();
    }

    public void SelectCountry(Country country)
    {
        Hashtable hash = new Hashtable();

        hash.Add("hub", _hub);
        hash.Add("country", country);
        hash.Add("aircraft", _aircraft);

        CountrySelected(hash);
    }

    /// <summary>
    /// Re-adds only the display toggle handler; the country response handler is not restored here.
    /// </summary>
    public void StartAfterReset()
    {
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
    }

    /// <summary>
    /// Called by the footer toggle and internally; starts a fresh build of every country and saves
    /// the chosen mode each time.
    /// </summary>
    void OnDisplayModeChanged(bool horizontal)
    {
        if (horizontal)
        {
            _horizontalScrollView.gameObject.SetActive(true);
            _verticalScrollView.gameObject.SetActive(false);
            VerticalListData.Grid.Clear();
        }
        else
        {
            _verticalScrollView.gameObject.SetActive(true);
            _horizontalScrollView.gameObject.SetActive(false);
            HorizontalListData.Grid.Clear();
        }

        elements = new List<LineCreationCountryElement>();

        _isHorizontal = horizontal;
        StartCoroutine(CreateItems(horizontal ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical));

        SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name, horizontal ? ListData.DisplayMode.Horizontal : ListData.DisplayMode.Vertical);
    }

    /// <summary>
    /// Detaches both handlers; safe to call even if the country handler already removed itself.
    /// </summary>
    public void Unsubscribe()
    {
        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;

        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
    }

    #endregion
}
