/*
 * Shows the current hub's aircraft as a filterable, sortable grid, beside a drop-down list of that
 * hub's lines. InitWithParams subscribes to the lines and aircraft request events and sends both
 * requests for API_AM_Info.LastHubID. OnLinesRequestFinished fills the line list, while the
 * aircraft handler starts the CreatePlanes coroutine and wires the sort and category buttons. Each
 * plane's PlaneAgendaInfo holds one flag per filter (category, search text, line range), and
 * CheckAffichage shows a plane only when all three are true. When the popup is opened with a line
 * id, the lines and aircraft handlers each set a ready flag, and whichever finishes second applies
 * that line's filter. Close unsubscribes the four API handlers and destroys the plane entries.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using APIJSON.LINE;
using APIJSON.AIRCRAFTS;
using UnityEngine;
using GameAnalyticsSDK;

public class PlaneAgendaProgUpdater : AMPopup {
	#region PUBLIC MEMBER
	public float						xPosition;
	#endregion PUBLIC MEMBER

	#region MONOBEHAVIOR METHODS
	/// <summary>
	/// Sets the static instance that Close and OnLinesRequestFinished use to remove handlers.
	/// </summary>
	private void						Start() {
		instance = this;
	}
	#endregion MONOBEHAVIOR METHODS

	#region POPUP ACTIONS
	/// <summary>
	/// Resets the readiness flags and wires three controls: the hub-change button, the close button
	/// (left unwired during the tutorial) and the search field's onChange, which filters again on
	/// every edit.
	/// </summary>
	public override void		SetParameters() {
		base.SetParameters();
		isDone = false;
		planeReady = false;
		_isChangingGrid = false;
		_loadingContainer = gameObject;
		EventDelegate.Add(transform.Find("ButtonChangeHub").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(GoBackToHubs));
		_isLoaded = false;
		_isFirstCall = true;
		if (!API_AM_Info._isInTuto)
			EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseAllPopup));
		EventDelegate.Add(_btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().onChange, new EventDelegate.Callback(OnResearchChange));
	}

	/// <summary>
	/// During a guided tour only AMPopupManager.ClosePopup is called instead of CloseAllPopup.
	/// </summary>
	private void CloseAllPopup() {
		if (GuidedTourManager.instance.isGuidedVisiteInProgress) {
			AMPopupManager.ClosePopup();
			return;
		}
		AMPopupManager.CloseAllPopup();
	}
	
	/// <summary>
	/// Can run again on a popup that is already built, so it first tears down the previous state:
	/// the woman overlay, any CreatePlanes coroutine still running and the existing plane entries.
	/// </summary>
	public override void		InitWithParams(Hashtable hash) {
		base.InitWithParams(hash);
		if (_woman != null)
			Destroy(_woman);
		if (PlaneCreationRoutine != null) {
			StopCoroutine(PlaneCreationRoutine);
			PlaneCreationRoutine = null;
		}
		_loading = true;
		if (planes != null) {
			UnPopulatePlanes();
		}
		if (_indicator == null) {
			// The loading indicator is spawned once and kept until Close destroys its parent.
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);
		}
		Debug.Log("INSTANCE:" + instance);
		Debug.Log("WINDOW:" + windowTitle, windowTitle);
		Debug.Log("UILABEL:" + windowTitle.GetComponent<UILabel>());
		Debug.Log(I2.Loc.ScriptLocalization.Get("Popup/PopupListAvionPlanning/TitleIco/Title"));
		Debug.Log("JSON SAVE:" + API_AM_Info.HubJSONSave);
		planes = new List<GameObject>();
		Debug.Log(windowTitle);
		Debug.Log(API_AM_Info.HubJSONSave);
		// Appends the part of the saved hub's name before " - " to the localized title, so a hub
		// named "A - B" gives "Title (A)".
		windowTitle.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupListAvionPlanning/TitleIco/Title") + " (" + JSON.Parse(API_AM_Info.HubJSONSave)["name"].Value.Split( new string[] { " - " }, System.StringSplitOptions.RemoveEmptyEntries)[0] + ")";
		// Removing before adding keeps a single aircraft handler when the popup is initialised
		// more than once; the lines handler below follows the same pattern.
		AM.API.Aircrafts.OnAircraftsRequestFinished -= new API_AM_AIRCRAFTS.OnAircraftsFinishedHandler(AM_API_Aircrafts_OnAircraftsRequestFinished);
		AM.API.Aircrafts.OnAircraftsRequestFinished += new API_AM_AIRCRAFTS.OnAircraftsFinishedHandler(AM_API_Aircrafts_OnAircraftsRequestFinished);
		// Set back to true in Close.
		API_AM_Info.readyToOpenPopup = false;
		// A line id in the parameters switches to illustration mode. Plane clicks then open the
		// planning for that line, and the matching line is selected automatically once both lines
		// and planes are loaded.
		if (hash["id"] != null) {
			_idLine = hash["id"].ToString();
			API_AM_Info._fromIllust = true;
		}
		// 3 selects ascending _using order in Compare.
		_sortingVal = 3;
		AM.API.Lines.OnLinesRequestFinished -= new API_AM_LINES.OnLinesFinishedHandler(OnLinesRequestFinished);
		AM.API.Lines.OnLinesRequestFinished += new API_AM_LINES.OnLinesFinishedHandler(OnLinesRequestFinished);
		AM.API.Lines.RequestAllLines(API_AM_Info.LastHubID);
		// In the tutorial the hamburger menu is hidden and both the close and hub-change buttons
		// stop responding.
		if (API_AM_Info._isInTuto) {
			TutoManager.CloseCurrent();
			GetComponent<HamburgerMenu>().Hide();
			transform.Find("Close").GetComponent<UIEventTrigger>().enabled = false;
			transform.Find("ButtonChangeHub").GetComponent<UIEventTrigger>().onClick.Clear();
			Debug.Log("in tuto");
		}
		AM.API.Aircrafts.RequestAllAircrafts(API_AM_Info.LastHubID, "all");
		_refresh = false;
		AM.API.User.OnBadConnection += HandleOnBadConnection;
		AM.API.User.OnBadConnection += HandleOnBadConnectionLines;
	}

	/// <summary>
	/// Repeats the loading part of InitWithParams without touching the title, the woman overlay or
	/// the line id. Each bad-connection handler is removed before being added again, so repeated
	/// calls keep one registration each.
	/// </summary>
	private void StartAfterReset(){ 
		if (planes != null) {
			UnPopulatePlanes();
		}
		if (_indicator == null) {
			_indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1, 11000);
		}
		planes = new List<GameObject>();
		AM.API.Aircrafts.OnAircraftsRequestFinished -= new API_AM_AIRCRAFTS.OnAircraftsFinishedHandler(AM_API_Aircrafts_OnAircraftsRequestFinished);
		AM.API.Aircrafts.OnAircraftsRequestFinished += new API_AM_AIRCRAFTS.OnAircraftsFinishedHandler(AM_API_Aircrafts_OnAircraftsRequestFinished);
		_sortingVal = 3;
		AM.API.Lines.OnLinesRequestFinished -= new API_AM_LINES.OnLinesFinishedHandler(OnLinesRequestFinished);
		AM.API.Lines.OnLinesRequestFinished += new API_AM_LINES.OnLinesFinishedHandler(OnLinesRequestFinished);
		AM.API.Lines.RequestAllLines(API_AM_Info.LastHubID);
		if (API_AM_Info._isInTuto)
		{
			TutoManager.CloseCurrent();
			GetComponent<HamburgerMenu>().Hide();
			transform.Find("Close").GetComponent<UIEventTrigger>().enabled = false;
			transform.Find("ButtonChangeHub").GetComponent<UIEventTrigger>().onClick.Clear();
			Debug.Log("in tuto");
		}
		AM.API.Aircrafts.RequestAllAircrafts(API_AM_Info.LastHubID, "all");
		_refresh = false;
		AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnection);
		AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionLines);
		AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnection);
		AM.API.User.OnBadConnection += new API_AM_USER.OnBadConnectionHandler(HandleOnBadConnectionLines);
	}

	/// <summary>
	/// Error for the lines request. Unless _refresh is set, the parameters name it
	/// "LinesOnlyInPlanning" along with the hub id; otherwise an empty table is passed.
	/// </summary>
	private void						HandleOnBadConnectionLines()
	{
		Hashtable errorParams = new Hashtable();
		if (!_refresh) {
			errorParams.Add("Request", "LinesOnlyInPlanning");
			errorParams.Add("hubId", API_AM_Info.LastHubID);
		}
		MainRouter.ErrorHandler.OpenError(errorParams);
	}

	/// <summary>
	/// Rebuilds the line list. Old entries are removed with DestroyImmediate because Destroy is
	/// deferred to the end of the frame, and the grid's Reposition would still see them.
	/// </summary>
	private void OnLinesRequestFinished(LinesProfileResult linesProfileResult) {
		Debug.Log(linesProfileResult);
		LineProfile[] linesProfile = linesProfileResult.lines;
		// If the line list is not assigned, SetParameters is routed through
		// AMTools.CallBackFunction before the list is used.
		if (_btnList == null) {
			AMTools.CallBackFunction<System.NullReferenceException>("OnLinesRequestFinished() => SetParameters", gameObject, null, SetParameters);
		}
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("_btnList", _btnList);
		// The rebuild runs as a delegate given to AMTools.CallBackFunction, along with _btnList in
		// a dictionary and the NullReferenceException type.
		AMTools.CallBackFunction<System.NullReferenceException>("OnLinesRequestFinished", gameObject, dict, delegate() {
		GameObject productParent = _btnList.transform.Find("Ligne/Opened/ScrollView/Grid").gameObject;
		for (int c = productParent.transform.childCount - 1; c >= 0; --c)
			GameObject.DestroyImmediate(productParent.transform.GetChild(c).gameObject);
		for (int i = 0; i < linesProfile.Length; ++i) {
			GameObject newChild = NGUITools.AddChild(productParent, _lineNamePrefab);
			newChild.GetComponent<UILabel>().text = linesProfile[i].name;
			// Substring match on the requested id; if several lines match, the last one in the
			// list wins.
			if (API_AM_Info._fromIllust == true && (linesProfile[i].name).Contains(_idLine) == true) {
				_nameFind = linesProfile[i].name;
				_distFind = linesProfile[i].distance;
				_catFind = linesProfile[i].category;
			}
			if (API_AM_Info._lastLineBuy != null && linesProfile[i].name == API_AM_Info._lastLineBuy) {
				newChild.transform.Find("Sprite").gameObject.SetActive(true);
			}
			// Even rows get a background, giving alternating stripes.
			if (i % 2 == 0) {
				newChild.transform.Find("Background").gameObject.SetActive(true);
			}
			// Parameters are filled by position, so their order must match AffByLine(distance,
			// name, category).
			EventDelegate AffByLineCallBack = new EventDelegate(this, "AffByLine");
			AffByLineCallBack.parameters[0].value = linesProfile[i].distance;
			AffByLineCallBack.parameters[1].value = linesProfile[i].name;
			AffByLineCallBack.parameters[2].value = linesProfile[i].category;
			EventDelegate.Add(newChild.GetComponent<UIEventTrigger>().onClick, AffByLineCallBack);
		}
		productParent.GetComponent<UIGrid>().Reposition();
		if (_btnList.transform.Find("Ligne/Closed/LoaderPrefab") != null)
			AMTools.DestroyIndicator(_btnList.transform.Find("Ligne/Closed/LoaderPrefab").gameObject);
		// Applies the line filter only if the planes are already built; otherwise CreatePlanes
		// applies it when it finishes, using the values captured above.
		if (API_AM_Info._fromIllust == true && planeReady == true) {
			AffByLine(_distFind, _nameFind, _catFind);
			GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
		}
		});
		// isDone tells CreatePlanes the line data has arrived. The handler then unsubscribes
		// itself, so later lines results are ignored until the popup subscribes again.
		isDone = true;
		AM.API.Lines.OnLinesRequestFinished -= new API_AM_LINES.OnLinesFinishedHandler(instance.OnLinesRequestFinished);
	}

	/// <summary>
	/// Keeps the coroutine so InitWithParams can stop it. Each entry of the Class grid is wired to
	/// SortByChoice and each Categorie entry to AffByCategory, passing the clicked object, whose
	/// name encodes the choice.
	/// </summary>
	private void AM_API_Aircrafts_OnAircraftsRequestFinished (AircraftsListResult aircraftPage) {
		try {
			PlaneCreationRoutine = CreatePlanes(aircraftPage);
			StartCoroutine(PlaneCreationRoutine);
			if (_btnList != null) {
				for (int i = 0; i < _btnList.transform.Find("Class/Opened/ScrollView/Grid").transform.childCount; ++i)
				{
					GameObject tempGO = _btnList.transform.Find("Class/Opened/ScrollView/Grid").transform.GetChild(i).gameObject;
					EventDelegate SortByChoiceCallBack = new EventDelegate(this, "SortByChoice");
					SortByChoiceCallBack.parameters[0].value = tempGO;
					EventDelegate.Add(tempGO.GetComponent<UIEventTrigger>().onClick, SortByChoiceCallBack);
				}
				for (int i = 0; i < _btnList.transform.Find("Categorie/Opened/ScrollView/Grid").transform.childCount; ++i)
				{
					GameObject tempGO = _btnList.transform.Find("Categorie/Opened/ScrollView/Grid").transform.GetChild(i).gameObject;
					EventDelegate AffByCatCallBack = new EventDelegate(this, "AffByCategory");
					AffByCatCallBack.parameters[0].value = tempGO;
					EventDelegate.Add(tempGO.GetComponent<UIEventTrigger>().onClick, AffByCatCallBack);
				}
			}
		}
		catch (System.NullReferenceException) {
			GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, "PlaneAgendaProgUpdater: Some tried to display planes, but ended popup prematuraly. Root is" + gameObject);
		}
	}

	/// <summary>
	/// On HD the font and offset are doubled: size 52 instead of 26, and the label at (84,12)
	/// instead of (42,6). The timer text is emptied.
	/// </summary>
	private void SpawnWoman() {
		_woman = NGUITools.AddChild(gameObject, _womanPrefab);
		_woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupListAvionPlanning/Woman/Text");
		_woman.transform.Find("Woman/Sprite/Timer").GetComponent<UILabel>().text = "";
		_woman.transform.Find("Woman/Sprite/Label").GetComponent<UILabel>().fontSize = AMTools.isHD ? 52 : 26;
		_woman.transform.Find("Woman/Sprite/Label").localPosition = new Vector3(AMTools.isHD ? 84 : 42, AMTools.isHD ? 12 : 6, 0);
	}

	/// <summary>
	/// Builds one entry per aircraft while the panel's alpha is 0. _planeNames uses the same index
	/// i as the position in planes, and OnResearchChange relies on this to map search hits back to
	/// entries.
	/// </summary>
	private IEnumerator CreatePlanes(AircraftsListResult aircraftPage) {
		panelPlanes.GetComponent<UIPanel>().alpha = 0;
		_planeNames = new Dictionary<int, string>();

		for (int i = 0; i < aircraftPage.aircrafts.Length; ++i) {
			GameObject planePref;
			// A child named PlaneAgendaProg at the top of the panel is reused as an entry by
			// moving it under Grid; otherwise a new entry is created from planePrefab under the
			// panel's first child.
			if (panelPlanes.transform.GetChild(0).name == "PlaneAgendaProg") {
				planePref = panelPlanes.transform.GetChild(0).gameObject;
				planePref.transform.parent = (panelPlanes.transform.FindChild("Grid"));
			}
			else
				planePref = NGUITools.AddChild(panelPlanes.transform.GetChild(0).gameObject, planePrefab);
			planePref.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			planePref.GetComponent<PlaneAgendaInfo>().UpdateInfos(aircraftPage.aircrafts[i]);
			// In illustration mode a click opens the planning for _idLine; otherwise it opens the
			// line list for that plane.
			if (API_AM_Info._fromIllust) {
				EventDelegate OpenPlanningCallBack = new EventDelegate(planePref.GetComponent<PlaneAgendaInfo>(), "OpenPlanning");
				OpenPlanningCallBack.parameters[0].value = _idLine;
				EventDelegate.Add(planePref.GetComponent<UIEventTrigger>().onClick, OpenPlanningCallBack);
			}
			else {
				EventDelegate OpenLigneListCallBack = new EventDelegate(planePref.GetComponent<PlaneAgendaInfo>(), "OpenLigneList");
				EventDelegate.Add(planePref.GetComponent<UIEventTrigger>().onClick, OpenLigneListCallBack);
			}
			_planeNames.Add(i, aircraftPage.aircrafts[i].name);
			planes.Add(planePref);
		}
		(panelPlanes.transform.FindChild("Grid")).GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
		(panelPlanes.transform.FindChild("Grid")).GetComponent<UIGrid>().onCustomSort += Compare;
		(panelPlanes.transform.FindChild("Grid")).GetComponent<UIGrid>().Reposition();
		// Waits one frame after Reposition, then resets the scroll view and makes the panel
		// visible.
		yield return null;

		// Toggles the hamburger menu; in illustration mode it is toggled again below, after the
		// line filter is applied.
		GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();

		panelPlanes.transform.GetComponent<UIScrollView>().ResetPosition();

	   	_isChangingGrid = false;
		panelPlanes.GetComponent<UIPanel>().alpha = 1;
		(panelPlanes.transform.FindChild("Grid")).GetComponent<UIGrid>().animateSmoothly = true;
		// planeReady pairs with isDone from OnLinesRequestFinished; whichever handler runs last
		// applies the requested line filter.
		planeReady = true;
		if (API_AM_Info._fromIllust == true && isDone == true) {
			AffByLine(_distFind, _nameFind, _catFind);
			GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
		}
	}

	/// <summary>
	/// Shows a plane only if its category, search and line-range flags are all true. For example, a
	/// plane that matches the search but is out of the chosen line's range stays hidden. The Empty
	/// label appears when no plane passes.
	/// </summary>
	private void CheckAffichage(bool resetposition = false) {
		int count = 0;

		foreach (GameObject plane in planes) {
			if (plane.GetComponent<PlaneAgendaInfo>()._isActive == true && plane.GetComponent<PlaneAgendaInfo>()._isInSearch == true && plane.GetComponent<PlaneAgendaInfo>()._isInLineRange == true) {
				plane.SetActive(true);
				count++;
			}
			else {
				plane.SetActive(false);
			}
		}
		(panelPlanes.transform.FindChild("Grid")).GetComponent<UIGrid>().Reposition();
		if (count == 0) {
			transform.Find("Empty").gameObject.SetActive(true);
		}
		else {
			transform.Find("Empty").gameObject.SetActive(false);
		}
		// The scroll bounds are refreshed one frame later. resetposition scrolls back to the
		// start; filter changes ask for it and search does not.
		StartCoroutine(RefreshScrollBar(resetposition));
	}

	/// <summary>
	/// Marks a plane in range when its _rayon is at least the line distance and its _cat is at most
	/// the line category. For distance 3000 and category 2, a plane with _rayon 3500 and _cat 2
	/// passes, and one with _rayon 2500 does not.
	/// </summary>
	private void AffByLine(int distance, string _name, int cat) {
		Debug.Log("herrrrreeee");

		foreach (GameObject plane in planes) {
			if (plane.GetComponent<PlaneAgendaInfo>()._rayon >= distance && plane.GetComponent<PlaneAgendaInfo>()._cat <= cat) {
			  
				Debug.Log(plane.GetComponent<PlaneAgendaInfo>()._cat <= cat);
				plane.GetComponent<PlaneAgendaInfo>()._isInLineRange = true;
			}
			else
			{
				Debug.Log("plop");
				plane.GetComponent<PlaneAgendaInfo>()._isInLineRange = false;
			}
		}
		// Shows the chosen line name and closes the line drop-down.
		_btnList.transform.Find("Ligne/Closed/SELECTION").GetComponent<UILabel>().text = _name;
		_btnList.transform.Find("Ligne/Opened").gameObject.SetActive(false);
		CheckAffichage(true);
	}

	/// <summary>
	/// The clicked entry's name is a number n giving category n/2+1: even n keeps planes at or
	/// above that category, odd n keeps those at or below it. So "0" keeps _cat &gt;= 1, "1" keeps
	/// _cat &lt;= 1, "2" keeps _cat &gt;= 2 and "3" keeps _cat &lt;= 2.
	/// </summary>
	private void AffByCategory(GameObject obj) {
		_isChangingGrid = true;

		int res;
		// A non-numeric name logs an error and leaves the filters as they were.
		if (!int.TryParse(obj.name, out res)) {
			Debug.LogError("Error, can't parse gameobject name when trying to sort by category in PlaneAgendaProgUpdater"); return;
		}
		res += 2;
		int cat = (res) / 2;

		if (res % 2 == 1) {
			foreach(GameObject plane in planes) {
				if (plane.GetComponent<PlaneAgendaInfo>()._cat <= cat) {
					plane.GetComponent<PlaneAgendaInfo>()._isActive = true;
					plane.SetActive(true);
				}
				else
				{
					plane.GetComponent<PlaneAgendaInfo>()._isActive = false;
					plane.SetActive(false);
				}
			}
		}
		else {
			foreach (GameObject plane in planes) {
				if (plane.GetComponent<PlaneAgendaInfo>()._cat >= cat) {
					plane.GetComponent<PlaneAgendaInfo>()._isActive = true;
					plane.SetActive(true);
				}
				else {
					plane.GetComponent<PlaneAgendaInfo>()._isActive = false;
					plane.SetActive(false);
				}
			}
		}
		// Copies the selected label to the closed drop-down; CheckAffichage then applies the
		// search and line flags on top of the category result.
		_btnList.transform.Find("Categorie/Closed/SELECTION").GetComponent<UILabel>().text = obj.GetComponent<UILabel>().text;
		_btnList.transform.Find("Categorie/Opened").gameObject.SetActive(false);
		CheckAffichage(true);
	}

	/// <summary>
	/// Stores the clicked entry's numeric name as the sort key. The sort itself happens when
	/// CheckAffichage repositions the grid, whose custom sort calls Compare.
	/// </summary>
	private void SortByChoice(GameObject obj) {
		_isChangingGrid = true;
		Debug.Log(obj.name);
		int valSort;
		if (!int.TryParse(obj.name, out valSort)) {
			Debug.LogError("Error,can't parse gameobject for sorting by choice in PlaneAgendaProgUpdater"); return;
		}
		_sortingVal = valSort;
		_btnList.transform.Find("Class/Closed/SELECTION").GetComponent<UILabel>().text = obj.GetComponent<UILabel>().text;
		_btnList.transform.Find("Class/Opened").gameObject.SetActive(false);
		CheckAffichage(true);
	}

	/// <summary>
	/// Custom grid sort keyed by _sortingVal: 0/1 sort category descending/ascending, 2/3 sort
	/// _using descending/ascending, 4/5 sort _str ascending/descending, and 6/7 sort _id
	/// descending/ascending. Descending order comes from swapping x and y. Any other value returns
	/// 1 for every pair.
	/// </summary>
	private int Compare(Transform x, Transform y) {
		switch (_sortingVal) {
		case 0:
			return y.GetComponent<PlaneAgendaInfo>()._cat.CompareTo(x.GetComponent<PlaneAgendaInfo>()._cat);
		case 1:
			return x.GetComponent<PlaneAgendaInfo>()._cat.CompareTo(y.GetComponent<PlaneAgendaInfo>()._cat);
		case 2:
			return y.GetComponent<PlaneAgendaInfo>()._using.CompareTo(x.GetComponent<PlaneAgendaInfo>()._using);
		case 3:
			return x.GetComponent<PlaneAgendaInfo>()._using.CompareTo(y.GetComponent<PlaneAgendaInfo>()._using);
		case 5:
			return y.GetComponent<PlaneAgendaInfo>()._str.CompareTo(x.GetComponent<PlaneAgendaInfo>()._str);
		case 4:
			return x.GetComponent<PlaneAgendaInfo>()._str.CompareTo(y.GetComponent<PlaneAgendaInfo>()._str);
		case 6:
			return y.GetComponent<PlaneAgendaInfo>()._id.CompareTo(x.GetComponent<PlaneAgendaInfo>()._id);
		case 7:
			return x.GetComponent<PlaneAgendaInfo>()._id.CompareTo(y.GetComponent<PlaneAgendaInfo>()._id);
		default:
			return 1;
		}
	}

	/// <summary>
	/// AMTools.SearchAirportName returns indices into _planeNames, which match positions in planes
	/// because both were filled in the same loop. Planes whose index is returned get _isInSearch,
	/// and the scroll position is kept while typing.
	/// </summary>
	public void	OnResearchChange() {
		_isChangingGrid = true;
		List<int> idplaneschanged;

		string entrytext = _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value;
		idplaneschanged = AMTools.SearchAirportName(entrytext, _planeNames);
		for (int i = 0; i < planes.Count; ++i) {
			GameObject plane = planes[i];
			if (idplaneschanged.Contains(i) == true) {
				plane.GetComponent<PlaneAgendaInfo>()._isInSearch = true;
			}
			else {
				plane.GetComponent<PlaneAgendaInfo>()._isInSearch = false;
			}
		}
		CheckAffichage(false);
		return;
	}

	/// <summary>
	/// Waits one frame for the grid changes. It then recomputes the scroll view bounds, clamps the
	/// content into them and updates the position, optionally scrolling back to the start, and
	/// finally clears _isChangingGrid.
	/// </summary>
	private IEnumerator RefreshScrollBar(bool resetPosition) {

		yield return null;
		panelPlanes.transform.GetComponent<UIScrollView>().InvalidateBounds();
		panelPlanes.transform.GetComponent<UIScrollView>().RestrictWithinBounds(true);
		panelPlanes.transform.GetComponent<UIScrollView>().UpdatePosition();
		if (resetPosition)
			panelPlanes.transform.GetComponent<UIScrollView>().ResetPosition();
		_isChangingGrid = false;
	}

	/// <summary>
	/// Leaves illustration mode, raises the static changingHub flag and deletes the HubJSONSave key
	/// from PlayerPrefs. It then records the position for BugHandler and closes this popup only.
	/// </summary>
	public void		GoBackToHubs() {
		
		API_AM_Info._fromIllust = false;
		changingHub = true;
		PlayerPrefs.DeleteKey("HubJSONSave");
		PlayerPrefs.Save();
		BugHandler.SetCurrentPosition("Liste des hubs(Planning des vols)");

		AMPopupManager.ClosePopup();
	}

	/// <summary>
	/// Error for the aircraft request, tagged "PlaneAgendaProg" unless _refresh is set.
	/// </summary>
	private void						HandleOnBadConnection() {
		Hashtable errorParams = new Hashtable();
		if (!_refresh)
			errorParams.Add("Request", "PlaneAgendaProg");
		MainRouter.ErrorHandler.OpenError(errorParams);
	}

	/// <summary>
	/// Clears the tutorial button only outside the tutorial and when this is the last open popup.
	/// Also allows popups to open again, destroys the loading indicator's parent, removes the four
	/// API handlers through the static instance and destroys the plane entries.
	/// </summary>
	public override void Close () {
		if (API_AM_Info._isInTuto == false && AMPopupManager.instance.popupOpenList.Count == 1)
			MainRouter.TutoButton.tuto = null;
		Debug.Log("CLOSE AGENDA PLANE PROG");
		API_AM_Info._fromIllust = false;
		API_AM_Info.readyToOpenPopup = true;
		if (_indicator != null)
			AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
		AM.API.Aircrafts.OnAircraftsRequestFinished -= new API_AM_AIRCRAFTS.OnAircraftsFinishedHandler(instance.AM_API_Aircrafts_OnAircraftsRequestFinished);
		AM.API.Lines.OnLinesRequestFinished -= new API_AM_LINES.OnLinesFinishedHandler(instance.OnLinesRequestFinished);
		AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(instance.HandleOnBadConnection);
		AM.API.User.OnBadConnection -= new API_AM_USER.OnBadConnectionHandler(instance.HandleOnBadConnectionLines);
        UnPopulatePlanes();
	}

	/// <summary>
	/// planes is null until the first InitWithParams; entries are destroyed at once and the list is
	/// then emptied.
	/// </summary>
	private void UnPopulatePlanes() {
		if(planes != null) {
			for(int i = 0; i < planes.Count; i++) {
				DestroyImmediate(planes[i]);
			}
			planes.Clear();
		}
	}
	#endregion POPUP ACTIONS

	#region PUBLIC MEMBER
	/// <summary>
	/// Plane entries in creation order; index i matches key i in _planeNames.
	/// </summary>
	public List<GameObject>				planes;
	#endregion PUBLIC MEMBER

	#region PRIVATE MEMBER
	private List<GameObject>			screens;

	/// <summary>
	/// Scroll panel whose Grid child holds the plane entries; its alpha hides the list while it is
	/// built.
	/// </summary>
	[SerializeField]
	private GameObject					panelPlanes;
	[SerializeField]
	private GameObject					planePrefab;
	[SerializeField]
	private GameObject					_lineNamePrefab;
	/// <summary>
	/// Root of the drop-downs, reached by path: Ligne, Class, Categorie and Recherche.
	/// </summary>
	[SerializeField]
	private GameObject					_btnList;
	[SerializeField]
	private GameObject					windowTitle;
	[SerializeField]
	private GameObject					prefabPlanesContainer;

	Transform							categories;
	
	static PlaneAgendaProgUpdater		instance = null;
	/// <summary>
	/// True while a filter, search or sort is being applied; cleared when the scroll view is
	/// refreshed or the planes are built.
	/// </summary>
	private bool 						_isChangingGrid = false;
	private Dictionary<int, string>		_planeNames;
	public static bool					changingHub = false;
	[SerializeField]
	private GameObject					_womanPrefab;
	private bool						_isLoaded = false;
	private bool						_isFirstCall = false;
	private Bounds						checklistBounds;
	Vector3								bufferScrollVector;
	Vector3								saveRootScroll;
	int									baseIndice;
	int									bufferIndice;
	/// <summary>
	/// Line id from the init parameters, matched as a substring of line names.
	/// </summary>
	private string						_idLine;
	private string						_lineName;
	/// <summary>
	/// Distance, category and name of the line matching _idLine, captured by OnLinesRequestFinished
	/// for the deferred AffByLine call.
	/// </summary>
	private int							_distFind;
	private int							_catFind;
	private string						_nameFind;
	/// <summary>
	/// isDone and planeReady record which of the two requests has completed.
	/// </summary>
	private bool						isDone = false;
	private	bool						planeReady = false;
	/// <summary>
	/// The running CreatePlanes coroutine, kept so InitWithParams can stop it.
	/// </summary>
	private	IEnumerator					PlaneCreationRoutine;

	[SerializeField]
	private int							nbrObjOnARow = 2;
	[SerializeField]
	private int							optimizationCap = 4;
	private bool						opened = true;
	private GameObject					_woman;
	private int 						hubID = -1;
	/// <summary>
	/// Current Compare key; each init resets it to 3 (ascending _using).
	/// </summary>
	private int							_sortingVal = 3;

	#endregion

}
