/*
 * Shows cash account statements in a paged list sorted newest first, and reloads it when the
 * footer's period or flight-grouping choice changes or the list is dragged past an end. Every load
 * goes through SetupAndRequestStatement, which hooks CashAccountGot to the finance statement event
 * and sends the current period, grouping and page. CashAccountGot unhooks itself, appends one
 * entry per statement and sorts the grid again. Period, grouping and page are the shared request
 * state, and a filter change resets the page to 1 and clears the grid before asking again.
 */
using System;
using APIJSON;
using APIJSON.FINANCES;
using Finance.CashAccount;
using FullScreenLoader;
using UnityEngine;

public class CashAccountMenu : AMPopupStandard
{
    /// <summary>
    /// Sent as is to the server; OnPeriodChanged sets it to "today", "yesterday" or "all".
    /// </summary>
    private string _periodFilter = "today";
    /// <summary>
    /// Kept as the text "true" or "false" because RequestStatement passes it on as a string.
    /// </summary>
    private string _shouldGroupFlight = "true";
    /// <summary>
    /// Page to load, starting at 1; it stays below _pageCount when it is raised by a drag.
    /// </summary>
    private int _page = 1;
    public GameObject CashAccountEntryPrefab;
    public Helper.GridWithScrollView EntriesScrollView;

    /// <summary>
    /// Page count from the last response; it is 0 until one arrives, which blocks loading more
    /// pages.
    /// </summary>
    private int _pageCount;
    public override void Init()
    {
        base.Init();
        SetupAndRequestStatement();
        EntriesScrollView.G_ScrollView.onDragFinished += OnUserReleasedList;
    }

    public override void SetParameters()
    {
        base.SetParameters();
        FooterSelectCashAccountPeriodButton.OnCashAccountPeriodChanged += OnPeriodChanged;
        FooterSwitchGroupFlightCashAccountButton.OnGroupFlightChanged += GroupFlightChanged;
    }

    public override void StartAfterReset()
    {
        base.StartAfterReset();
        FooterSelectCashAccountPeriodButton.OnCashAccountPeriodChanged += OnPeriodChanged;
        FooterSwitchGroupFlightCashAccountButton.OnGroupFlightChanged += GroupFlightChanged;
    }

    private void SetupAndRequestStatement()
    {
        // The handler is hooked again for each request because CashAccountGot unhooks itself on
        // every response.
        AM.API.Finance.OnFinanceStatementFinished += CashAccountGot;
        SetRetryAction(RequestStatement);

        RequestStatement();
    }

    private void RequestStatement()
    {
        // This loader stays on until CashAccountGot calls StaticEndLoading.
        InfiniteLoader.StaticBeginLoading("");
        AM.API.Finance.RequestStatement(_periodFilter, _shouldGroupFlight, _page);
    }
    
    protected override void SetFooter()
    {
        // Set before base.SetFooter so that the base builds the cash account footer.
        footerStyle = "cash_account";
        base.SetFooter();
    }

    protected override void Clean()
    {
        base.Clean();
        AM.API.Finance.OnFinanceStatementFinished -= CashAccountGot;
        FooterSelectCashAccountPeriodButton.OnCashAccountPeriodChanged -= OnPeriodChanged;
        FooterSwitchGroupFlightCashAccountButton.OnGroupFlightChanged -= GroupFlightChanged;
    }

    private void GroupFlightChanged(bool state)
    {
        _shouldGroupFlight = state ? "true" : "false";
        
        _page = 1;
        EntriesScrollView.Clear();
        EntriesScrollView.SpringToZero();
        
        SetupAndRequestStatement();
    }

    /// <summary>
    /// Action when period is changed.
    /// </summary>
    /// <param name="filterType">Selected period type</param>
    private void OnPeriodChanged(int filterType)
    {
        // Any other value keeps the previous period but still reloads from page 1.
        switch (filterType)
        {
            case 0:
                _periodFilter = "today";
                break;
            case 1:
                _periodFilter = "yesterday";
                break;
            case 2:
                _periodFilter = "all";
                break;
        }
        _page = 1;
        EntriesScrollView.Clear();
        EntriesScrollView.SpringToZero();
        SetupAndRequestStatement();
    }

    private void OnUserReleasedList()
    {
        SpringPanel springPanel = EntriesScrollView.GetSpring();
        Vector3 localPosition = EntriesScrollView.G_ScrollView.transform.localPosition;

        // Acts only while the spring is running, that is, after the list was released beyond one
        // of its edges.
        if (!springPanel.enabled) return;
        // Spring target above the current position by more than 100 units reloads from page 1; for
        // example, a target y of 0 with a local y of -150 gives 150.
        if (springPanel.target.y > localPosition.y && springPanel.target.y - localPosition.y > 100)
        {
            EntriesScrollView.Clear();
            _page = 1;
            SetupAndRequestStatement();
        }

        // Target below the current position means the user dragged past the far end, so the next
        // page is loaded and the spring is stopped so the list does not snap back.
        if (springPanel.target.y < localPosition.y && _page < _pageCount)
        {
            _page++;
            SetupAndRequestStatement();
            springPanel.enabled = false;
        }
    }
    
    private void CashAccountGot(StatementPeriode statementPeriod)
    {
        InfiniteLoader.StaticEndLoading();
        
        AM.API.Finance.OnFinanceStatementFinished -= CashAccountGot;

        // A status of 0 is treated as a server error; closing the error popup also runs
        // AMPopupManager.ClosePopup.
        if (statementPeriod.status == 0)
        {
            ErrorPopup.DisplayErrorFromServer(statementPeriod);
            ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
            return;
        }

        //hack because AddGameObject create an empty object which is counted in childCount
        var gridWasEmpty = EntriesScrollView.G_Grid.transform.childCount > 0;

        _pageCount = statementPeriod.paging.pageCount;
        
        if (statementPeriod.statements.Length > 0)
        {
            foreach (Statement statement in statementPeriod.statements)
            {
                EntriesScrollView.AddGameObject<CashAccountEntry>(CashAccountEntryPrefab).Key.Set(statement, statementPeriod.categories);
            }
        }

        if (!gridWasEmpty)
        {
            // For a fresh list, the view is reset and the date sorter is installed once; later
            // pages only call Sort.
            EntriesScrollView.ResetPosition();
            EntriesScrollView.SetCustomSorting(SortStatements);
            EntriesScrollView.SetSortingMode(UIGrid.Sorting.Custom);
        }
        
        EntriesScrollView.Sort();

        AM.API.Agenda.RequestAgendaEndedObjectives();
    }

    private static int SortStatements(Transform x, Transform y)
    {
        var dateTimeX = x.GetComponent<CashAccountEntry>().GetStatementDateTime();
        var dateTimeY = y.GetComponent<CashAccountEntry>().GetStatementDateTime();

        // The result is negated so the order is descending: if X is later than Y, CompareTo is
        // positive, the negated value is negative, and X comes first.
        return -dateTimeX.CompareTo(dateTimeY);
    }
}
