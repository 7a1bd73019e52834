/*
 * A popup that lets the player choose which of their aircraft a livery is applied to, loading the
 * aircraft list from the server one page at a time. InitWithParams takes the skin from the hash
 * and requests page one. Each page response appends grid items, and scrolling near the end
 * requests the next page. Selected ids build up in selectedAircraftIds, and RequestApplyLiveries
 * sends them with the select-all flag, then closes the popup and shows a reward if the server
 * succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using APIJSON.SKINSSHOP;
using Helper;
using I2.Loc;
using UnityEngine;

public class ApplyLiveries : AMPopupStandard
{
    [SerializeField] private GameObject _itemPrefab;
    [SerializeField] private GridWithScrollView _grid;
    [SerializeField] private UILabel _selectAllLabel;

    private int pageCount;
    /// <summary>
    /// Pages are 1-based, and only OnScrollChanged advances this.
    /// </summary>
    private int currentPage = 1;

    private Skin skin;

    public List<int> selectedAircraftIds { get; private set; }

    /// <summary>
    /// Running total of items loaded across all pages, compared against the selected count.
    /// </summary>
    private int _aircraftCount;
    
    /// <summary>
    /// True while every loaded aircraft is selected, which makes newly loaded pages auto-select; it
    /// is also sent with the apply request.
    /// </summary>
    private bool _sendAllAircraft;


    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        
        selectedAircraftIds = new List<int>();

        skin = (Skin)hash["skin"];

        // A retry re-requests whatever page currentPage points at.
        SetRetryAction(RequestAircraftList);
        
        RequestAircraftList();
    }
    
    private void RequestAircraftList()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        // The handler unsubscribes itself, so each request gets exactly one callback.
        AM.API.SkinsShop.OnAircraftsListRequestFinished += OnAircraftsListRequestFinished;
       
        AM.API.SkinsShop.RequestAircraftsList(currentPage, skin.aircraftListId);
    }

    void OnAircraftsListRequestFinished(APIJSON.SKINSSHOP.AircraftsListResult aircraftsList)
    {
        AM.API.SkinsShop.OnAircraftsListRequestFinished -= OnAircraftsListRequestFinished;

        // Status 0 means failure: the popup closes when the error popup closes.
        if (aircraftsList.status == 0) {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
            ErrorPopup.DisplayErrorFromServer(aircraftsList);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        pageCount = aircraftsList.paging.pageCount;

        // Names continue from earlier pages, for example 10 items loaded plus a page of 5 gives
        // names "10" to "14", which SortModelsRule relies on.
        var count = _aircraftCount;
        _aircraftCount += aircraftsList.playerAircrafts.Length;

        for (int i = 0; i < aircraftsList.playerAircrafts.Length; i++)
        {
            var item = _grid.AddGameObject<ApplyLiveryItem>(_itemPrefab);
            var aircraft = aircraftsList.playerAircrafts[i];
            item.Value.name = (count + i).ToString();
            
            item.Key.Init(aircraft,  LoadingHandler.Models.modelList.FirstOrDefault(x => x.id == skin.aircraftListId).name, () =>
            {
                // Passes the item's current selection state and aircraft id on click.
                SelectAircraft(item.Key.IsSelected, aircraft.id);
            }, aircraft.id);
        }

        // _aircraftCount has just grown, so SelectAll sees an incomplete selection and selects the
        // new page's items.
        if (_sendAllAircraft)
            SelectAll();

        UpdateSelectButton();

        _grid.SetSortingMode(UIGrid.Sorting.Custom);
        _grid.SetCustomSorting(SortModelsRule);

        if (currentPage == 1)
            _grid.ResetPosition();
        _grid.Sort();

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
        
    }

    /// <summary>
    /// Orders items by their numeric names; it never returns 0.
    /// </summary>
    int SortModelsRule(Transform x, Transform y)
    {
        if (int.Parse(x.name) > int.Parse(y.name))
            return 1;
        return -1;
    }

    private void SelectAircraft(bool isSelected, int id)
    {
        // The Contains checks keep the id list free of duplicates.
        if (isSelected && !selectedAircraftIds.Contains(id))
        {
            selectedAircraftIds.Add(id);
        }
        else if (!isSelected && selectedAircraftIds.Contains(id))
        {
            selectedAircraftIds.Remove(id);
        }

        UpdateSelectButton();
    }

    private void UpdateSelectButton()
    {
        // With 12 items loaded and 12 selected, the label offers to unselect all.
        if (selectedAircraftIds.Count == _aircraftCount)
        {
            _sendAllAircraft = true;
            _selectAllLabel.text = LocalizationManager.GetTermTranslation("Popup/ApplyLiveriesPopup/UnselectAll");
        }
        else
        {
            _sendAllAircraft = false;
            _selectAllLabel.text = LocalizationManager.GetTermTranslation("Popup/ApplyLiveriesPopup/SelectAll");
        }
    }

    public void SelectAll()
    {
        // If all are selected, only selected items get Select(); otherwise only unselected ones
        // do. Each resulting state is then recorded.
        var v = selectedAircraftIds.Count == _aircraftCount;

        foreach (var item in _grid.G_Grid.GetComponentsInChildren<ApplyLiveryItem>())
        {
            if (item.IsSelected != v)
                continue;
            item.Select();
            SelectAircraft(item.IsSelected, item.Id);
        }
        UpdateSelectButton();
    }


    public void OnScrollChanged()
    {
        // Loads the next page once the scrollbar reaches 70%, if more pages remain and no loader
        // is running.
        if (_grid.G_ScrollView.horizontalScrollBar.value >= 0.7f && currentPage < pageCount && !FullScreenLoader.BasicLoader.IsLoading)
        {
            currentPage++;
            RequestAircraftList();
        }
    }


    public void RequestApplyLiveries()
    {
        FullScreenLoader.InfiniteLoader.StaticBeginLoading();
        AM.API.SkinsShop.OnApplySkinRequestFinished += OnApplySkinRequestFinished;

        AM.API.SkinsShop.RequestApplySkin(skin.id, _sendAllAircraft, selectedAircraftIds);
    }

    void OnApplySkinRequestFinished(APIJSON.GLOBAL.BaseMessage message)
    {
        AM.API.SkinsShop.OnApplySkinRequestFinished -= OnApplySkinRequestFinished;
        FullScreenLoader.InfiniteLoader.StaticEndLoading();

        // On failure the popup stays open so the player can try again.
        if(message.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(message);
            return;
        }

        AMPopupManager.ClosePopup();
        RewardPopupManager.ShowLiveryReward(skin.picture.GetDefaultResolution(), LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/LiveryApply/Title"), LocalizationManager.GetTermTranslation("MicroPopup/RewardPopup/LiveryApply/Description"));
    }
}
