/*
 * Lists the lines a hub can still open toward one country and leads the player to buy one.
 * InitWithParams reads the hub, country and optional aircraft from the hashtable, subscribes
 * OnLinesLoaded and sends the request. That one-shot handler either shows the all-lines-bought
 * panel or hands the lines to the inherited paging and filter setup. Each element's purchase
 * button goes through a category check that may put a confirmation popup before the buy recap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.AIRCRAFTS;
using APIJSON.BFA_HUBS;
using APIJSON.COUNTRY;
using APIJSON.LINE;
using UnityEngine;
using Object = System.Object;
using Hub = APIJSON.BFA_HUBS.Hub;
using Country = APIJSON.COUNTRY.Country;

public class LineCreationLineSelection : AMPopupWithBigList<LineCreationLineElement, OpenHubLineLine, SortableLineItem>
{
    
#region Variables
    
    /// <summary>
    /// Handed to the base list through GetFilter, and its ReferralAircraft is passed to every
    /// element in InitNewFilteredItem.
    /// </summary>
    private readonly LineCreationListFilterHandler _filter = new LineCreationListFilterHandler();

    [Header("Warning popup")] 
    [SerializeField] private ConfirmationPopup _warningPopup;
                     
    [Header("All lines already bought")] 
    [SerializeField] private GameObject _allLinesAlreadyBoughtPopup;
    [SerializeField] private UILabel _allLinesAlreadyBoughtLabel;

    private Hub _hub;
    private Country _country;
    private OpenHubLineLine[] _lines;
    
#endregion

#region Initialization/Destruction

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        _hub     = (Hub)     hash["hub"];
        _country = (Country) hash["country"];

        // The field is static, so the chosen aircraft's model id, or -1 when no aircraft was
        // passed, is read by the footer button outside this popup.
        if (hash["aircraft"] != null)
            FooterSelectAircraftModelButton.referenceAircraftID = ((APIJSON.BFA_AIRCRAFT.SimpleAircraftProfile) hash["aircraft"]).model.id;
        else
            FooterSelectAircraftModelButton.referenceAircraftID = -1;

        // Subscribed before the first request is sent; OnLinesLoaded and Clean both remove it
        // again.
        AM.API.Lines.OnLinesCountryRequestFinished += OnLinesLoaded;

        SetRetryAction(RequestRoutes);
        RequestRoutes();

        InitializeFilters();
    }

    private void OnDestroy()
    {
        _filter.RemoveListeners();
    }

    private void RequestRoutes()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        AM.API.Lines.RequestLinesCountry(_hub.id, _country.id);
    }

    private void InitializeFilters()
    {
        _filter.nameFilter = string.Empty;
        _filter.typeFilter = 0; // TYPE_FILTER.ALL: the footer list's first choice
    }

    private void OnLinesLoaded(OpenHubLine linesToBuy)
    {
        // Unsubscribes first, so the handler runs once per subscription.
        AM.API.Lines.OnLinesCountryRequestFinished -= OnLinesLoaded;

        _lines = linesToBuy.list;

        // A null or empty list means nothing is left to open; otherwise the panel from an earlier
        // result is hidden and the lines feed the base class paging and filters.
        if (_lines == null || _lines.Length == 0)
            OpenAllLinesAlreadyBought();
        else
        {
            _allLinesAlreadyBoughtPopup.SetActive(false);

            SetTotalPageCount(_lines);
            InitializeFilterData(_lines);

        }
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }
    
    private void OpenAllLinesAlreadyBought()
    {
        // Sets the default style and calls base.SetFooter directly, skipping this class's
        // override, which would force the create_route style.
        footerStyle = "default";
        base.SetFooter();
        
        _allLinesAlreadyBoughtPopup.SetActive(true);
        // Example: with hub IATA ABC, #HUB in the translated text becomes ABC, and #COUNTRY
        // becomes the country's name.
        _allLinesAlreadyBoughtLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupLineCreationLineSelection/AllLinesAlreadyBought/Desc")
                .Replace("#HUB", _hub.airport.iata).Replace("#COUNTRY", _country.name);
        
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

#endregion
    
#region Footer/Filters

    protected override void SetFooter()
    {
        footerStyle = "create_route";
        base.SetFooter();
    }

    public override void ResetFilters()
    {
        base.ResetFilters();
        // Runs this popup's filter again after the base reset.
        _filter.ApplyFilter();
    }
    
#endregion

#region Line Call-Outs

    private void SelectLineToPurchase(SortableLineItem line)
    {
        if(NeedToShowWarningPopup(line))
            ShowWarningPopup(line);
        else
            ShowPurchaseRecap(line);
    }

    private void ShowPurchaseRecap(SortableLineItem line)
    {
        var hash = new Hashtable {{"hub", _hub}, {"country", _country}, {"line", line.LineProfile}};
        PopupOpener.HashOpenLineCreationBuyRecap(hash, false, false, true, true);
    }

    private bool NeedToShowWarningPopup(SortableLineItem lineItem)
    {
        // Warns when the line's category is below the hub airport's: category 2 against a hub of 4
        // warns, while 4 against 4 goes straight to the recap.
        return lineItem.GetCategory() < _hub.airport.category;
    }
    
    private void ShowWarningPopup(SortableLineItem lineItem)
    {
        _warningPopup.UpdatePopupContentLabelWithKey("Popup/PopupLineCreationLineSelection/WarningPanel/Description");
        _warningPopup.UpdatePopupButtonLabelsWithKeys("BaseTranslation/Confirm", "BaseTranslation/Cancel");
        _warningPopup.Open("BaseTranslation/Warning");
        // Confirm closes the popup and opens the recap for the same line; cancel only closes it.
        _warningPopup.SetAction1(() =>
                                 {
                                     _warningPopup.Close();
                                     ShowPurchaseRecap(lineItem);
                                 });
        _warningPopup.SetAction2(() =>
                                 {
                                     _warningPopup.Close();
                                 });
    }

#endregion
    
#region Line Popup Overrides

    protected override void Clean()
    {
        base.Clean();
        // Also removes the lines subscription here, which covers a close before the response
        // arrives.
        AM.API.Lines.OnLinesCountryRequestFinished -= OnLinesLoaded;
    }

    protected override void InitNewFilteredItem(KeyValuePair<LineCreationLineElement, GameObject> entry, SortableLineItem line)
    {
        entry.Key.Init(_country, line.LineProfile, _filter.ReferralAircraft);
        var sortableLineElement = line;
        // Each element's purchase button gets a delegate bound to its own line.
        EventDelegate.Add(entry.Key.PurchaseButton.onClick, () => SelectLineToPurchase(sortableLineElement));
    }

    protected override FilterHandler<SortableLineItem> GetFilter()
    {
        return _filter;
    }

    protected override SortableLineItem NewSortableElement(OpenHubLineLine line)
    {
        return new SortableLineItem(line);
    }
    
#endregion


}
