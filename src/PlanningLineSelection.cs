/*
 * Popup that lists the lines an aircraft can be planned on. InitWithParams picks the list layout
 * from the saved preference and requests the aircraft planning. The reply builds LineInfoAgenda
 * objects and feeds them to the filter. Through the filter's change event, the active grid is then
 * filled with rows in pages of 16, and further pages are added one row per frame as the scrollbar
 * nears its end. Choosing a row opens the weekly planning popup with the aircraft, all lines and
 * the planning data from the last reply, while Clean removes the static event handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON;
using APIJSON.BFA_AIRCRAFT;
using PLANNING = APIJSON.PLANNING;
using UnityEngine;

public class PlanningLineSelection : AMPopupStandard
{
	[SerializeField]
	private ListData[] _listData;

	private ListData _currentListData;

	[SerializeField]
	private GameObject _noLinePopup;

	[SerializeField]
	private GameObject _buyLinePopup;

	private SimpleAircraftProfile _aircraft;

	private List<LineInfoAgenda> _lines;

	private readonly LinePlanningFilterHandler _filter = new LinePlanningFilterHandler();

	private SortableLinePlanning[] _filteredLineItems;

	private List<PlanningLineElement> _lineListEntries;

	private int _pageIndex;

	private bool _loadingNextLines;

	private PLANNING.LineAircraftPlanning[] _planningNode;

	private DateTime _currentDate;

	/// <summary>
	/// Expects hash["aircraft"] to hold a SimpleAircraftProfile. The first ListData stays current
	/// if no entry matches the saved preference, and the footer switch is forced to the same state
	/// so button and layout agree.
	/// </summary>
	public override void InitWithParams(Hashtable hash)
	{
		base.InitWithParams(hash);
		_aircraft = (SimpleAircraftProfile)hash["aircraft"];
		_currentListData = _listData[0];
		SelectLineModeData(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name));
		for (int i = 0; i < savedFooter.Count; i++)
		{
			if (savedFooter[i].GetType() == typeof(FooterSwitchDisplayButton))
			{
				((FooterSwitchDisplayButton)(object)savedFooter[i]).ForceState(SettingsPlayerPrefs.GetPopupDisplayPreference(GetType().Name) == ListData.DisplayMode.Vertical);
			}
		}
		LoadLines();
	}

	protected override void SetFooter()
	{
		footerStyle = "planning_line_list";
		base.SetFooter();
		// Removing before adding keeps a single subscription on this static event when the footer
		// is set up again.
		FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
		FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
	}

	private void LoadLines()
	{
		_loading = true;
		// The handler unsubscribes itself on reply, so each LoadLines call registers it once; the
		// retry action only re-sends the request.
		AM.API.Planning.OnAircraftPlanningFinished += HandleOnAircraftPlanningFinished;
		SetRetryAction(RequestLines);
		RequestLines();
	}

	private void RequestLines()
	{
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		AM.API.Planning.RequestAircraftPlanning(_aircraft.id.ToString());
	}

	private void HandleOnAircraftPlanningFinished(PLANNING.AircraftPlanning json)
	{
		FullScreenLoader.InfiniteLoader.StaticEndLoading(0f);
		AM.API.Planning.OnAircraftPlanningFinished -= HandleOnAircraftPlanningFinished;
		// A status of 0 is treated as failure: the server message is shown and closing the error
		// also closes this popup.
		if (json.status == 0)
		{
			ErrorPopup.DisplayErrorWithContent(json.message);
			ErrorPopup.Instance.AddActionOnClose(AMPopupManager.ClosePopup);
			return;
		}
		UpdateLastServerDateTime(json);
		UpdateCurrentDate(json);
		_lines = new List<LineInfoAgenda>();
		_planningNode = json.aircraft.plannings;
		InitLines(json);
	}

	private void UpdateCurrentDate(PLANNING.AircraftPlanning json)
	{
		// Parsing with the en-US culture keeps the date format independent of the device locale.
		_currentDate = DateTime.Parse(json.inGameDateTime.date, new System.Globalization.CultureInfo("en-US"));
	}

	private static void UpdateLastServerDateTime(PLANNING.AircraftPlanning json)
	{
		HomePopupManager.NextFlightPopup().LastServerDateTime = AMTools.GetDateTime(json.inGameDateTime.date);
	}

	/// <summary>
	/// Refreshes demand on the rows already built, without rebuilding the list or refiltering.
	/// </summary>
	private void OnAircraftPlanningUpdated(PLANNING.AircraftPlanning json)
	{
		UpdateLastServerDateTime(json);
		UpdateCurrentDate(json);
		_planningNode = json.aircraft.plannings;
		foreach (PlanningLineElement lineListEntry in _lineListEntries)
		{
			lineListEntry.UpdateInfo(_currentDate);
		}
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.Planning.OnAircraftPlanningFinished -= HandleOnAircraftPlanningFinished;
	}

	private void InitLines(PLANNING.AircraftPlanning json)
	{
		int lineCount = json.lines.Length;
		_filter.savedContent = new List<SortableLinePlanning>(lineCount);
		_lineListEntries = new List<PlanningLineElement>(16);
		_pageIndex = 0;
		FooterSelectCountryButton.ClearCountries();
		_lines = new List<LineInfoAgenda>();
		// Same Monday-first index as the rows use: Sunday (0) wraps from -1 to 6.
		int dayIndex = (int)(_currentDate.DayOfWeek - 1);
		if (dayIndex == -1)
		{
			dayIndex = 6;
		}
		for (int i = 0; i < lineCount; i++)
		{
			LineInfoAgenda lineInfo = new LineInfoAgenda(json.lines[i]);
			_lines.Add(lineInfo);
			SortableLinePlanning sortableLinePlanning = new SortableLinePlanning(lineInfo);
			sortableLinePlanning.currentDay = dayIndex;
			_filter.savedContent.Add(sortableLinePlanning);
			FooterSelectCountryButton.AddCountry(lineInfo.idCountryDestination, lineInfo.nameCountryDestination);
		}
		FooterSelectCountryButton.UpdateFilterValues();
		_loading = false;
		// With no lines the buy-line popup is shown and the filter is never hooked up, so the grid
		// stays empty.
		if (lineCount == 0)
		{
			_buyLinePopup.SetActive(true);
			return;
		}
		_filter.OnFilterChanged -= OnLineListChanged;
		_filter.OnFilterChanged += OnLineListChanged;
		_filteredLineItems = _filter.ApplyFilter();
	}

	private void OnLineListChanged(SortableLinePlanning[] result)
	{
		// The grid is rebuilt only for a new result array or an empty grid; otherwise only sorting
		// and positioning run. Only the first 16 items become rows here, and later pages come from
		// LoadNextLines.
		if (result != null && (_filteredLineItems != result || _currentListData.Grid.IsEmpty))
		{
			_filteredLineItems = result;
			_pageIndex = 0;
			_currentListData.Grid.Clear();
			_lineListEntries = new List<PlanningLineElement>(result.Length);
			_noLinePopup.SetActive(AMTools.IsNullEmpty(result));
			for (int i = 0; i < _filteredLineItems.Length; i++)
			{
				if (i >= 16)
				{
					continue;
				}
				KeyValuePair<PlanningLineElement, GameObject> keyValuePair = _currentListData.Grid.AddGameObject<PlanningLineElement>(_currentListData.ItemPrefab);
				// Rows are named by their index so SortRule can restore filter order after the
				// grid sorts.
				keyValuePair.Value.name = i.ToString();
				_lineListEntries.Add(keyValuePair.Key);
				keyValuePair.Key.Init(this, _filteredLineItems[i].LineInfo, _currentDate);
			}
		}
		// Rows leave their loading state once the grid has repositioned them.
		_currentListData.Grid.G_Grid.onReposition += ShowItemsAfterLoading;
		_currentListData.Grid.SetSortingMode(UIGrid.Sorting.Custom);
		_currentListData.Grid.SetCustomSorting(SortRule);
		_currentListData.Grid.ResetPosition();
		_currentListData.Grid.Sort();
		UpdateSavedFooters(Footer.CurrentFooterButtons);
	}

	private void ShowItemsAfterLoading()
	{
		foreach (PlanningLineElement lineListEntry in _lineListEntries)
		{
			lineListEntry.EndLoading();
		}
	}

	private void OnDisplayModeChanged(bool state)
	{
		SelectLineModeData(state ? ListData.DisplayMode.Vertical : ListData.DisplayMode.Horizontal);
		OnLineListChanged(_filteredLineItems);
		SettingsPlayerPrefs.SavePopupDisplayPreference(GetType().Name, state ? ListData.DisplayMode.Vertical : ListData.DisplayMode.Horizontal);
	}

	private void SelectLineModeData(ListData.DisplayMode displayMode)
	{
		ListData[] listData = _listData;
		foreach (ListData listData2 in listData)
		{
			// The matching ListData becomes current; all others are cleared and hidden, so
			// switching back later finds an empty grid and OnLineListChanged rebuilds it.
			if (listData2.ListDisplayMode == displayMode)
			{
				_currentListData = listData2;
				continue;
			}
			listData2.Grid.Clear();
			listData2.Grid.SetActive(false);
		}
		// Display mode 0 listens to the horizontal scrollbar, any other mode to the vertical one.
		EventDelegate.Add((displayMode != 0) ? _currentListData.Grid.G_ScrollView.verticalScrollBar.onChange : _currentListData.Grid.G_ScrollView.horizontalScrollBar.onChange, ScrollChanged);
		_currentListData.Grid.SetActive(true);
		_pageIndex = 0;
	}

	private void ScrollChanged()
	{
		if (!_loadingNextLines && _filteredLineItems != null)
		{
			float scrollValue = ((_currentListData.ListDisplayMode != 0) ? _currentListData.Grid.G_ScrollView.verticalScrollBar.value : _currentListData.Grid.G_ScrollView.horizontalScrollBar.value);
			// The next page loads once the scrollbar reaches 0.8 and items remain past the current
			// page. With 40 items: at page 0, 32 < 56 and at page 1, 48 < 56, so pages 1 and 2
			// load; at page 2, 64 < 56 fails.
			if (!(scrollValue < 0.8f) && 16 * (_pageIndex + 2) < _filteredLineItems.Length + 16)
			{
				_pageIndex++;
				StartCoroutine(LoadNextLines());
			}
		}
	}

	private IEnumerator LoadNextLines()
	{
		_loadingNextLines = true;
		// Adds rows for the current page only, one per frame; _loadingNextLines blocks further
		// page requests until the grid is re-sorted.
		for (int i = _pageIndex * 16; i < _filteredLineItems.Length; i++)
		{
			if (i < 16 * (_pageIndex + 1))
			{
				KeyValuePair<PlanningLineElement, GameObject> keyValuePair = _currentListData.Grid.AddGameObject<PlanningLineElement>(_currentListData.ItemPrefab);
				keyValuePair.Value.name = i.ToString();
				_lineListEntries.Add(keyValuePair.Key);
				keyValuePair.Key.Init(this, _filteredLineItems[i].LineInfo, _currentDate);
				yield return null;
			}
		}
		_currentListData.Grid.SetSortingMode(UIGrid.Sorting.Custom);
		_currentListData.Grid.SetCustomSorting(SortRule);
		_currentListData.Grid.Sort();
		_currentListData.Grid.RefreshScrollBar();
		_loadingNextLines = false;
	}

	public void OpenLineCreation()
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("hub", _aircraft.hub);
		hashtable.Add("aircraft", _aircraft);
		PopupOpener.HashOpenLineCreationContinentSelection(hashtable);
	}

	public void OpenPlanning(LineInfoAgenda line)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("aircraft", _aircraft);
		hashtable.Add("lines", _lines);
		// Planning is built from the plannings node of the last reply, all loaded lines and the
		// chosen line.
		hashtable.Add("planning", new Planning(_planningNode, _lines, line));
		PopupOpener.HashOpenPlanningWeeklyFlights(hashtable);
	}

	/// <summary>
	/// Static API and footer events would otherwise keep calling this popup after it closes.
	/// </summary>
	protected override void Clean()
	{
		base.Clean();
		FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
		AM.API.User.OnBadConnection -= HandleOnBadConnection;
		AM.API.Planning.OnAircraftPlanningFinished -= HandleOnAircraftPlanningFinished;
		AM.API.Planning.OnAircraftPlanningFinished -= OnAircraftPlanningUpdated;
		_filter.OnFilterChanged -= OnLineListChanged;
	}

	private void OnDestroy()
	{
		_filter.RemoveListeners();
	}

	public override void StartAfterReset()
	{
		// The grid is cleared and the full request cycle runs again, including the loader and the
		// handler subscription.
		FullScreenLoader.InfiniteLoader.StaticBeginLoading();
		_currentListData.Grid.Clear();
		base.StartAfterReset();
		FooterSwitchDisplayButton.OnDisplayChanged -= OnDisplayModeChanged;
		FooterSwitchDisplayButton.OnDisplayChanged += OnDisplayModeChanged;
		LoadLines();
	}

	private static int SortRule(Transform x, Transform y)
	{
		// Names are compared as integers so that 10 sorts after 9 rather than after 1; equal names
		// return -1, never 0.
		if (int.Parse(x.name) > int.Parse(y.name))
		{
			return 1;
		}
		return -1;
	}
}
