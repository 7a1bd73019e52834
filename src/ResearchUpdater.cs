/*
 * Runs a research popup: it requests the player's research profile, shows the research total, the
 * rate and a budget slider, and counts down any research under way. It also switches between a
 * home view and per-category research trees whose rows are built from a prefab. API handlers are
 * added just before each request and removed in that request's completion handler or in Close, so
 * a handler and its request go together. The slider snaps to 20000-unit steps built from the
 * profile's budgetMax; OnDrag picks the nearest step and OnRelease sends it. When the player
 * leaves a category, its rows are parked under a child of _reserve and reattached on return;
 * refreshGrid counts ready rows and lays out the grid once all rows built have reported. A detail
 * panel shows an item's steps, price and duration and can buy the item, and a one-time research
 * reset is offered while the profile has not used it.
 */
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using SimpleJSON;
using UnityEngine;
using System;
using System.Linq;
using APIJSON.AIRCRAFTS;
using APIJSON.RESEARCH;
using APIJSON.USER;

/// <summary>
/// A single live instance is kept in _instance, set in Start; the static entry points refreshGrid
/// and OpenResearchDetail reach the popup through it and do nothing while it is null.
/// </summary>
public class ResearchUpdater : AMPopup {

    GameObject popupPrefab;

    public UISlider sliderR_D;
    public UILabel budget;
    public UILabel amount;
    public UILabel rate;

    /// <summary>
    /// Maps a slider percent (0 to 100) to a budget amount. Keys come in whole steps of 20000, plus
    /// a final key of 100 holding budgetMax when budgetMax is not a multiple of 20000. Because the
    /// dictionary is sorted by key, ElementAt(i) lines up with keyArray[i].
    /// </summary>
    SortedDictionary<float, int> steps;

    /// <summary>
    /// Set by OnRelease before the budget is sent, so HandleOnBadConnection reports a budget
    /// request instead of a research request. Both OpenResearch and OpenResearchWithCat clear it.
    /// </summary>
    private bool sendingBudget;
    private int nbSteps;
    /// <summary>
    /// Holds the step percents as strings, in the same order as the keys of steps. OnDrag parses
    /// them back, and an index into this list is also a position in steps.
    /// </summary>
    private List<string> keyArray;
    /// <summary>
    /// Index of the step closest to the slider. OnDrag sets it and OnRelease reads it.
    /// </summary>
    private int nearest;
    /// <summary>
    /// Budget of the nearest step. OnRelease sends it, the bad-connection error carries it, and
    /// LocalizeEvent shows it again.
    /// </summary>
    public int amountBudget;

    IEnumerator DestroyCoroutine;

    public static ResearchUpdater _instance;

    public Transform Btns;
    public Transform _accueil;
    public Transform _tree;
    public Transform _detailPopup;
    public Transform _reserve;
    public GameObject _texture;
    private string itemName;

    /// <summary>
    /// Remaining time of the running research: the game-time gap divided by the user's multiplier.
    /// LateUpdate subtracts real frame time from it.
    /// </summary>
    TimeSpan _time;

    public UILabel _date;

    /// <summary>
    /// Id of the running research's incoming event; Click passes it to
    /// WaitingListMover.SpeedFinishTask.
    /// </summary>
    int _idEvent;

    /// <summary>
    /// Set once the countdown reaches zero. It stops LateUpdate and makes Click pass 0 instead of
    /// 5.
    /// </summary>
    bool _ended;

    //grid
    public GameObject _researchListPrefab;
    public GameObject _researchGrid;
    /// <summary>
    /// Starts true and becomes false only at the end of HandleOnResearchRequestFinished. SelectItem
    /// ignores clicks while it is true, so a purchase cannot be sent a second time before its
    /// answer arrives.
    /// </summary>
    bool loading = true;
    bool opened = true;
    /// <summary>
    /// Keeps LateUpdate idle until the remaining time of a running research has been computed.
    /// </summary>
    private bool _isLoading = true;

    /// <summary>
    /// Category slug from InitWithParams. It is opened once the profile arrives, but only while
    /// loadPage is set.
    /// </summary>
    private string catToLoad = string.Empty;
    private string oldSlug = string.Empty;

    /// <summary>
    /// Slug of the category shown in the tree view, or null on the home view. The same string names
    /// the category's button in Btns and its parking child in _reserve.
    /// </summary>
    private string _slug;

    private string _idItem;
    /// <summary>
    /// Counts the rows that have called refreshGrid, compared against _nbrLvl, the number of rows
    /// built for the current tree.
    /// </summary>
    private int _lvlReady;
    private int _nbrLvl;

    public List<GameObject> lvls;

    public GameObject resetButton;
    public GameObject resetPanel;
    public UILabel errorLabelReset;
    /// <summary>
    /// Context object handed to AMTools.CallBackFunction from LateUpdate.
    /// </summary>
    private Dictionary<string, object> suspects;
    private bool loadPage;
    /// <summary>
    /// Optional target with a tree slug and a level id, used to highlight one row when that tree is
    /// built. It is cleared after the first tree build.
    /// </summary>
    private ResearchIds researchIds;
    private string amountStr;
    private string rateStr;
    private bool isUnderResearch;
    /// <summary>
    /// Set to true when a tree request is sent. While it is true, SelectTree destroys
    /// half-initialised rows instead of parking them.
    /// </summary>
    public bool isLoading;
    /// <summary>
    /// Row of the level named by researchIds. RefeshingGrid scrolls it into view and then clears
    /// it.
    /// </summary>
    private Transform targetHighlightTransform;
    private bool researchCompleted;

    /// <summary>
    /// Registers the instance and the localization listener; OnDestroy removes the listener.
    /// </summary>
    void Start()
    {
        _instance = this;
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    /// <summary>
    /// Wires the popup's buttons each time parameters are set. The cargo button is enabled only
    /// when API_AM_Info.HasCargo is true. The reset button and the panel's validate and cancel
    /// handlers are wired only while hasResetRD is false.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();

        _ended = false;
        _isLoading = true;
        _loadingContainer = gameObject;

        // Dragging the thumb only previews the budget label; nothing reaches the server until
        // OnRelease.
        sliderR_D.thumb.GetComponent<UIEventListener>().onDrag += OnDrag;
        _slug = null;
        _lvlReady = 0;

        // The home button returns without refreshing, so the tree rows are parked for reuse rather
        // than reloaded.
        EventDelegate.Add(Btns.Find("Accueil").GetComponent<UIEventTrigger>().onClick, delegate { ReturnAccueil(false); });

        if(API_AM_Info.HasCargo == false) {
            Transform _myTransform = Btns.Find("cargo");
            _myTransform.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, false);
            _myTransform.GetComponent<BoxCollider>().enabled = false;
        } else {
            Transform _myTransform = Btns.Find("cargo");
            _myTransform.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, false);
            _myTransform.GetComponent<BoxCollider>().enabled = true;
        }

        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, AMPopupManager.ClosePopup);
        if (!API_AM_Info.hasResetRD) {
            EventDelegate.Add(resetButton.GetComponent<UIEventTrigger>().onClick, OpenResetPanel);
            EventDelegate.Add(resetPanel.transform.Find("ValidationButton").GetComponent<UIEventTrigger>().onClick, ResetResearch);
            EventDelegate.Add(resetPanel.transform.Find("CancelButton").GetComponent<UIEventTrigger>().onClick, CloseResetPanel);
            resetButton.SetActive(true);
        }
        // Home transform registered as context for the CallBackFunction call in LateUpdate.
        suspects = new Dictionary<string, object>();
        suspects.Add("acceuil", _accueil);
    }

    /// <summary>
    /// Turns the slider value (0 to 1) into a percent and picks the nearest step. With budgetMax
    /// 50000 the keys are "0", "40", "80" and "100". A slider at 0.55 gives 55, so the distances
    /// are 55, 15, 25 and 45; "40" wins, nearest becomes 1, and amountBudget becomes 20000. OrderBy
    /// is stable, so on a tie the lower step wins.
    /// </summary>
    public void OnDrag(GameObject go, Vector2 delta)
    {
        // A local dictionary that hides the field, filled with the values each step below depends
        // on and passed to AMTools.CallBackFunction with that step.
        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("keyArray", keyArray);
        AMTools.CallBackFunction<ArgumentNullException>("ResearchUpdater.OnDrag:OrderBy", gameObject, suspects, delegate ()
        {
            nearest = keyArray.IndexOf(keyArray.OrderBy(d => Math.Abs(float.Parse(d) - (sliderR_D.value * 100))).ElementAt(0));
        });
        // Added after the first step so it carries the index just computed.
        suspects.Add("nearest", nearest);
        AMTools.CallBackFunction<ArgumentNullException>("ResearchUpdater.OnDrag:ElementAt", gameObject, suspects, delegate()
        {
            amountBudget = steps.ElementAt(nearest).Value;
        });
        budget.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/Budget") + AMTools.FormatNumberWithSpace(amountBudget, false, false);
    }

    /// <summary>
    /// Snaps the slider to the chosen step, for example "40" becomes 0.4. sendingBudget is set
    /// before the send, so a connection failure is reported as the budget request.
    /// </summary>
    public void OnRelease()
    {
        Debug.Log("nearest:" + nearest);
        sliderR_D.value = float.Parse(keyArray[nearest])/100;
        sendingBudget = true;
        AM.API.Research.SendRB(amountBudget);
    }

    public override void Init()
    {
        base.Init();
        OpenResearch();
    }

    /// <summary>
    /// The hash must hold a "cat" entry and a "researchIds" entry that casts to ResearchIds.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        OpenResearchWithCat(hash["cat"].ToString(), (ResearchIds)hash["researchIds"]);
    }

    /// <summary>
    /// Shows the loading indicator if none exists, adds three handlers, then requests the profile.
    /// HandleOnResearchRequestFinished later removes the research and bad-connection handlers; the
    /// budget handler stays until Close.
    /// </summary>
    public void OpenResearch()
    {
        if (_indicator == null)
        {
             _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f, 11000);
        }
        BugHandler.SetCurrentPosition("Recherche et Développement");
        loading = true;
        sendingBudget = false;
        _refresh = false;
        AM.API.Research.OnResearchRequestFinished += HandleOnResearchRequestFinished;
        AM.API.Research.OnSendRBSuccesful += HandleOnSendRBSuccesful;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Research.RequestResearch();
    }

    /// <summary>
    /// Works like OpenResearch, but also records the category and the highlight target and sets
    /// loadPage, so the category opens after the profile arrives. It calls base.Init itself instead
    /// of going through Init.
    /// </summary>
    public void OpenResearchWithCat(string cat, ResearchIds researchIds = null)
    {
        base.Init();
        BugHandler.SetCurrentPosition("Recherche et Développement");
        loading = true;
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f, 11000);
        }
        sendingBudget = false;
        _refresh = false;
        loadPage = true;
        catToLoad = cat;
        this.researchIds = researchIds;
        AM.API.Research.OnResearchRequestFinished += HandleOnResearchRequestFinished;
        AM.API.Research.OnSendRBSuccesful += HandleOnSendRBSuccesful;
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Research.RequestResearch();
    }

    /// <summary>
    /// Shows a success or failure notice for the budget change, then refreshes the ended agenda
    /// events in both cases.
    /// </summary>
    private void HandleOnSendRBSuccesful(bool success)
    {
        if(success == true) {
            MainRouter.BudgetNotificationHandler.NotifySuccess();
        } else {
            MainRouter.BudgetNotificationHandler.NotifyFailed();
        }

        AM.API.Agenda.RequestEndedAgendaEvents();
    }

    /// <summary>
    /// Fills the home view from the profile JSON: the totals, the rate, the budget label, the
    /// slider steps, the slider position and the countdown of any running research. It then removes
    /// the loading indicator and opens a deferred category.
    /// </summary>
    private void HandleOnResearchRequestFinished(JSONNode json)
    {
        AM.API.Agenda.RequestEndedAgendaEvents();
        Debug.Log(json);
        // Removed here because OpenResearch and ReturnAccueil add them again before each request.
        AM.API.Research.OnResearchRequestFinished -= HandleOnResearchRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;

        JSONNode profile = json["profile"];

        amountStr = AMTools.FormatNumberWithSpace(json["profile"]["researchDollars"].AsDouble, false, false) + "[-]";
        amount.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/TotalRecherche") + amountStr;

        rateStr = profile["rate"].Value;
        rate.text = rateStr;
        budget.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/Budget") + AMTools.FormatNumberWithSpace(json["profile"]["budget"].AsDouble, false, false);

        // Creating steps
        steps = new SortedDictionary<float, int>();
        // Number of whole 20000 steps in budgetMax. For example, 50000 gives 2 steps with a rest
        // of 10000.
        nbSteps = profile["budgetMax"].AsInt / 20000;
        int rest = profile["budgetMax"].AsInt % 20000;
        keyArray = new List<string>();

        Debug.Log(nbSteps);

        for (int i = 0; i <= nbSteps; i++)
        {
            // The percent for step i is i times 20000 over budgetMax, times 100. Float division
            // keeps the keys exact, so 50000 gives 0, 40 and 80.
            float realPercent = (i / (json["profile"]["budgetMax"].AsFloat/20000))*100;
            int realBudget = i*20000;

            steps.Add(realPercent, realBudget);
            keyArray.Add(realPercent.ToString());
        }

        if (rest > 0)
        {
            // The leftover above the last whole step becomes a 100% step worth budgetMax, here
            // 40000 + 10000 = 50000, and nbSteps counts it. When budgetMax is an exact multiple,
            // the loop's last key is already 100.
            steps.Add(100, steps.ElementAt(nbSteps).Value + rest);
            keyArray.Add("100");
            nbSteps++;
        }

        float key;
        try
        {
            // Looks for the step whose budget equals the current budget. First throws
            // InvalidOperationException when no step matches, and the fallback then computes the
            // percent with integer division: 30000 of 50000 gives 60, and 33333 of 50000 truncates
            // to 66.
            key= steps.First(x => x.Value == json["profile"]["budget"].AsInt).Key;
        }
        catch (System.InvalidOperationException)
        {
            key= json["profile"]["budget"].AsInt * 100 / json["profile"]["budgetMax"].AsInt;
        }

        // The slider works in 0 to 1, so the percent is scaled by 0.01.
        sliderR_D.value = key * 0.01f;
        sliderR_D.GetComponentInChildren<TweenAlpha>().PlayForward();

        // Stops the random-number loop by name; AnimateNumbers restarts itself under that same
        // name.
        StopCoroutine("AnimateNumbers");

        isUnderResearch = profile["isUnderResearch"].AsBool;
        if (isUnderResearch) {
            LoadTexture(profile["picturePath"].Value);
            _accueil.Find("Current/Label").GetComponent<UILabel>().text = profile["description"].Value;

            DateTime _start = AMTools.GetDateTime(json["inGameDateTime"]["date"]);
            DateTime _stop = AMTools.GetDateTime(profile["incomingEvent"]["finishAt"]["date"]);

            // A finish time already past gives zero. Otherwise the game-time gap is divided by the
            // multiplier, so 2 hours of game time with a multiplier of 4 shows as 30 minutes.
            if ((_stop - _start).TotalSeconds < 0)
            {
                _time = TimeSpan.FromSeconds(0);
            }
            else
            {
                _time = new TimeSpan((_stop - _start).Ticks / AuthenticatedUser.Instance.multiplier);
            }

            // Hours come from TotalHours rounded down, so 26 hours shows as 26H instead of
            // wrapping at a day.
            _date.text = string.Format(ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Time") + "{0}H {1:00}M {2:00}S[-]", Mathf.FloorToInt((float)_time.TotalHours), _time.Minutes, _time.Seconds);
            // Only from here on does LateUpdate start counting down.
            _isLoading = false;

            _accueil.transform.Find("BtnTerminer").gameObject.SetActive(true);
            EventDelegate.Add(_accueil.transform.Find("BtnTerminer").GetComponent<UIEventTrigger>().onClick, Click);

            _idEvent = profile["incomingEvent"]["id"].AsInt;
        }
        else {
            _accueil.Find("Current/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Label");
            _date.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Time") + "-[-]";
            _accueil.transform.Find("BtnTerminer").gameObject.SetActive(false);
        }

        if (_indicator != null)
        {
            // DestroyIndicator receives the indicator's parent object, not the indicator itself.
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        loading = false;

        // Deferred selection from OpenResearchWithCat; "acceuil" means the home view, which is
        // already showing.
        if (loadPage) {
            if (catToLoad != "acceuil") {
                SelectTree(catToLoad);
            }
            loadPage = false;
        }
    }

    /// <summary>
    /// Builds a cache key from the last two path segments joined by '-', drops any query, and
    /// appends ".png" unless "png" already appears. For example, ".../planes/a320.png?v=2" gives
    /// "planes-a320.png". The url needs at least one '/', or the index of the second-to-last
    /// segment falls out of range.
    /// </summary>
    public void LoadTexture(string url)
    {
        string data = url;

        data = WWW.UnEscapeURL(data);

        string[] _split = data.Split('/');
        string _storeValue = _split[_split.Length - 2] + "-" + _split[_split.Length - 1];
        string[] _split1 = _storeValue.Split('?');

        if (_split1[0].Contains("png"))
        {
            _storeValue = _split1[0];
        }
        else
        {
            _storeValue = _split1[0] + ".png";
        }

        Debug.Log(_storeValue);

        // Stored so that CheckForPlane can recognise the matching cache callback.
        itemName = _storeValue;

        Texture2D item;
        if (CacheHandler.IsItemExisting(_storeValue, out item))
        {
            _texture.GetComponent<UITexture>().mainTexture = item;
        }
        else
        {
            //Send request to server
            CacheHandler.OnTextureCached += CheckForPlane;
            CacheHandler.AddToCache(url, _storeValue, false, true);
        }
    }

    /// <summary>
    /// Ignores textures cached under other names. LoadDetailTexture also writes itemName, so
    /// whichever load ran last decides which name matches here.
    /// </summary>
    public void CheckForPlane(string name, Texture2D texture)
    {
        if (name == itemName)
        {
            _texture.GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForPlane;
        }
    }

    /// <summary>
    /// Tells ErrorHandler which request failed: the research profile, or the budget send together
    /// with the amount.
    /// </summary>
    private void HandleOnBadConnection() {
        ErrorHandler error = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!sendingBudget)
        {
            hash.Add("Request", "Research");
        }
        else
        {
            hash.Add("Request", "ResearchBudget");
            hash.Add("budget", amountBudget);
        }
        error.OpenError(hash);
    }

    /// <summary>
    /// Removes every API and cache handler listed here so that responses arriving after closing do
    /// not touch this popup.
    /// </summary>
    public override void Close()
    {
        CacheHandler.OnTextureCached -= CheckForPlane;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.Research.OnSendRBSuccesful -= HandleOnSendRBSuccesful;
        AM.API.Research.OnResearchTreeRequestFinished -= OnResearchTreeRequestFinishedHandler;
        AM.API.Research.OnResearchRequestFinished -= HandleOnResearchRequestFinished;
    }

    /// <summary>
    /// Fills the labels with random numbers about once a frame and restarts itself by name, which
    /// lets StopCoroutine("AnimateNumbers") end the loop.
    /// </summary>
    IEnumerator AnimateNumbers()
    {
        yield return new WaitForSeconds(Time.deltaTime);
        amount.text = AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(0, 9999999), false, false);
        rate.text = UnityEngine.Random.Range(0f, 9.99f).ToString("0.00");
        budget.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/Budget") + AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(1000000, 9999999), false, false);
        StartCoroutine("AnimateNumbers");
    }

    void LateUpdate()
    {
        if (_isLoading || _ended)
        {
            return;
        }

        // _time is already divided by the multiplier, so real frame time is subtracted directly.
        _time = _time.Add(TimeSpan.FromSeconds(-Time.deltaTime));

        _date.text = string.Format(ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Time") + "{0}H {1:00}M {2:00}S[-]", Mathf.FloorToInt((float)_time.TotalHours), _time.Minutes, _time.Seconds);

        // At zero, the finish button switches to its "Ended" term and hides its sprite; _ended
        // stops any further updates.
        if (_time.TotalSeconds <= 0) {
            _ended = true;

            AMTools.CallBackFunction<NullReferenceException>("ResearchUpdater.LateUpdate", gameObject, suspects, delegate() {
                _accueil.Find("BtnTerminer/Label").GetComponent<Localize>().SetTerm("Popup/PopupR_D/Acceuil/BtnTerminer/Label/Ended");
                _accueil.Find("BtnTerminer/Label/Sprite").gameObject.SetActive(false);
            });

        }
    }

    /// <summary>
    /// Closes the popup, then asks WaitingListMover to finish the event: it passes 5 while the
    /// countdown runs and 0 once it has ended.
    /// </summary>
    public void Click() {
        AMPopupManager.ClosePopup();
        WaitingListMover.validationState = WaitingListMover.StateValidation.Single;
        if (!_ended)
        {
            WaitingListMover.SpeedFinishTask(_idEvent, 5);
        }
        else
        {
            WaitingListMover.SpeedFinishTask(_idEvent, 0);
        }
    }

    /// <summary>
    /// Leaves the tree view for the home view. Without a refresh, the grid rows are parked under
    /// the current category in _reserve for reuse. With a refresh, they are destroyed and the
    /// profile is requested again.
    /// </summary>
    public void ReturnAccueil(bool isRefreshed) {

        if (!string.IsNullOrEmpty(_slug)) {
            Transform button = Btns.Find(_slug);
            button.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            button.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
        }

        if (!isRefreshed) {
            _researchGrid.GetComponent<UIScrollView>().ResetPosition();

            List<Transform> toRemove = new List<Transform>();
            foreach (Transform child in _researchGrid.transform) {
                toRemove.Add(child);
            }

            // Uses _slug before it is cleared just below, so these two steps must stay in this
            // order.
            toRemove.ForEach(child => child.parent = _reserve.Find(_slug));
        }

        _slug = null;
        _lvlReady = 0;

        // After parking, the grid is already empty; this loop only destroys rows when isRefreshed
        // is true.
        foreach (Transform child in _researchGrid.transform)
        {
            Destroy(child.gameObject);
        }

        Transform accueil = Btns.Find("Accueil");
        accueil.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
        accueil.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);

        if (isRefreshed) {
            // Adds again the two handlers that HandleOnResearchRequestFinished removed.
            AM.API.Research.OnResearchRequestFinished += HandleOnResearchRequestFinished;
            AM.API.User.OnBadConnection += HandleOnBadConnection;
            AM.API.Research.RequestResearch();

        }

        _tree.gameObject.SetActive(false);
        _accueil.gameObject.SetActive(true);

        // Sets the finish button's term from _ended, matching what LateUpdate sets at zero.
        if (_ended)
        {
            _accueil.Find("BtnTerminer/Label").GetComponent<Localize>().SetTerm("Popup/PopupR_D/Acceuil/BtnTerminer/Label/Ended");
            _accueil.Find("BtnTerminer/Label/Sprite").gameObject.SetActive(false);
        }
        else {
            _accueil.Find("BtnTerminer/Label").GetComponent<Localize>().SetTerm("Popup/PopupR_D/Acceuil/BtnTerminer/Label");
            _accueil.Find("BtnTerminer/Label/Sprite").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the tree for a category and does nothing if that category is already showing. The rows
    /// of the previous category are parked, or destroyed if a tree request is still pending. The
    /// parked rows of the new category are reused when there are enough of them; otherwise its tree
    /// is requested from the server.
    /// </summary>
    public void SelectTree(string slug) {
        if (_slug == slug) { return; } else {
            HamburgerMenu.CloseHamburgerMenu();
            if (_slug != null) {
                _researchGrid.GetComponent<UIScrollView>().ResetPosition();

                List<Transform> toRemove = new List<Transform>();
                foreach (Transform child in _researchGrid.transform) {
                    toRemove.Add(child);
                }

                // While a request is pending, rows may still be initialising, so they are stopped
                // and destroyed instead of being parked in a half-built state.
                if (!isLoading) {
                    toRemove.ForEach(child => child.parent = _reserve.Find(_slug));
                } else {
                    toRemove.ForEach(delegate(Transform child) {
                        child.GetComponent<ResearchListLvl>().StopInitialisation();
                        Destroy(child.gameObject);
                    });
                }

                Transform label = Btns.Find(_slug);
                label.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                label.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            } else {
                Transform accueil = Btns.Find("Accueil");
                accueil.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
                accueil.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlackButtonColor);
            }

            if (_indicator == null)
            {
                _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f, 11000);
            }

            _accueil.gameObject.SetActive(false);
            _tree.gameObject.SetActive(true);

            // oldSlug keeps the category being left.
            oldSlug = _slug;
            _slug = slug;

            Transform b = Btns.Find(_slug);
            b.GetComponent<UISprite>().color = AMTools.HexToColor(API_AM_Info.BlueButtonColor);
            b.GetComponent<UIButton>().defaultColor = AMTools.HexToColor(API_AM_Info.BlueButtonColor);

            // Rows are reused only when the category's reserve holds more than one child; a single
            // child is not treated as parked rows.
            if (_reserve.Find(_slug).childCount > 1)
            {
                List<Transform> toRemove = new List<Transform>();
                foreach (Transform child in _reserve.Find(_slug))
                {
                    toRemove.Add(child);
                }

                toRemove.ForEach(child => child.parent = _researchGrid.transform);
                // Rows come back from the reserve with scale reset to one and drag linked to the
                // grid's scroll view, then RefeshingGrid lays them out.
                toRemove.ForEach(child => child.localScale = Vector3.one);
                toRemove.ForEach(child => child.GetComponent<UIDragScrollView>().scrollView = _researchGrid.GetComponent<UIScrollView>());

                StartCoroutine(RefeshingGrid());
            }
            else {
                isLoading = true;
                AM.API.Research.OnResearchTreeRequestFinished += OnResearchTreeRequestFinishedHandler;
                AM.API.User.OnBadConnection += HandleOnBadTreeConnection;
                AM.API.Research.RequestResearchTree(_slug);
            }

 
        }
    }

    /// <summary>
    /// Reports the tree request with its slug; when _refresh is set, the error is opened with an
    /// empty hash.
    /// </summary>
    private void HandleOnBadTreeConnection()
    {
        ErrorHandler error = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "ResearchTree");
            hash.Add("slug", _slug);
        }
        error.OpenError(hash);
    }

    /// <summary>
    /// Builds the grid rows for a tree answer. An answer for a category no longer shown returns
    /// before unsubscribing, so the handler stays attached for the answer that matches.
    /// </summary>
    private void OnResearchTreeRequestFinishedHandler(ResearchTreeSlug researchTreeSlug) {

        string slug = researchTreeSlug.researchTree[0].slug;
        _lvlReady = 0;

        if (_slug != slug) {
            return;
        }

        // The grid is cleared before the status check, so a failed answer leaves the grid empty.
        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_researchGrid", _researchGrid);
        AMTools.CallBackFunction<NullReferenceException>("ResearchUpdater.OnResearchTreeRequestFinishedHandler", gameObject, suspects, delegate()
        {
            foreach (Transform child in _researchGrid.transform)
            {
                Destroy(child.gameObject);
            }
        });

        AM.API.Research.OnResearchTreeRequestFinished -= OnResearchTreeRequestFinishedHandler;
        AM.API.User.OnBadConnection -= HandleOnBadTreeConnection;

          if (researchTreeSlug.status <= 0)
          {
                Debug.Log("Error - ResearchUpdater - ResearchTree is status 0");
                AM.RequestFailed("OnResearchTreeRequestFinishedHandler", researchTreeSlug.message);
                return;
          }

        Level[] items = researchTreeSlug.researchTree[0].lvls;
        bool loadResearch = false;

        // A row is highlighted only when researchIds points at the tree now shown.
        if (researchIds != null && researchIds.treeSlug == _slug) {
            loadResearch = true;
        }

        // refreshGrid compares its ready count against this value.
        _nbrLvl = items.Length;
        lvls = new List<GameObject>();

        for (int i = 0; i < items.Length; i++)
        {
            GameObject obj = NGUITools.AddChild(_researchGrid, _researchListPrefab);

            if (loadResearch && researchIds.lvlId == items[i].lvlId) {
                obj.GetComponent<ResearchListLvl>().Initialisation(items[i], slug, researchIds);
                targetHighlightTransform = obj.transform;
            } else {
                obj.GetComponent<ResearchListLvl>().Initialisation(items[i], slug);
            }
            lvls.Add(obj);
        }
        // Cleared so that later visits to this tree are not highlighted again.
        researchIds = null;
    }

    /// <summary>
    /// Counts one ready row. When the count reaches the number built (for example the fifth call
    /// for 5 rows), it lays out the grid; any later call starts the layout again because the test
    /// uses &gt;=.
    /// </summary>
    public static void refreshGrid()
    {
        if (_instance != null)
        {
            _instance._lvlReady++;
            if (_instance._lvlReady >= _instance._nbrLvl)
            {
                _instance.StartCoroutine(_instance.RefeshingGrid());
            }
        }
    }

    /// <summary>
    /// Removes the loading indicator, then runs Reposition, ResetPosition and the spring scroll in
    /// separate frames. The yields let NGUI apply each step before the next one runs.
    /// </summary>
    public IEnumerator RefeshingGrid()
    {

        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }

        Debug.Log("Refresh Grid");
        yield return null;
        AMTools.CallBackFunction<NullReferenceException>("UIGrid.Reposition", gameObject, new Dictionary<string, object>{ { "_researchGrid", _researchGrid } }, delegate()
        {
            _researchGrid.GetComponent<UIGrid>().Reposition();
        });
        yield return null;
        AMTools.CallBackFunction<NullReferenceException>("UIGrid.ResetPosition", gameObject, new Dictionary<string, object> { { "_researchGrid", _researchGrid } }, delegate()
        {
            _researchGrid.GetComponent<UIScrollView>().ResetPosition();
        });
        yield return null;
        AMTools.CallBackFunction<NullReferenceException>("UIGrid.SpringPanel", gameObject, new Dictionary<string, object> { { "_researchGrid", _researchGrid } }, delegate ()
        {
            if (targetHighlightTransform) {
                // Shifts the spring target by minus the row's local position so that the
                // highlighted row scrolls into view.
                _researchGrid.GetComponent<SpringPanel>().target = -targetHighlightTransform.localPosition + _researchGrid.GetComponent<SpringPanel>().target;
            }
            _researchGrid.GetComponent<SpringPanel>().enabled = true;
        });

        targetHighlightTransform = null;
    }

    // Détail

    void OpenDetail(Item item) {

        // Opens the panel with a scale tween; CloseDetail plays it back.
        _detailPopup.gameObject.SetActive(true);
        _detailPopup.GetComponent<TweenScale>().PlayForward();

        _idItem = item.id.ToString();

        LoadDetailTexture(item.picturePath);

        _detailPopup.Find("Title").GetComponent<UILabel>().text = "[007ECA]" + item.title.ToUpper() + "[-]\n" + item.subtitle.ToUpper();

        _detailPopup.Find("Carac/Bottom/Time").GetComponent<UILabel>().text = "-";
        _detailPopup.Find("Carac/Description/Label").GetComponent<UILabel>().text = item.description;
        _detailPopup.Find("Carac/Mid/Title").GetComponent<UILabel>().text = "[007ECA]" + item.title.ToUpper() + "[-] - " + item.subtitle.ToUpper();

        // price stays 0 until the first locked step; that step's price and duration fill the
        // bottom labels. A locked step priced 0 does not end the search, so a later locked step
        // can replace it. Duration is divided by the multiplier, so 7200 s with a multiplier of 2
        // shows as 01H00.
        double price = 0;
        for (int i = 0; i < item.steps.Length; i++) {

            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().text = item.steps[i].details;
            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().width = 540;
            _detailPopup.Find("Carac/Mid/Desc" + i + "/HighLight").gameObject.SetActive(false);
            if (!item.steps[i].unlocked && price == 0)
            {
                price = item.steps[i].price;
                TimeSpan time = TimeSpan.FromSeconds(item.steps[i].duration / AuthenticatedUser.Instance.multiplier);
                _detailPopup.Find("Carac/Bottom/Time").GetComponent<UILabel>().text = string.Format("{0:00}H{1:00}", time.Hours, time.Minutes);
            }
            else if (item.steps[i].unlocked)
            {
                // Unlocked steps show their toggle; DisabledDetail hides all four again when the
                // panel closes.
                _detailPopup.Find("Carac/Mid/Desc" + i + "/Toogle").gameObject.SetActive(true);
            }
        }

        // The panel has four step labels, Desc0 to Desc3; slots beyond the item's steps are
        // blanked.
        for (int i = item.steps.Length; i < 4; i++) {
            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().text = string.Empty;
        }

        _detailPopup.Find("Carac/Bottom/Price").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(price, false, false);

        // The old click handler is cleared first, so the blue bar has exactly one action: buy
        // while the item is not completed, close once it is.
        _detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick.Clear();
        researchCompleted = item.completed;
        if (!researchCompleted) {
            EventDelegate.Add(_detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick, SelectItem);
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label1");
        } else
        {
            EventDelegate.Add(_detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick, CloseDetail);
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label2");
        }
    }

    /// <summary>
    /// Same as the other OpenDetail, but also highlights the step whose id, as a string, equals
    /// stepId.
    /// </summary>
    void OpenDetail(Item item, string stepId) {

        _detailPopup.gameObject.SetActive(true);
        _detailPopup.GetComponent<TweenScale>().PlayForward();

        _idItem = item.id.ToString();

        LoadDetailTexture(item.picturePath);

        _detailPopup.Find("Title").GetComponent<UILabel>().text = "[007ECA]" + item.title.ToUpper() + "[-]\n" + item.subtitle.ToUpper();

        _detailPopup.Find("Carac/Bottom/Time").GetComponent<UILabel>().text = "-";
        _detailPopup.Find("Carac/Description/Label").GetComponent<UILabel>().text = item.description;
        _detailPopup.Find("Carac/Mid/Title").GetComponent<UILabel>().text = "[007ECA]" + item.title.ToUpper() + "[-] - " + item.subtitle.ToUpper();

        double price = 0;
        for (int i = 0; i < item.steps.Length; i++) {

            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().text = item.steps[i].details;
            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().width = 540;

            if (item.steps[i].stepId.ToString() == stepId) {
                // UpdateNGUIText loads this label's settings into NGUIText so that
                // CalculatePrintedSize measures the text as the label will print it.
                _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().UpdateNGUIText();
                Vector2 dimensions = NGUIText.CalculatePrintedSize(item.steps[i].details);
                _detailPopup.Find("Carac/Mid/Desc" + i + "/HighLight").gameObject.SetActive(true);
                // The highlight is the text size plus padding of 8 by 4 on HD and 4 by 2
                // otherwise.
                _detailPopup.Find("Carac/Mid/Desc" + i + "/HighLight").GetComponent<UISprite>().SetDimensions((int)dimensions.x + (AMTools.isHD ? 8 : 4), (int)dimensions.y + (AMTools.isHD ? 4 : 2));
            } else {
                _detailPopup.Find("Carac/Mid/Desc" + i + "/HighLight").gameObject.SetActive(false);
            }
            if (!item.steps[i].unlocked && price == 0)
            {
                price = item.steps[i].price;
                TimeSpan time = TimeSpan.FromSeconds(item.steps[i].duration / AuthenticatedUser.Instance.multiplier);
                _detailPopup.Find("Carac/Bottom/Time").GetComponent<UILabel>().text = string.Format("{0:00}H{1:00}", time.Hours, time.Minutes);
            }
            else if (item.steps[i].unlocked)
            {
                _detailPopup.Find("Carac/Mid/Desc" + i + "/Toogle").gameObject.SetActive(true);
            }
        }

        for (int i = item.steps.Length; i < 4; i++) {
            _detailPopup.Find("Carac/Mid/Desc" + i).GetComponent<UILabel>().text = string.Empty;
        }

        _detailPopup.Find("Carac/Bottom/Price").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(price, false, false);

        _detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick.Clear();
        researchCompleted = item.completed;
        if (!researchCompleted) {
            EventDelegate.Add(_detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick, SelectItem);
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label1");
        }
        else
        {
            EventDelegate.Add(_detailPopup.Find("BlueBar").GetComponent<UIEventTrigger>().onClick, CloseDetail);
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label2");
        }
    }

    /// <summary>
    /// Uses the same cache key scheme as LoadTexture, but fills the detail panel's texture; it
    /// overwrites the shared itemName.
    /// </summary>
    public void LoadDetailTexture(string url) {
        string data = url;

        data = WWW.UnEscapeURL(data);

        string[] _split = data.Split('/');
        string _storeValue = _split[_split.Length - 2] + "-" + _split[_split.Length - 1];
        string[] _split1 = _storeValue.Split('?');

        if (_split1[0].Contains("png"))
        {
            _storeValue = _split1[0];
        }
        else
        {
            _storeValue = _split1[0] + ".png";
        }

        itemName = _storeValue;

        Texture2D item;
        if (CacheHandler.IsItemExisting(_storeValue, out item))
        {
            _detailPopup.Find("Texture").GetComponent<UITexture>().mainTexture = item;
        }
        else
        {
            //Send request to server
            CacheHandler.OnTextureCached += CheckForResearch;
            CacheHandler.AddToCache(url, _storeValue, false, true);
        }
    }

    /// <summary>
    /// Fills the detail texture only for the name of the latest load, then unsubscribes.
    /// </summary>
    public void CheckForResearch(string name, Texture2D texture)
    {
        if (name == itemName)
        {
            _detailPopup.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForResearch;
        }
    }

    /// <summary>
    /// Ignored while loading is true. It hides the description, shows the loader and sends the
    /// purchase with the item id stored by OpenDetail.
    /// </summary>
    void SelectItem() {
        if (!loading) {
            loading = true;

            _detailPopup.Find("Carac/Description/Label").gameObject.SetActive(false);
            _detailPopup.Find("LoaderPrefab").gameObject.SetActive(true);
            Debug.Log("here");
            AM.API.Research.OnSendResearchToBuyFinished += OnSendResearchToBuyFinished;
            AM.API.Research.SendResearchToBuy(_idItem);
        }
    }

    /// <summary>
    /// On failure, it reports the error, plays the wrong-answer sound and shows the message in the
    /// panel. On success, it refreshes resources and the waiting list, closes the panel and the
    /// popup, and opens the drawer. Either way, the handler is removed and loading is cleared.
    /// </summary>
    private void OnSendResearchToBuyFinished(JSONNode node) {

        Debug.Log(node);

        if (node["status"].AsInt <= 0) {
            AM.RequestFailed("OnSendResearchToBuyFinished", node["message"].Value);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            StartCoroutine(ErrorDetail(node["message"].Value));
        } else {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/RD_launch");
            AM.API.Finance.RequestResources();
            AM.API.WaitingList.ClearWaitingListEvents();
            // The waiting list is cleared and its refresh handler attached before the refresh
            // request, so the mover receives the new list.
            AM.API.WaitingList.OnWaitingListRefreshed += MainRouter.WaitingListMover.AM_API_WaitingList_OnWaitingListRefreshed;
            AM.API.WaitingList.RefreshWaitingList();
            _detailPopup.Find("Validate").gameObject.SetActive(true);
            _detailPopup.Find("LoaderPrefab").gameObject.SetActive(false);
            CloseDetail();

            Debug.Log("Research bought");
            AMPopupManager.ClosePopup();
            WaitingListMover.instance.OpenDrawer();
            WaitingListMover.instance.showDetailPanel = true;
        }

        AM.API.Research.OnSendResearchToBuyFinished -= OnSendResearchToBuyFinished;
        loading = false;
    }

    /// <summary>
    /// Shows the message in place of the loader for half a second, then closes the panel.
    /// </summary>
    IEnumerator ErrorDetail(string message) {
        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_detailPopup", _detailPopup);

        AMTools.CallBackFunction<NullReferenceException>("ResearchUpdater.ErrorDetail", gameObject, suspects, delegate() {
            _detailPopup.Find("LoaderPrefab").gameObject.SetActive(false);
            _detailPopup.Find("Error").gameObject.SetActive(true);
            _detailPopup.Find("Error").GetComponent<UILabel>().text = message;
        });

        yield return new WaitForSeconds(0.5f);
        CloseDetail();
    }

    /// <summary>
    /// Plays the scale tween backwards; DisabledDetail deactivates the panel one second later.
    /// </summary>
    public void CloseDetail() {
        _detailPopup.GetComponent<TweenScale>().PlayReverse();

        StartCoroutine(DisabledDetail());
    }

    /// <summary>
    /// Resets the panel for its next opening: all four toggles hidden, description shown, error and
    /// validation marks hidden.
    /// </summary>
    IEnumerator DisabledDetail() {
        yield return new WaitForSeconds(1f);

        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_detailPopup", _detailPopup);

        AMTools.CallBackFunction<NullReferenceException>("ResearchUpdater.DisabledDetail", gameObject, suspects, delegate(){
            for (int i = 0; i < 4; i++) {
            _detailPopup.Find("Carac/Mid/Desc" + i + "/Toogle").gameObject.SetActive(false);
        }
        _detailPopup.Find("Carac/Description/Label").gameObject.SetActive(true);
        _detailPopup.Find("Error").gameObject.SetActive(false);
        _detailPopup.gameObject.SetActive(false);
        _detailPopup.Find("Validate").gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Entry point for callers that have no reference to the popup.
    /// </summary>
    public static void OpenResearchDetail(Item item) {
        if (_instance == null) {
            return;
        }

        _instance.OpenDetail(item);
    }

    public static void OpenResearchDetail(Item item, string stepId) {
        if (_instance == null) {
            return;
        }

        _instance.OpenDetail(item, stepId);
    }

    /// <summary>
    /// Each handler is removed before it is added, so clicking validate again does not attach it
    /// twice.
    /// </summary>
    private void ResetResearch() {
        AM.API.User.OnBadConnection -= HandleOnResearchResetBadConnection;
        AM.API.User.OnBadConnection += HandleOnResearchResetBadConnection;
        AM.API.Research.OnResearchResetRequestFinished -= ResetResearchFinished;
        AM.API.Research.OnResearchResetRequestFinished += ResetResearchFinished;
        AM.API.Research.RequestResearchReset();
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, _loadingContainer, 1.0f, 11000);
        }
    }

    /// <summary>
    /// Clears the parked rows of the four categories so each one reloads from the server on its
    /// next visit. A status of 0 colours the message as negative, anything else as positive. The
    /// reset is then marked as used and the button hidden.
    /// </summary>
    private void ResetResearchFinished(APIJSON.GLOBAL.BaseMessage message) {
        if (_reserve.Find("general").childCount > 1) {
            NGUITools.DestroyChildren(_reserve.Find("general"));
        }
        if (_reserve.Find("service").childCount > 1) {
            NGUITools.DestroyChildren(_reserve.Find("service"));
        }
        if (_reserve.Find("avions").childCount > 1) {
            NGUITools.DestroyChildren(_reserve.Find("avions"));
        }
        if (_reserve.Find("cargo").childCount > 1) {
            NGUITools.DestroyChildren(_reserve.Find("cargo"));
        }
        if (message.status == 0) {
            errorLabelReset.color = API_AM_Info._negativeFigureColor;
        } else {
            errorLabelReset.color = API_AM_Info._positiveFigureColor;
        }
        errorLabelReset.gameObject.SetActive(true);
        errorLabelReset.text = message.fullErrorMessage;
        resetButton.SetActive(false);
        API_AM_Info.hasResetRD = true;
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        AM.API.User.OnBadConnection -= HandleOnResearchResetBadConnection;
        AM.API.Research.OnResearchResetRequestFinished -= ResetResearchFinished;
        CloseResetPanel();
    }

    private void OpenResetPanel() {
        resetPanel.SetActive(true);
        resetPanel.GetComponent<TweenScale>().PlayForward();
    }

    private void CloseResetPanel() {
        StartCoroutine(CloseResetPanelRoutine());
    }

    /// <summary>
    /// Waits for the tween's duration before deactivating, so the closing animation can play.
    /// </summary>
    private IEnumerator CloseResetPanelRoutine() {
        resetPanel.GetComponent<TweenScale>().PlayReverse();
        yield return new WaitForSeconds(resetPanel.GetComponent<TweenScale>().duration);
        resetPanel.SetActive(false);
    }

    private void HandleOnResearchResetBadConnection() {
        ErrorHandler error = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        hash.Add("Request", "ResearchReset");
        error.OpenError(hash);
    }

    /// <summary>
    /// Rebuilds every localized label in the current language, using the strings and values stored
    /// from the last profile and detail panel.
    /// </summary>
    void LocalizeEvent()
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a late event
        // does nothing.
        if (this == null) {
            return;
        }

        budget.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/Budget") + AMTools.FormatNumberWithSpace(amountBudget, false, false);
        amount.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/LeftRectangle/TotalRecherche") + amountStr;
        rate.text = rateStr;
        _time = new TimeSpan(_time.Ticks / AuthenticatedUser.Instance.multiplier);
        if (!isUnderResearch) {
            _date.text = ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Time") + "-[-]";
        } else {
            _date.text = string.Format(ScriptLocalization.Get("Popup/PopupR_D/Acceuil/Current/Time") + "{0}H {1:00}M {2:00}S[-]", Mathf.FloorToInt((float)_time.TotalHours), _time.Minutes, _time.Seconds);
        }
        if (!researchCompleted)
        {
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label1");
        }
        else
        {
            _detailPopup.Find("BlueBar/Label").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupR_D/DetailPopup/BlueBar/Label2");
        }
    }

    /// <summary>
    /// Removes the localization listener added in Start.
    /// </summary>
    private void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
}
