/*
 * Runs a hub-purchase popup in two stages: it asks the server for the countries of a slug and
 * builds one card and one menu entry per country, then, once a country is picked, asks for that
 * country's hubs and rebuilds the same grid with hub elements. Each server call follows one
 * pattern: it subscribes a completion handler and a bad-connection handler, sends the request, and
 * unsubscribes both in the completion path. Search, category and sort controls share per-hub flags
 * and a UIGrid custom comparer that reads _sortingVal. Buy and audit actions go through one shared
 * confirmation panel whose YES button gets a fresh delegate each time it opens. After a successful
 * purchase the popup closes and a congratulation popup is spawned with the bought hub's id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.AUDIT;
using APIJSON.COUNTRY;
using APIJSON.HUBS;
using UnityEngine;

public class HubAchatCountry : AMPopup {
    #region UNITY_SERIALIZABLE_FIELD

    /// <summary>
    /// Instantiated once per country into _countryGrid; the same grid is emptied and reused for hub
    /// elements after a country is chosen.
    /// </summary>
    [SerializeField] private GameObject _countryPrefab;
    /// <summary>
    /// Instantiated once per country into _countryMenuGrid; each entry shares the click delegate of
    /// its matching country card.
    /// </summary>
    [SerializeField] private GameObject _menuCountryPrefab;
    /// <summary>
    /// Instantiated once per hub into _countryGrid by SlowlyCreateHubs, after the country cards
    /// have been destroyed.
    /// </summary>
    [SerializeField] private GameObject _hubPrefab;
    /// <summary>
    /// Spawned under the Menu-layer camera by DesableAll after a successful purchase; its
    /// BuyHubCongrats receives _airportId.
    /// </summary>
    [SerializeField] private GameObject _popupIllustrationSuccessBuy;
    /// <summary>
    /// Root of the filter controls, found by path: "Pays" (country), "Class" (sort), "Categorie"
    /// (category) and "Recherche" (search).
    /// </summary>
    [SerializeField] private GameObject _btnList;
    [SerializeField] private GameObject _languetteHambMenu;
    [SerializeField] private GameObject _countryMenuGrid;

    #endregion

    #region PRIVATE_MEMBERS

    /// <summary>
    /// Maps the creation index of each hub to "IATA - city - name". OnResearchChange treats the
    /// indices returned by the search as child indices of _countryGrid.
    /// </summary>
    private Dictionary<int, string> _hubNames;

    /// <summary>
    /// Set in Start and used by the static EndCountryLoading. If several instances run Start, the
    /// last one to do so is the one used.
    /// </summary>
    private static HubAchatCountry _instance;

    #endregion

    #region PUBLIC_MEMBERS

    /// <summary>
    /// Read from the "slug" key in InitWithParams and sent back in the country retry parameters
    /// when the connection fails.
    /// </summary>
    [HideInInspector] public string _slug;

    #endregion


    #region PRIVATE_FIELDS

    /// <summary>
    /// Country code of the last selection, passed back in the hub retry parameters.
    /// </summary>
    private string _code;
    /// <summary>
    /// Set by StartAudit and by a successful purchase; it feeds the audit retry parameters and the
    /// congratulation popup.
    /// </summary>
    private string _airportId;
    /// <summary>
    /// Overwritten for every hub while hubs are built, and again by BuyHub, so the purchase retry
    /// reports the last value written.
    /// </summary>
    private string _iata;
    private double _currentHubPrice;

    #endregion

    #region UNITY_PUBLIC_FIELD

    /// <summary>
    /// Its customMovement is set to (1, 0) while countries are shown and to (2, 0) while hubs are
    /// shown.
    /// </summary>
    [SerializeField] private UIScrollView _countryHubScrollView;
    [SerializeField] private GameObject _countryGrid;

    #endregion

    #region PRIVATE_FIELD

    /// <summary>
    /// Stored on country selection; nothing in this class reads it.
    /// </summary>
    private int _countryId;
    /// <summary>
    /// Chooses the Compare branch (0 to 5). Any other value falls to the default case.
    /// </summary>
    private int _sortingVal;
    /// <summary>
    /// Public static counters. SlowlyCreateCountries sets the target to the country count and
    /// resets progress to 0; this class never reads them.
    /// </summary>
    public static int countryNbToLoad;
    public static int currentCountryLoading;
    /// <summary>
    /// Hub GameObject held from StartAudit until OnAuditFinished so the audit result can be applied
    /// to it. It is cleared only on success.
    /// </summary>
    private GameObject currentHub;

    #endregion

    #region POPUP_ACHAT_ELEMENT

    /// <summary>
    /// One confirmation panel serves both audits and purchases. The YES delegates are cleared each
    /// time it hides, so only the current action runs.
    /// </summary>
    [SerializeField] private GameObject _buyPopup;
    [SerializeField] private GameObject _yesBtn;
    [SerializeField] private GameObject _noBtn;

    #endregion

    #region CALLBACK_MANAGEMENT

    /// <summary>
    /// The localization handler added here is removed in DesableAll, so the title keeps following
    /// language changes until a purchase completes.
    /// </summary>
    private void Start() {
        _instance = this;

        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    #endregion

    #region POPUP_INITIALIZATION

    public override void SetParameters() {
        base.SetParameters();

        _loadingContainer = gameObject;
        // 6 is outside Compare's cases 0 to 5, so the comparer returns its default until
        // SortByChoice stores a parsed value.
        _sortingVal = 6;

        // Titre pop up
        transform.Find("TitleIco/Title").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatHubPays/TitleIco/Title");

        // Button de fermeture de la popup
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick,
            CloseAchatHub);

        // NO only hides the panel. The YES delegate is cleared later by DesableBuyingPopup.
        EventDelegate.Add(_noBtn.GetComponent<UIEventTrigger>().onClick,
            ClosePopupConfirmation);

        // Every edit of the search field recomputes the isInSearch flags and the visible set.
        EventDelegate.Add(
            _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().onChange,
            OnResearchChange);
    }

    #endregion

    #region GETTING_COUNTRIES

    /// <summary>
    /// Requires a "slug" key in the hash. A missing key gives null, and ToString on null throws
    /// before any request is sent.
    /// </summary>
    public override void InitWithParams(Hashtable hash) {
        base.InitWithParams(hash);
        BugHandler.SetCurrentPosition("Achat de Hub(Sélection du pays)");
        _loading = true;

        _slug = hash["slug"].ToString();

        // Handlers are attached before the request so the reply cannot be missed. Both are
        // detached at the end of SlowlyCreateCountries, or in DesableAll.
        AM.API.Country.OnCountryRequestFinished += OnCountryFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnectionRequestCountry;
        AM.API.Country.RequestCountry(_slug);
        MainRouter.ComplexLoader.StartLoading();

        // With _refresh false, the bad-connection handlers add the request name and its argument
        // to the error parameters.
        _refresh = false;
    }

    private void OnCountryFinished(Continents continents) {
        StartCoroutine(SlowlyCreateCountries(continents));
    }

    /// <summary>
    /// Waits one second, clears both grids, then creates countries two per frame. Only the first
    /// continent's countries are used.
    /// </summary>
    private IEnumerator SlowlyCreateCountries(Continents continents) {
            yield return new WaitForSeconds(1);

            _countryHubScrollView.customMovement = new Vector2(1, 0);

            Country[] countries = continents.list[0].countries;

            // DestroyImmediate removes the children at once, going from the last index down so the
            // remaining indices stay valid while the grid shrinks.
            for (int c = _countryMenuGrid.transform.childCount - 1; c >= 0; c--) {
                DestroyImmediate(_countryMenuGrid.transform.GetChild(c).gameObject);
            }

            for (int c = _countryGrid.transform.childCount - 1; c >= 0; c--) {
                DestroyImmediate(_countryGrid.transform.GetChild(c).gameObject);
            }

            countryNbToLoad = countries.Length;
            currentCountryLoading = 0;

            // Keeps the cards invisible while they are built; EndCountryLoading sets alpha back to
            // 1.
            _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 0;

            for (int i = 0; i < countries.Length; i++) {
                // NGUI calls the method named in this EventDelegate through reflection. Parameters
                // 0 to 2 must match OnSelectedCountry's (id, name, code) order.
                var del = new EventDelegate(this, "OnSelectedCountry");
                del.parameters[0].value = countries[i].id;
                del.parameters[1].value = countries[i].name;
                del.parameters[2].value = countries[i].code;

                GameObject country = NGUITools.AddChild(_countryGrid, _countryPrefab);
            
                country.GetComponent<ligneCountryElement>().isLine = false;
                country.GetComponent<ligneCountryElement>().UpdateCountry(countries[i]);
                country.name = countries[i].name;

                GameObject menuCountry = NGUITools.AddChild(_countryMenuGrid, _menuCountryPrefab);
                menuCountry.GetComponent<UILabel>().text = countries[i].name;
                // Even indices 0, 2, 4… switch on the first child of the menu entry, alternating
                // the rows.
                if (i % 2 == 0) {
                    menuCountry.transform.GetChild(0)
                        .gameObject.SetActive(true);
                }

                EventDelegate.Add(menuCountry.GetComponent<UIEventTrigger>().onClick, del);
                EventDelegate.Add(country.GetComponent<UIEventTrigger>().onClick, del);
                // Yields after each even index. With 10 countries that gives 5 pauses, so creation
                // is spread over several frames.
                if (i % 2 == 0) {
                    yield return null;
                }
            }

            _countryMenuGrid.GetComponent<UIGrid>().Reposition();

        // Ends the loading state and removes the country button's loader prefab when one is
        // present.
        _loading = false;
        if (_btnList.transform.Find("Pays/Closed/LoaderPrefab") != null) {
            AMTools.DestroyIndicator(_btnList.transform.Find("Pays/Closed/LoaderPrefab").gameObject);
        }

        // Unsubscribing here stops a later country reply from rebuilding the grid.
        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestCountry;
    }

    /// <summary>
    /// Static entry point that works on _instance: it shows the country panel, repositions the
    /// grid, and ends the complex loader 1.5 seconds later.
    /// </summary>
    public static void EndCountryLoading() {
        _instance.StartCoroutine(_instance.WaitBeforeClosingLoading());
        _instance._countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
        _instance._countryGrid.GetComponent<UIGrid>().Reposition();
    }

    private IEnumerator WaitBeforeClosingLoading() {
        yield return new WaitForSeconds(1.5f);
        MainRouter.ComplexLoader.EndLoading();
    }

    /// <summary>
    ///  Functions associated to events - common launch  to generate hub list and differents buttons
    /// </summary>
    /// <param name="id"> country id</param>
    /// <param name="str"> country name</param>
    /// <param name="code"> country code</param>
    
    public void OnSelectedCountry(int id, string str, string code) {
        // Destroy is deferred until the end of the frame. SlowlyCreateHubs waits 0.2 seconds
        // before adding hubs, so the old cards are gone by then.
        Debug.Log(id);
        BugHandler.SetCurrentPosition("Achat de Hub(Selection d'un hub)");

        for (int a = 0; a < _countryGrid.transform.childCount; a++) {
            Destroy(_countryGrid.transform.GetChild(a).gameObject);
        }

        _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 0;

        _countryId = id;
        _loading = true;
        _code = code;

        MainRouter.ComplexLoader.StartLoading();

        // Keeps at most 13 characters: a 20-character name shows its first 13, and a 7-character
        // name is shown whole.
        _btnList.transform.Find("Pays/Closed").GetComponentInChildren<UILabel>().text =
            str.Substring(0, str.Length > 13 ? 13 : str.Length);

        if (GetComponent<HamburgerMenu>().menuOpened)
            GetComponent<HamburgerMenu>().Hide();

        _btnList.transform.Find("Pays/Opened").gameObject.SetActive(false);

        // Which element animates depends on whether the screen can fit the opened hamburger menu:
        // the country button itself or the side tab.
        if (HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened()) {
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenWidth>().ResetToBeginning();
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenHeight>().ResetToBeginning();

            _btnList.transform.Find("Pays/Closed").GetComponent<TweenWidth>().PlayForward();
            _btnList.transform.Find("Pays/Closed").GetComponent<TweenHeight>().PlayForward();
        }
        else {
            _languetteHambMenu.GetComponent<TweenWidth>().ResetToBeginning();
            _languetteHambMenu.GetComponent<TweenHeight>().ResetToBeginning();

            _languetteHambMenu.GetComponent<TweenWidth>().PlayForward();
            _languetteHambMenu.GetComponent<TweenHeight>().PlayForward();
        }

        _languetteHambMenu.transform.parent.GetComponent<TweenPosition>().ResetToBeginning();

        // Both handlers are removed in OnHubFinished, whichever branch it takes.
        AM.API.Hubs.OnHubToBuyRequestFinished += OnHubFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnectionRequestHub;
        AM.API.Hubs.RequestHubToBuy(code);
    }

    private void OnHubFinished(HubToBuy hubToBuy) {
        HubToBuyHub[] hubs = hubToBuy.hubs;

        // Status 0 is treated as failure. The panel is shown again and the loader stopped, even
        // though the country cards are already destroyed.
        if (hubToBuy.status == 0) {
            Debug.LogError("Error status 0 when requesting hub to buy");
            _loading = false;
            _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
            MainRouter.ComplexLoader.EndLoading();
        }
        else {
            StartCoroutine(SlowlyCreateHubs(hubs));
        }

        AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestHub;
    }

    private List<HubAchatElement> hubs;

    /// <summary>
    /// The parameter hides the field of the same name, so the field is reached through this.hubs.
    /// Hub i's name is stored under key i.
    /// </summary>
    private IEnumerator SlowlyCreateHubs(HubToBuyHub[] hubs) {
        this.hubs = new List<HubAchatElement>(hubs.Length);

        _hubNames = new Dictionary<int, string>();

        var hubPanel = _countryGrid.transform.parent.GetComponent<UIPanel>();
        // The panel is deactivated during the build and reactivated in WaitBeforeReposition.
        hubPanel.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        _countryHubScrollView.customMovement = new Vector2(2, 0);
        for (int i = 0; i < hubs.Length; i++) {
            // Yields before hubs 0, 5, 10…, so 12 hubs are built over 3 pauses.
            if (i % 5 == 0) {
                    yield return null;
            }

            GameObject Hub = NGUITools.AddChild(_countryGrid, _hubPrefab);

            HubAchatElement HubComponent = Hub.GetComponent<HubAchatElement>();
            this.hubs.Add(HubComponent);

            HubComponent.Initialize(hubs[i]);
                
            // These fields end up holding the last hub's IATA and price.
            _iata = hubs[i].iata;
            _currentHubPrice = hubs[i].priceToPay;

            // An auditEcoPassenger of 0 hides the result and passes the external audit cost; any
            // other value shows the result.
            if (hubs[i].auditEcoPassenger == 0) {
                HubComponent.HideAuditResult(hubs[i].externalAuditCost);
            }
            else {
                HubComponent.DisplayAuditResult();
            }

            int hubId = hubs[i].id;
            // Arguments (cost, id, hub GameObject) match OpenPopupConfirmationBuyForAudit. The
            // trigger is cleared first so the audit button holds exactly one delegate.
            EventDelegate del =
                new EventDelegate(this, "OpenPopupConfirmationBuyForAudit");
            del.parameters[0].value = hubs[i].externalAuditCost;
            del.parameters[1].value = hubId;
            del.parameters[2].value = Hub;
            HubComponent.auditButton.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(HubComponent.auditButton.GetComponent<UIEventTrigger>().onClick, del);
            
            // Clicking the hub itself opens the buy confirmation with its price and IATA.
            del = new EventDelegate(this, "OpenPopupConfirmationBuy");
            del.parameters[0].value = hubs[i].priceToPay;
            del.parameters[1].value = hubs[i].iata;

            var indice = i;
            // Keys come from the loop index, so each key is new and Add does not throw.
            _hubNames.Add(indice,
                AMTools.UnEscapeCharacters(hubs[i].iata + " - " + hubs[i].city + " - " + hubs[i].name));

            Hub.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(Hub.GetComponent<UIEventTrigger>().onClick, del);
        }

        // tmp is the position of each category entry; AffByCategory turns it into a threshold and
        // a direction.
        int tmp = 0;
        // Each sort entry passes its own GameObject; SortByChoice needs that object's name to
        // parse as an integer.
        foreach (Transform child in _btnList.transform.Find("Class/Opened/ScrollView/Grid")) {
            EventDelegate del = new EventDelegate(this, "SortByChoice");
            del.parameters[0].value = child.gameObject;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, del);
        }

        foreach (Transform child in _btnList.transform.Find("Categorie/Opened/ScrollView/Grid")) {
            EventDelegate del = new EventDelegate(this, "AffByCategory");
            del.parameters[0].value = tmp++;
            del.parameters[1].value = child.GetComponent<UILabel>().text;
            EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick, del);
        }

        // The menu is revealed if it was not open at start, and opened if it is closed and the
        // screen is big enough.
        if (!GetComponent<HamburgerMenu>().isOpenedAtTheBegining)
            GetComponent<HamburgerMenu>().Reveal();

        if (!GetComponent<HamburgerMenu>().menuOpened && HamburgerMenu.IsBigEnoughToFitHamburgerMenuOpened())
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
        
        StartCoroutine(WaitBeforeReposition());
    }

    #endregion

    #region OPENING_CLOSING_POPUP_CONFIRMATION_BUY

    /// <summary>
    /// A loading indicator is spawned only when none exists, so repeated calls reuse it.
    /// OnBuyHubFinished destroys it.
    /// </summary>
    public void BuyHub(string iata) {
        Debug.Log("AIRPORT IATA TO BUY : " + iata);
        _iata = iata;

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(
                PrefabLoading,
                _loadingContainer,
                1,
                11000
            );
        }

        AM.API.Hubs.OnHubToBuySendFinished += OnBuyHubFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnectionRequestAchatHub;
        AM.API.Hubs.SendHubToBuy(iata);
    }

    /// <summary>
    /// Both branches close the panel after one second. On success, resources are also refreshed and
    /// the closing sequence that spawns the congratulation popup starts.
    /// </summary>
    public void OnBuyHubFinished(HubBuy hubBuy) {
        if (hubBuy.status == 0) {
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = hubBuy.fullErrorMessage;
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            StartCoroutine(ClosePopupCoroutine(1));
        }
        else {
            // Kept so DesableAll can hand it to BuyHubCongrats.Pop.
            _airportId = hubBuy.hub.id.ToString();

            _buyPopup.transform.Find("Success").gameObject.SetActive(true);
            _buyPopup.transform.Find("Success").GetComponent<UILabel>().text =
                I2.Loc.ScriptLocalization.Get("Popup/PopupAchatHubPays/BuyPanel/AchatSuccess");
            StartCoroutine(ClosePopupCoroutine(1));
            AM.API.Finance.RequestResources();
            
            OpenIllustrationAchat();
        }

        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.gameObject);
        }

        AM.API.Hubs.OnHubToBuySendFinished -= OnBuyHubFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestAchatHub;
    }

    /// <summary>
    /// YES and NO are hidden while the audit request is in flight; the next opening of the
    /// confirmation panel re-enables them.
    /// </summary>
    private void StartAudit(int airportID, GameObject hubObj) {
        Debug.Log("AIRPORT ID TO AUDIT : " + airportID);

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(
                PrefabLoading,
                _loadingContainer,
                1,
                11000
            );
        }

        _buyPopup.transform.Find("YES").gameObject.SetActive(false);
        _buyPopup.transform.Find("NO").gameObject.SetActive(false);
        _airportId = airportID.ToString();
        currentHub = hubObj;

        AM.API.Audit.OnSendNewHubExternalAuditRequestFinished += OnAuditFinished;
        AM.API.User.OnBadConnection += HandleOnBadConnectionRequestAudit;
        AM.API.Audit.SendNewExternalAudit(airportID.ToString());
    }

    /// <summary>
    /// On success the audit result is written to the hub saved in currentHub and resources are
    /// refreshed. Either way the indicator is removed and the handlers detached.
    /// </summary>
    private void OnAuditFinished(ExternalAuditHubResult externalAuditHubResult) {
        Debug.Log("AUDIT DONE");
        if (externalAuditHubResult.status == 0) {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = externalAuditHubResult.fullErrorMessage;
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            StartCoroutine(ClosePopupCoroutine(1));
        }
        else {
            _buyPopup.transform.Find("Success").gameObject.SetActive(true);
            _buyPopup.transform.Find("Success").GetComponent<UILabel>().text =
                I2.Loc.ScriptLocalization.Get("Popup/PopupAchatHubPays/BuyPanel/AuditSuccess");
            StartCoroutine(ClosePopupCoroutine(1));

            currentHub.GetComponent<HubAchatElement>().SetValue(externalAuditHubResult.audit);
            AM.API.Finance.RequestResources();

            currentHub = null;
        }

        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.gameObject);
        }

        AM.API.Audit.OnSendNewHubExternalAuditRequestFinished -= OnAuditFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestAudit;
    }

    /// <summary>
    /// Worked through: entry 0 gives tmp 2 and pays 1, even, so categories of 1 or more are kept.
    /// Entry 1 gives 3 and 1, odd, so 1 or less. Entry 2 gives 4 and 2, even, so 2 or more. Entry 3
    /// gives 5 and 2, odd, so 2 or less.
    /// </summary>
    private void AffByCategory(int tmp, string txt) {
        tmp += 2;
        int pays = tmp / 2;

        //Pays Premium premiers
        if (tmp % 2 == 1) {
            foreach (var hub in _countryGrid.transform) {
                if (((Transform) hub).GetComponent<HubAchatElement>().category <= pays) {
                    ((Transform) hub).GetComponent<HubAchatElement>().isInCat = true;
                }
                else {
                    ((Transform) hub).GetComponent<HubAchatElement>().isInCat = false;
                }
            }
        } //Pays standards premiers
        else {
            foreach (var hub in _countryGrid.transform) {
                if (((Transform) hub).GetComponent<HubAchatElement>().category >= pays) {
                    ((Transform) hub).GetComponent<HubAchatElement>().isInCat = true;
                }
                else {
                    ((Transform) hub).GetComponent<HubAchatElement>().isInCat = false;
                }
            }
        }

        // Shows the chosen category label and closes its dropdown before the visible set is
        // recomputed.
        _btnList.transform.Find("Categorie/Closed/SELECTION").GetComponent<UILabel>().text = txt;
        _btnList.transform.Find("Categorie/Opened").gameObject.SetActive(false);

        CheckAffichage();
    }

    /// <summary>
    /// Function parsing all hubs to display only the one compatible with the different filters
    /// </summary>
    
    private void CheckAffichage() {
        // A hub stays active only when it passes both the search and the category filter. col
        // counts the survivors, and zero shows the "Empty" object.
        int col = 0;
        foreach (var hub in _countryGrid.transform) {
            if (((Transform) hub).GetComponent<HubAchatElement>().isInSearch &&
                ((Transform) hub).GetComponent<HubAchatElement>().isInCat) {
                ((Transform) hub).gameObject.SetActive(true);
                col++;
            }
            else {
                ((Transform) hub).gameObject.SetActive(false);
            }
        }

        _countryGrid.GetComponent<UIGrid>().Reposition();
        if (col == 0) {
            transform.Find("Empty").gameObject.SetActive(true);
        }
        else {
            transform.Find("Empty").gameObject.SetActive(false);
        }

        StartCoroutine(RefreshScrollBar());
    }

    private IEnumerator RefreshScrollBar() {
        // Waits one frame so the grid's reposition applies before the scroll view recomputes its
        // bounds and clamps its position.
        yield return null;
        _countryGrid.transform.parent.GetComponent<UIScrollView>().InvalidateBounds();
        _countryGrid.transform.parent.GetComponent<UIScrollView>().RestrictWithinBounds(true);
        _countryGrid.transform.parent.GetComponent<UIScrollView>().UpdatePosition();
    }

    /// <summary>
    /// Sort entries are named "0" to "5". For example, "3" sets _sortingVal to 3, and Reposition
    /// then orders by price with x before y. A non-numeric name logs an error and changes nothing.
    /// </summary>
    private void SortByChoice(GameObject obj) {
        Debug.Log(obj.name);
        int val;
        if (!int.TryParse(obj.name, out val)) {
            Debug.LogError("Error when trying to parse the value of gameobject during sorting in HubAchatCountry");
            return;
        }

        _sortingVal = val;

        string txt = obj.GetComponent<UILabel>().text;
        // At most 12 characters of the chosen label are shown.
        _btnList.transform.Find("Class/Closed/SELECTION").GetComponent<UILabel>().text =
            txt.Substring(0, txt.Length > 12 ? 12 : txt.Length);
        _btnList.transform.Find("Class/Opened").gameObject.SetActive(false);

        // Reposition runs Compare through the grid's onCustomSort, registered in
        // WaitBeforeReposition.
        _countryGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Comparer for UIGrid custom sorting. Where y is compared to x, larger values come first;
    /// where x is compared to y, smaller values come first. The default returns 1 whatever the
    /// operands are.
    /// </summary>
    private int Compare(Transform x, Transform y) {
        switch (_sortingVal) {
            //triHubCatDESC
            case 0:
                return y.GetComponent<HubAchatElement>().category.CompareTo(x.GetComponent<HubAchatElement>().category);
            //triHubCatASC
            case 1:
                return x.GetComponent<HubAchatElement>().category.CompareTo(y.GetComponent<HubAchatElement>().category);
            //triHubPriceDESC
            case 2:
                return y.GetComponent<HubAchatElement>().price.CompareTo(x.GetComponent<HubAchatElement>().price);
            //triHubPriceASC
            case 3:
                return x.GetComponent<HubAchatElement>().price.CompareTo(y.GetComponent<HubAchatElement>().price);
            //triHubNameDESC
            case 4:
                return x.GetComponent<HubAchatElement>().iata.CompareTo(y.GetComponent<HubAchatElement>().iata);
            //triHubNameASC
            case 5:
                return y.GetComponent<HubAchatElement>().iata.CompareTo(x.GetComponent<HubAchatElement>().iata);
            default:
                return 1;
        }
    }

    /// <summary>
    /// A hub child at index i is marked in the search exactly when i appears in the indices that
    /// AMTools.SearchAirportName returns for the typed text.
    /// </summary>
    public void OnResearchChange() {
        string text = _btnList.transform.Find("Recherche/Closed").GetComponent<UIInput>().value;

        List<int> ret = AMTools.SearchAirportName(text, _hubNames);

        for (int i = 0; i < _countryGrid.transform.childCount; i++) {
            GameObject t = _countryGrid.transform.GetChild(i).gameObject;

            if (ret.Contains(i)) {
                t.GetComponent<HubAchatElement>().isInSearch = true;
            }
            else {
                t.GetComponent<HubAchatElement>().isInSearch = false;
            }
        }

        CheckAffichage();
    }

    /// <summary>
    /// Lets the success or error label stay visible for timeToWait seconds before the panel hides.
    /// </summary>
    IEnumerator ClosePopupCoroutine(float timeToWait) {
        yield return new WaitForSeconds(timeToWait);
        ClosePopupConfirmation();
    }

    /// <summary>
    /// Closes the hamburger menu if it is open, then fills the price template by replacing
    /// #AUDITVAL with the formatted cost. YES is bound to StartAudit with the airport id and the
    /// hub object.
    /// </summary>
    private void OpenPopupConfirmationBuyForAudit(double Auditval, int airportId, GameObject hubObj) {
        if (GetComponent<HamburgerMenu>().menuOpened) {
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();

            GetComponentInChildren<BtnHamburgerMenu>().CloseAll();
        }

        _buyPopup.SetActive(true);

        _buyPopup.GetComponent<TweenScale>().PlayForward();

        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price")
                .Replace("#AUDITVAL", AMTools.FormatNumberWithSpace(Auditval, false, false));
        ;

        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Action");

        _buyPopup.transform.Find("YES").gameObject.SetActive(true);
        _buyPopup.transform.Find("NO").gameObject.SetActive(true);

        EventDelegate del = new EventDelegate(this, "StartAudit");
        del.parameters[0].value = airportId;
        del.parameters[1].value = hubObj;
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, del);
    }

    /// <summary>
    /// Same flow as the audit confirmation, but #VAL receives the hub price and YES is bound to
    /// BuyHub with the IATA.
    /// </summary>
    private void OpenPopupConfirmationBuy(double val, string iata) {
        if (GetComponent<HamburgerMenu>().menuOpened) {
            GetComponent<HamburgerMenu>().SwitchStateHamburgerMenu();
            GetComponentInChildren<BtnHamburgerMenu>().CloseAll();
        }

        _buyPopup.SetActive(true);

        _buyPopup.GetComponent<TweenScale>().PlayForward();

        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatLignePays/BuyPanel/Price2")
                .Replace("#VAL", AMTools.FormatNumberWithSpace(val, false, false));
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatHubPays/BuyPanel/Action");

        _buyPopup.transform.Find("YES").gameObject.SetActive(true);
        _buyPopup.transform.Find("NO").gameObject.SetActive(true);

        EventDelegate del = new EventDelegate(this, "BuyHub");
        del.parameters[0].value = iata;
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, del);
    }

    /// <summary>
    /// Unity's object check skips the work once the panel is destroyed. Deactivation waits for the
    /// reverse tween's duration.
    /// </summary>
    public void ClosePopupConfirmation() {
        if (_buyPopup) {
            _buyPopup.GetComponent<TweenScale>().PlayReverse();

            StartCoroutine(DesableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration));
        }
    }

    /// <summary>
    /// Hides the panel and its feedback labels, then clears the YES delegates so the next opening
    /// registers only its own action.
    /// </summary>
    IEnumerator DesableBuyingPopup(float duration) {
        yield return new WaitForSeconds(duration);
        _buyPopup.gameObject.SetActive(false);
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _buyPopup.transform.Find("Success").gameObject.SetActive(false);
        _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
    }

    /// <summary>
    /// Called after buying a hub is finished on server side - calls in parallel summary popup
    /// </summary>
    public void OpenIllustrationAchat() {
        // Plays the panel's close tween, then DesableAll runs the full teardown once the tween has
        // finished.
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DesableAll(_buyPopup.GetComponent<UITweener>().duration));
    }

    /// <summary>
    /// Resets the panel and closes the popup without destroying it. It then destroys every hub
    /// element, detaches every API handler this class attaches, and spawns the congratulation
    /// popup.
    /// </summary>
    IEnumerator DesableAll(float time) {
        yield return new WaitForSeconds(time);
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _yesBtn.SetActive(true);
        _noBtn.SetActive(true);
        _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
        _buyPopup.SetActive(false);
        AMPopupManager.ClosePopupWithoutDestroy();
        if (hubs != null) {
            // Removes index 0 repeatedly until the list is empty, destroying each element's
            // GameObject on the way.
            while (hubs.Count > 0) {
                hubs[0].transform.GetChild(0).gameObject.SetActive(false);
                DestroyImmediate(hubs[0].gameObject);
                hubs.RemoveAt(0);
            }
            hubs.Clear();
        }

        AM.API.Country.OnCountryRequestFinished -= OnCountryFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestCountry;
        AM.API.Audit.OnSendNewHubExternalAuditRequestFinished -= OnAuditFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestAudit;
        AM.API.Hubs.OnHubToBuySendFinished -= OnBuyHubFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestAchatHub;
        AM.API.Hubs.OnHubToBuyRequestFinished -= OnHubFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionRequestHub;
        
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
        
        GameObject popup = NGUITools.AddChild(
            NGUITools.FindCameraForLayer(LayerMask.NameToLayer("Menu")).gameObject,
            _popupIllustrationSuccessBuy);
        popup.GetComponent<BuyHubCongrats>().Pop(_airportId);
    }

    /// <summary>
    /// Switches on each hub's first child and waits for the end of the frame. It then reactivates
    /// the panel and configures the grid for one item per line with custom sorting.
    /// </summary>
    IEnumerator WaitBeforeReposition() {
        UIPanel hubPanel = _countryGrid.transform.parent.GetComponent<UIPanel>();
        for (int i = 0; i < _countryGrid.transform.childCount; i++) {
            _countryGrid.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
        }
        yield return new WaitForEndOfFrame();
        hubPanel.gameObject.SetActive(true);
        AMTools.CallBackFunction<NullReferenceException>("HubAchatCountry.WaitBeforeReposition", gameObject,
            new Dictionary<string, object> {
                {"_countryGrid", _countryGrid},
                {"_countryGrid.GetComponent<UIGrid>()", _countryGrid.GetComponent<UIGrid>()},
                {"_countryGrid.transform.parent", _countryGrid.transform.parent},
                {"_countryGrid.transform.parent.GetComponent<UIScrollView>()", _countryGrid.transform.parent.GetComponent<UIScrollView>()}
            },
            () => {
                UIGrid grid = _countryGrid.GetComponent<UIGrid>();
                grid.maxPerLine = 1;
                grid.sorting = UIGrid.Sorting.Custom;
                grid.onCustomSort += Compare;
                // Removing before adding keeps a single Repositioned subscription, however many
                // times hubs are rebuilt.
                grid.onReposition -= Repositioned;
                grid.onReposition += Repositioned;
                grid.Reposition();
                _countryGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
            }
        );

        // Applies the entry named "0" (Compare case 0), which also triggers the first sorted
        // reposition.
        SortByChoice(_btnList.transform.Find("Class/Opened/ScrollView/Grid/0").gameObject);
    }

    /// <summary>
    /// Every grid reposition, including the ones from sorting and filtering, starts this one-second
    /// reveal.
    /// </summary>
    private void Repositioned() {
        StartCoroutine(WaitBeforeApearance());
    }

    IEnumerator WaitBeforeApearance() {
        yield return new WaitForSeconds(1);
        _countryGrid.transform.parent.GetComponent<UIPanel>().alpha = 1;
        // Resets the grid's x offset: -540 when AMTools.isHD is true, otherwise -270.
        _countryGrid.transform.localPosition = new Vector3(AMTools.isHD ? -540 : -270, 0, 0);
        MainRouter.ComplexLoader.EndLoading();
    }

    /// <summary>
    /// Closes without opening another popup, then reactivates the object named
    /// "WaitingRatingHubAchat(Clone)" under the root's first child and reopens the planisphere
    /// button.
    /// </summary>
    private void CloseAchatHub() {
        AMPopupManager.ClosePopupWithoutOpen();
        transform.root
            .GetChild(0)
            .Find("WaitingRatingHubAchat(Clone)")
            .gameObject
            .SetActive(true);
        PlanisphereButtonManager.OpenButton();
    }

    #endregion

    public override void Close() {
        BugHandler.SetCurrentPosition("Achat de Hub(Carte)");
    }

    /// <summary>
    /// When _refresh is false, the parameters name the country request and its slug. Otherwise an
    /// empty table goes to the error handler.
    /// </summary>
    private void HandleOnBadConnectionRequestCountry() {
        var errorHandler = MainRouter.ErrorHandler;

        var param = new Hashtable();

        if (!_refresh) {
            param.Add("Request", "HubAchatRequestCountry");
            param.Add("slug", _slug);
        }

        errorHandler.OpenError(param);
    }

    /// <summary>
    /// Same pattern for the hub request, carrying the country code.
    /// </summary>
    private void HandleOnBadConnectionRequestHub() {
        var errorHandler = MainRouter.ErrorHandler;

        var param = new Hashtable();

        if (!_refresh) {
            param.Add("Request", "HubAchatRequestHub");
            param.Add("code", _code);
        }


        errorHandler.OpenError(param);
    }

    /// <summary>
    /// Same pattern for the audit request, carrying the airport id set in StartAudit.
    /// </summary>
    private void HandleOnBadConnectionRequestAudit() {
        var errorHandler = MainRouter.ErrorHandler;

        var param = new Hashtable();

        if (!_refresh) {
            param.Add("Request", "HubAchatRequestAudit");
            param.Add("airportId", _airportId);
        }

        errorHandler.OpenError(param);
    }

    /// <summary>
    /// Same pattern for the purchase request, carrying the last stored IATA.
    /// </summary>
    private void HandleOnBadConnectionRequestAchatHub() {
        var errorHandler = MainRouter.ErrorHandler;

        var param = new Hashtable();

        if (!_refresh) {
            param.Add("Request", "HubAchatRequestAchatHub");
            param.Add("iata", _iata);
        }

        errorHandler.OpenError(param);
    }

    /// <summary>
    /// Re-applies the localized title whenever the language changes.
    /// </summary>
    private void LocalizeEvent() {
        transform.Find("TitleIco/Title").GetComponent<UILabel>().text =
            I2.Loc.ScriptLocalization.Get("Popup/PopupAchatHubPays/TitleIco/Title");
    }
}
