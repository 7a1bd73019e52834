/*
 * Shows a paged, sortable sales history together with a progress bar for the current sales level.
 * Init subscribes a one-time handler and requests page 1. That handler fills the level labels and
 * the page count, then hands over to the regular handler, which adds one grid row per history
 * entry. Sorting clears the grid and restarts at page 1, while finishing a drag near the list's
 * end appends the next page. A new sort is skipped while _loading is set, and a next-page fetch is
 * skipped while _indicator exists.
 */
using System;
using APIJSON.GLOBAL;
using APIJSON.SKINSSHOP;
using UnityEngine;

[Obsolete]
public class LiveryMarketPopup : AMPopupStandard
{
    public UILabel start;

    public UILabel end;

    public UILabel current;

    public UILabel reward;

    public UILabel totalSalesLabel;

    public UILabel nextLevelLabel;

    public UIProgressBar levelProgressBar;

    public LiveryMarketElement liveryPrefab;

    public UIGrid liveryMarketGrid;

    public UIScrollView liveryScrollView;

    public SpringPanel liverySpringPanel;

    public GameObject menuHamburgerButtonsParent;

    private string orderBy;

    /// <summary>
    /// One-based page of the current sort order; it is reset to 1 whenever the sort order changes.
    /// </summary>
    private int page = 1;

    /// <summary>
    /// Last page reported by the server. It is set only from the first response and caps the pages
    /// OnDragFinished requests.
    /// </summary>
    private int maxPage = 1;

    public override void Init()
    {
        base.Init();
        // Subscribed before the request so that the first response reaches the one-time setup
        // handler.
        AM.API.SkinsShop.OnHistoryRequestFinished += OnHistoryRequestFinishedInit;
        liveryScrollView.onDragFinished += OnDragFinished;
        _loading = true;
        _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f);
        orderBy = "";
        menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION").GetComponent<UILabel>().text = ShrinkStringFilter(menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION").GetComponent<UILabel>().text);
        AM.API.SkinsShop.RequestHistory(page, orderBy);
    }

    private void OnHistoryRequestFinishedInit(HistoryResult result)
    {
        // Swapping handlers makes the gate labels and appended text run once; later pages and
        // re-sorts only add rows.
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinishedInit;
        AM.API.SkinsShop.OnHistoryRequestFinished += OnHistoryRequestFinished;
        start.text = result.gate.start.ToString();
        end.text = result.gate.end.ToString();
        current.text = result.gate.current.ToString();
        reward.text = I2.Loc.LocalizationManager.GetTermTranslation("Popup/PopupLiveryMarket/Reward").Replace("#REWARD", result.gate.reward.ToString());
        // Appends to the label's existing text, so running this twice would append the value
        // twice.
        UILabel uILabel = totalSalesLabel;
        uILabel.text = uILabel.text + " " + result.gate.current.ToString();
        UILabel uILabel2 = nextLevelLabel;
        uILabel2.text = uILabel2.text + " " + result.gate.end.ToString();
        maxPage = result.paging.endPage;
        // A zero-width level range would divide by zero. For example, start 100, end 200, current
        // 150 gives 0.5, and current 250 clamps to 1.
        if (result.gate.end - result.gate.start == 0)
        {
            levelProgressBar.value = 0f;
        }
        else
        {
            levelProgressBar.value = Mathf.Clamp01((float)(result.gate.current - result.gate.start) / (float)(result.gate.end - result.gate.start));
        }
        OnHistoryRequestFinished(result);
    }

    private void OnHistoryRequestFinished(HistoryResult result)
    {
        for (int i = 0; i < result.history.Length; i++)
        {
            // The index i counts from 0 within each page, not across the whole list.
            NGUITools.AddChild(liveryMarketGrid.gameObject, liveryPrefab.gameObject).GetComponent<LiveryMarketElement>().Init(result.history[i], i);
        }
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        _loading = false;
        liveryMarketGrid.Reposition();
    }

    public void SortLiveries(GameObject obj)
    {
        int result;
        // The clicked option's object name carries the sort index, and non-numeric names are
        // ignored. Numbers outside 0–3 keep the previous orderBy but still refresh.
        if (!int.TryParse(obj.name, out result))
        {
            return;
        }
        menuHamburgerButtonsParent.transform.Find("ClassSkin/Closed/SELECTION").GetComponent<UILabel>().text = ShrinkStringFilter(obj.GetComponent<UILabel>().text);
        menuHamburgerButtonsParent.transform.Find("ClassSkin/Opened").gameObject.SetActive(false);
        switch (result)
        {
            case 0:
                orderBy = "";
                break;
            case 1:
                orderBy = "namePlus";
                break;
            case 2:
                orderBy = "nameMinus";
                break;
            case 3:
                orderBy = "soldPlus";
                break;
        }
        RefreshLiveryList();
    }

    private void ClearGrid()
    {
        NGUITools.DestroyChildren(liveryMarketGrid.transform);
    }

    private void RefreshLiveryList()
    {
        if (!_loading)
        {
            ClearGrid();
            page = 1;
            if (_indicator == null)
            {
                _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f);
            }
            _loading = true;
            AM.API.SkinsShop.RequestHistory(page, orderBy);
        }
    }

    /// <summary>
    /// A 14-character label becomes its first 11 characters plus "...". Text of 11 characters or
    /// fewer is returned unchanged.
    /// </summary>
    private string ShrinkStringFilter(string text)
    {
        if (text.Length > 11)
        {
            return text.Substring(0, 11) + "...";
        }
        return text;
    }

    public override void ReturnButtonUse()
    {
        AMPopupManager.ClosePopup();
    }

    public override void Close()
    {
        base.Close();
        // Both handlers are removed because either may still be attached, depending on whether the
        // first response arrived. Removing a handler that is not attached does nothing.
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinishedInit;
        AM.API.SkinsShop.OnHistoryRequestFinished -= OnHistoryRequestFinished;
        liveryScrollView.onDragFinished -= OnDragFinished;
    }

    public void CloseLiveryMarket()
    {
        AMPopupManager.ClosePopup();
    }

    private void OnDragFinished()
    {
        // Fetches only when the spring panel is active, more pages remain, its target y is below
        // the scroll view's local y, and no indicator is shown.
        if (liverySpringPanel.enabled && page < maxPage && liverySpringPanel.target.y < liveryScrollView.transform.localPosition.y && _indicator == null)
        {
            page++;
            AM.API.SkinsShop.RequestHistory(page, orderBy);
            liverySpringPanel.enabled = false;
            _loading = true;
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f);
        }
    }
}
