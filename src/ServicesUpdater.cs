/*
 * Drives a services popup: it requests a dashboard of services, fills a home summary with bonus
 * figures, and wires one hamburger button per service category. Choosing a category shows that
 * category's figures, then either moves its cached rows back from a per-category reserve parent or
 * requests the category and builds new rows. Sending a bonus from the detail panel destroys every
 * cached row, sets _hasChanged and returns home, which requests the dashboard again. Each API
 * handler is subscribed just before its request and removed in the handler or in Close. _category,
 * _loading and _hasChanged are shared by every view, and the static _instance lets outside code
 * reach refreshGrid and OpenServiceDetail.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using I2.Loc;

public class ServicesUpdater : AMPopup {
    /// <summary>
    /// Set by Init and InitWithParams; OpenServiceDetail uses it without a null check, so it needs
    /// one of those calls first.
    /// </summary>
    private static ServicesUpdater _instance;
    /// <summary>
    /// Category id to hamburger button, filled in SetParameters; key 0 is the home Services button,
    /// the others are the ids 1, 2, 3, 4, 18 and 19 that the dashboard's category list refers to.
    /// </summary>
    public Dictionary<int, Transform> _btns;
    /// <summary>
    /// Last dashboard JSON received by OnServicesRequestFinished.
    /// </summary>
    JSONNode _save;

    string itemName;

    [SerializeField]
    GameObject _prefabList;
    /// <summary>
    /// Rows built from the most recent category response, in the order of its serviceList.
    /// </summary>
    public List<GameObject> lvls;
    [SerializeField]
    GameObject _serviceGrid;
    [SerializeField]
    GameObject _serviceDetail;

    private string _id;

    /// <summary>
    /// Id of the category on screen, with 0 meaning the home view; it keys _btns and _reserve, and
    /// _reserve has no key 0, so code that parks rows first checks that this is not 0.
    /// </summary>
    private int _category;
    /// <summary>
    /// Set after a bonus is sent; it makes ReturnToServices drop the grid rows instead of caching
    /// them, and request the dashboard again.
    /// </summary>
    private bool _hasChanged;
    /// <summary>
    /// Row count of the last category response; refreshGrid compares _lvlReady against it.
    /// </summary>
    private int _nbrLvl;
    private int _lvlReady;
    /// <summary>
    /// Category id to a hidden parent under Category/Reserve; a category's rows wait here while
    /// another view is shown, so reopening it needs no request.
    /// </summary>
    private Dictionary<int, Transform> _reserve;
    /// <summary>
    /// Set only by InitWithParams so the first dashboard response opens catToLoad; cleared once
    /// that is done.
    /// </summary>
    private bool catLoad;
    private JSONNode nodeCat;
    private int catToLoad;

    /// <summary>
    /// Builds both id maps from child names; a repeated name would make Dictionary.Add throw, and
    /// the cargo branch needs children named GestionInterne and SupportCommercial or the lookups
    /// throw KeyNotFoundException.
    /// </summary>
    override public void SetParameters() {
        base.SetParameters();
        _loadingContainer = gameObject;
        _category = 0;
        _id = "";
        _btns = new Dictionary<int, Transform>();
        _reserve = new Dictionary<int, Transform>();
        foreach (Transform b in transform.Find("HamburgerMenu/Buttons")) {
            switch (b.name) {
                case "Services":
                    _btns.Add(0, b);
                    break;
                case "Partenariat":
                    _btns.Add(4, b);
                    break;
                case "Infrastructure":
                    _btns.Add(2, b);
                    break;
                case "ServiceABord":
                    _btns.Add(1, b);
                    break;
                case "Aeroportuaire":
                    _btns.Add(3, b);
                    break;
                case "GestionInterne":
                    _btns.Add(18, b);
                    break;
                case "SupportCommercial":
                    _btns.Add(19, b);
                    break;
            }
        }
        foreach (Transform tmp in transform.Find("Category/Reserve")) {
            switch (tmp.name) {
                case "Partenariat":
                    _reserve.Add(4, tmp);
                    break;
                case "Infrastructure":
                    _reserve.Add(2, tmp);
                    break;
                case "ServiceABord":
                    _reserve.Add(1, tmp);
                    break;
                case "Aeroportuaire":
                    _reserve.Add(3, tmp);
                    break;
                case "GestionInterne":
                    _reserve.Add(18, tmp);
                    break;
                case "SupportCommercial":
                    _reserve.Add(19, tmp);
                    break;
            }
        }
        // Without cargo the two cargo categories are hidden; their buttons still get handlers if
        // the dashboard lists them.
        if (!API_AM_Info.HasCargo) {
            _btns[18].gameObject.SetActive(false);
            _btns[19].gameObject.SetActive(false);
        }

        EventDelegate.Add(transform.Find("DetailPopup/Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseHelp));

        //Event of the back button on the main view
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate () {
            AMPopupManager.ClosePopup();
        });

        EventDelegate.Add(transform.Find("ServiceDetail/Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseDetail));

        // Only the home button is wired here; category buttons get their handlers once the
        // dashboard lists them.
        EventDelegate.Add(_btns[0].GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ReturnToServices));
    }

    /// <summary>
    /// Subscribes before firing the request so the answer cannot arrive unhandled, and shows a
    /// loading indicator until OnServicesRequestFinished removes it.
    /// </summary>
    override public void Init() {
        _instance = this;
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
        base.Init();

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1F, 11000);
        }

        BugHandler.SetCurrentPosition("Services Updater");

        _loading = true;
        //Add the the OnServicesRequestFinished function to the event's instance in ServicesUpdater
        AM.API.Services.OnServicesRequestFinished += OnServicesRequestFinished;

        //Fire the request for the Services.
        AM.API.Services.RequestServices();

        _refresh = false;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// Same flow as Init without spawning an indicator; hash must hold "cat" as a boxed int or the
    /// cast throws, and a value of 0 leaves the popup on the home view.
    /// </summary>
    override public void InitWithParams(Hashtable hash) {
        _instance = this;
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
        base.InitWithParams(hash);

        BugHandler.SetCurrentPosition("Services Updater");

        _loading = true;
        //Add the the OnServicesRequestFinished function to the event's instance in ServicesUpdater
        AM.API.Services.OnServicesRequestFinished += OnServicesRequestFinished;

        //Fire the request for the Services.
        AM.API.Services.RequestServices();

        _refresh = false;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        catLoad = true;
        catToLoad = (int)hash["cat"];
    }

    //This function is fired when the API got an answer to the Services.
    //The API send a JSON node that contains this answer that is treated here.
    void OnServicesRequestFinished(JSONNode json) {
        Debug.Log(json);
        _save = json;

        //We unsubscribe the function from the Event to not treat the request everytime the API has a request concerning the Services.
        //The subscription should remain for the moment when a call to the Services was sended.
        AM.API.Services.OnServicesRequestFinished -= OnServicesRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        // A status of 0 or less closes the popup; both handlers have already been removed above,
        // so nothing else reacts to this answer.
        if (json["status"].AsInt <= 0) {
            Debug.Log("Error - ServicesUpdater - Services is status 0");
            AMPopupManager.ClosePopup();
            return;
        }
        JSONNode d = json["servicesDashboard"]["totalBonuses"];
        Transform t = transform.Find("Accueil/Resume");
        EventDelegate ed;
        // Figures go two per row: the Resume child named after the even index i shows items i and
        // i+1. With 5 items children "0", "2" and "4" are used, and "4" leaves CaracName2 with its
        // value label cleared.
        for (int i = 0; i < d["caracList"].Count; i += 2) {
            Transform child = t.Find(i.ToString());
            child.Find("CaracName/Val").GetComponent<UILabel>().text = "";
            child.Find("CaracName2/Val").GetComponent<UILabel>().text = "";
            child.Find("CaracName").GetComponent<UILabel>().text = d["caracList"][i]["label"].Value;
            // Gains are shown in the positive colour except for cost labels (see
            // DoesInvertColors), where a drop is the good direction; a "Frais" value of -3 gets
            // the positive colour, and exactly 0 gets the neutral colour.
            if (d["caracList"][i]["value"].AsDouble < 0 && DoesInvertColors(d["caracList"][i]["label"].Value) || d["caracList"][i]["value"].AsDouble > 0 && !DoesInvertColors(d["caracList"][i]["label"].Value)) {
                child.Find("CaracName/Val").GetComponent<UILabel>().color = API_AM_Info._positiveFigureColor;
            }
            else if (d["caracList"][i]["value"].AsDouble > 0 && DoesInvertColors(d["caracList"][i]["label"].Value) || d["caracList"][i]["value"].AsDouble < 0 && !DoesInvertColors(d["caracList"][i]["label"].Value)) {
                child.Find("CaracName/Val").GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
            }
            else {
                child.Find("CaracName/Val").GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
            }

            // Only values above 0 get an explicit "+"; negatives show the sign already in their
            // raw text.
            if (d["caracList"][i]["value"].AsDouble > 0) {
                child.Find("CaracName/Val").GetComponent<UILabel>().text = "+";
            }
            child.Find("CaracName/Val").GetComponent<UILabel>().text += d["caracList"][i]["value"].Value;
            // The tutorial button passes description then label, the order of ShowHelp's msg and
            // title; items without a description hide the button.
            if (d["caracList"][i]["description"] != null) {
                ed = new EventDelegate(this, "ShowHelp");
                ed.parameters[0].value = d["caracList"][i]["description"].Value;
                ed.parameters[1].value = d["caracList"][i]["label"].Value;
                EventDelegate.Add(child.Find("CaracName/ButtonTuto").GetComponent<UIEventTrigger>().onClick, ed);
            }
            else { child.Find("CaracName/ButtonTuto").gameObject.SetActive(false); }

            // The right column is filled only when a partner item exists, so an odd count leaves
            // the last row half empty.
            if ((i + 1) < d["caracList"].Count) {
                child.Find("CaracName2").GetComponent<UILabel>().text = d["caracList"][i + 1]["label"].Value;
                if (d["caracList"][i + 1]["value"].AsDouble < 0 && DoesInvertColors(d["caracList"][i + 1]["label"].Value) || d["caracList"][i + 1]["value"].AsDouble > 0 && !DoesInvertColors(d["caracList"][i + 1]["label"].Value)) {
                    child.Find("CaracName2/Val").GetComponent<UILabel>().color = API_AM_Info._positiveFigureColor;
                }
                else if (d["caracList"][i + 1]["value"].AsDouble > 0 && DoesInvertColors(d["caracList"][i + 1]["label"].Value) || d["caracList"][i + 1]["value"].AsDouble < 0 && !DoesInvertColors(d["caracList"][i + 1]["label"].Value)) {
                    child.Find("CaracName2/Val").GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
                }
                else {
                    child.Find("CaracName2/Val").GetComponent<UILabel>().color = API_AM_Info._neutralFigureColor;
                }

                if (d["caracList"][i + 1]["value"].AsDouble > 0) {
                    child.Find("CaracName2/Val").GetComponent<UILabel>().text = "+";
                }
                child.Find("CaracName2/Val").GetComponent<UILabel>().text += d["caracList"][i + 1]["value"].Value;
                if (d["caracList"][i + 1]["description"] != null) {
                    ed = new EventDelegate(this, "ShowHelp");
                    ed.parameters[0].value = d["caracList"][i + 1]["description"].Value;
                    ed.parameters[1].value = d["caracList"][i + 1]["label"].Value;
                    EventDelegate.Add(child.Find("CaracName2/ButtonTuto").GetComponent<UIEventTrigger>().onClick, ed);
                }
                else { child.Find("CaracName2/ButtonTuto").gameObject.SetActive(false); }
            }
        }

        // Every category id in this list must be a key of _btns; the click list is cleared first
        // so a repeated dashboard response replaces the old SelectedCategory handler rather than
        // adding a second one.
        d = json["servicesDashboard"]["serviceCategoryList"];
        for (int i = 0; i < d.Count; i++) {
            // Remembers the node of the category requested through InitWithParams so it can be
            // opened after the buttons are wired.
            if (catLoad && catToLoad == d[i]["id"].AsInt) {
                nodeCat = d[i];
            }
            ed = new EventDelegate(this, "SelectedCategory");
            ed.parameters[0].value = d[i];
            _btns[d[i]["id"].AsInt].GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(_btns[d[i]["id"].AsInt].GetComponent<UIEventTrigger>().onClick, ed);
            _btns[d[i]["id"].AsInt].GetComponent<ServicesMenuHambElement>().LoadTexture(d[i]["picto"].Value);
        }

        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        _loading = false;
        // Opens the requested category once; clearing catLoad keeps later dashboard refreshes on
        // the home view.
        if (catLoad) {
            if (catToLoad != 0) {
                SelectedCategory(nodeCat);
            }
            catLoad = false;
        }
    }

    /// <summary>
    /// Shows the help popup with both texts in upper case and scales it in.
    /// </summary>
    private void ShowHelp(string msg, string title) {
        transform.Find("DetailPopup").gameObject.SetActive(true);
        transform.Find("DetailPopup/Label").GetComponent<UILabel>().text = msg.ToUpper();
        transform.Find("DetailPopup/Title").GetComponent<UILabel>().text = title.ToUpper();
        transform.Find("DetailPopup").GetComponent<TweenScale>().PlayForward();
        Debug.Log(msg);
    }

    /// <summary>
    /// Plays the scale tween backwards and deactivates the popup only after the tween's duration,
    /// so it is not hidden mid-animation.
    /// </summary>
    private void CloseHelp() {
        transform.Find("DetailPopup").GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DisableHelp(transform.Find("DetailPopup").GetComponent<UITweener>().duration));
    }

    private IEnumerator DisableHelp(float time) {
        yield return new WaitForSeconds(time);
        transform.Find("DetailPopup").gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing on the home view. Otherwise it unhighlights the category button, parks the grid
    /// rows in that category's reserve unless a bonus was just sent, highlights the home button and
    /// swaps the Category view for Accueil.
    /// </summary>
    private void ReturnToServices() {
        if (_category == 0) { return; }
        _btns[_category].GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        _btns[_category].GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        if (!_hasChanged) { _serviceGrid.GetComponent<UIScrollView>().ResetPosition(); List<Transform> lstChild = new List<Transform>(); foreach (Transform child in _serviceGrid.transform) { lstChild.Add(child); } lstChild.ForEach(delegate (Transform child) { child.parent = _reserve[_category]; }); }
        _category = 0;
        _btns[_category].GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        _btns[_category].GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        transform.Find("TitleIco/Title").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupServices/TitleIco/Title");
        Transform t = transform.Find("Category/Resume");
        // After parking, the grid is already empty; when _hasChanged is set the rows were not
        // parked and are destroyed here instead.
        foreach (Transform tmp in _serviceGrid.transform) { Destroy(tmp.gameObject); }
        foreach (Transform child in t) { child.gameObject.SetActive(false); }
        transform.Find("Category").gameObject.SetActive(false);
        transform.Find("Accueil").gameObject.SetActive(true);
        // A sent bonus changes the totals, so the dashboard is requested again with a loading
        // indicator, and its handler rewires every category button.
        if (_hasChanged) {
            if (_indicator == null) {
                _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1F, 11000);
            }
            AM.API.Services.OnServicesRequestFinished += OnServicesRequestFinished;
            AM.API.User.OnBadConnection += HandleOnBadConnection;
            AM.API.Services.RequestServices();
        }
    }

    /// <summary>
    /// Ignores a click on the category already shown. Coming from home (_category 0) only the home
    /// button is unhighlighted, since there is no reserve to park rows in.
    /// </summary>
    private void SelectedCategory(JSONNode infos) {
        Debug.Log(infos);
        if (infos["id"].AsInt == _category) { return; }
        Debug.Log(_category);
        _btns[_category].GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        _btns[_category].GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);

        if (_category != 0) {
            _serviceGrid.GetComponent<UIScrollView>().ResetPosition();
            List<Transform> lstChild = new List<Transform>();
            foreach (Transform child in _serviceGrid.transform) { lstChild.Add(child); }
            lstChild.ForEach(delegate (Transform child) { child.parent = _reserve[_category]; });
        }


        // _category is switched before the new button is highlighted and before the reserve lookup
        // below, so both use the new id.
        _category = infos["id"].AsInt;
        _btns[_category].GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        _btns[_category].GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        transform.Find("TitleIco/Title").GetComponent<UILabel>().text = infos["label"].Value.ToUpper();

        if (_indicator == null) {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1F, 11000);
        }
        // Leftover grid children are destroyed; after parking above, only rows that were not
        // parked remain here.
        foreach (Transform tmp in _serviceGrid.transform) { Destroy(tmp.gameObject); }
        Transform t = transform.Find("Category/Resume");
        foreach (Transform child in t) {
            child.gameObject.SetActive(false);
        }
        transform.Find("Accueil").gameObject.SetActive(false);
        transform.Find("Category").gameObject.SetActive(true);
        int count = 0;
        // Only items whose integer reading is non-zero get a summary line; count numbers the shown
        // lines, so with values 0, 5, -2 the children "0" and "1" are used. Every child up to
        // count must exist under Category/Resume.
        for (int i = 0; i < infos["caracList"].Count; i++) {
            if (infos["caracList"][i]["value"].AsInt == 0) {
                continue;
            }
            t.Find(count.ToString()).gameObject.SetActive(true);
            t.Find(count.ToString()).GetComponent<UILabel>().text = infos["caracList"][i]["label"].Value.ToUpper() + ":";
            // No neutral colour here because zero values were skipped; a "+" is added for values
            // of 0 or more.
            if (infos["caracList"][i]["value"].AsDouble < 0 && DoesInvertColors(infos["caracList"][i]["label"].Value) || infos["caracList"][i]["value"].AsDouble > 0 && !DoesInvertColors(infos["caracList"][i]["label"].Value)) {
                t.Find(count + "/Val").GetComponent<UILabel>().color = API_AM_Info._positiveFigureColor;
            }
            else {
                t.Find(count + "/Val").GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
            }

            t.Find(count + "/Val").GetComponent<UILabel>().text = "";
            if (infos["caracList"][i]["value"].AsDouble >= 0) {
                t.Find(count + "/Val").GetComponent<UILabel>().text = "+";
            }
            t.Find(count + "/Val").GetComponent<UILabel>().text += infos["caracList"][i]["value"].Value;
            count++;
        }

        // Cached rows are moved back into the grid with scale and drag target reset for their new
        // parent, and RefeshingGrid lays them out and removes the indicator; with no cache the
        // category is requested instead.
        if (_reserve[_category].childCount > 0) {
            List<Transform> lstChild = new List<Transform>();
            foreach (Transform child in _reserve[_category]) { lstChild.Add(child); }
            lstChild.ForEach(delegate (Transform child) { child.parent = _serviceGrid.transform; });
            lstChild.ForEach(delegate (Transform child) { child.localScale = Vector3.one; });
            lstChild.ForEach(delegate (Transform child) { child.GetComponent<UIDragScrollView>().scrollView = _serviceGrid.GetComponent<UIScrollView>(); });
            StartCoroutine(RefeshingGrid());
        }
        else {
            _loading = true;
            //Add the the OnServicesCategoryRequestFinished function to the event's instance in ServicesUpdater
            AM.API.Services.OnServicesCategoryRequestFinished += OnServicesCategoryRequestFinished;

            //Fire the request for the Services.
            AM.API.Services.RequestServicesCategory(infos["id"].Value);
        }
    }

    /// <summary>
    /// Answers for a category that is no longer shown are ignored, and the subscription is kept so
    /// the answer for the current category is still handled. The loading indicator is left for
    /// RefeshingGrid to remove.
    /// </summary>
    private void OnServicesCategoryRequestFinished(APIJSON.SERVICES.ServicesCategory servicesCategory) {
        if (servicesCategory.serviceCategory.id != _category) {
            return;
        }
        foreach (Transform tmp in _serviceGrid.transform) {
            Destroy(tmp.gameObject);
        }
        AM.API.Services.OnServicesCategoryRequestFinished -= OnServicesCategoryRequestFinished;
        APIJSON.SERVICES.ServiceList[] serviceList = servicesCategory.serviceCategory.serviceList;
        // Sets the row count that refreshGrid waits for before laying out the grid.
        _nbrLvl = serviceList.Length;
        lvls = new List<GameObject>();
        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_servicesGrid", _serviceGrid);
        suspects.Add("_prefabList", _prefabList);
        // The rows are built through AMTools.CallBackFunction, with the grid and prefab passed
        // under names as the objects to report on a NullReferenceException.
        AMTools.CallBackFunction<NullReferenceException>("ServicesUpdater.OnServicesCategoryResquestFinished", gameObject, suspects, () => {

            for (int i = 0; i < serviceList.Length; i++) {
                GameObject go = NGUITools.AddChild(_serviceGrid, _prefabList);
                go.GetComponent<ServiceListLvl>().Initialisation(serviceList[i]);
                lvls.Add(go);
            }
            _serviceGrid.GetComponent<UIGrid>().Reposition();
        });
        _loading = false;
    }

    /// <summary>
    /// Counts calls and starts RefeshingGrid once the count reaches _nbrLvl; with 4 rows the fourth
    /// call triggers the layout. It does nothing while no popup instance exists.
    /// </summary>
    static public void refreshGrid() {
        if (_instance != null) {
            _instance._lvlReady++;
            if (_instance._lvlReady >= _instance._nbrLvl) {
                _instance.StartCoroutine(_instance.RefeshingGrid());
            }
        }
    }

    /// <summary>
    /// Removes the indicator first, then waits one frame before Reposition and another before
    /// ResetPosition, so the grid lays out rows after they have moved in and the scroll view resets
    /// after the grid has placed them.
    /// </summary>
    public IEnumerator RefeshingGrid() {
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        Debug.Log("Refresh Grid");
        yield return null;
        _serviceGrid.GetComponent<UIGrid>().Reposition();
        yield return null;
        _serviceGrid.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Fills the detail panel for one bonus: the title uses an NGUI colour tag, and each
    /// characteristic line gets a green or red tag by the same inverted rule as the summaries. It
    /// stores the bonus id for SelectService.
    /// </summary>
    private void OpenDetail(APIJSON.SERVICES.Bonus bonus, double time, string serv) {
        _serviceDetail.SetActive(true);
        _serviceDetail.GetComponent<TweenScale>().PlayForward();
        _id = bonus.id.ToString();
        _serviceDetail.transform.Find("Title").GetComponent<UILabel>().text = serv + " [007ECA]" + bonus.label.ToUpper() + "[-]";
        _serviceDetail.transform.Find("Carac/Description").GetComponent<UILabel>().text = bonus.description;
        for (int i = 0; i < bonus.caracList.Length; i++) {
            _serviceDetail.transform.Find("Carac/" + i).gameObject.SetActive(true);
            string text = bonus.caracList[i].label;
            if ((bonus.caracList[i].value < 0 && DoesInvertColors(bonus.caracList[i].label)) ||
                (bonus.caracList[i].value > 0 && !DoesInvertColors(bonus.caracList[i].label))) {
                text += " : [BCF660]";
            }
            else {
                text += " : [F36944]";
            }
            if (bonus.caracList[i].value >= 0) {
                text += "+";
            }
            text += bonus.caracList[i].value + "[-]";
            _serviceDetail.transform.Find("Carac/" + i + "/Label").GetComponent<UILabel>().text = text;
        }
        // A time of 0 means the bonus can be taken, so the blue bar becomes the send button;
        // CloseDetail clears that handler so reopening does not stack clicks. A positive time
        // shows whole hours and two-digit minutes, so 5400 s gives "1H 30" and 93784 s gives "26H
        // 03"; a negative time leaves the bar unchanged.
        if (time == 0) {
            _serviceDetail.transform.Find("BlueBar").GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Popup/PopupServices/Bluebar");
            EventDelegate.Add(_serviceDetail.transform.Find("BlueBar").GetComponent<UIEventTrigger>().onClick, SelectService);
        }
        else if (time > 0) {
            TimeSpan t = TimeSpan.FromSeconds(time);
            Debug.Log(t);
            _serviceDetail.transform.Find("BlueBar").GetComponentInChildren<UILabel>().text = string.Format("{0}H {1:00}", Mathf.FloorToInt((float)t.TotalHours), t.Minutes);
        }
    }

    /// <summary>
    /// The _loading check blocks a second send while one is pending or a list is loading; the
    /// description gives way to a loader until OnServiceBonusSendFinished answers.
    /// </summary>
    private void SelectService() {
        if (!_loading) {
            _loading = true;
            _serviceDetail.transform.Find("Carac/Description").gameObject.SetActive(false);
            _serviceDetail.transform.Find("LoaderPrefab").gameObject.SetActive(true);
            //Add the the OnServiceBonusSendFinished function to the event's instance in ServicesUpdater
            AM.API.Services.OnServiceBonusSendFinished += OnServiceBonusSendFinished;

            //Fire the request for the Services.
            AM.API.Services.SendServicesBonus(_id);
        }
    }

    /// <summary>
    /// Labels containing "Frais" or "Expenses" (case-sensitive) are costs, where a negative value
    /// is the good direction; "Frais de vol" returns true and "Revenus" returns false.
    /// </summary>
    public static Boolean DoesInvertColors(string attributeName) {
        if (attributeName.Contains("Frais") || attributeName.Contains("Expenses"))
            return true;
        return false;
    }

    /// <summary>
    /// Unsubscribes first so later sends from elsewhere do not reach this popup. An error status
    /// shows fullErrorMessage in the panel; success destroys every cached row in every reserve,
    /// since their data is now out of date.
    /// </summary>
    private void OnServiceBonusSendFinished(JSONNode node) {
        AM.API.Services.OnServiceBonusSendFinished -= OnServiceBonusSendFinished;
        Debug.Log(node);
        //The status tells whether there is an error: <= 0 is an error, otherwise everything is fine.
        if (node["status"].AsInt <= 0) {
            Debug.Log(node["message"].Value);
            StartCoroutine(ErrorDetail(node["fullErrorMessage"].Value));


        }
        else {
            Dictionary<string, object> suspects = new Dictionary<string, object>();
            suspects.Add("_reserve", _reserve);
            suspects.Add("_reserve.Values", _reserve.Values);
            AMTools.CallBackFunction<NullReferenceException>("ServicesUpdater.OnServiceBonusSendFinished", gameObject, suspects, () => {

                foreach (Transform t in _reserve.Values) {
                    foreach (Transform c in t) {
                        Destroy(c.gameObject);
                    }
                }
            });
            // After the validation mark is shown and the panel closed, _hasChanged makes
            // ReturnToServices drop the current rows and request the dashboard again.
            _serviceDetail.transform.Find("Validate").gameObject.SetActive(true);
            _serviceDetail.transform.Find("LoaderPrefab").gameObject.SetActive(false);
            CloseDetail();


            _hasChanged = true;
            ReturnToServices();
        }
        // Reset on both paths so another send or category load can run.
        _loading = false;
    }

    /// <summary>
    /// Replaces the loader with the error text and closes the panel half a second later;
    /// DisabledDetail hides the error again once the panel is gone.
    /// </summary>
    private IEnumerator ErrorDetail(string error) {
        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_servicesDetail", _serviceDetail);
        AMTools.CallBackFunction<NullReferenceException>("ServicesUpdater.ErrorDetail", gameObject, suspects, () => {
            _serviceDetail.transform.Find("LoaderPrefab").gameObject.SetActive(false);
            _serviceDetail.transform.Find("Error").gameObject.SetActive(true);
            _serviceDetail.transform.Find("Error").GetComponent<UILabel>().text = error;
        });
        yield return new WaitForSeconds(0.5F);
        CloseDetail();
    }

    /// <summary>
    /// Clears the blue bar click first so the next OpenDetail adds exactly one SelectService
    /// handler, then scales the panel out.
    /// </summary>
    private void CloseDetail() {
        _serviceDetail.transform.Find("BlueBar").GetComponent<UIEventTrigger>().onClick.Clear();
        _serviceDetail.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DisabledDetail());
    }

    /// <summary>
    /// Waits one second for the closing tween, then restores the panel's default state:
    /// characteristic rows 0 to 2, Validate and Error hidden, description visible, panel inactive.
    /// </summary>
    IEnumerator DisabledDetail() {
        yield return new WaitForSeconds(1F);
        for (int i = 0; i < 3; i++) {
            _serviceDetail.transform.Find("Carac/" + i).gameObject.SetActive(false);
        }
        _serviceDetail.transform.Find("Validate").gameObject.SetActive(false);
        _serviceDetail.transform.Find("Carac/Description").gameObject.SetActive(true);
        _serviceDetail.transform.Find("Error").gameObject.SetActive(false);
        _serviceDetail.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static entry for outside code; it forwards to the current popup instance.
    /// </summary>
    public static void OpenServiceDetail(APIJSON.SERVICES.Bonus bonus, double time, string serv) {
        _instance.OpenDetail(bonus, time, serv);
    }

    /// <summary>
    /// Opens the shared error screen; the "Request" entry naming the services request is added only
    /// while _refresh is false, which Init and InitWithParams set.
    /// </summary>
    private void HandleOnBadConnection() {
        ErrorHandler eh = MainRouter.ErrorHandler;
        Hashtable tmp = new Hashtable();
        if (!_refresh) {
            tmp.Add("Request", "AllServices");
        }
        eh.OpenError(tmp);
    }

    /// <summary>
    /// Removes the indicator and every handler this class subscribes, so answers arriving after
    /// closing do not reach a closed popup.
    /// </summary>
    public override void Close() {
        if (_indicator != null) {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        AM.API.Services.OnServicesRequestFinished -= OnServicesRequestFinished;
        AM.API.Services.OnServicesCategoryRequestFinished -= OnServicesCategoryRequestFinished;
        AM.API.Services.OnServiceBonusSendFinished -= OnServiceBonusSendFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }

    /// <summary>
    /// Re-applies the localized popup title and blue bar text when the language changes, skipping
    /// this while _serviceDetail is null.
    /// </summary>
    void LocalizeEvent() {
        if (_serviceDetail == null) {
            return;
        }
        transform.Find("TitleIco/Title").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupServices/TitleIco/Title");
        _serviceDetail.transform.Find("BlueBar").GetComponentInChildren<UILabel>().text = ScriptLocalization.Get("Popup/PopupServices/Bluebar");
    }

    /// <summary>
    /// Pairs with the LocalizeEvent subscription made in Init and InitWithParams.
    /// </summary>
    void OnDestroy() {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
}
