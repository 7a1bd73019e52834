/*
 * Runs the screen for buying a new airline line from a hub. On opening, it requests the country
 * list and the aircraft models, then builds a grid of country cards and a side menu of countries,
 * loading a few entries per frame. Picking a country swaps the cards for line rows. Three flags on
 * each row (search, aircraft range, category) decide whether it is shown, and a custom comparer
 * sorts the rows. Selecting a row opens a detail panel, where a shared confirmation popup either
 * buys an audit or buys the line. API events are subscribed just before each request and removed
 * when the answer is handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class LigneAchatCountry : AMPopup
{
    #region STATIC
    /// <summary>
    /// Set in Start and read by the static EndCountryLoading, so that method only works once an
    /// instance has started.
    /// </summary>
    private static LigneAchatCountry _instance;
    #endregion

    #region FILED
    [SerializeField] private GameObject _countryPrefab;
    [SerializeField] private GameObject _aircraftPrefab;
    [SerializeField] private GameObject _linePrefab;
    /// <summary>
    /// Detail panel for one line. OnSelectedLine fills it and CloseLigneSelected resets it. Its
    /// activeSelf flag blocks a second selection while it is open.
    /// </summary>
    public GameObject _lineSelected;
    [SerializeField] private GameObject _darksideOfTheApp;
    [SerializeField] private GameObject _countryGrid;
    [SerializeField] private GameObject _btnList;
    [SerializeField] private GameObject _languetteHambMenu;
    [SerializeField] private GameObject _countryMenuGrid;
    [SerializeField] private GameObject _aircraftMenuLoader;
    [SerializeField] private GameObject _aircraftMenuGrid;
    [SerializeField] private GameObject _labelLongLoading;
    [SerializeField] private GameObject _buyPopup;
    [SerializeField] private GameObject _loadSprite;
    [SerializeField] private GameObject _yesBtn;
    [SerializeField] private GameObject _noBtn;
    [SerializeField] private GameObject _popupIllustrationSuccessBuy;
    /// <summary>
    /// Row object of the line that was last selected. OnAuditRequestFinished writes the audit
    /// result back into the data held by this row's click delegate.
    /// </summary>
    private GameObject lineSelectedObject;
    /// <summary>
    /// Local position of the audit button when audit figures are shown. It is computed once in
    /// SetParameters from the panel's layout.
    /// </summary>
    private Vector3 _btnAuditDone;
    /// <summary>
    /// Same position as _btnAuditDone, moved up by 125 units (250 in HD) so the button fills the
    /// space of the hidden audit block.
    /// </summary>
    private Vector3 _btnAuditNotDone;
    private int _hubId;
    private string _hubName;
    private int _countryId;
    /// <summary>
    /// Holds line.id for an audit purchase and line.iata for a line purchase. SubmitAudit, BuyLine,
    /// the congratulation popup and the retry hashes all read it.
    /// </summary>
    private string _lineId;
    /// <summary>
    /// Sort key read by Compare, from 0 to 7. SortByChoice sets it from the numeric name of the
    /// chosen option.
    /// </summary>
    private int _sortingVal;
    /// <summary>
    /// Maps each row's creation index to "IATA - city - name". OnResearchChange searches these
    /// texts and matches the returned indices to child positions in the grid.
    /// </summary>
    private Dictionary<int, string> _lineNames;
    private string _slug;
    /// <summary>
    /// Hub data passed in by the caller. It is handed to the congratulation popup after a
    /// successful purchase.
    /// </summary>
    private APIJSON.HUBS.Hubs HubJSONSave = null;
    /// <summary>
    /// This field and valStr record which mode the confirmation popup is in. Exactly one of them is
    /// set when a popup opens, so LocalizeEvent can rebuild the right text after a language change.
    /// </summary>
    private string auditValStr = string.Empty;
    private string valStr = string.Empty;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Set to the number of countries when the country cards are built. Nothing in this class reads
    /// it afterwards.
    /// </summary>
    public static int countryNbToLoad;
    public static int currentCountryLoading;
    public List<GameObject> countries;
    public List<GameObject> lines;
    #endregion

    #region UNITY_METHODS
    /// <summary>
    /// Sets the static instance and subscribes to language changes. OnDestroy removes that
    /// subscription.
    /// </summary>
    private void Start()
    {
        _instance = this;

        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;

        countries = new List<GameObject>();
        lines = new List<GameObject>();
    }
    #endregion

    #region GUI_METHODS
    /// <summary>
    /// One-time setup: stores the loading container, sets the default sort key and computes the two
    /// audit button positions. It also wires the close buttons, the "NO" button of the buy popup
    /// and the search input.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();
        _loadingContainer = gameObject;
        _sortingVal = 6;

        // In HD the local position is doubled. For example, a button at (100, -50) is stored as
        // (200, -100, 1).
        _btnAuditDone = new Vector3(_lineSelected.transform.Find("Parent/BtnAudit").localPosition.x * (AMTools.isHD ? 2 : 1), _lineSelected.transform.Find("Parent/BtnAudit").localPosition.y * (AMTools.isHD ? 2 : 1), 1);
        _btnAuditNotDone = new Vector3(_lineSelected.transform.Find("Parent/BtnAudit").localPosition.x * (AMTools.isHD ? 2 : 1), _lineSelected.transform.Find("Parent/BtnAudit").localPosition.y * (AMTools.isHD ? 2 : 1) + (AMTools.isHD ? 250 : 125), 1);

        EventDelegate.Add(this.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, CloseAchatCountry);
        EventDelegate.Add(_lineSelected.transform.Find("Parent/Close").GetComponent<UIEventTrigger>().onClick, CloseLigneSelectedPopup);
        EventDelegate.Add(_buyPopup.transform.FindChild("NO").GetComponent<UIEventTrigger>().onClick, ClosePopupConfirmationBuy);
        EventDelegate.Add(_btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().onChange, OnResearchChange);
    }

    /// <summary>
    /// Expects the keys "hubId" (a boxed int; any other type makes the cast throw), "slug",
    /// "hubName" and "hub". Both API handlers are subscribed before their requests are sent, so a
    /// fast answer is not missed.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);

        //Send the bug location
        BugHandler.SetCurrentPosition("Achat de ligne(Sélection du pays)");

        _hubId = (int)hash["hubId"];
        _slug = hash["slug"].ToString();
        _hubName = hash["hubName"].ToString();
        HubJSONSave = hash["hub"] as APIJSON.HUBS.Hubs;

        _loading = true;

        AM.API.Country.OnCountryRequestFinished += OnCountryFinished;
        AM.API.Aircrafts.OnAircraftModelsRequested += AM_API_Aircrafts_OnAircraftModelsRequested;

        AM.API.Aircrafts.RequestModels();

        AM.API.Country.RequestCountry(_slug);

        MainRouter.ComplexLoader.StartLoading();

        _refresh = false;

        // This handler is removed in SlowlyCreateCountry once the countries have been built.
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// The aircraft menu is built in a coroutine because it yields one frame per model.
    /// </summary>
    private void AM_API_Aircrafts_OnAircraftModelsRequested(APIJSON.AIRCRAFTS.ModelList modelList)
    {
        StartCoroutine(AsyncAircraftModels(modelList));
    }

    /// <summary>
    /// Fills the aircraft filter menu. A default entry comes first, with range 99999, category 1
    /// and speed 99999. With these values AffByAircraft puts every line of category 1 or higher in
    /// range and shows "??" as its duration. Each model then adds one entry, unless a label with
    /// the same name already exists.
    /// </summary>
    private IEnumerator AsyncAircraftModels(APIJSON.AIRCRAFTS.ModelList modelList)
    {
        Debug.Log(modelList);

        GameObject aircraftTemp = NGUITools.AddChild(_aircraftMenuGrid, _aircraftPrefab);
        aircraftTemp.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/DefaultAvionFilter");
        EventDelegate delDefault = new EventDelegate(this, "AffByAircraft");
        delDefault.parameters[0].value = 99999;
        delDefault.parameters[1].value = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/DefaultAvionFilter");
        delDefault.parameters[2].value = 1;
        delDefault.parameters[3].value = 99999;
        EventDelegate.Add(aircraftTemp.GetComponent<UIEventTrigger>().onClick, delDefault);
        for (int i = 0; i < modelList.models.Length; i++)
        {
            yield return null;
            // The popup may be destroyed between frames. The loop stops here instead of touching a
            // missing grid.
            if (_aircraftMenuGrid == null)
                yield break;

            bool skip = false;
            foreach (UILabel lbl in _aircraftMenuGrid.GetComponentsInChildren<UILabel>())
                if (lbl.text == modelList.models[i].name)
                    skip = true;

            if (skip)
                continue;

            aircraftTemp = NGUITools.AddChild(_aircraftMenuGrid, _aircraftPrefab);
            // The stripe follows the model's index in the list, not the count of entries actually
            // added, so skipped duplicates shift the pattern.
            if (i % 2 == 0) // awful hack to show background on every other element
                aircraftTemp.transform.GetChild(0).gameObject.SetActive(true);
            aircraftTemp.GetComponent<UILabel>().text = modelList.models[i].name;
            EventDelegate del = new EventDelegate(this, "AffByAircraft");
            del.parameters[0].value = modelList.models[i].range;
            del.parameters[1].value = modelList.models[i].name;
            del.parameters[2].value = modelList.models[i].category;
            del.parameters[3].value = modelList.models[i].speed;
            EventDelegate.Add(aircraftTemp.GetComponent<UIEventTrigger>().onClick, del);
        }

        if (_aircraftMenuLoader != null)
            AMTools.DestroyIndicator(_aircraftMenuLoader);

        _aircraftMenuGrid.GetComponent<UIGrid>().Reposition();

        yield return null;
    }

    /// <summary>
    /// Called from outside once the country cards are ready. It removes the loading indicator and
    /// shows the card panel, which SlowlyCreateCountry made invisible with alpha 0. It then re-lays
    /// out the grid and ends the global loader after a 1.5 second delay.
    /// </summary>
    public static void EndCountryLoading()
    {
        if (_instance._indicator != null)
            AMTools.DestroyIndicator(_instance._indicator.transform.parent.gameObject);

        _instance.StartCoroutine(_instance.WaitBeforeEndingLoading());
        _instance._countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1f;

        _instance._countryGrid.GetComponent<UIGrid>().Reposition();
    }

    private void OnCountryFinished(APIJSON.COUNTRY.Continents continents)
    {
        StartCoroutine(SlowlyCreateCountry(continents));
    }

    /// <summary>
    /// Builds the countries of the first continent only. It first clears both grids, then adds a
    /// menu label and a card for each country, both sharing one delegate that calls
    /// OnSelectedCountry(id, name). Because i % 5 == 0 is true at i = 0, 5, 10 and so on, it yields
    /// one frame every five countries.
    /// </summary>
    private IEnumerator SlowlyCreateCountry(APIJSON.COUNTRY.Continents continents)
    {
        APIJSON.COUNTRY.Country[] countries = continents.list[0].countries;
        //cleanning
        foreach (Transform ta in _countryMenuGrid.transform)
            DestroyImmediate(ta.gameObject);
        foreach (Transform ta in _countryGrid.transform)
            DestroyImmediate(ta.gameObject);
        countryNbToLoad = countries.Length;
        this.countries = new List<GameObject>();
        currentCountryLoading = 0;
        // Keeps the half-built grid invisible until EndCountryLoading sets alpha back to 1.
        _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 0f;
        for (int i = 0; i < countries.Length; i++)
        {
            EventDelegate del = new EventDelegate(this, "OnSelectedCountry");
            del.parameters[0].value = countries[i].id;
            del.parameters[1].value = countries[i].name;
            // The aircraft prefab is reused here as a plain label entry for the country menu.
            GameObject menuCountry = NGUITools.AddChild(_countryMenuGrid, _aircraftPrefab);
            menuCountry.GetComponent<UILabel>().text = countries[i].name;
            if (i % 2 == 0) // awful hack to show background on every other element
                menuCountry.transform.GetChild(0).gameObject.SetActive(true);
            GameObject country = NGUITools.AddChild(_countryGrid, _countryPrefab);
            country.GetComponent<ligneCountryElement>().UpdateCountry(countries[i]);
            country.name = countries[i].name;
            EventDelegate.Add(menuCountry.GetComponent<UIEventTrigger>().onClick, del);
            EventDelegate.Add(country.GetComponent<UIEventTrigger>().onClick, del);
            this.countries.Add(country);
            if (i % 5 == 0)
                yield return null;
        }
        _countryMenuGrid.GetComponent<UIGrid>().Reposition();
        if (_btnList.transform.Find("Pays/Closed/LoaderPrefab") != null)
            AMTools.DestroyIndicator(_btnList.transform.Find("Pays/Closed/LoaderPrefab").gameObject);
        _loading = false;
        // Country loading is finished, so the country handler and its bad-connection handler are
        // removed.
        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    private IEnumerator WaitBeforeEndingLoading()
    {
        yield return new WaitForSeconds(1.5f);
        MainRouter.ComplexLoader.EndLoading();
    }

    /// <summary>
    /// Switches the view from countries to lines. It destroys every country card and any existing
    /// line row, shows the chosen name in the closed country button, and asks for the hub's lines
    /// in that country. Names longer than 13 characters are cut: a 20-character name shows its
    /// first 13.
    /// </summary>
    public void OnSelectedCountry(int id, string str)
    {
        Debug.Log(id);

        //Send the bug location
        BugHandler.SetCurrentPosition("Achat de ligne(Selection d'une ligne)");


        if (countries != null)
            while (countries.Count > 0)
            {
                DestroyImmediate(countries[0]);
                countries.RemoveAt(0);
            }
        if (lines != null)
        {
            while (lines.Count > 0)
            {
                // Each row's first child is deactivated before the row is destroyed, the same way
                // DesableAll destroys rows.
                lines[0].transform.GetChild(0).gameObject.SetActive(false);
                DestroyImmediate(lines[0].gameObject);
                lines.RemoveAt(0);
            }
            lines.Clear();
        }
        _countryId = id;
        _loading = true;
        MainRouter.ComplexLoader.StartLoading();
        _btnList.transform.Find("Pays/Closed").GetComponentInChildren<UILabel>().text = str.Substring(0, str.Length > 13 ? 13 : str.Length);
        AM.API.Lines.OnLinesCountryRequestFinished += OnCountryLignesFinished;
        AM.API.Lines.RequestLinesCountry(_hubId, _countryId);
        _btnList.transform.Find("Pays/Opened").gameObject.SetActive(false);

        if (GetComponent<HamburgerMenu>().menuOpened)
            GetComponent<HamburgerMenu>().Hide();

        // The size test picks which widget plays the open tween: the country button itself, or the
        // tab of the hamburger menu.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
        {
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenWidth>().ResetToBeginning();
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenHeight>().ResetToBeginning();
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenWidth>().PlayForward();
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenHeight>().PlayForward();
        }
        else
        {
            _languetteHambMenu.GetComponent<TweenWidth>().ResetToBeginning();
            _languetteHambMenu.GetComponent<TweenHeight>().ResetToBeginning();
            _languetteHambMenu.GetComponent<TweenWidth>().PlayForward();
            _languetteHambMenu.GetComponent<TweenHeight>().PlayForward();
        }

        _languetteHambMenu.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();

        // Removed by SlowlyCreateAirports once the lines have been built.
        AM.API.User.OnBadConnection += HandleOnBadConnectionLines;
    }

    /// <summary>
    /// Used for lines whose category is below the hub's category. It opens the warning panel and
    /// binds Continue to OnSelectedLine with the same line and row. Continue is cleared first so it
    /// holds only this line.
    /// </summary>
    void OnSelectedLineWithWarning(APIJSON.LINE.OpenHubLineLine line, GameObject lineObj)
    {
        if (GuidedTourManager.instance.isGuidedVisiteInProgress)
        {
            OpenLineGuidedTour tour = FindObjectOfType<OpenLineGuidedTour>();
            tour.HideGuidedTour();
        }

        this.transform.Find("WarningPanel").GetComponent<TweenScale>().PlayForward();
        UIEventTrigger trigger = this.transform.Find("WarningPanel/Continue").GetComponent<UIEventTrigger>();
        trigger.onClick.Clear();
        EventDelegate ed = new EventDelegate(this, "OnSelectedLine");
        ed.parameters[0].value = line;
        ed.parameters[1].value = lineObj;
        trigger.onClick.Add(ed);
        trigger = this.transform.Find("WarningPanel/Change").GetComponent<UIEventTrigger>();
        ed = new EventDelegate(this, "ChangeSelectedLine");
        // Unlike Continue, Change is not cleared, so a delegate is added each time the warning
        // opens.
        trigger.onClick.Add(ed);
    }

    /// <summary>
    /// Closes the warning panel. During the guided tour, it shows the tour again and moves it back
    /// to the step for choosing a line.
    /// </summary>
    void ChangeSelectedLine()
    {
        if (GuidedTourManager.instance.isGuidedVisiteInProgress)
        {
            OpenLineGuidedTour tour = FindObjectOfType<OpenLineGuidedTour>();
            tour.ShowGuidedTour();
            tour.NextStepWithIndex(5);
            tour.ChooseLineStep();
        }

        this.transform.Find("WarningPanel").GetComponent<TweenScale>().PlayReverse();
    }

    private void OnCountryLignesFinished(APIJSON.LINE.OpenHubLine openHubLine)
    {
        StartCoroutine(SlowlyCreateAirports(openHubLine));
    }

    /// <summary>
    /// Builds one row per line, yielding every five rows. The panel stays inactive until
    /// RepositionTheGrid turns it on. A row's click goes to OnSelectedLineWithWarning when the hub
    /// category is higher than the line category, and to OnSelectedLine otherwise. In both cases
    /// parameter 0 is the line data, which OnAuditRequestFinished reads back later.
    /// </summary>
    private IEnumerator SlowlyCreateAirports(APIJSON.LINE.OpenHubLine openHubLine)
    {
        APIJSON.LINE.OpenHubLineLine[] linelist = openHubLine.list;

        Debug.Log("HUB INFOS:" + LigneAchatUpdater._hubInfos.ToString());

        UIPanel linePanel = _countryGrid.transform.parent.GetComponent<UIPanel>();
        linePanel.gameObject.SetActive(false);

        _lineNames = new Dictionary<int, string>();

        lines = new List<GameObject>();

        for (int i = 0; i < linelist.Length; i++)
        {
            GameObject line = NGUITools.AddChild(_countryGrid, _linePrefab);
            line.GetComponent<LigneAchatElement>().Initialize(linelist[i], i, false);

            EventDelegate del;
            if (LigneAchatUpdater._hubInfos.category > linelist[i].category)
                del = new EventDelegate(this, "OnSelectedLineWithWarning");
            else
                del = new EventDelegate(this, "OnSelectedLine");
            del.parameters[0].value = linelist[i];
            del.parameters[1].value = line;
            // The click list is cleared before adding, so this delegate is at index 0.
            // OnAuditRequestFinished depends on that index.
            line.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(line.GetComponent<UIEventTrigger>().onClick, del);
            _lineNames.Add(i, AMTools.UnEscapeCharacters(linelist[i].iata + " - " + linelist[i].city + " - " + linelist[i].name));

            lines.Add(line);

            if (i % 5 == 0)
                yield return null;
        }

        UIGrid gdoor = _countryGrid.GetComponent<UIGrid>();
        // maxPerLine 0 puts no limit on a row, so all lines are laid out in one horizontal strip
        // ordered by Compare.
        gdoor.arrangement = UIGrid.Arrangement.Horizontal;
        gdoor.maxPerLine = 0;
        _countryGrid.transform.localPosition = new Vector3(_countryGrid.transform.position.x, AMTools.isHD ? 40 : 20, 1);
        gdoor.sorting = UIGrid.Sorting.Custom;
        gdoor.onCustomSort += Compare;

        int tmp = 0;
        foreach (Transform child in _btnList.transform.Find("Class/Opened/ScrollView/Grid"))
        {
            EventDelegate del = new EventDelegate(this, "SortByChoice");
            del.parameters[0].value = child.gameObject;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, del);
        }
        foreach (Transform child in _btnList.transform.Find("Categorie/Opened/ScrollView/Grid"))
        {
            EventDelegate del = new EventDelegate(this, "AffByCategory");
            // tmp is the option's position in the category list. AffByCategory turns it into a
            // category and a direction.
            del.parameters[0].value = tmp++;
            del.parameters[1].value = child.GetComponent<UILabel>().text;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, del);
        }

        if (!GetComponent<HamburgerMenu>().isOpenedAtTheBegining)
            GetComponent<HamburgerMenu>().Reveal();

        if (!GetComponent<HamburgerMenu>().menuOpened && HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();

        _loading = false;
        AM.API.Lines.OnLinesCountryRequestFinished -= OnCountryLignesFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionLines;

        StartCoroutine(RepositionTheGrid());
    }

    /// <summary>
    /// Waits until the end of the frame before turning the panel back on and applying the sort of
    /// option "0". It then waits one more frame before resetting the scroll view and the scroll
    /// bar, ending the loader, and showing the grid.
    /// </summary>
    IEnumerator RepositionTheGrid()
    {
        UIPanel hubPanel = _countryGrid.transform.parent.GetComponent<UIPanel>();
        for (int i = 0; i < _countryGrid.transform.childCount; i++)
            _countryGrid.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        hubPanel.gameObject.SetActive(true);
        SortByChoice(_btnList.transform.Find("Class/Opened/ScrollView/Grid/0").gameObject);
        yield return null;

        _countryGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        StartCoroutine(RefreshScrollBar());
        MainRouter.ComplexLoader.EndLoading();
        _countryGrid.GetComponentInParent<UIPanel>().alpha = 1f;
        _labelLongLoading.GetComponent<UILabel>().alpha = 0;
    }

    /// <summary>
    /// Opens the error dialog. When no refresh is pending, the hash describes the lines request so
    /// it can be sent again with the same hub and country.
    /// </summary>
    void HandleOnBadConnectionLines()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "LignesCountry");
            hash.Add("hubId", _hubId);
            hash.Add("countryId", _countryId);
        }
        errorHandler.OpenError(hash);
    }

    /// <summary>
    /// Turns the option index into a filter. Even indices keep lines with category &gt;= cat, odd
    /// indices keep lines with category &lt;= cat, where cat = index / 2 + 1. For example, index 0
    /// keeps category 1 and above, index 1 keeps up to 1, index 2 keeps 2 and above, and index 3
    /// keeps up to 2.
    /// </summary>
    void AffByCategory(int tmp, string txt)
    {
        tmp += 2;
        int cat = tmp / 2;
        if ((tmp % 2) == 1)
        {
            foreach (Transform child in _countryGrid.transform)
            {
                if (child.GetComponent<LigneAchatElement>()._cat <= cat)
                    child.GetComponent<LigneAchatElement>()._isInCat = true;
                else
                    child.GetComponent<LigneAchatElement>()._isInCat = false;
            }
        }
        else
        {
            foreach (Transform child in _countryGrid.transform)
            {
                if (child.GetComponent<LigneAchatElement>()._cat >= cat)
                    child.GetComponent<LigneAchatElement>()._isInCat = true;
                else
                    child.GetComponent<LigneAchatElement>()._isInCat = false;
            }
        }
        _btnList.transform.Find("Categorie/Closed/SELECTION").GetComponent<UILabel>().text = txt;
        _btnList.transform.Find("Categorie/Opened").gameObject.SetActive(false);
        CheckAffichage();
    }

    /// <summary>
    /// Marks a row in range when the line distance is within the aircraft range and its category is
    /// at least the aircraft category. It also estimates the duration. Example with distance 1000
    /// and speed 700: flight time 5143 s, piste = 1200 + 5143 + 1200 = 7543, total = 7543 * 2 +
    /// 2400 = 17486, rounded up to the next multiple of 900 gives 18000 s, shown as "05h00".
    /// </summary>
    void AffByAircraft(int distance, string _name, int cat, int _speed)
    {
        float speed = _speed;
        Debug.Log(distance + " ," + _speed + " ," + cat);
        foreach (Transform child in _countryGrid.transform)
        {
            if (child.GetComponent<LigneAchatElement>()._dist <= distance && child.GetComponent<LigneAchatElement>()._cat >= cat)
            {
                float timeToFly = child.GetComponent<LigneAchatElement>()._dist;
                float piste = 1200 + Mathf.Round(((timeToFly) / speed) * 3600) + 1200;
                float total = (piste * 2) + (2400);
                if (total % 900 != 0)
                {
                    float x = (900 - (total % 900));
                    total += x;
                }
                TimeSpan t = TimeSpan.FromSeconds(total);

                // 99999 is the range of the default entry, so no duration is shown for it.
                if (distance == 99999)
                    child.GetComponent<LigneAchatElement>()._durration.text = "??";
                else
                    child.GetComponent<LigneAchatElement>()._durration.text = string.Format("{0:00}h{1:00}", Mathf.FloorToInt((float)t.TotalHours), t.Minutes);
                child.GetComponent<LigneAchatElement>()._isInRange = true;
            }
            else
            {
                child.GetComponent<LigneAchatElement>()._durration.text = "??";
                child.GetComponent<LigneAchatElement>()._isInRange = false;
            }
        }
        _btnList.transform.Find("Avion/Closed/SELECTION").GetComponent<UILabel>().text = _name;
        _btnList.transform.Find("Avion/Opened").gameObject.SetActive(false);
        CheckAffichage();
    }

    /// <summary>
    /// A row is shown only when its search, range and category flags are all true. The "Empty"
    /// child is shown when no row passes.
    /// </summary>
    void CheckAffichage()
    {
        int count = 0;
        foreach (Transform child in _countryGrid.transform)
        {
            if (child.GetComponent<LigneAchatElement>()._isInSearch && child.GetComponent<LigneAchatElement>()._isInRange && child.GetComponent<LigneAchatElement>()._isInCat)
            {
                child.gameObject.SetActive(true);
                count++;
            }
            else
                child.gameObject.SetActive(false);
        }
        _countryGrid.GetComponent<UIGrid>().Reposition();
        if (count == 0)
            this.transform.Find("Empty").gameObject.SetActive(true);
        else
            this.transform.Find("Empty").gameObject.SetActive(false);
        StartCoroutine(RefreshScrollBar());
    }

    /// <summary>
    /// Waits one frame so the grid's new layout is applied before the scroll bounds are recomputed.
    /// </summary>
    IEnumerator RefreshScrollBar()
    {
        yield return null;
        _countryGrid.transform.parent.GetComponent<UIScrollView>().InvalidateBounds();
        _countryGrid.transform.parent.GetComponent<UIScrollView>().RestrictWithinBounds(true);
        _countryGrid.transform.parent.GetComponent<UIScrollView>().UpdatePosition();
    }

    /// <summary>
    /// The option's GameObject name must be an integer sort key from 0 to 7. Otherwise an error is
    /// logged and nothing changes. The option text is shown in the closed button, cut to 12
    /// characters.
    /// </summary>
    void SortByChoice(GameObject obj)
    {
        Debug.Log(obj.name);
        int value = 0;
        if (!int.TryParse(obj.name, out value))
        {
            Debug.LogError("Error when trying to parse the value of gameobject during sorting in LigneAchatCountry");
            return;
        }
        _sortingVal = value;
        string s = "";
        s = obj.GetComponent<UILabel>().text;
        _btnList.transform.Find("Class/Closed/SELECTION").GetComponent<UILabel>().text = s.Substring(0, s.Length > 12 ? 12 : s.Length);
        _btnList.transform.Find("Class/Opened").gameObject.SetActive(false);
        _countryGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Even keys sort descending and odd keys ascending for category (0/1), distance (2/3) and
    /// price (4/5). For IATA, 6 is ascending and 7 descending. Any other key returns 1, which gives
    /// no consistent order.
    /// </summary>
    int Compare(Transform x, Transform y)
    {
        switch (_sortingVal)
        {
            case 0:
                return y.GetComponent<LigneAchatElement>()._cat.CompareTo(x.GetComponent<LigneAchatElement>()._cat);
            case 1:
                return x.GetComponent<LigneAchatElement>()._cat.CompareTo(y.GetComponent<LigneAchatElement>()._cat);
            case 2:
                return y.GetComponent<LigneAchatElement>()._dist.CompareTo(x.GetComponent<LigneAchatElement>()._dist);
            case 3:
                return x.GetComponent<LigneAchatElement>()._dist.CompareTo(y.GetComponent<LigneAchatElement>()._dist);
            case 4:
                return y.GetComponent<LigneAchatElement>()._price.CompareTo(x.GetComponent<LigneAchatElement>()._price);
            case 5:
                return x.GetComponent<LigneAchatElement>()._price.CompareTo(y.GetComponent<LigneAchatElement>()._price);
            case 6:
                return x.GetComponent<LigneAchatElement>()._iata.CompareTo(y.GetComponent<LigneAchatElement>()._iata);
            case 7:
                return y.GetComponent<LigneAchatElement>()._iata.CompareTo(x.GetComponent<LigneAchatElement>()._iata);
        }
        return 1;
    }

    /// <summary>
    /// Runs on every change of the search input. Rows whose index is in the search result get their
    /// search flag set, and the rest get it cleared.
    /// </summary>
    public void OnResearchChange()
    {
        string s = _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value;
        List<int> f = AMTools.SearchAirportName(s, _lineNames);
        for (int i = 0; i < _countryGrid.transform.childCount; i++)
        {
            GameObject child = _countryGrid.transform.GetChild(i).gameObject;
            if (f.Contains(i))
                child.GetComponent<LigneAchatElement>()._isInSearch = true;
            else
                child.GetComponent<LigneAchatElement>()._isInSearch = false;
        }
        CheckAffichage();
    }

    /// <summary>
    /// Fills and opens the detail panel for one line. If the audit has no economy demand (eco ==
    /// 0), the audit block is hidden and the button moves to its not-done position. Clicks on the
    /// audit button and the price button are bound to the confirmation popup. CloseLigneSelected
    /// clears both bindings, so they do not build up over repeated openings.
    /// </summary>
    private void OnSelectedLine(APIJSON.LINE.OpenHubLineLine line, GameObject lineObj)
    {
        if (_lineSelected.activeSelf)
            return;

        if (GuidedTourManager.instance.isGuidedVisiteInProgress)
        {
            OpenLineGuidedTour tour = FindObjectOfType<OpenLineGuidedTour>();
            tour.ShowGuidedTour();
        }

        this.transform.Find("WarningPanel").GetComponent<TweenScale>().PlayReverse();

        lineSelectedObject = lineObj;
        if (GetComponent<HamburgerMenu>().menuOpened)
        {
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
            GetComponentInChildren<BtnHamburgerMenu>().CloseAll();
        }
        _lineSelected.GetComponent<TweenScale>().PlayForward();
        _lineSelected.GetComponent<LigneAchatElement>().Initialize(line, 0, true);
        _lineSelected.transform.Find("Parent/Carac/PrixBrut/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(line.price.raw, false, false) + " $";
        _lineSelected.transform.Find("Parent/Carac/Subvention/Label").GetComponent<UILabel>().text = line.price.subvention + " %";
        _lineSelected.transform.Find("Parent/BtnAudit/Label").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/LineSelected/BtnAudit/Label") + AMTools.FormatNumberWithSpace(line.audit.price, false, false) + " $";
        EventDelegate ed2 = new EventDelegate(this, "OpenPopupConfirmationBuyForAudit");
        ed2.parameters[0].value = AMTools.FormatNumberWithSpace(line.audit.price, false, false);
        ed2.parameters[1].value = line.id.ToString();
        EventDelegate.Add(_lineSelected.transform.Find("Parent/BtnAudit").GetComponent<UIEventTrigger>().onClick, ed2);

        if (line.audit.pax.eco != 0)
        {
            APIJSON.LINE.Audit audit = line.audit;
            _lineSelected.transform.Find("Parent/Audit/Fiabilite").GetComponentInChildren<UISprite>().spriteName = "fiabilite_" + audit.reliability.index;
            _lineSelected.transform.Find("Parent/Audit/Eco/Label").GetComponent<UILabel>().text = audit.pax.eco.ToString();
            _lineSelected.transform.Find("Parent/Audit/Aff/Label").GetComponent<UILabel>().text = audit.pax.bus.ToString();
            _lineSelected.transform.Find("Parent/Audit/Prem/Label").GetComponent<UILabel>().text = audit.pax.first.ToString();
            // The cargo figure is shown only when the game has cargo. Otherwise the cargo field is
            // hidden.
            if (API_AM_Info.HasCargo)
                _lineSelected.transform.Find("Parent/Audit/Cargo/Label").GetComponent<UILabel>().text = audit.pax.cargo.ToString();
            else
                _lineSelected.transform.Find("Parent/Audit/Cargo").gameObject.SetActive(false);
        }
        else
        {
            _lineSelected.transform.Find("Parent/Audit").gameObject.SetActive(false);
            _lineSelected.transform.Find("Parent/BtnAudit").localPosition = _btnAuditNotDone;
        }

        EventDelegate ed1 = new EventDelegate(this, "OpenPopupConfirmationBuy");
        ed1.parameters[0].value = AMTools.FormatNumberWithSpace(line.price.final, false, false);
        ed1.parameters[1].value = line.iata;
        EventDelegate.Add(_lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>().onClick, ed1);

        _lineSelected.SetActive(true);
        _darksideOfTheApp.SetActive(true);
    }

    /// <summary>
    /// Plays the closing tween, then waits for its duration before resetting and hiding the panel.
    /// </summary>
    void CloseLigneSelectedPopup()
    {
        _lineSelected.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(CloseLigneSelected(_lineSelected.GetComponent<UITweener>().duration));
    }

    /// <summary>
    /// Puts the audit button back at its done position and shows the audit block again, undoing the
    /// not-done layout from OnSelectedLine. It also clears both click bindings.
    /// </summary>
    IEnumerator CloseLigneSelected(float time)
    {
        yield return new WaitForSeconds(time);
        _lineSelected.transform.Find("Parent/BtnAudit").localPosition = _btnAuditDone;
        _lineSelected.transform.Find("Parent/Audit").gameObject.SetActive(true);
        _lineSelected.transform.Find("Parent/BtnAudit").GetComponent<UIEventTrigger>().onClick.Clear();
        _lineSelected.transform.Find("Parent/Price").GetComponent<UIEventTrigger>().onClick.Clear();
        _lineSelected.SetActive(false);
        _darksideOfTheApp.SetActive(false);
    }

    /// <summary>
    /// Both status-0 branches give the same wrong-answer sound and show the same error. On success,
    /// the resources are reloaded, the new demand is shown, and the result is copied into the line
    /// data held by the selected row's click delegate. A later reopening of that row then shows the
    /// audit.
    /// </summary>
    void OnAuditRequestFinished(APIJSON.AUDIT.ExternalAuditLineResult auditExternLineHubn)
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnectionAudit;

        if (auditExternLineHubn.status == 0 && auditExternLineHubn.message == "line.pas assez de thune")
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _loadSprite.SetActive(false);
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            ClosePopupConfirmationBuy();
        }
        else if (auditExternLineHubn.status == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _loadSprite.SetActive(false);
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            ClosePopupConfirmationBuy();
        }
        else
        {
            AM.API.Finance.RequestResources();

            ClosePopupConfirmationBuy();

            APIJSON.AUDIT.AuditWithInt audit = auditExternLineHubn.audit;
            _lineSelected.transform.Find("Parent/Audit").gameObject.SetActive(true);
            _lineSelected.transform.Find("Parent/BtnAudit").localPosition = _btnAuditDone;
            _lineSelected.transform.Find("Parent/Audit/Eco/Label").GetComponent<UILabel>().text = audit.demand.eco.ToString();
            _lineSelected.transform.Find("Parent/Audit/Aff/Label").GetComponent<UILabel>().text = audit.demand.bus.ToString();
            _lineSelected.transform.Find("Parent/Audit/Prem/Label").GetComponent<UILabel>().text = audit.demand.first.ToString();
            if (API_AM_Info.HasCargo)
                _lineSelected.transform.Find("Parent/Audit/Cargo/Label").GetComponent<UILabel>().text = audit.demand.cargo.ToString();
            else
                _lineSelected.transform.Find("Parent/Audit/Cargo").gameObject.SetActive(false);

            //MAJ LIGNE
            APIJSON.LINE.OpenHubLineLine line = lineSelectedObject.GetComponent<UIEventTrigger>().onClick[0].parameters[0].value as APIJSON.LINE.OpenHubLineLine;
            line.audit.pax.eco = audit.demand.eco;
            line.audit.pax.bus = audit.demand.bus;
            line.audit.pax.first = audit.demand.first;
            line.audit.pax.cargo = audit.demand.cargo;
            line.audit.date = audit.date;
            line.audit.reliability.index = audit.reliability;
            line.audit.reliability.message = "Old";
            lineSelectedObject.GetComponent<UIEventTrigger>().onClick[0].parameters[0].value = line;
        }
        AM.API.Audit.OnSendNewExternalAuditRequestFinished -= OnAuditRequestFinished;
    }

    /// <summary>
    /// Hides the yes and no buttons and shows the spinner while the request runs. Both handlers are
    /// subscribed before the request is sent.
    /// </summary>
    void SubmitAudit()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionAudit;

        AM.API.Audit.OnSendNewExternalAuditRequestFinished += OnAuditRequestFinished;
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        AM.API.Audit.SendNewExternalAudit(_lineId, _hubId.ToString());
    }


    /// <summary>
    /// A status of 0 is a failure. The money error and all other failures get different localized
    /// texts. On success, the hub and line are stored as "hubName/lineId", agenda events and
    /// resources are requested again, and the success sequence starts.
    /// </summary>
    void OnAchatRequestFinished(JSONNode json)
    {
        Debug.Log(json);

        AM.API.User.OnBadConnection -= HandleOnBadConnectionAchat;

        if (json["status"].AsInt == 0 && json["message"].Value == "line.open.notEnoughMoney")
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _loadSprite.SetActive(false);
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/Error1");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            ClosePopupConfirmationBuy();
        }
        else if (json["status"].AsInt == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _loadSprite.SetActive(false);
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/Error2");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            ClosePopupConfirmationBuy();
        }
        else
        {
            AM.API.Agenda.RequestEndedAgendaEvents();
            Debug.Log(json);
            Debug.Log(_hubName + "/" + _lineId);
            API_AM_Info._lastLineBuy = _hubName + "/" + _lineId;
            AM.API.Finance.RequestResources();
            OpenIllustrationAchat();
        }
        AM.API.Lines.OnLineOpened -= OnAchatRequestFinished;
    }

    void BuyLine()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionAchat;
        
        AM.API.Lines.OnLineOpened += OnAchatRequestFinished;
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        AM.API.Lines.OpenLine(_hubId, _lineId);
    }

    /// <summary>
    /// Switches the shared confirmation popup to audit mode: it puts the formatted price into the
    /// text, stores the line id, and binds yes to SubmitAudit. valStr is emptied so LocalizeEvent
    /// knows the mode.
    /// </summary>
    private void OpenPopupConfirmationBuyForAudit(string Auditval, string id)
    {
        Debug.Log("plop" + id);
        _buyPopup.SetActive(true);
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price").Replace("#AUDITVAL", Auditval);
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Action");
        _lineId = id;

        auditValStr = Auditval;
        valStr = string.Empty;

        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, SubmitAudit);
    }

    /// <summary>
    /// Switches the same popup to purchase mode. Here _lineId receives the IATA code, and yes is
    /// bound to BuyLine.
    /// </summary>
    private void OpenPopupConfirmationBuy(string val, string iata)
    {
        Debug.Log("plop " + _hubId + iata);
        _buyPopup.SetActive(true);
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price2").Replace("#VAL", val);
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Action2");
        _lineId = iata;

        valStr = val;
        auditValStr = string.Empty;

        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, BuyLine);
    }

    public void ClosePopupConfirmationBuy()
    {
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DesableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration));
    }

    /// <summary>
    /// After the closing tween, it resets the popup to its idle state: no error, no spinner, both
    /// buttons visible. It also removes the yes binding so the next opening adds exactly one
    /// handler.
    /// </summary>
    IEnumerator DesableBuyingPopup(float duration)
    {
        yield return new WaitForSeconds(duration);
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _loadSprite.SetActive(false);
        _yesBtn.SetActive(true);
        _noBtn.SetActive(true);
        _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
        _buyPopup.SetActive(false);
    }

    /// <summary>
    /// Retry hash for a failed audit request. It is sent with an empty hash when a refresh is
    /// pending.
    /// </summary>
    void HandleOnBadConnectionAudit()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "ExternalAudit");
            hash.Add("line", _lineId);
            hash.Add("hubId", _hubId);
        }
        errorHandler.OpenError(hash);
    }

    void HandleOnBadConnectionAchat()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "AchatLigne");
            hash.Add("hubId", _hubId);
            hash.Add("lineId", _lineId);
        }
        errorHandler.OpenError(hash);
    }

    /// <summary>
    /// Retry hash for the first country and aircraft request, identified by the slug.
    /// </summary>
    void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "LigneAchatCountryAndModel");
            hash.Add("slug", _slug);
        }
        errorHandler.OpenError(hash);
    }

    /// <summary>
    /// Closes this popup and shows the waiting-rating object under the first child of the root
    /// again, along with the planisphere button.
    /// </summary>
    void CloseAchatCountry()
    {
        AMPopupManager.ClosePopupWithoutOpen();
        GameObject lineRating = transform.root.GetChild(0).Find("WaitingRatingLineAchat(Clone)").gameObject;
        lineRating.SetActive(true);
        PlanisphereButtonManager.OpenButton();
    }

    /// <summary>
    /// Only the aircraft handler is removed here. The country and line handlers are removed when
    /// their loads finish.
    /// </summary>
    public override void Close()
    {
        //Send the bug location
        BugHandler.SetCurrentPosition("Achat de ligne(Carte)");

        AM.API.Aircrafts.OnAircraftModelsRequested -= AM_API_Aircrafts_OnAircraftModelsRequested;

        countries.Clear();
    }

    void OpenIllustrationAchat()
    {
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DesableAll(_buyPopup.GetComponent<UITweener>().duration));

    }

    /// <summary>
    /// Runs after a successful purchase, once the buy popup has closed. It resets that popup and
    /// closes the detail panel. It destroys the line rows and removes the API handlers. Finally, it
    /// opens the congratulation popup under the Menu layer camera for the bought line and hub.
    /// </summary>
    IEnumerator DesableAll(float time)
    {
        yield return new WaitForSeconds(time);
        AMPopupManager.ClosePopupWithoutDestroy();
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _loadSprite.SetActive(false);
        _yesBtn.SetActive(true);
        _noBtn.SetActive(true);
        _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
        _buyPopup.SetActive(false);
        _lineSelected.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(CloseLigneSelected(_lineSelected.GetComponent<UITweener>().duration));
        if (lines != null)
        {
            while (lines.Count > 0)
            {
                lines[0].transform.GetChild(0).gameObject.SetActive(false);
                DestroyImmediate(lines[0].gameObject);
                lines.RemoveAt(0);
            }
            lines.Clear();
        }
        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;
        AM.API.Lines.OnLinesCountryRequestFinished -= OnCountryLignesFinished;
        AM.API.Aircrafts.OnAircraftModelsRequested -= AM_API_Aircrafts_OnAircraftModelsRequested;

        GameObject popup = NGUITools.AddChild(NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject, _popupIllustrationSuccessBuy);
        popup.GetComponent<BuyLineCongrats>().Pop(_lineId, HubJSONSave);
    }

    /// <summary>
    /// Rebuilds the confirmation texts after a language change, using whichever of the two stored
    /// values is set. If neither is set, the audit branch runs with an empty value.
    /// </summary>
    void LocalizeEvent()
    {
        if (valStr == string.Empty)
        {
            _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price").Replace("#AUDITVAL", auditValStr);
            _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Action");
        }
        else if (auditValStr == string.Empty)
        {
            _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price2").Replace("#VAL", valStr);
            _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Action2");
        }
    }

    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
    #endregion
}
