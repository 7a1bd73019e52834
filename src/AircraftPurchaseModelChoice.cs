/*
 * Lists the aircraft models that can be bought or rented in one aircraft category, as entries in a
 * paged grid. InitWithParams reads the category, hub and route, sets the static footer references,
 * the own mode, the header and the filter handler, and then picks the grid for the saved display
 * mode before sending the request. The buying-list reply fills the filter handler's saved content
 * and then loads the footer's lines; the filter runs only after both have finished.
 * OnFilterChanged rebuilds the first page of 16 entries, and scrolling past 80% appends later
 * pages. Clean removes the static event handlers this popup attaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.AIRCRAFTS;
using APIJSON.BFA_HUBS;
using APIJSON.BFA_LINE;
using Hub = APIJSON.BFA_HUBS.Hub;
using I2.Loc;
using UnityEngine;

public class AircraftPurchaseModelChoice : AMPopupStandard
{
    /// <summary>
    /// Hub categories from HubMinCat up to but excluding HubMaxCat are mapped to a filter category
    /// in InitWithParams.
    /// </summary>
    private const int HubMaxCat = 10; 
    private const int HubMinCat = 1;
    
    private const string CargoAircraftType = "cargo";
    private const string ShortAircraftType = "short";
    private const string MiddleAircraftType = "middle";
    private const string LongAircraftType = "long";

    private const string CargoKey = "BaseTranslation/Cargo";
    private const string ShortKey = "BaseTranslation/ShortHaul";
    private const string MediumKey = "BaseTranslation/MediumHaul";
    private const string LongKey = "BaseTranslation/LongHaul";

    private const string NoPlaneForHubKey = "Popup/PopupAircraftPurchaseModelChoice/NoPlaneForHub";

    public Header.HeaderMenuInfo HeaderMenuInfoBuy;
    public Header.HeaderMenuInfo HeaderMenuInfoRental;

    /// <summary>
    /// One grid per combination of own mode and display mode; SelectAircraftModeData keeps a single
    /// one active.
    /// </summary>
    public AircraftListModeData[] AircraftsListModeDatases;

    [Header("No plane feedbacks")]
    [SerializeField] private GameObject _noPlaneEditFilterObject;
    [SerializeField] private GameObject _noPlaneForHubObject;
    [SerializeField] private UILabel _noPlaneForHubLabel;
    
    /// <summary>
    /// Page size used by every pagination calculation.
    /// </summary>
    private int MaxObjectList => 16;
    
    public ListData.DisplayMode displayMode;
    private AircraftListModeData _currentAircraftsListModeData;
    
    private AircraftListModeData.OwnMode _ownMode;
    private readonly AircraftPurchaseModelFilterHandler _filterHandler = new AircraftPurchaseModelFilterHandler();
    
    //For pagination
    private string _cat;
    
    private SortableAircraftModel[] filteredModels;
    private List<AircraftPurchaseEntry> aircraftPurchaseEntries;
    /// <summary>
    /// Static, so the last maximum discount received is shared by every instance and passed to each
    /// entry.
    /// </summary>
    private static float _maxDiscount;
    private int _pageIndex;
    private bool _cameFromHubSelection;
    /// <summary>
    /// Filter category derived from the hub; ShowNoPlaneFeedback compares the current filter
    /// against it.
    /// </summary>
    private int _initFilterCategory;

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _cat = hash["aircraftType"].ToString();

        Hub selectedHub = (Hub) hash["hub"];
        // The popup counts as opened from a hub only when a hub with a non-zero id was passed.
        _cameFromHubSelection = selectedHub != null && selectedHub.id != 0;
        _initFilterCategory = 0;
        if (_cameFromHubSelection && selectedHub.airport.category < HubMaxCat && selectedHub.airport.category >= HubMinCat)
        {
            // Maps hub category c to filter category 2c-1, so category 3 gives 5; categories
            // outside 1–9 leave the filter at 0.
            _initFilterCategory = selectedHub.airport.category * 2 -1;
        }
        
        // Static footer fields are shared state read by the entries and footer buttons; -1 marks
        // no reference hub or line.
        FooterSelectLineButton.referenceHubID = _cameFromHubSelection ? selectedHub.id : -1;
        
        FooterSelectCategoryButton.Category = _initFilterCategory;

        if (hash["route"] != null)
        {
            FooterSelectLineButton.referenceLineID = ((Route) hash["route"]).id;
        }
        else
        {
            FooterSelectLineButton.referenceLineID = -1;
        }
        
        // SetOwnMode must run before SetHeader and InitializeFilterHandler, which both read
        // _ownMode, and InitializeFilterHandler relies on FooterSelectCategoryButton.Category
        // having been set above.
        SetOwnMode();
        SetHeader();
        InitializeFilterHandler();
        InitFooterListeners();

        SelectAircraftModeData(_ownMode,
            SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name));
        
        // Brings the display switch button in line with the saved preference without a click.
        for (int i = 0; i < savedFooter.Count; i++)
        {
            if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
            {
                ((FooterSwitchDisplayButton)savedFooter[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) ==
                                                                       ListData.DisplayMode.Vertical);
            }
        }

        LoadAircrafts();
    }

    #region init
    /// <summary>
    /// Clean removes the footer listeners, so after a reset the header and footer listeners are
    /// applied again.
    /// </summary>
    public override void StartAfterReset()
    {
        base.StartAfterReset();
        
        SetHeader();
        InitFooterListeners();
    }
    
    private void SetHeader()
    {
        HeaderMenuInfo = _ownMode == AircraftListModeData.OwnMode.Buy ? HeaderMenuInfoBuy : HeaderMenuInfoRental;
        HeaderMenuInfo.Header = Header.MenuHeaderHandler.Instance;
        HeaderMenuInfo.ApplyHeader();
    }
    
    protected override void Clean()
    {
        base.Clean();
        FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
        AM.API.Aircrafts.OnAircraftBuyingListRequestFinished -= OnAircraftBuyingListRequestFinished;
        _filterHandler.OnFilterChanged -= OnFilterChanged;
        // Any mode grid may have had ShowItemsAfterLoading attached to its reposition event, so
        // all of them are unsubscribed.
        foreach (AircraftListModeData data in AircraftsListModeDatases)
        {
            data.Grid.G_Grid.onReposition -= ShowItemsAfterLoading;
        }
        FooterSelectLineButton.OnLoadLineFinished -= OnLineLoadedRequestFinished;
    }

    private void OnDestroy()
    {
        _filterHandler.RemoveListeners();
    }

    private static string GetAircraftCatTranslation(string cat)
    {
        switch (cat)
        {
            case CargoAircraftType:
                return LocalizationManager.GetTermTranslation(CargoKey);
            case ShortAircraftType:
                return LocalizationManager.GetTermTranslation(ShortKey);
            case MiddleAircraftType:
                return LocalizationManager.GetTermTranslation(MediumKey);
            case LongAircraftType:
                return LocalizationManager.GetTermTranslation(LongKey);
            // Unknown categories fall back to the short-haul translation.
            default:
                return LocalizationManager.GetTermTranslation(ShortKey);
        }
    }

    #endregion
    #region Sorting and displaying

    /// <summary>
    /// Numeric names compare as numbers, so "10" follows "9". A non-numeric x sorts first, and a
    /// numeric x against a non-numeric y sorts after it.
    /// </summary>
    private int SortGrid(Transform x, Transform y)
    {
        int tempX;
        if (int.TryParse(x.name, out tempX))
        {
            int tempY;
            if (int.TryParse(y.name, out tempY))
            {
                return tempX.CompareTo(tempY);
            }
            else
            {
                return 1;
            }
        }
        else
        {
            return -1;
        }
    }
    
    private void LoadNextAircrafts()
    {
        // Walks from the page start to the end of the array but adds only indices below the next
        // page start; with 40 models, page 1 adds 16–31.
        for (int i = _pageIndex * MaxObjectList; i < filteredModels.Length; ++i)
        {
            if (i < MaxObjectList * (_pageIndex + 1))
            {
                var aircraftPurchaseEntry = _currentAircraftsListModeData.Grid.AddGameObject<AircraftPurchaseEntry>(_currentAircraftsListModeData.ItemPrefab);
                // Naming the object after its index keeps list order when the grid sorts.
                aircraftPurchaseEntry.Value.name = i.ToString();
                aircraftPurchaseEntries.Add(aircraftPurchaseEntry.Key);
                //set infos
                aircraftPurchaseEntry.Key.SetAircraftInfos(filteredModels[i].aircraft,_filterHandler.distance, _filterHandler.lineCategory, FooterSelectLineButton.referenceHubID, _ownMode, _maxDiscount);
            }
        }
        // Sorting and then refreshing the scroll bar places the appended page after earlier ones
        // and updates the bar's range.
        _currentAircraftsListModeData.Grid.Sort();
        _currentAircraftsListModeData.Grid.RefreshScrollBar();
    }
    
    private void ShowItemsAfterLoading()
    {
        foreach (AircraftPurchaseEntry objet in aircraftPurchaseEntries)
        {
            objet.EndLoading();
        }

        // The full-screen loader stays up until the first reposition after entries are built.
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }
    
    private void ScrollChanged()
    {
        // Reads the bar matching the active grid's orientation, since only that bar has
        // ScrollChanged attached.
        float scrollBarvalue = _currentAircraftsListModeData.ListDisplayMode == ListData.DisplayMode.Horizontal
            ? _currentAircraftsListModeData.Grid.G_ScrollView.horizontalScrollBar.value
            : _currentAircraftsListModeData.Grid.G_ScrollView.verticalScrollBar.value;
        // Equivalent to 16*(_pageIndex+1) < Length, meaning another page exists. With 20 models,
        // page 1 loads items 16–19, then 48 < 36 stops.
        if (scrollBarvalue > .8f && MaxObjectList * (_pageIndex + 2) < filteredModels.Length + MaxObjectList)
        {
            ++_pageIndex;
            LoadNextAircrafts();
        }
    }
    #endregion

    private void ShowNoPlaneFeedback(bool show)
    {
        if (show)
        {
            // The hub-specific message shows only while the category filter is still the one
            // derived from the hub; after it changes, the edit-filter message shows instead.
            bool isHubSpecificFeedback = _cameFromHubSelection && _filterHandler.categoryFilter == _initFilterCategory;
            _noPlaneForHubObject.SetActive(isHubSpecificFeedback);
            _noPlaneEditFilterObject.SetActive(!isHubSpecificFeedback);
            
            if (isHubSpecificFeedback)
            {
                // "#CATEGORY" in the translated text is replaced by the translated name of the
                // requested aircraft type.
                _noPlaneForHubLabel.text = LocalizationManager.GetTermTranslation(NoPlaneForHubKey).Replace("#CATEGORY", GetAircraftCatTranslation(_cat));
            }
        }
        else
        {
            _noPlaneEditFilterObject.SetActive(false);
            _noPlaneForHubObject.SetActive(false);
        }
    }

    /// <summary>
    /// First line-selection button in the current footer, or null if there is none.
    /// </summary>
    private FooterSelectLineButton _footerSelectLineButton => (FooterSelectLineButton)Footer.CurrentFooterButtons.FirstOrDefault(x => x is FooterSelectLineButton);
    
    private void StartFooterLoadLineRequest()
    {
        // Subscribed before LoadLines so that a completion raised during the call still reaches
        // this popup.
        FooterSelectLineButton.OnLoadLineFinished += OnLineLoadedRequestFinished;
        _footerSelectLineButton.LoadLines();
    }

	private void OnLineLoadedRequestFinished()
	{
	    FooterSelectLineButton.OnLoadLineFinished -= OnLineLoadedRequestFinished;
		OnAllRequestsFinished();
	}

	private void OnAllRequestsFinished()
	{
		// On the next grid reposition, entries end their loading state and the loader closes; this
		// runs only once the aircraft list and the lines have both loaded.
		_currentAircraftsListModeData.Grid.G_Grid.onReposition += ShowItemsAfterLoading;
	    _filterHandler.ApplyFilter();
	}

    #region buyAircraft
    private void LoadAircrafts()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.OnAircraftBuyingListRequestFinished += OnAircraftBuyingListRequestFinished;

        // The retry action resends only the request; the reply handler is subscribed once here.
        SetRetryAction(RequestAircrafts);
        RequestAircrafts();
    }
    
    private void RequestAircrafts()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.Aircrafts.RequestAircraftBuyingList(_cat);
    }

    private void OnAircraftBuyingListRequestFinished(AircraftBuyList aircraftBuyList)
    {
        AM.API.Aircrafts.OnAircraftBuyingListRequestFinished -= OnAircraftBuyingListRequestFinished;
        
        // Status 0 marks a failed reply: the loader is ended, the server error is shown, and the
        // popup closes along with it.
        if (aircraftBuyList.status == 0)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            
            ErrorPopup.DisplayErrorFromServer(aircraftBuyList);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
        }
        else
        {
            aircraftPurchaseEntries = new List<AircraftPurchaseEntry>();
            _maxDiscount = (float) aircraftBuyList.data.discountMax;
            // Page index and entry list are reset so the new list is built from the first page.
            _pageIndex = 0;
            _filterHandler.savedContent.Clear();
            
            // fill the complete list
            foreach (Aircraft aircraft in aircraftBuyList.aircrafts)
            {
                _filterHandler.savedContent.Add(new SortableAircraftModel(aircraft));
            }
            
            // Filtering is deferred until the footer's lines finish loading; see
            // OnLineLoadedRequestFinished.
            StartFooterLoadLineRequest();
        }
    }
    private void InitializeFilterHandler()
    {
        // Filters start from defaults, with category and type taken from the static footer
        // buttons, which are set before this runs.
        _filterHandler.nameFilter = "";
        _filterHandler.distance = 0;
        _filterHandler.savedContent = new List<SortableAircraftModel>();
        _filterHandler.ownMode = _ownMode;
        _filterHandler.categoryFilter = FooterSelectCategoryButton.Category;
        _filterHandler.typeFilter = FooterSelectFilterTypeButton.FilterType;
    }
    #endregion
    
    private void InitFooterListeners()
    {
        _filterHandler.OnFilterChanged += OnFilterChanged;
        FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
    }

    protected override void SetFooter()
    {
        // The style must be set before the base call builds the footer.
        footerStyle = "buy_aircraft";
        base.SetFooter();
    }
    
    public override void ResetFilters()
    {
        base.ResetFilters();
        // Reapplying the filter after the base reset rebuilds the list with the reset filters.
        _filterHandler.ApplyFilter();
    }
    #region callbacks

    private void OnDisplayModeChanged(bool state)
    {
        // A true state selects the horizontal grid and false the vertical one, and the same choice
        // is saved per popup class for the next opening.
        SelectAircraftModeData(_ownMode, !state ? ListData.DisplayMode.Vertical:ListData.DisplayMode.Horizontal);
        SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name, state ? ListData.DisplayMode.Horizontal:ListData.DisplayMode.Vertical);
    }
    
    private void OnFilterChanged(SortableAircraftModel[] content)
    {
        // Rebuilds only when a different array arrives or the grid is empty, as after a mode
        // switch has cleared it; otherwise the current entries stay and only the feedback and
        // layout are refreshed.
        if (filteredModels != content || _currentAircraftsListModeData.Grid.IsEmpty)
        {
            _pageIndex = 0;
            filteredModels = content;
            _currentAircraftsListModeData.Grid.Clear();
            aircraftPurchaseEntries = new List<AircraftPurchaseEntry>();
            for (int i = 0; i < filteredModels.Length; ++i)
            {
                // Only the first page of 16 is built here; ScrollChanged adds the rest.
                if (i < MaxObjectList)
                {
                    var newAircraftPurchaseEntry = _currentAircraftsListModeData.Grid.AddGameObject<AircraftPurchaseEntry>(_currentAircraftsListModeData.ItemPrefab);
                    newAircraftPurchaseEntry.Key.SetAircraftInfos(filteredModels[i].aircraft, _filterHandler.distance, _filterHandler.categoryFilter, FooterSelectLineButton.referenceHubID, _ownMode, _maxDiscount);
                    newAircraftPurchaseEntry.Value.name = i.ToString(); // to sort
                    aircraftPurchaseEntries.Add(newAircraftPurchaseEntry.Key);
                }
            }
        }

        ShowNoPlaneFeedback(filteredModels.Length == 0);
        // Removing before adding keeps a single ShowItemsAfterLoading subscription however often
        // the filter changes.
        _currentAircraftsListModeData.Grid.G_Grid.onReposition -= ShowItemsAfterLoading;
        _currentAircraftsListModeData.Grid.G_Grid.onReposition += ShowItemsAfterLoading;
        _currentAircraftsListModeData.Grid.ResetPosition();
        _currentAircraftsListModeData.Grid.Sort();
        UpdateSavedFooters(Footer.CurrentFooterButtons);
    }
    #endregion

    #region Rental aircraft
    
    private void SetOwnMode()
    {
        if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
        {
            _ownMode = AircraftListModeData.OwnMode.Buy;
        }
        else
        {
            _ownMode = AircraftListModeData.OwnMode.Rental;
        }
        // The filter handler gets the mode too, so filtering follows buy or rental.
        _filterHandler.ownMode = _ownMode;
    }

    #endregion

    #region Activation

    private void SelectAircraftModeData(AircraftListModeData.OwnMode aircraftOwnMode, ListData.DisplayMode listDisplayMode)
    {
        // Scroll listeners are taken off the previous grid first, so a hidden grid cannot trigger
        // paging.
        if (_currentAircraftsListModeData != null)
        {
            if (_currentAircraftsListModeData.Grid.G_ScrollView.horizontalScrollBar != null)
            {
                EventDelegate.Remove(_currentAircraftsListModeData.Grid.G_ScrollView.horizontalScrollBar.onChange, ScrollChanged);
            }
            if (_currentAircraftsListModeData.Grid.G_ScrollView.verticalScrollBar != null)
            {
                EventDelegate.Remove(_currentAircraftsListModeData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
            }
        }

        foreach (AircraftListModeData data in AircraftsListModeDatases)
        {
            // The matching grid becomes current; every other grid is emptied and hidden.
            if (data.AircraftOwnMode == aircraftOwnMode && data.ListDisplayMode == listDisplayMode)
            {
                _currentAircraftsListModeData = data;
            }
            else
            {
                data.Grid.Clear();
                data.Grid.SetActive(false);
            }
        }

        if (_currentAircraftsListModeData.ListDisplayMode == ListData.DisplayMode.Horizontal)
        {
            EventDelegate.Add(_currentAircraftsListModeData.Grid.G_ScrollView.horizontalScrollBar.onChange, ScrollChanged);
        }
        else
        {
            EventDelegate.Add(_currentAircraftsListModeData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
        }

        // Paging restarts from page 0, and the filter runs again to fill the newly active grid.
        _pageIndex = 0;
        _currentAircraftsListModeData.Grid.SetActive(true);
        _filterHandler.ApplyFilter();
        _currentAircraftsListModeData.Grid.RefreshScrollBar();
        _currentAircraftsListModeData.Grid.ResetPosition();
    }
    #endregion
}
