/*
 * Runs a bank-loan popup with two modes, chosen by the "type" entry passed to InitWithParams. One
 * is an express loan whose rate is computed locally from the chosen number of weeks; the other is
 * a stock-market loan whose terms come back from a server estimate. InitWithParams stores the bank
 * and score objects before calling the base, and SetParameters reads them to fill the header and
 * wire the close, submit and estimation buttons. In either mode the user types an amount, picks a
 * week count and presses the estimation button, which fills the shared _estim overlay and attaches
 * a Valider handler that sends the loan request. Amount, weeks, target value and growth percentage
 * live in fields shared by the estimation, validation and network-failure handlers, and results
 * arrive through API events that the handlers unsubscribe from once they fire.
 */
using UnityEngine;
using System.Collections;
using APIJSON.FINANCES;

public class BankEmprunt : AMPopup
{
    /// <summary>
    /// Set in Start and read by the static BankInfos to reach the live popup; it stays null until
    /// Start has run.
    /// </summary>
    private static BankEmprunt _instance;

    /// <summary>
    /// Bank data taken from the "bank" entry in InitWithParams; it supplies rates, week bounds,
    /// amount limits and the id sent with every request, and ReloadBankInfos replaces it.
    /// </summary>
    APIJSON.FINANCES.Bank            _save;
    /// <summary>
    /// Score data from the "note" entry, used only for the market panel's note label and slider.
    /// </summary>
    AirlineScoresInStockMarket _saveNote;

    [SerializeField] Transform _express;
    [SerializeField] Transform _marche;
    [SerializeField] Transform _estim;
    /// <summary>
    /// _carac holds the rows an estimation fills (amount, rate, charges, total, weekly), while
    /// carac holds the bank header rows (rate, current loans, Min); the two names differ only by
    /// the underscore.
    /// </summary>
    [SerializeField] Transform _carac;
    [SerializeField] Transform carac;
    /// <summary>
    /// Instantiated once per selectable week count in each panel's dropdown.
    /// </summary>
    [SerializeField] GameObject _weekPref;

    [SerializeField] GameObject _texture;
    [SerializeField] GameObject _topLabel;

    /// <summary>
    /// Copied from _save in SetParameters; ReloadBankInfos does not recopy them, so CalcTaux and
    /// Estimation keep the values from the first setup.
    /// </summary>
    float   _bankRate;
    float   _maxRate;
    int     _maxWeek;
    int     _minWeek;
    /// <summary>
    /// Reset to _minWeek each time a mode opens, then changed by the dropdown rows.
    /// </summary>
    int     _weekSelected;
    /// <summary>
    /// Parsed from the amount input on submit and at estimation; a failed long.TryParse leaves it
    /// at 0.
    /// </summary>
    long    _userPrice;
    double  _userTs;

    /// <summary>
    /// Cache key computed by LoadTexture, compared in CheckForBankLogo to pick this popup's logo
    /// out of all cache notifications.
    /// </summary>
    string  itemName;

    #region MARCHE
    /// <summary>
    /// Treated as a percentage: it is divided by 100 to become the note slider's value.
    /// </summary>
    float   _notePos;
    string  _noteVal;
    /// <summary>
    /// Growth percentage computed in EstimationForMarche and reused unchanged by MarcheValidation
    /// and the market failure handlers.
    /// </summary>
    float   _purcent;
    #endregion

    /// <summary>
    /// Points at the amount input of whichever mode was opened last; the onChange handlers read and
    /// rewrite it.
    /// </summary>
    UIInput sommeInput;
    int rateTotalMarkerLoan;
    
	#region UNITY
    void Start()
    {
        // Setting _instance here rather than in InitWithParams means BankInfos only reaches the
        // popup after Unity has called Start.
        _instance = this;
        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    public override void SetParameters()
    {
        base.SetParameters();

        // SetParameters depends on _save and _saveNote, which InitWithParams assigns before
        // calling the base.
        _bankRate = _save.currentRate;
        _maxRate = _save.maxRate;
        _minWeek = _save.minNumberOfWeek;
        _maxWeek = _save.maxNumberOfWeek;
        _notePos = _saveNote.scorePercent;
        _noteVal = _saveNote.score;

        transform.Find("Top/Title").GetComponent<UILabel>().text = _save.name.ToUpper();
        transform.Find("Top/Title/Label").GetComponent<UILabel>().text = _save.description.ToUpper();

        carac.transform.Find("Taux/Label").GetComponent<UILabel>().text = _save.currentRate + "%";

        // The current-loans row shows the sum of the two loan fields, and the Min row receives
        // expressLoanMaxAmountAvailable.
        carac.transform.Find("EnCours/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.currentAppointmentLoan + _save.expressLoansRepaidAmount, false) + " $";
        carac.transform.Find("Min/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.expressLoanMaxAmountAvailable, false) + " $";

        LoadTexture(_save.logoPath);

        // The header Close button and the Return button of each panel all close the popup through
        // AMPopupManager.
        EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate ()
        {
            AMPopupManager.ClosePopup();
        });
        EventDelegate.Add(_express.Find("Return").GetComponent<UIEventTrigger>().onClick, delegate ()
        {
            AMPopupManager.ClosePopup();
        });
        EventDelegate.Add(_marche.Find("Return").GetComponent<UIEventTrigger>().onClick, delegate ()
        {
            AMPopupManager.ClosePopup();
        });
        // Submitting an amount or target value reparses it into the shared fields and rewrites the
        // input in spaced format.
        EventDelegate.Add(_express.Find("Somme/Sprite").GetComponent<UIInput>().onSubmit, new EventDelegate.Callback(ChooseAPrice));
        EventDelegate.Add(_marche.Find("Somme/Sprite").GetComponent<UIInput>().onSubmit, new EventDelegate.Callback(ChooseAPriceForMarche));
        EventDelegate.Add(_marche.Find("Ts/Sprite").GetComponent<UIInput>().onSubmit, new EventDelegate.Callback(ChooseATSForMarche));
        // CALCUL ESTIMATION 
        EventDelegate.Add(_express.Find("BtnEstimation").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(Estimation));
        EventDelegate.Add(_marche.Find("BtnEstimation").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(EstimationForMarche));
        // Fermeture des Estimations
        EventDelegate.Add(_estim.Find("Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseEstimation));
        EventDelegate.Add(_estim.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseEstimation));
    }

    /// <summary>
    /// Builds the cache key from the URL's last two path segments joined by '-', with any query
    /// string removed and ".png" appended if "png" is absent. For "x/banks/logo?v=2" this gives
    /// "banks-logo?v=2", then "banks-logo", then "banks-logo.png". The URL needs at least two
    /// '/'-separated segments for the indexing to work.
    /// </summary>
    public void LoadTexture(string url)
    {
        string test = url;
        test = WWW.UnEscapeURL(test);
        string[] tmp = test.Split('/');
        test = tmp[tmp.Length - 2] + "-" + tmp[tmp.Length - 1];
        string[] tmp2 = test.Split('?');

        // Contains matches "png" anywhere in the name, so a name merely containing those letters
        // gets no extension added.
        if (tmp2[0].Contains("png"))
        {
            test = tmp2[0];
        }
        else
        {
            test = tmp2[0] + ".png";
        }


        itemName = test;

        Texture2D result;
        // A cached texture is applied at once; otherwise the popup subscribes before requesting
        // the download, so the notification cannot be missed.
        if (CacheHandler.IsItemExisting(test, out result))
        {
            _texture.GetComponent<UITexture>().mainTexture = result;
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForBankLogo;
            CacheHandler.AddToCache(url, test);
        }
    }
    /// <summary>
    /// Called for every texture the cache finishes, so it ignores other names and unsubscribes only
    /// after its own logo arrives.
    /// </summary>
    public void CheckForBankLogo(string name, Texture2D texture)
    {
        if (name == itemName)
        {
            _texture.GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForBankLogo;
        }
    }

    void OnDestroy()
    {
        // Also unsubscribes here in case the popup is destroyed before its logo was cached.
        CacheHandler.OnTextureCached -= CheckForBankLogo;
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

    public override void InitWithParams(Hashtable hash)
    {
        _save = hash["bank"] as APIJSON.FINANCES.Bank;
        _saveNote =  hash["note"] as APIJSON.FINANCES.AirlineScoresInStockMarket;

        base.InitWithParams(hash);

        BugHandler.SetCurrentPosition("Banque (emprunt express)");

        // "type" must be a boxed int, or the cast throws; 0 opens the express panel, 1 the market
        // panel, and any other value opens neither.
        if ((int)hash["type"] == 0)
        {
            OpenExpressLoan();
        }
        else if ((int)hash["type"] == 1)
        {
            OpenEmpruntMarche();
        }
    }
    #endregion

    #region EMPRUNT EXPRESS
    /// <summary>
    /// Shows the express panel, builds its week list on first use, resets the week to the minimum,
    /// prefills the amount with the minimum allowed and shows the rate for that week.
    /// </summary>
    public  void OpenExpressLoan()
    {
        transform.Find("TitleIco").GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/TitleIco/Title1");
        _express.gameObject.SetActive(true);

        _express.Find("Somme/Max").GetComponent<UILabel>().text =  "MAX. " + AMTools.FormatNumberWithSpace(_save.expressLoanMaxAmountAvailable, false) + " $";

        _topLabel.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Top/Carac/Min");
        _topLabel.transform.Find("Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.expressLoanMinAmountAllowed, false) + " $";
        // The childCount check builds the rows only once, so reopening this mode does not
        // duplicate them.
        if (_express.Find("Duree/Opened/ScrollView").childCount < 1)
        {
            // Creation des propositions de semaines
            for (int i = _minWeek; i <= _maxWeek; i++)
            {
                GameObject tmp = NGUITools.AddChild(_express.Find("Duree/Opened/ScrollView").gameObject, _weekPref);
                tmp.GetComponent<UILabel>().text = i + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");
                // Even week counts show a background, giving alternating row stripes.
                if (i % 2 == 0)
                {
                    tmp.transform.Find("Background").gameObject.SetActive(true);
                }
                // NGUI resolves the method by its name string and stores i as its argument, so
                // each row calls ChooseAWeek with its own week count; renaming the method breaks
                // this without a compile error.
                EventDelegate tmpdel = new EventDelegate(this, "ChooseAWeek");
                tmpdel.parameters[0].value = i;
                EventDelegate.Add(tmp.GetComponent<UIEventTrigger>().onClick, tmpdel);
            }
            _express.Find("Duree/Opened/ScrollView").GetComponent<UIGrid>().Reposition();
        }
		_express.Find("Duree/Closed/SELECTION").GetComponent<UILabel>().text = _minWeek + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");

        sommeInput = _express.Find("Somme/Sprite").GetComponent<UIInput>();
        sommeInput.value = AMTools.FormatNumberWithSpace(_save.expressLoanMinAmountAllowed, false);
        // Clearing before adding keeps exactly one change handler on this input across repeated
        // openings.
        sommeInput.onChange.Clear();
        EventDelegate.Add(sommeInput.onChange, new EventDelegate(OnSommeChange));
        _weekSelected = _minWeek;
        CalcTaux();
    }

    /// <summary>
    /// Strips spaces and parses the amount; outside the range from expressLoanMinAmountAllowed to
    /// expressLoanMaxAmountAvailable it shows the warning, tints the field orange and half-fades
    /// and disables the estimation button. Text that is not an int changes nothing.
    /// </summary>
    void OnSommeChange()
    {
        if (sommeInput != null)
        {
            int somme;
            if (int.TryParse(sommeInput.value.Replace(" ", string.Empty), out somme))
            {
                if (somme < _save.expressLoanMinAmountAllowed || somme > _save.expressLoanMaxAmountAvailable)
                {
                    _express.Find("Somme/Warning").gameObject.SetActive(true);
                    _express.Find("Somme/Sprite").GetComponent<UIWidget>().color = new Color(1f, 0.31764707f, 0.09019608f);
                    _express.Find("BtnEstimation").GetComponent<UIWidget>().alpha = 0.5f;
                    _express.Find("BtnEstimation").GetComponent<Collider>().enabled = false;
                }
                else
                {
                    _express.Find("Somme/Warning").gameObject.SetActive(false);
                    _express.Find("Somme/Sprite").GetComponent<UIWidget>().color = Color.white;
                    _express.Find("BtnEstimation").GetComponent<UIWidget>().alpha = 1f;
                    _express.Find("BtnEstimation").GetComponent<Collider>().enabled = true;

                }
                
                // Rewrites the parsed number in spaced format so the field keeps its display style
                // while typing.
                sommeInput.value = AMTools.FormatNumberWithSpace(somme, false);
            }
        }
    }

    /// <summary>
    /// Collapses the dropdown and refreshes the label and rate for the picked week count.
    /// </summary>
    void ChooseAWeek(int val)
    {
        _weekSelected = val;
        _express.Find("Duree/Opened").gameObject.SetActive(false);
        _express.Find("Duree/Closed/SELECTION").GetComponent<UILabel>().text = val + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");
        CalcTaux();
    }

    void ChooseAPrice() 
    {
        Debug.Log("here");
        string Value = _express.Find("Somme/Sprite").GetComponent<UIInput>().value;
        Value = Value.Replace(" ", string.Empty);
        long.TryParse(Value,out _userPrice);
        Debug.Log(AMTools.FormatNumberWithSpace(_userPrice, false));
        _express.Find("Somme/Sprite/Val").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_userPrice, false);
        _express.Find("Somme/Sprite").GetComponent<UIInput>().value = AMTools.FormatNumberWithSpace(_userPrice, false);
    }

    /// <summary>
    /// The rate rises linearly from _bankRate at the minimum week count to _bankRate + _maxRate/2
    /// at the maximum. With base 2, max 4 and weeks 4 to 12, week 8 gives 2 + 2/8*4 = 3.00%. When
    /// the two bounds are equal, the float division by zero makes the result NaN.
    /// </summary>
    void CalcTaux()
    {
        float value = _bankRate + (_maxRate / 2) / (_maxWeek - _minWeek) * (_weekSelected - _minWeek);
        _express.Find("Taux/Label").GetComponent<UILabel>().text = value.ToString("0.00") + "%";
    }

    /// <summary>
    /// Reads the amount, raises it to the minimum if lower, opens the overlay and derives charges,
    /// total and weekly payment from the same rate formula as CalcTaux.
    /// </summary>
    void Estimation()
    {
        // le resultat n'est pas affiché sur cet estimation mais on le reset quand même
        _estim.Find("Name").GetComponent<UILabel>().color = Color.white;

        // Only the lower bound is enforced here; amounts above the maximum are blocked by
        // OnSommeChange disabling the button.
        ChooseAPrice();

        Debug.Log(_userPrice);

        if (_save.expressLoanMinAmountAllowed > _userPrice)
        {
            Debug.Log("Prix demandé en dessous de la requette min") ;
            _userPrice = _save.expressLoanMinAmountAllowed;
            _express.Find("Somme/Sprite").GetComponent<UIInput>().value = AMTools.FormatNumberWithSpace(_save.expressLoanMinAmountAllowed, false);
        }

        if (_express.Find("Duree/Opened").gameObject.activeSelf)
        {
            _express.Find("Duree/Opened").gameObject.SetActive(false);
        }
        transform.Find("DarkBg").gameObject.SetActive(true);
        _estim.gameObject.SetActive(true);

        _estim.GetComponent<TweenScale>().PlayForward();

        _carac.Find("Somme/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_userPrice, false) + " $";

        float value = _bankRate + (_maxRate / 2) / (_maxWeek - _minWeek) * (_weekSelected - _minWeek);
        // Rounding to two decimals first makes the charges use exactly the rate shown on the
        // labels.
        value = (float)System.Math.Round((decimal)value, 2);
        Debug.Log(value);
        _estim.Find("Name").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Estimation/Name") + value.ToString("0.00") + "%";
        _carac.Find("Taux/Label").GetComponent<UILabel>().text = value.ToString("0.00") + "%";

        // Charges are the rate percentage of the amount: 3% of 100 000 gives 3 000, a total of 103
        // 000, and over 12 weeks a weekly amount of ceil(8 583.33) = 8 584.
        value = value / 100 * _userPrice;

        Debug.Log(value);
        _carac.Find("Charges/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(value, false) + " $";
        // The double cast keeps the total from being computed in float, which would lose precision
        // on large amounts.
        _carac.Find("Total/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace((double)value + _userPrice, false) + " $";

        _carac.Find("Hebdo/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(Mathf.CeilToInt((value + _userPrice) / _weekSelected), false) + " $";

        // EndEstim clears Valider's handlers, so each open overlay carries one validation handler.
        EventDelegate.Add(_estim.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ExpressValidation));
    }

    // Close different Estimation
    void CloseEstimation()
    {
        StartCoroutine(EndEstim(0.6f, 0));
    }

    // state 0 = close estimation, state 1 = emprunt valid, state -1 = impossible
    IEnumerator EndEstim(float timer, int state, string message = "")
    {
        _estim.Find("Valider").GetComponent<UIEventTrigger>().onClick.Clear();
        // Animation de validation
        if (state == 1)
        {
            _estim.Find("Name").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Estimation/Name2");
            _estim.Find("Name").GetComponent<UILabel>().color = API_AM_Info._positiveFigureColor;
            yield return new WaitForSeconds(timer + 0.2f);
        }
        else if (state == -1)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            _estim.Find("Name").GetComponent<UILabel>().text = message;
            _estim.Find("Name").GetComponent<UILabel>().color = API_AM_Info._negativeFigureColor;
            yield return new WaitForSeconds(timer + 0.2f);
        }

        _estim.GetComponent<TweenScale>().PlayReverse();
        yield return new WaitForSeconds(timer);

        transform.Find("DarkBg").gameObject.SetActive(false);
        _estim.gameObject.SetActive(false);

        // on ferme tout
        if (state == 1)
        {
            // Only a successful loan closes every popup; closing or failing returns to the loan
            // panel.
            AMPopupManager.CloseAllPopupWithoutAnimation(true);
        }
    }

    /// <summary>
    /// The _loading flag blocks a second request while one is pending; it is reset in
    /// OnSendExpressLoanFinished.
    /// </summary>
    void ExpressValidation()
    {
        // En cours de chargement
        if(!_loading)
        {
            _loading = true;
            _loadingContainer = NGUITools.AddChild(_estim.gameObject, PrefabLoading);
            AM.API.Finance.OnSendExpressLoanFinished += OnSendExpressLoanFinished;
            AM.API.Finance.SendExpressLoan(_save.id.ToString(), _userPrice, _weekSelected);
            AM.API.User.OnBadConnection += HandleOnBadExpressLoanConnection;
        }
    }

    /// <summary>
    /// Handles the result of both express and market loans, since MarcheValidation subscribes it to
    /// the market event. A status of zero or less shows the server message as a failure; otherwise
    /// it refreshes finances, agenda and waiting list and plays the success close.
    /// </summary>
    void OnSendExpressLoanFinished(LoanList loanList)
    {
        if (_loadingContainer != null)
        {
            Destroy(_loadingContainer);
        }

        if (loanList.status <=0)
        {
            Debug.Log("Erreur ExpressLoan");
            StartCoroutine(EndEstim(0.8f, -1, loanList.message));
        }
        else
        {
            AM.API.Finance.RequestResources();
            StartCoroutine(EndEstim(0.8f, 1));
            AM.API.Agenda.RequestEndedAgendaEvents();
            AM.API.WaitingList.ClearWaitingListEvents();
            AM.API.WaitingList.OnWaitingListRefreshed += MainRouter.WaitingListMover.AM_API_WaitingList_OnWaitingListRefreshed;
            AM.API.WaitingList.RefreshWaitingList();
            WaitingListMover.instance.OpenDrawer();

            WaitingListMover.instance.showDetailPanel = true;
        }
        // Unsubscribes from both loan events and both failure handlers whichever mode sent the
        // request, so the next request starts with none attached.
        AM.API.Finance.OnSendMarketLoanFinished -= OnSendExpressLoanFinished;
        AM.API.Finance.OnSendExpressLoanFinished -= OnSendExpressLoanFinished;
        AM.API.User.OnBadConnection -= HandleOnBadExpressLoanConnection;
        AM.API.User.OnBadConnection -= HandleOnBadMarketLoanConnection;
        _loading = false;
    }

    #endregion

    #region EMPRUNT SUR MARCHE

    /// <summary>
    /// Sets the tutorial button to the bank tutorial (Close clears it), builds the market week list
    /// once, and shows the current value from API_AM_Info._tsActuelle and the score slider. Unlike
    /// express mode, the amount input is not prefilled.
    /// </summary>
    public void OpenEmpruntMarche()
    {
        MainRouter.TutoButton.tuto = MainRouter.TutoBanque;
        transform.Find("TitleIco").GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/TitleIco/Title2");
        _marche.gameObject.SetActive(true);

        _marche.Find("Somme/Max").GetComponent<UILabel>().text = "MAX. " + AMTools.FormatNumberWithSpace(_save.maxStockMarketLoan, false) + " $";

        _topLabel.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Top/Carac/Max");
        _topLabel.transform.Find("Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.maxStockMarketLoan, false) + " $";

        if (_marche.Find("Duree/Opened/ScrollView").childCount < 1)
        {
            // Creation des propositions de semaines
            for (int i = _minWeek; i <= _maxWeek; i++)
            {
                GameObject tmp = NGUITools.AddChild(_marche.Find("Duree/Opened/ScrollView").gameObject, _weekPref);
                tmp.GetComponent<UILabel>().text = i + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");
                if (i % 2 == 0)
                {
                    tmp.transform.Find("Background").gameObject.SetActive(true);
                }
                // Rows here call ChooseAWeekForMarche, which does not recompute a rate because the
                // server returns it with the estimate.
                EventDelegate tmpdel = new EventDelegate(this, "ChooseAWeekForMarche");
                tmpdel.parameters[0].value = i;
                EventDelegate.Add(tmp.GetComponent<UIEventTrigger>().onClick, tmpdel);
            }
            _marche.Find("Duree/Opened/ScrollView").GetComponent<UIGrid>().Reposition();
        }

        _weekSelected = _minWeek;

        sommeInput = _marche.Find("Somme/Sprite").GetComponent<UIInput>();
        sommeInput.onChange.Clear();
        EventDelegate.Add(sommeInput.onChange, new EventDelegate(OnSommeMarcheChange));

        _marche.Find("Duree/Closed/SELECTION").GetComponent<UILabel>().text = _minWeek + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");
        _marche.Find("Ts/Actuel").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Marche/Ts/Actuel") + "\n" + AMTools.FormatNumberWithSpace(API_AM_Info._tsActuelle, false) + " $";

        _marche.Find("Note/Value").GetComponent<UILabel>().text = _noteVal;
        // ForceUpdate redraws the slider right away after its value is set from the percentage.
        _marche.Find("Note/Sprite").GetComponent<UISlider>().value = _notePos / 100;
        _marche.Find("Note/Sprite").GetComponent<UISlider>().ForceUpdate();
    }

    /// <summary>
    /// Same checks as OnSommeChange, with the allowed range running from 0 to maxStockMarketLoan.
    /// </summary>
    void OnSommeMarcheChange()
    {
        if (sommeInput != null)
        {
            int somme;
            if (int.TryParse(sommeInput.value.Replace(" ", string.Empty), out somme))
            {
                if (somme < 0 || somme > _save.maxStockMarketLoan)
                {
                    _marche.Find("Somme/Warning").gameObject.SetActive(true);
                    _marche.Find("Somme/Sprite").GetComponent<UIWidget>().color = new Color(1f, 0.31764707f, 0.09019608f);
                    _marche.Find("BtnEstimation").GetComponent<UIWidget>().alpha = 0.5f;
                    _marche.Find("BtnEstimation").GetComponent<Collider>().enabled = false;
                }
                else
                {
                    _marche.Find("Somme/Warning").gameObject.SetActive(false);
                    _marche.Find("Somme/Sprite").GetComponent<UIWidget>().color = Color.white;
                    _marche.Find("BtnEstimation").GetComponent<UIWidget>().alpha = 1f;
                    _marche.Find("BtnEstimation").GetComponent<Collider>().enabled = true;
                }

                sommeInput.value = AMTools.FormatNumberWithSpace(somme, false);
            }
        }
    }

    void ChooseAWeekForMarche(int val)
    {
        _weekSelected = val;
        _marche.Find("Duree/Opened").gameObject.SetActive(false);
        _marche.Find("Duree/Closed/SELECTION").GetComponent<UILabel>().text = val + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Week");
    }

    /// <summary>
    /// Amounts above maxStockMarketLoan are lowered to it; any result of zero or more clears the
    /// warning and re-enables the estimation button.
    /// </summary>
    void ChooseAPriceForMarche()
    {
        string Value = _marche.Find("Somme/Sprite").GetComponent<UIInput>().value;
        Value = Value.Replace(" ", string.Empty);
        long.TryParse(Value, out _userPrice);

        if (_userPrice > _save.maxStockMarketLoan)
        {
            _userPrice = _save.maxStockMarketLoan;
        }

        if (_userPrice >= 0)
        {
            _marche.Find("Somme/Warning").gameObject.SetActive(false);
            _marche.Find("Somme/Sprite").GetComponent<UIWidget>().color = Color.white;
            _marche.Find("BtnEstimation").GetComponent<UIWidget>().alpha = 1f;
            _marche.Find("BtnEstimation").GetComponent<Collider>().enabled = true;
        }

        _marche.Find("Somme/Sprite/Val").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_userPrice, false);
        _marche.Find("Somme/Sprite").GetComponent<UIInput>().value = AMTools.FormatNumberWithSpace(_userPrice, false);
    }

    /// <summary>
    /// A failed double.TryParse sets _userTs to 0.
    /// </summary>
    void ChooseATSForMarche()
    {
        string Value = _marche.Find("Ts/Sprite").GetComponent<UIInput>().value;
        Value = Value.Replace(" ", string.Empty);
        double.TryParse(Value, out _userTs);
        _marche.Find("Ts/Sprite").GetComponent<UIInput>().value = AMTools.FormatNumberWithSpace(_userTs, false);
    }

    /// <summary>
    /// Stops with a tinted field when the amount is zero or less. Otherwise it turns the target
    /// value into a growth percentage and asks the server for an estimate, showing a spinner on the
    /// market panel until the reply.
    /// </summary>
    void EstimationForMarche()
    {
        ChooseAPriceForMarche();
        ChooseATSForMarche();

        if (_userPrice <= 0)
        {
            _marche.Find("Somme/Sprite").GetComponent<UISprite>().color = API_AM_Info._negativeFigureColor;
            return;
        }
        _marche.Find("Somme/Sprite").GetComponent<UISprite>().color = Color.white;
        Debug.Log(_userPrice + " & " + _userTs);
        // Growth is the target's percentage over the current value: a target of 250 000 against
        // 200 000 gives 125 - 100 = 25. A current value of 0 makes the division infinite.
        float value = (float)(_userTs / API_AM_Info._tsActuelle * 100f - 100f);
        _loadingContainer = NGUITools.AddChild(_marche.gameObject, PrefabLoading);
        AM.API.Finance.OnSendMarketLoanEstimationFinished += OnSendMarketLoanEstimationFinished;
        _purcent = value;
        AM.API.Finance.SendMarketLoanEstimation(_save.id.ToString(), _userPrice, _weekSelected, value, _userTs);
        AM.API.User.OnBadConnection += HandleOnBadstockMarketLoanEstimatedConnection;
    }

    private void OnSendMarketLoanEstimationFinished(StockMarketLoanRequest stockMarketLoan)
    {
        // Unsubscribing first makes this handler run once per request.
        AM.API.Finance.OnSendMarketLoanEstimationFinished -= OnSendMarketLoanEstimationFinished;
        AM.API.User.OnBadConnection -= HandleOnBadstockMarketLoanEstimatedConnection;

        if (_loadingContainer != null)
        {
            Destroy(_loadingContainer);
        }

        // A failed estimate only plays a sound and leaves the panel as it was; the overlay is not
        // opened.
        if (stockMarketLoan.status <=0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
            return;
        }

        _estim.Find("Name").GetComponent<UILabel>().color = Color.white;
        if (_marche.Find("Duree/Opened").gameObject.activeSelf)
        {
            _marche.Find("Duree/Opened").gameObject.SetActive(false);
        }
        transform.Find("DarkBg").gameObject.SetActive(true);
        _estim.gameObject.SetActive(true);

        _estim.GetComponent<TweenScale>().PlayForward();

        _carac.Find("Somme/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_userPrice, false) + " $";

        // All figures shown here come from the server reply; none is computed locally in this
        // mode.
        _estim.Find("Name").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Estimation/Name") + stockMarketLoan .data.rate.total + "%";
        _carac.Find("Taux/Label").GetComponent<UILabel>().text = stockMarketLoan.data.rate.total + "%";

        _carac.Find("Charges/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(stockMarketLoan.data.financialCharges, false) + " $";
        _carac.Find("Total/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(stockMarketLoan.data.loanTotalCost, false) + " $";

        _carac.Find("Hebdo/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(stockMarketLoan.data.weeklyAmount, false) + " $";

        EventDelegate.Add(_estim.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(MarcheValidation));
    }

    /// <summary>
    /// Sends the amount, weeks, growth and target from the last estimation; _loading blocks
    /// duplicate sends until OnSendExpressLoanFinished resets it.
    /// </summary>
    void MarcheValidation()
    {
        if (_loading)
        {
            return;
        }
        _loading = true;
        _loadingContainer = NGUITools.AddChild(_estim.gameObject, PrefabLoading);
        AM.API.Finance.OnSendMarketLoanFinished += OnSendExpressLoanFinished;
        AM.API.Finance.SendMarketLoan(_save.id.ToString(), _userPrice, _weekSelected, _purcent, _userTs);
        AM.API.User.OnBadConnection += HandleOnBadMarketLoanConnection;
    }

    #endregion
    /// <summary>
    /// Refreshes the header labels from updated bank data and forwards the data to BankUpdater. The
    /// express button gets its click handler only while its UIButtonScale is disabled, and enabling
    /// that component right after means the handler is added just once.
    /// </summary>
    void ReloadBankInfos(APIJSON.FINANCES.Bank bank)
    {
        _save = bank;
        carac.transform.Find("Taux/Label").GetComponent<UILabel>().text = _save.currentRate + "%";
        carac.transform.Find("EnCours/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.currentAppointmentLoan + _save.expressLoansRepaidAmount, false) + " $";
        carac.transform.Find("Min/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.expressLoanMaxAmountAvailable, false) + " $";
        transform.Find("Detail/ValMarket/Label").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(_save.maxStockMarketLoan, false) + " $";
        if (_save.expressLoanMaxAmountAvailable>0 && !transform.Find("Detail/BtnExpress").GetComponent<UIButtonScale>().enabled)
        {
            EventDelegate.Add(transform.Find("Detail/BtnExpress").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(OpenExpressLoan));
            transform.Find("Detail/BtnExpress").GetComponent<UISprite>().alpha = 1;
            transform.Find("Detail/BtnExpress").GetComponent<UIButtonScale>().enabled = true;
        }
        BankUpdater.BankInfosList(bank);
    }

    /// <summary>
    /// Static entry point used to push new bank data into the open popup; with no instance it only
    /// logs.
    /// </summary>
    public static void BankInfos(APIJSON.FINANCES.Bank bank)
    {
        if (_instance != null)
        {
            _instance.ReloadBankInfos(bank);
        }
        else
        {
            Debug.Log("Error - BankDetail - Trying to access to a Null ref");
        }
    }
    /// <summary>
    /// Clears the tutorial button and detaches the failure handlers so a closed popup no longer
    /// reacts to connection errors.
    /// </summary>
    public override void Close()
    {
        MainRouter.TutoButton.tuto = null;
        AM.API.Finance.OnLoansRequestFinished -= _instance.OnSendExpressLoanFinished;
		AM.API.User.OnBadConnection -= HandleOnBadExpressLoanConnection;
		AM.API.User.OnBadConnection -= HandleOnBadMarketLoanConnection;
    }

	/// <summary>
	/// The current-value label joins a localized prefix with a number, so it is rebuilt here on
	/// each language change.
	/// </summary>
	void LocalizeEvent()
	{
		_marche.Find("Ts/Actuel").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupBankEmprunt/Marche/Ts/Actuel") + "\n" + AMTools.FormatNumberWithSpace(API_AM_Info._tsActuelle, false) + " $";
	}

	#region Handler Network Failure
	/// <summary>
	/// Builds a table describing the failed express request for ErrorHandler; when _refresh is set
	/// the table stays empty.
	/// </summary>
	void HandleOnBadExpressLoanConnection() {

		ErrorHandler pop = MainRouter.ErrorHandler;
		System.Collections.Hashtable tablePop = new System.Collections.Hashtable();
		if (!_refresh)
		{
			tablePop.Add("Request", "ExpressLoan");
			tablePop.Add("bankId", _save.id);
			tablePop.Add("amount", _userPrice);
			tablePop.Add("duration", _weekSelected);
		}

		pop.OpenError(tablePop);
	}
	/// <summary>
	/// Same as the express handler, adding growthRate and estimatedStructuralProfit from the last
	/// market estimation.
	/// </summary>
	void HandleOnBadMarketLoanConnection()
	{

		ErrorHandler pop = MainRouter.ErrorHandler;
		System.Collections.Hashtable tablePop = new System.Collections.Hashtable();
		if (!_refresh)
		{
			tablePop.Add("Request", "stockMarketLoan");
			tablePop.Add("bankId", _save.id);
			tablePop.Add("amount", _userPrice);
			tablePop.Add("duration", _weekSelected);
			tablePop.Add("growthRate", _purcent);
			tablePop.Add("estimatedStructuralProfit", _userTs);
		}

		pop.OpenError(tablePop);
	}
	/// <summary>
	/// Describes a failed estimate request; its fields match the market loan's, with only the
	/// Request name differing.
	/// </summary>
	void HandleOnBadstockMarketLoanEstimatedConnection()
	{

		ErrorHandler pop = MainRouter.ErrorHandler;
		System.Collections.Hashtable tablePop = new System.Collections.Hashtable();
		if (!_refresh)
		{
			tablePop.Add("Request", "stockMarketLoanEstimated");
			tablePop.Add("bankId", _save.id);
			tablePop.Add("amount", _userPrice);
			tablePop.Add("duration", _weekSelected);
			tablePop.Add("growthRate", _purcent);
			tablePop.Add("estimatedStructuralProfit", _userTs);
		}

		pop.OpenError(tablePop);
	}
	#endregion
}
