/*
 * A popup for editing one aircraft's weekly flight planning. InitWithParams reads the lines,
 * aircraft and planning from the hash and builds a filterable list of lines in a side panel. It
 * also hands the same data to PlanningWeeklyFlights, which does the flight editing. The line list
 * is paged: 16 entries are created whenever the filter result is rebuilt, and further pages of 16
 * are added by a coroutine as the scrollbar advances. Static footer button events are subscribed
 * on init and on reset, and removed in Clean.
 */
using System.Collections;
using System.Collections.Generic;
using APIJSON.BFA_AIRCRAFT;
using UnityEngine;

public class PlanningWeeklyFlightsPopup : AMPopupStandard
{
    [SerializeField]
    private PlanningWeeklyFlights _planningWeeklyFlights;
    
    [Header("Lines Selection Panel")]
    [SerializeField]
    private UIPanel _linesSelectionPanel;
    [SerializeField]
    private GameObject _closeLeftPanelArea;
    [SerializeField]
    private ListData _lineGrid;

    /// <summary>
    /// Holds the entries created in the grid so far, in creation order; the list is shared with
    /// _planningWeeklyFlights after each change.
    /// </summary>
    private List<PlanningWeeklyFlightLineElement> _lineListEntries;
    private PlanningWeeklyFlightLineElement _selectedPlanningWeeklyFlightLineElement;
    private readonly LinePlanningFilterHandler _filter = new LinePlanningFilterHandler();
    /// <summary>
    /// Holds the latest filter result, which paging indexes into; a new result restarts paging at
    /// page 0.
    /// </summary>
    private SortableLinePlanning[] _filteredLineItems;
    /// <summary>
    /// The zero-based index of the last page of 16 entries requested.
    /// </summary>
    private int _pageIndex;
    /// <summary>
    /// Prevents a second page load from starting while a LoadNextLines coroutine is still running.
    /// </summary>
    private bool _loadingNextLines;

    [Header("Flights")]
    [SerializeField]
    private GameObject _addFlightArea;

    [Header("Popups")]
    [SerializeField]
    private PlanningAutoPlanningPopup _autoPlanningPopup;
    [SerializeField]
    private MicroPopup _postAutoPlanningInfoPopup;
    [SerializeField]
    private ConfirmationPopup _deletePlanningPopup;

    public LineInfoAgenda SelectedLine
    {
        get;
        set;
    }
	
    public List<LineInfoAgenda> AllLines
    {
        private get;
        set;
    }

    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        // The hash must hold "lines", "aircraft" and "planning" with these exact types, or the
        // casts throw. A missing "planning" gives null, and the next line then throws.
        AllLines = (List<LineInfoAgenda>)hash["lines"];
        SimpleAircraftProfile aircraftProfile = (SimpleAircraftProfile)hash["aircraft"];
        Planning planning = (Planning)hash["planning"];
        // The planning's own line starts out as the selected one.
        SelectedLine = planning.LineInfos;

        // Clicking the area outside the side panel closes the panel.
        EventDelegate.Add(_closeLeftPanelArea.GetComponent<UIEventTrigger>().onClick, CloseLinesSelectionPanel);

        // The line list and footer handlers are set up before PlanningWeeklyFlights.Init receives
        // the same AllLines.
        InitLinesList();
        RegisterFooterButtonsActions();
        _planningWeeklyFlights.Init(aircraftProfile, AllLines, planning);
    }

    protected override void SetFooter()
    {
        footerStyle = "planning_weekly_flights";
        base.SetFooter();
    }

    public override void GoBackward()
    {
        // Child popups are closed first, so neither stays open after leaving this screen.
        CloseAutoPlanningPopup();
        CloseDeletePlanningPopup();
        base.GoBackward();
    }

    protected override void Clean()
    {
        base.Clean();

        _planningWeeklyFlights.Clean();
        // Removes the filter callback added in InitLinesList, so a later init does not subscribe
        // it twice.
        _filter.OnFilterChanged -= OnLineListChanged;
        // Restores the footer in case OpenLinesSelectionPanel left it hidden.
        Footer.ShowFooter();
        CleanFooterButtonActions();
    }

    private void OnDestroy()
    {
        _filter.RemoveListeners();
    }
    
    private void CleanFooterButtonActions()
    {
        AutoPlanningButton.OnPopupDisplay -= DisplayAutoPlanningPopup;
        CopyPlanningButton.OnGoingToCopyPlanningPopup -= GoToCopyPlanningPopup;
        PlanningDeleteButton.OnPlanningDeleteAction -= DisplayDeletePlanningPopup;
        PlanningFinishButton.OnPlanningFinishPressed -= CloseAllAndShowNextFlight;
    }

    private void InitLinesList()
    {
        int numberOfLines = AllLines.Count;

        // savedContent holds every line unfiltered, one SortableLinePlanning each; ApplyFilter
        // derives the visible array from it.
        _filter.savedContent = new List<SortableLinePlanning>(numberOfLines);
        // A capacity of 16 matches one page of entries.
        _lineListEntries = new List<PlanningWeeklyFlightLineElement>(16);
        _pageIndex = 0;

        foreach (LineInfoAgenda lineInfoAgenda in AllLines)
        {
            _filter.savedContent.Add(new SortableLinePlanning(lineInfoAgenda));
        }

        _filter.OnFilterChanged += OnLineListChanged;
        _filteredLineItems = _filter.ApplyFilter();
        EventDelegate.Add(_lineGrid.Grid.G_ScrollView.verticalScrollBar.onChange, ScrollChanged);
    }

    private void OnLineListChanged(SortableLinePlanning[] result)
    {
        // The grid is rebuilt only when a different array arrives or the grid is empty. The empty
        // check covers a result that is the same array already stored by InitLinesList.
        if (_filteredLineItems != result || _lineGrid.Grid.IsEmpty)
        {
            _filteredLineItems = result;
            _pageIndex = 0;

            _lineGrid.Grid.Clear();
            _lineListEntries = new List<PlanningWeeklyFlightLineElement>(result.Length);

            for (int i = 0; i < _filteredLineItems.Length; i++)
            {
                // Only the first page, indices 0 to 15, is created here; ScrollChanged adds the
                // rest.
                if (i >= 16)
                {
                    break;
                }

                var entry = _lineGrid.Grid.AddGameObject<PlanningWeeklyFlightLineElement>(_lineGrid.ItemPrefab);
                // Each entry is named with its index so SortLinesRule can order entries
                // numerically; for example, "10" sorts after "9" instead of before it as text
                // would.
                entry.Value.name = i.ToString();
                _lineListEntries.Add(entry.Key);
                entry.Key.Init(this, _filteredLineItems[i].LineInfo);
            }
        }
        // These steps run even when no rebuild happened: the list is shared again, the grid is
        // reset and it is sorted again.
        _planningWeeklyFlights.SetLineListEntries(_lineListEntries);
        _lineGrid.Grid.SetSortingMode(UIGrid.Sorting.Custom);
        _lineGrid.Grid.SetCustomSorting(SortLinesRule);
        _lineGrid.Grid.ResetPosition();
        _lineGrid.Grid.Sort();
        UpdateSavedFooters(Footer.CurrentFooterButtons);

        // Ends a full-screen loader if one is still running once the list is in place.
        if (FullScreenLoader.BasicLoader.IsLoading)
        {
            FullScreenLoader.InfiniteLoader.StaticEndLoading();
        }
    }

    public void SelectNewLine(PlanningWeeklyFlightLineElement lineElement, bool closeLineSelection)
    {
        // Unity object truthiness: this is false when the reference is null or the object has been
        // destroyed.
        if (_selectedPlanningWeeklyFlightLineElement)
        {
            _selectedPlanningWeeklyFlightLineElement.UnselectLine();
        }

        _selectedPlanningWeeklyFlightLineElement = lineElement;
        // Both this popup and PlanningWeeklyFlights store the selected line, and the labels and
        // day demand are refreshed from it.
        SelectedLine = _selectedPlanningWeeklyFlightLineElement.Line;
        _planningWeeklyFlights.SelectedLine = _selectedPlanningWeeklyFlightLineElement.Line;
        _planningWeeklyFlights.UpdateLineAndHubLabel();
        _planningWeeklyFlights.UpdateDayDemand();

        if (closeLineSelection)
        {
            CloseLinesSelectionPanel();
        }
    }

    public void OpenLinesSelectionPanel()
    {
        // The panel is hidden by alpha, not by deactivation, so its entries stay instantiated.
        _linesSelectionPanel.alpha = 1;
        _closeLeftPanelArea.SetActive(true);
        _addFlightArea.SetActive(false);
        Footer.HideFooter();
    }

    public void CloseLinesSelectionPanel()
    {
        _linesSelectionPanel.alpha = 0;
        _closeLeftPanelArea.SetActive(false);
        _addFlightArea.SetActive(true);
        Footer.ShowFooter();
    }

    private int SortLinesRule(Transform x, Transform y)
    {
        // Orders entries by the numeric names set at creation. It never returns 0, so two equal
        // names each sort before the other.
        if (int.Parse(x.name) > int.Parse(y.name))
        {
            return 1;
        }
        return -1;
    }

    private void ScrollChanged()
    {
        if (_loadingNextLines || _filteredLineItems == null)
        {
            return;
        }
        // A new page is considered only once the scrollbar value reaches 0.8.
        if (_lineGrid.Grid.G_ScrollView.verticalScrollBar.value < 0.8f)
        {
            return;
        }
        // This is the same as the next page's first index, 16*(_pageIndex+1), being below the item
        // count. With 40 items: at page 0, 32 < 56, so items 16 to 31 load. At page 1, 48 < 56, so
        // items 32 to 39 load. At page 2, 64 < 56 fails and loading stops.
        if (16 * (_pageIndex + 2) < _filteredLineItems.Length + 16)
        {
            _pageIndex++;
            StartCoroutine(LoadNextLines());
        }
    }

    private IEnumerator LoadNextLines()
    {
        _loadingNextLines = true;

        // Creates indices from 16*_pageIndex up to 16*(_pageIndex+1)-1, capped at the item count,
        // one entry per frame.
        for (int i = _pageIndex*16; i < _filteredLineItems.Length; i++)
        {
            if (i >= 16*(_pageIndex + 1))
            {
                break;
            }
            var entry = _lineGrid.Grid.AddGameObject<PlanningWeeklyFlightLineElement>(_lineGrid.ItemPrefab);
            entry.Value.name = i.ToString();
            _lineListEntries.Add(entry.Key);
            // The shared list is sent again after each addition, so PlanningWeeklyFlights sees
            // entries as they appear.
            _planningWeeklyFlights.SetLineListEntries(_lineListEntries);
            entry.Key.Init(this, _filteredLineItems[i].LineInfo);
            yield return null;
        }
        _lineGrid.Grid.Sort();
        _lineGrid.Grid.RefreshScrollBar();
        // Clearing the flag lets ScrollChanged request the next page.
        _loadingNextLines = false;
    }

    private void RegisterFooterButtonsActions()
    {
        // Removing the handlers first prevents double subscriptions to these static events when
        // this runs again from StartAfterReset.
        CleanFooterButtonActions();
        AutoPlanningButton.OnPopupDisplay += DisplayAutoPlanningPopup;
        PlanningDeleteButton.OnPlanningDeleteAction += DisplayDeletePlanningPopup;
        CopyPlanningButton.OnGoingToCopyPlanningPopup += GoToCopyPlanningPopup;
        PlanningFinishButton.OnPlanningFinishPressed += CloseAllAndShowNextFlight;
    }

    private void DisplayAutoPlanningPopup()
    {
        _autoPlanningPopup.Open("");
        // The availabilities come from the remaining demand of the currently selected line.
        _autoPlanningPopup.SetAvailabilities(SelectedLine.remainingDemand);
    }

    private void DisplayDeletePlanningPopup()
    {
        // The first choice deletes all flights; the second only closes the confirmation.
        _deletePlanningPopup.SetAction1(_planningWeeklyFlights.DeleteAllFlights);
        _deletePlanningPopup.SetAction2(_deletePlanningPopup.Close);
        _deletePlanningPopup.Open("");
    }

    private void GoToCopyPlanningPopup()
    {
        // The copy popup gets the same three keys that InitWithParams reads, taken from the
        // current state of PlanningWeeklyFlights.
        Hashtable newHash = new Hashtable();
        newHash.Add("planning", _planningWeeklyFlights.Planning);
        newHash.Add("aircraft", _planningWeeklyFlights.Aircraft);
        newHash.Add("lines", _planningWeeklyFlights.AllLines);
        PopupOpener.HashOpenPlanningCopy(newHash, false, false, true, false);
    }

    private void CloseAllAndShowNextFlight()
    {
        // Every popup is closed before the next-flight popup opens for the edited planning.
        AMPopupManager.CloseAllPopup(false);
        HomePopupManager.NextFlightPopup().Open(_planningWeeklyFlights.Planning);
    }

    public override void StartAfterReset()
    {
        // Subscribes again the footer events that Clean removed.
        RegisterFooterButtonsActions();
        base.StartAfterReset();
    }

    public void CloseAutoPlanningPopup()
    {
        if (_autoPlanningPopup.IsOpen())
        {
            _autoPlanningPopup.Close();
        }
    }

    public void CloseDeletePlanningPopup()
    {
        if (_deletePlanningPopup.IsOpen())
        {
            _deletePlanningPopup.Close();
        }
    }
}
