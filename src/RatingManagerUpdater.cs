/*
 * Runs a popup for setting one line's ticket prices, running paid audits and simulations, and
 * selling the line. InitWithParams subscribes to the API result events and requests the line
 * profile, while AnimateNumbers fills the rating grid with random dollar figures until
 * OnLineRequestFinished stops it and fills each class row. The profile decides whether the bottom
 * area shows a lock countdown or the submit and simulation buttons. Every paid action opens the
 * shared confirmation popup, whose Yes button is wired to that one action and cleared when the
 * popup closes. Each action copies the inputs into _values, sends its request, and lets its
 * callback fill the rows and close the popup. Close removes the API subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

public class RatingManagerUpdater : AMPopup
{
    /// <summary>
    /// Numeric line id copied from the last loaded profile. DoSellLine uses it, while the other
    /// requests use the string _lineId from the init hashtable.
    /// </summary>
    private int lineID;
    /// <summary>
    /// Set to the running instance in Start.
    /// </summary>
    private static RatingManagerUpdater _instance;
    [SerializeField] GameObject _busyRating;
    [SerializeField] GameObject _aviableChange;
    public GameObject _bottom;
    [SerializeField] GameObject _ratings;
    [SerializeField] public GameObject[] _inputs;
    [SerializeField] GameObject _name;
    [SerializeField] GameObject _timer;
    /// <summary>
    /// One price string per class, sized four in SetParameters. Index 3 is the cargo class, which
    /// SetRow labels with "T" instead of "Pax".
    /// </summary>
    [SerializeField] string[] _values;
    [SerializeField] string _lineId;
    /// <summary>
    /// Number of class rows shown and read: 4, or 3 when the airline has no cargo. Most row loops
    /// stop at this bound.
    /// </summary>
    [SerializeField] int _nbrRow;
    [SerializeField] string[] _auditSave;
    [SerializeField] GameObject _buyPopup;
    [SerializeField] GameObject _loadSprite;
    [SerializeField] GameObject _yesBtn;
    [SerializeField] GameObject _noBtn;
    private int _simulationPrice;
    /// <summary>
    /// Localized action phrases. Index 0 is for audit, 1 for simulation, 2 for super simulation and
    /// 3 for price submit.
    /// </summary>
    private string[] _catchPhrases;
    private int _auditePrice;

    [SerializeField]
    private GameObject _sellPopup;
    [SerializeField]
    private GameObject _sellPriceLabel;
    [SerializeField]
    private GameObject _loadSpriteSell;
    [SerializeField]
    private GameObject _yesBtnSell;
    [SerializeField]
    private GameObject _noBtnSell;
    [SerializeField]
    private GameObject _errorLabelSell;
    /// <summary>
    /// Kept as a string from the profile and parsed back with double.Parse whenever the sell price
    /// text is built.
    /// </summary>
    private string sellingPrice;
    /// <summary>
    /// Set by either simulation callback, whatever its status, and cleared in Close. While it is
    /// false, the submit confirmation shows a warning.
    /// </summary>
    private bool didTicketSimulation;

    /// <summary>
    /// End of the line's lock, in in-game time.
    /// </summary>
    DateTime dt;
    /// <summary>
    /// In-game time at which the profile was answered.
    /// </summary>
    DateTime dt2;
    /// <summary>
    /// Real time left on the lock countdown. Update decrements it.
    /// </summary>
    TimeSpan dt3;

    /// <summary>
    /// Time.time at the last countdown refresh. Update uses it to measure the elapsed seconds.
    /// </summary>
    float lastTimerTick;

    /// <summary>
    /// Result of the last CallBackFunction call in AnimateNumbers. It decides whether that
    /// coroutine restarts.
    /// </summary>
    private bool succeed;

    /// <summary>
    /// Kept so the previous Flights handler can be removed before a new one is added on each
    /// profile load.
    /// </summary>
    private EventDelegate.Callback _flightsCallback;

    private Color default_color = new Color(87f / 255f, 93f / 255f, 105f / 255f); //default color for the lines

	/// <summary>
	/// Subscribes to language changes, which OnDestroy undoes, and builds the action phrases in the
	/// current language.
	/// </summary>
	void Start () {
        _instance = this;
        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
        _catchPhrases = new string[4] { I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action1"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action2"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action3"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action4")
        };
    }

    /// <summary>
    /// Wires each input's submit to ChangeValue and the popup's fixed buttons. When the airline has
    /// no cargo, it also collapses the grid to three columns.
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();
        _nbrRow = 4;
        _values = new string[4];
        
        foreach (GameObject input in _inputs)
        {
            EventDelegate.Add(input.GetComponent<UIInput>().onSubmit, ChangeValue);
        }
        if (!API_AM_Info.HasCargo)
        {
            // ChangeValue reads only the first _nbrRow inputs, so this keeps a fourth price in the
            // array that is sent.
            _values[3] = "0";
            _nbrRow = 3;
            foreach (Transform child in _ratings.transform)
            {
                Transform ligne = child.FindChild("Line");
                // Shifts each row's Line child left by 40 in HD or 20 otherwise. For example, x =
                // 100 becomes 80 when not in HD.
                ligne.localPosition = new Vector3(ligne.localPosition.x - (AMTools.isHD ? 40 : 20), ligne.localPosition.y, 0f);
            }
            _ratings.transform.FindChild("Car").gameObject.SetActive(false);
            // Narrows the grid cells to match the hidden Car column. Reposition applies the new
            // width to the children.
            _ratings.GetComponent<UIGrid>().cellWidth = AMTools.isHD ? 340 : 170;
            _ratings.GetComponent<UIGrid>().Reposition();
        }

        //Set button closing
        EventDelegate.Add(transform.FindChild("Audit").GetComponent<UIEventTrigger>().onClick, OpenPopupConfirmationBuyForAudit );
        EventDelegate.Add(_buyPopup.transform.FindChild("NO").GetComponent<UIEventTrigger>().onClick, ClosePopupConfirmationBuy);
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, () =>
        {
            AMPopupManager.ClosePopup();
        });
        //SALE EVENTS
        EventDelegate.Add(transform.Find("Vente").GetComponent<UIEventTrigger>().onClick, SellLine);
        // The sell popup's Yes button goes straight to DoSellLine. SellLine only opens the popup.
        EventDelegate.Add(_yesBtnSell.GetComponent<UIButton>().onClick, DoSellLine);
    }

    /// <summary>
    /// Only the first _nbrRow rows are reset.
    /// </summary>
    public void ResetColors()//(set line prices to default (useful if an error occurs (such as not enough passengers then simulation)))
    {
        for (int currClass = 0; currClass < _nbrRow; currClass++)
        {
            _ratings.transform.GetChild(currClass).FindChild("Restante").GetComponent<UILabel>().color = default_color;
        }
    }

    /// <summary>
    /// Must run with a hashtable holding "line". The id is stored as a string and used by every
    /// request and error hashtable.
    /// </summary>
    public override void InitWithParams(Hashtable hash)
    {
        base.InitWithParams(hash);
        BugHandler.SetCurrentPosition("Gestion des tarifs d'une ligne");
        _loading = true;
        if (_indicator == null)
        {
            // The loading indicator is created only if none exists. OnLineRequestFinished and
            // Close destroy its parent.
            _indicator = AMTools.SpawnLoadingPrefab(this.PrefabLoading, this.gameObject, 1.0f, 11000);
        }
        _lineId = hash["line"].ToString();
        // These four subscriptions are removed in Close, so each open pairs with one close.
        AM.API.Lines.OnLineRequestFinished += OnLineRequestFinished;
        AM.API.Audit.OnSendNewAuditRequestFinished += OnAuditRequestFinished;
        AM.API.Lines.OnLineSimulationRequestFinished += OnLineSimulationRequestFinished;
        AM.API.Lines.OnLineSuperSimulationRequestFinished += OnLineSuperSimulationRequestFinished;
        API_AM_Info.readyToOpenPopup = false;
        AM.API.Lines.RequestLine(_lineId);
        _refresh = false;
        // Removes the countdown or button panel left from an earlier open before the profile
        // rebuilds it.
        if(_bottom.transform.childCount > 0)
        {
            foreach(Transform child in _bottom.transform)
            {
                Destroy(child.gameObject);
            }
        }
        ResetColors();
        // Started by name so OnLineRequestFinished can stop it with
        // StopCoroutine("AnimateNumbers").
        StartCoroutine("AnimateNumbers");
        AM.API.User.OnBadConnection += HandleOnBadConnection;
    }

    /// <summary>
    /// Passes the error handler a hashtable naming the failed request and the line, so it can be
    /// replayed. When _refresh is true, the hashtable goes out empty.
    /// </summary>
    void HandleOnBadConnection()
    {
        ErrorHandler errorHandle = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "GestionTarif");
            hash.Add("Line", _lineId);
        }
        errorHandle.OpenError(hash);
    }
    /// <summary>
    /// Same as above for an audit request. It is registered in DoAudit and removed in
    /// OnAuditRequestFinished.
    /// </summary>
    void HandleOnBadConnectionAudit()
    {
        ErrorHandler errorHandle = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "Audit");
            hash.Add("Line", _lineId);
        }
        errorHandle.OpenError(hash);
    }
    /// <summary>
    /// Adds the current _values, because a price submit needs the prices to be replayed.
    /// </summary>
    void HandleOnBadConnectionSubmit()
    {
        ErrorHandler errorHandle = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "SubmitPrice");
            hash.Add("Line", _lineId);
            hash.Add("Values", _values);
        }
        errorHandle.OpenError(hash);
    }
    /// <summary>
    /// Registered in DoSimulation and removed in OnLineSimulationRequestFinished.
    /// </summary>
    void HandleOnBadConnectionSim()
    {
        ErrorHandler errorHandle = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "Simulation");
            hash.Add("Line", _lineId);
            hash.Add("Values", _values);
        }
        errorHandle.OpenError(hash);
    }
    /// <summary>
    /// Registered in DoSuperSimulation and removed in OnLineSuperSimulationRequestFinished.
    /// </summary>
    void HandleOnBadConnectionSuperSim()
    {
        ErrorHandler errorHandle = MainRouter.ErrorHandler;
        Hashtable hash = new Hashtable();
        if (!_refresh)
        {
            hash.Add("Request", "SuperSimulation");
            hash.Add("Line", _lineId);
            hash.Add("Values", _values);
        }
        errorHandle.OpenError(hash);
    }

    #region Button Click

    /// <summary>
    /// Price text is the fixed Price1 string, not a formatted cost. The warning appears only if no
    /// simulation has run since the popup was opened.
    /// </summary>
    public void OpenPopupConfirmationBuyForSubmit()
    {
        _buyPopup.SetActive(true);
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Price1");
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _catchPhrases[3];
        if (!didTicketSimulation)
        {
            _buyPopup.transform.FindChild("Warning").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Warning1");
        }
        else
        {
            _buyPopup.transform.FindChild("Warning").GetComponent<UILabel>().text = string.Empty;
        }
        // DesableBuyingPopup clears this onClick list when the popup closes, so the next opening
        // wires only its own action.
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, SubmitPrice);
    }
    public void OpenPopupConfirmationBuyForAudit()
    {
        _buyPopup.SetActive(true);
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Warning").GetComponent<UILabel>().text = string.Empty;
        // Fills the #PRICE placeholder with the audit cost from the last profile, with its digits
        // grouped by spaces.
        string priceText = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Price2").Replace("#PRICE", AMTools.FormatNumberWithSpace(_auditePrice));
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = priceText;
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _catchPhrases[0];
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, DoAudit);

    }
    /// <summary>
    /// Uses the Price2 template with the simulation cost. The popup is activated after its texts
    /// are set.
    /// </summary>
    public void OpenPopupConfirmationBuyForSimulation()
    {
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Warning").GetComponent<UILabel>().text = string.Empty;
        string priceText = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Price2").Replace("#PRICE", AMTools.FormatNumberWithSpace(_simulationPrice));
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = priceText;
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _catchPhrases[1];
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, DoSimulation);
        _buyPopup.SetActive(true);

    }
    /// <summary>
    /// Uses the Price3 template with the same _simulationPrice as the plain simulation.
    /// </summary>
    public void OpenPopupConfirmationBuyForSuperSimulation()
    {
        _buyPopup.GetComponent<TweenScale>().PlayForward();
        _buyPopup.transform.FindChild("Warning").GetComponent<UILabel>().text = string.Empty;
        string priceText = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Price3").Replace("#PRICE", AMTools.FormatNumberWithSpace(_simulationPrice));
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = priceText;
        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _catchPhrases[2];
        EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, DoSuperSimulation);
        _buyPopup.SetActive(true);
    }
    /// <summary>
    /// Plays the scale tween backwards, then waits its duration before deactivating the popup and
    /// restoring its buttons.
    /// </summary>
    public void ClosePopupConfirmationBuy()
    {
        _buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DesableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration));

    }
    /// <summary>
    /// Shows the spinner and hides Yes and No until the callback closes the popup.
    /// DesableBuyingPopup restores them after the tween.
    /// </summary>
    public void DoAudit()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionAudit;
        ChangeValue();
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        // The answer arrives in OnAuditRequestFinished.
        AM.API.Audit.SendNewAudit(_lineId);
    }
    /// <summary>
    /// The bad-connection handler is removed in OnLineRequestFinished, which also stops the number
    /// scrambling started here.
    /// </summary>
    public void SubmitPrice()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionSubmit;
        ChangeValue();
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        StartCoroutine("AnimateNumbers");
        AM.API.Lines.SendLinePrice(_lineId, _values);
    }
    /// <summary>
    /// AnimateSimulation scrambles the simulation labels until OnLineSimulationRequestFinished
    /// stops it by name.
    /// </summary>
    public void DoSimulation()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionSim;
        ChangeValue();
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        StartCoroutine("AnimateSimulation");
        // _values is filled by ChangeValue just above, so the request carries the prices currently
        // typed.
        AM.API.Lines.SendLineSimulation(_lineId, _values);
    }
    public void DoSuperSimulation()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnectionSuperSim;
        ChangeValue();
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);
        StartCoroutine("AnimateSimulation");
        // The callback overwrites the typed prices with the prices the server returns.
        AM.API.Lines.SendLineSuperSimulation(_lineId, _values);
    }
    #region Selling
    /// <summary>
    /// on sell button click
    /// </summary>
    public void SellLine()
    {
        // Reactivates the buttons and price label that a previous DoSellLine hid.
        _sellPopup.SetActive(true);
        _yesBtnSell.SetActive(true);
        _noBtnSell.SetActive(true);
        _sellPriceLabel.SetActive(true);
        // Fills #PRICE with the profile's selling price, parsed from its stored string.
        string priceText = I2.Loc.ScriptLocalization
                                    .Get("Popup/PopupRatingManager/SellPanel/Price")
                                    .Replace("#PRICE", AMTools.FormatNumberWithSpace(double.Parse(sellingPrice)));
        _sellPriceLabel.GetComponent<UILabel>().text = priceText;
        _sellPopup.GetComponent<TweenScale>().PlayForward();
    }
    /// <summary>
    /// on sell validation button click
    /// </summary>
    public void DoSellLine()
    {
        // Subscribes for a single response. The handler unsubscribes itself once the answer
        // arrives.
        AM.API.Lines.OnLineClosed += AM_API_Lines_OnLineClosed;
        AM.API.Lines.CloseLine(lineID.ToString());
        _sellPriceLabel.SetActive(false);
        _loadSpriteSell.SetActive(true);
        _yesBtnSell.SetActive(false);
        _noBtnSell.SetActive(false);
    }
    /// <summary>
    /// the json after selling a line
    /// </summary>
    /// <param name="json"></param>
    void AM_API_Lines_OnLineClosed(JSONNode json)
    {
        _loadSpriteSell.SetActive(false);
        // Status 0 shows the server's full error message and closes the whole popup after one
        // second. Any other status closes it at once.
        if(json["status"].AsInt == 0)
        {
            _errorLabelSell.GetComponent<UILabel>().text = json["fullErrorMessage"].Value;
            _errorLabelSell.SetActive(true);
            StartCoroutine(ClosePopupAfterLineCloseError());
        }
        else
        {
            _sellPopup.GetComponent<TweenScale>().PlayReverse();
            AMPopupManager.ClosePopup();
        }
        
        AM.API.Lines.OnLineClosed -= AM_API_Lines_OnLineClosed;
    }
    /// <summary>
    /// we close base price manager popup if sell action didn't succeed
    /// </summary>
    /// <returns></returns>
    private IEnumerator ClosePopupAfterLineCloseError()
    {
        yield return new WaitForSeconds(1f);
        AMPopupManager.ClosePopup();
    }
    #endregion
    #endregion

    #region Callback
    
    /// <summary>
    /// Writes classes[i] followed by the suffix into the named label of each shown row. "Pax"
    /// becomes "T" on row 3. For example, a value of 12 on row 3 reads "12 T". With isUsingColor, a
    /// negative value takes the negative-figure color and any other value takes green.
    /// </summary>
    void SetRow(string rowName, APIJSON.AUDIT.Classes classes, string sufx, bool isUsingColor = false)
    {
        for (int i = 0; i < _nbrRow; i++)
        {
            Debug.Log("RATINGS:" + _ratings);
            Debug.Log("CLASS " + i + ":" + classes[i]);
            _ratings.transform.GetChild(i).FindChild(rowName).GetComponent<UILabel>().text = classes[i] + " " + (sufx == "Pax" && i == 3 ? "T" : sufx);
            if (isUsingColor)
            {
                _ratings.transform.GetChild(i).FindChild(rowName).GetComponent<UILabel>().color = classes[i] < 0 ? API_AM_Info._negativeFigureColor : new Color(0.542f, 0.884f, 0f);
            }
        }
    }

    /// <summary>
    /// Handles both the initial profile request and a price submit. It stops the scrambling before
    /// anything else, so a failed request leaves the random figures frozen.
    /// </summary>
    void OnLineRequestFinished(APIJSON.LINE.LineProfileResult lineProfileResult)
    {
        StopCoroutine("AnimateNumbers");
        Debug.Log(lineProfileResult);
        // On status 0 it only plays the error sound. The rows, the indicator and the bottom panel
        // are left as they were.
        if (lineProfileResult.status == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            return;
        }
        // Any successful message other than the profile one, such as a submit answer, also closes
        // the confirmation popup.
        if(lineProfileResult.message != "line.profile.success")
        {
            ClosePopupConfirmationBuy();
        }
        APIJSON.LINE.LineProfile lineProfile = lineProfileResult.line;
        Hashtable hash = new Hashtable();
        hash.Add("ligneId", lineProfile.id);
        // The flights popup receives the line id and the in-game time of this answer as a
        // timestamp string.
        hash.Add("timestamp", AMTools.TimeStamp(lineProfileResult.GetInGameDateTime()).ToString());
        if (_flightsCallback != null)
        {
            EventDelegate.Remove(transform.FindChild("Flights").GetComponent<UIButton>().onClick, _flightsCallback);
        }
        _flightsCallback = () => { AMPopupManager.instance.OpenPopupWithParams("Vols Ligne", hash, false); };
        EventDelegate.Add(transform.FindChild("Flights").GetComponent<UIButton>().onClick, _flightsCallback);
        sellingPrice = lineProfile.sellingPrice.ToString();
        lineID = lineProfile.id;
        _name.GetComponent<UILabel>().text = lineProfile.name;
        SetRow("Tarif", lineProfile.price, "$");
        SetRow("Demande", lineProfile.demand, "Pax");
        SetRow("Restante", lineProfile.remainingDemand, "Pax", true);
        for (int classId = 0; classId < _nbrRow; classId++)
        {
            // Revenue per class is price times demand. For example, a price of 120 and a demand of
            // 50 gives 6000, shown with spaces and " $".
            _ratings.transform.GetChild(classId).FindChild("CA").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(lineProfile.price[classId] * lineProfile.demand[classId]) + " $";
        }
        _auditePrice = lineProfile.audit.cost;
        // With no advised prices yet, every row shows "-", including the hidden Car row.
        if (lineProfile.audit.profile.price == null)
        {
            foreach (Transform child in _ratings.transform)
            {
                child.FindChild("Conseilles").GetComponent<UILabel>().text = "-";
            }
        }
        else
        {
            SetRow("Conseilles", lineProfile.audit.profile.price, "$");
        }
        // Resets all simulation labels, since any earlier simulation used the old prices.
        foreach (Transform child in _ratings.transform)
        {
            foreach (Transform label in child.FindChild("Simulation"))
            {
                label.GetComponent <UILabel>().text = "-";
            }
        }
        // Runs over all four classes regardless of _nbrRow, so price and _inputs need four
        // entries.
        for (int rowN = 0; rowN < 4; rowN++)
        {
            _values[rowN] = lineProfile.price[rowN].ToString();
            _inputs[rowN].GetComponent<UIInput>().value = _values[rowN];
        }
        if (_bottom.transform.childCount > 0)
        {
            foreach (Transform child in _bottom.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }
        //Create update or not component
        dt = AMTools.GetDateTime(lineProfile.lockedUntil.date);
        dt2 = lineProfileResult.GetInGameDateTime();
        // The line is still locked while its lock end lies after the in-game time. It then shows
        // the countdown panel instead of the action buttons.
        if (dt > dt2)
        {
            GameObject obj = NGUITools.AddChild(_bottom, _busyRating);
            _bottom.GetComponent<UISprite>().enabled = true;
            _bottom.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);

            // Converts remaining in-game time to real time by dividing by the user's multiplier.
            // For example, 12 in-game hours at multiplier 4 gives a 3-hour countdown.
            dt3 = new TimeSpan((dt - dt2).Ticks / APIJSON.USER.AuthenticatedUser.Instance.multiplier);
            Debug.Log(dt3);
            lastTimerTick = Time.time;
            _timer = obj.transform.GetChild(0).GetChild(0).FindChild("Timer").gameObject;
            GameObject label = obj.transform.GetChild(0).GetChild(0).FindChild("Label").gameObject;
            // The #SPEED# placeholder gets 24 divided by the multiplier.
            label.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/WaitingRating/Woman/Sprite/Label").Replace("#SPEED#", (24 / APIJSON.USER.AuthenticatedUser.Instance.multiplier).ToString());
            // Hours use the floor of TotalHours, so a wait of 27 hours shows as 27h and is not
            // wrapped to days.
            _timer.GetComponent<UILabel>().text = string.Format(I2.Loc.ScriptLocalization.Get("Prefab/WaitingRating/Woman/Sprite/Timer") + " {0:00}h {1:00}m {2:00}s", Mathf.FloorToInt((float)dt3.TotalHours), dt3.Minutes, dt3.Seconds);
        }
        else
        {
            // When the line is unlocked, the action panel wires its Validate, Simulation and
            // Simulation Plus buttons to their confirmation popups.
            GameObject obj = NGUITools.AddChild(_bottom, _aviableChange);
            _bottom.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
            //Validate button
            EventDelegate.Add(obj.transform.FindChild("Valider").GetComponent<UIEventTrigger>().onClick, OpenPopupConfirmationBuyForSubmit);
            EventDelegate.Add(obj.transform.FindChild("Simul").GetComponent<UIEventTrigger>().onClick, OpenPopupConfirmationBuyForSimulation);
            EventDelegate.Add(obj.transform.FindChild("SimulPlus").GetComponent<UIEventTrigger>().onClick, OpenPopupConfirmationBuyForSuperSimulation);
        }



        _simulationPrice = lineProfile.simulation.cost;
        _loading = false;

        // Removes the handlers for the two requests this callback answers: the initial load and a
        // price submit.
        AM.API.User.OnBadConnection -= HandleOnBadConnectionSubmit;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.Agenda.RequestEndedAgendaEvents();
        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
    }


    /// <summary>
    /// Refreshes the countdown at most once a second, subtracting the real seconds elapsed since
    /// the last refresh. It stops once dt3 is no longer positive.
    /// </summary>
    void Update()
    {
        if (dt3.TotalSeconds > 0 && Time.time - lastTimerTick > 1f && _timer != null)
        {
            dt3 = dt3.Add(TimeSpan.FromSeconds(-(Time.time - lastTimerTick)));
            _timer.GetComponent<UILabel>().text = string.Format(I2.Loc.ScriptLocalization.Get("Prefab/WaitingRating/Woman/Sprite/Timer") + " {0:00}h {1:00}m {2:00}s", Mathf.FloorToInt((float)dt3.TotalHours), dt3.Minutes, dt3.Seconds);
            lastTimerTick = Time.time;
        }
    }

    /// <summary>
    /// A status-0 answer whose message marks a lack of dollars shows Error1, and any other status-0
    /// answer shows Error2. On success it refreshes agenda events and resources and writes the
    /// advised prices. In every case the popup closes, so the error stays visible only during the
    /// closing tween.
    /// </summary>
    void OnAuditRequestFinished(APIJSON.AUDIT.InternalAuditResult internalAuditResult)
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnectionAudit;
        if (internalAuditResult.status == 0 && internalAuditResult.message == "internalAudit.create.noEnoughDollar")
        {
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error1");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
        }
        else if(internalAuditResult.status == 0)
        {
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error2");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
        }
        else
        {
            AM.API.Agenda.RequestEndedAgendaEvents();
            AM.API.Finance.RequestResources();
            APIJSON.AUDIT.AuditWithInt audit = internalAuditResult.audit;
            SetRow("Conseilles", audit.price, "$");
        }
        ClosePopupConfirmationBuy();
        Debug.Log(internalAuditResult);
    }

    void OnLineSimulationRequestFinished(APIJSON.LINE.SimulationResult simulationResult)
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnectionSim;
        StopCoroutine("AnimateSimulation");
        // Failed simulations blank the simulation labels. The text is empty while the bottom
        // sprite is enabled, as it is during a lock, and "-" otherwise.
        string simulText = _bottom.GetComponent<UISprite>().isActiveAndEnabled ? string.Empty : "-";
        if (simulationResult.status == 0 && simulationResult.message == "airline.notEnoughMoney")
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error1");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            for (int i = 0; i < _nbrRow; i++)
            {
                _ratings.transform.GetChild(i).FindChild("Simulation/Demande").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/CA").GetComponent<UILabel>().text = simulText;
            }
        }
        else if (simulationResult.status == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error2");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            for (int i = 0; i < _nbrRow; i++)
            {
                _ratings.transform.GetChild(i).FindChild("Simulation/Demande").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/CA").GetComponent<UILabel>().text = simulText;
            }
        } else {
            AM.API.Finance.RequestResources();
            // Demand is sim.pax. Remaining is pax minus paxCarried, so 80 pax with 95 carried
            // shows -15 in the negative color.
            APIJSON.LINE.Simulation sim = simulationResult.simulation;
            SetRow("Simulation/Demande", sim.pax, "Pax");
            for (int i = 0; i < _nbrRow; i++)
            {
                int remainingCalc = sim.pax[i] - sim.paxCarried[i];
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(remainingCalc) + (i == 3 ? " T" : " Pax");
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().color = remainingCalc < 0 ? API_AM_Info._negativeFigureColor : new Color(0.542f, 0.884f, 0f);
                // Revenue uses the typed price in _values times the simulated pax. For example,
                // "150" and 40 pax gives 6000 $.
                _ratings.transform.GetChild(i).FindChild("Simulation/CA").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(int.Parse(_values[i]) * sim.pax[i]) + " $";
            }
            // Hides the bottom sprite, so a later failed simulation blanks the simulation labels
            // with "-".
            _bottom.GetComponent<UISprite>().enabled = false;
        }
        ClosePopupConfirmationBuy();

        Debug.Log(simulationResult);
        didTicketSimulation = true;
    }
    
    /// <summary>
    /// Same flow as OnLineSimulationRequestFinished. On success it uses the server's demand,
    /// remaining demand and prices, and copies those prices into _values and the inputs.
    /// </summary>
    void OnLineSuperSimulationRequestFinished(APIJSON.LINE.SimulationResult simulationResult)
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnectionSuperSim;
        StopCoroutine("AnimateSimulation");
        string simulText = _bottom.GetComponent<UISprite>().isActiveAndEnabled ? string.Empty : "-";
        if (simulationResult.status == 0 && simulationResult.message == "airline.notEnoughMoney")
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error1");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            for (int i = 0; i < _nbrRow; i++)
            {
                _ratings.transform.GetChild(i).FindChild("Simulation/Demande").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/CA").GetComponent<UILabel>().text = simulText;
            }
        }
        else if (simulationResult.status == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _buyPopup.transform.Find("Error").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Error2");
            _buyPopup.transform.Find("Error").gameObject.SetActive(true);
            for (int i = 0; i < _nbrRow; i++)
            {
                _ratings.transform.GetChild(i).FindChild("Simulation/Demande").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/Restante").GetComponent<UILabel>().text = simulText;
                _ratings.transform.GetChild(i).FindChild("Simulation/CA").GetComponent<UILabel>().text = simulText;
            }
        }
        else
        {
            AM.API.Finance.RequestResources();
            _bottom.GetComponent<UISprite>().enabled = false;
            Debug.Log(simulationResult);
            APIJSON.LINE.Simulation sim = simulationResult.simulation;
            SetRow("Simulation/Demande", sim.demand, "Pax");
            SetRow("Simulation/Restante", sim.remainingDemand, "Pax", true);
            // Loops over all of _values, four entries, so the cargo price is overwritten even when
            // its row is hidden.
            for (int classId = 0; classId < _values.Length; classId++)
            {
                _values[classId] = sim.price[classId].ToString();
                _inputs[classId].GetComponent<UIInput>().value = _values[classId];
            }
            for (int classId = 0; classId < _nbrRow; classId++)
            {
                _ratings.transform.GetChild(classId).FindChild("Simulation/CA").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(sim.price[classId] * sim.demand[classId]) + " $";
            }
        }
        ClosePopupConfirmationBuy();
        didTicketSimulation = true;
    }
    #endregion

    /// <summary>
    /// Copies the first _nbrRow input texts into _values unparsed. Without cargo, index 3 keeps the
    /// "0" set in SetParameters.
    /// </summary>
    public void ChangeValue()
    {
        for (int i = 0; i < _nbrRow; i++)
        {
            _values[i] = _inputs[i].GetComponent<UIInput>().value;
        }
    }

    /// <summary>
    /// Clears the simulation flag so the next open warns again before a submit. Among the
    /// bad-connection handlers, only the initial one is removed here.
    /// </summary>
    public override void Close()
    {
        BugHandler.SetCurrentPosition("Liste des lignes");
        if(_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }
        didTicketSimulation = false;
        AM.API.Lines.OnLineRequestFinished -= OnLineRequestFinished;
        AM.API.Audit.OnSendNewAuditRequestFinished -= OnAuditRequestFinished;
        AM.API.Lines.OnLineSimulationRequestFinished -= OnLineSimulationRequestFinished;
        AM.API.Lines.OnLineSuperSimulationRequestFinished -= OnLineSuperSimulationRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
    }
    /// <summary>
    /// Runs after the closing tween has played. It restores the Yes and No buttons, hides the
    /// spinner and the error label, and clears Yes's actions so the next opening starts clean.
    /// </summary>
    private IEnumerator DesableBuyingPopup(float duration)
    {
        yield return new WaitForSeconds(duration);
        _loadSprite.SetActive(false);
        _yesBtn.SetActive(true);
        _noBtn.SetActive(true);
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
        _buyPopup.SetActive(false);
    }
    /// <summary>
    /// Every frame it writes a random figure from 0 to 999,999,998 into each row's simulation
    /// labels. It then restarts itself by name, so StopCoroutine("AnimateSimulation") can end the
    /// loop.
    /// </summary>
    private IEnumerator AnimateSimulation()
    {
        yield return new WaitForSeconds(Time.deltaTime);
        foreach (Transform child in _ratings.transform)
        {
            foreach (Transform label in child.FindChild("Simulation"))
            {
                label.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(0, 999999999)) + " $";
            }
        }
        StartCoroutine("AnimateSimulation");
    }
    /// <summary>
    /// Same scrambling applied to the advised-price column, restarted by name.
    /// </summary>
    private IEnumerator AnimateAudit()
    {
        yield return new WaitForSeconds(Time.deltaTime);
        foreach (Transform child in _ratings.transform)
        {
            child.FindChild("Conseilles").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(0, 999999999)) + " $";
        }
        StartCoroutine("AnimateAudit");
    }

    /// <summary>
    /// Scrambles every rating label except Sprite, Line and Simulation, wrapping each loop in
    /// CallBackFunction. A NullReferenceException is then reported with the listed suspects.
    /// </summary>
    private IEnumerator AnimateNumbers()
    {
        yield return new WaitForSeconds(Time.deltaTime);

        Dictionary<string, object> suspects = new Dictionary<string, object>();
        suspects.Add("_ratings", _ratings);

        succeed = AMTools.CallBackFunction<NullReferenceException>("RatingManagerUpdater.AnimateNumber:Foreach1", gameObject, suspects, () => {

            foreach (Transform child in _ratings.transform)
            {
                foreach (Transform label in child)
                {
                    Dictionary<string, object> suspects0 = new Dictionary<string, object>();
                    suspects0.Add("label", label);
                    suspects0.Add("label.name", label.name);
                    suspects0.Add("label.GetComponent<UILabel> ()", label.GetComponent<UILabel>());

                    succeed = AMTools.CallBackFunction<NullReferenceException>("RatingManagerUpdater.AnimateNumber:Foreach2", gameObject, suspects0, () => {

                        if(label.name != "Sprite" && label.name != "Line" && label.name != "Simulation")
                            label.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(UnityEngine.Random.Range(0, 999999999)) + " $";

                    });
                }
            }

        });
        // The outer call's result is assigned last. The loop restarts only if that call succeeded,
        // so a caught exception stops the scrambling.
        if(succeed)
            StartCoroutine("AnimateNumbers");
    }
    /// <summary>
    /// On a language change, rebuilds the action phrases and the sell price text in the new
    /// language.
    /// </summary>
    void LocalizeEvent()
    {
        _catchPhrases = new string[4] { I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action1"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action2"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action3"),
                                                             I2.Loc.ScriptLocalization.Get("Popup/PopupRatingManager/BuyPanel/Action4")
        };
        string priceText = I2.Loc.ScriptLocalization
                                   .Get("Popup/PopupRatingManager/SellPanel/Price")
                                   .Replace("#PRICE", AMTools.FormatNumberWithSpace(double.Parse(sellingPrice)));
        _sellPriceLabel.GetComponent<UILabel>().text = priceText;

    }
    /// <summary>
    /// Unsubscribes from the static localization event so it no longer calls this destroyed
    /// instance.
    /// </summary>
    private void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }
}
