/*
 * Shows the player's paged livery sales history and a gauge of progress toward the next reward
 * gate. Init chooses the horizontal list, which clears and hides the other lists, hooks the scroll
 * bar and requests page 1. Each page request subscribes OnHistoryRequestFinishedInit, so every
 * response updates the gate labels and gauge and then appends its entries through
 * OnHistoryRequestFinished. Scrolling past 0.8 asks for the next page.
 */
using System.Collections.Generic;
using APIJSON.SKINSSHOP;
using I2.Loc;
using UnityEngine;

public class LiverySalesHistory : AMPopupStandard
{
    /// <summary>
    /// Sent with each history request.
    /// </summary>
    public string orderBy = "";
    public UILabel start;
    public UILabel end;
    public UILabel current;
    public UILabel reward;
    public UIGauge nextLevelGauge;
    /// <summary>
    /// Page numbers start at 1; SelectLineModeData sets this back to 1.
    /// </summary>
    int _pageIndex = 1;
    int maxPage;
    /// <summary>
    /// A running index used to name items, so sorting keeps arrival order across pages.
    /// </summary>
    int _itemCount;
    [SerializeField] private ListData[] _listData;
    private ListData _currentListData;

    public override void Init()
    {
        base.Init();
        // This default holds if no list matches the requested display mode.
        _currentListData = _listData[0];
        SelectLineModeData(ListData.DisplayMode.Horizontal);
        SetRetryAction(RequestHistory);
    }

    void RequestHistory()
    {
        AM.API.SkinsShop.OnHistoryRequestFinished += OnHistoryRequestFinishedInit;
        AM.API.SkinsShop.RequestHistory(_pageIndex, orderBy);
    }

    void SelectLineModeData(ListData.DisplayMode displayMode)
    {
        foreach (ListData ld in _listData)
        {
            if (ld.ListDisplayMode == displayMode)
            {
                _currentListData = ld;
            }
            else
            {
                ld.Grid.Clear();
                ld.Grid.SetActive(false);
            }
        }

        // ScrollChanged is attached to the horizontal or the vertical scroll bar, matching the
        // display mode.
        EventDelegate.Add(displayMode == ListData.DisplayMode.Horizontal
            ? _currentListData.Grid.G_ScrollView.horizontalScrollBar.onChange
            : _currentListData.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
        _currentListData.Grid.SetActive(true);
        _pageIndex = 1;
        _itemCount = 0;
        RequestHistory();
    }

    void ScrollChanged()
    {

        // Does nothing below 0.8, on the last page, or while the loader is running.
        if ((_currentListData.ListDisplayMode == ListData.DisplayMode.Horizontal
                 ? _currentListData.Grid.G_ScrollView.horizontalScrollBar.value
                 : _currentListData.Grid.G_ScrollView.verticalScrollBar.value) < .8f
            || _pageIndex == maxPage || FullScreenLoader.BasicLoader.IsLoading)
            return;
        _pageIndex++;
        RequestHistory();
    }

    void OnHistoryRequestFinishedInit(HistoryResult result)
    {
        // The init handler is swapped for the page handler, then calls it directly below; that
        // call unsubscribes the page handler again before any later event.
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinishedInit;
        AM.API.SkinsShop.OnHistoryRequestFinished += OnHistoryRequestFinished;
        start.text = AMTools.FormatNumberWithSeparator(result.gate.start);
        end.text = AMTools.FormatNumberWithSeparator(result.gate.end);
        current.text = LocalizationManager.GetTermTranslation("Popup/SoldLiveryHistory/TotalSales")
            .Replace("#COUNT", AMTools.FormatNumberWithSeparator(result.gate.current));
        reward.text = LocalizationManager.GetTermTranslation("Popup/SoldLiveryHistory/Reward")
            .Replace("#COUNT", AMTools.AddCurrencyAndFormat(result.gate.reward, ":amc:"));
        // A gate of zero width shows an empty gauge instead of dividing by zero; otherwise start
        // 100, end 200 and current 150 give 50.
        if (result.gate.end - result.gate.start == 0)
        {
            nextLevelGauge.SetGaugeFill(0);
        }
        else
        {
            nextLevelGauge.SetGaugeFill((float) (result.gate.current - result.gate.start) /
                                        (result.gate.end - result.gate.start) * 100);
        }

        nextLevelGauge.SetString(AMTools.FormatNumberWithSeparator(result.gate.current));
        OnHistoryRequestFinished(result);
    }

    void OnHistoryRequestFinished(HistoryResult result)
    {
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinished;
        for (int i = 0; i < result.history.Length; i++)
        {
            KeyValuePair<LiverySalesElement, GameObject> element =
                _currentListData.Grid.AddGameObject<LiverySalesElement>(_currentListData.ItemPrefab);
            // Names carry on across pages: if page 1 adds items 0 to 9, page 2 starts at 10.
            element.Value.name = (_itemCount++).ToString();
            element.Key.Init(result.history[i]);
        }

        _currentListData.Grid.SetSortingMode(UIGrid.Sorting.Custom);
        _currentListData.Grid.SetCustomSorting(SortRule);
        _currentListData.Grid.Sort();
        _currentListData.Grid.RefreshScrollBar();
        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    /// <summary>
    /// Compares the names as numbers and never returns 0.
    /// </summary>
    static int SortRule(Transform x, Transform y)
    {
        return int.Parse(x.name) > int.Parse(y.name) ? 1 : -1;
    }

    /// <summary>
    /// Both handlers are removed because a request may still be pending when the popup closes.
    /// </summary>
    protected override void Clean()
    {
        base.Clean();
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinished;
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinishedInit;
    }
}
