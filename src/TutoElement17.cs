/*
 * Drives the aircraft purchase configuration slide. Init copies the manager's saved aircraft into
 * fields, then SetParams looks up the UI parts, wires the name, count, validate, Yes and No
 * controls, and hands the seat arrays to AircraftConfigTools. Changing the count reruns
 * CalculReduction, which blends a quantity discount and a price discount into the displayed total.
 * Validate opens a confirmation popup, and Yes sends RequestBuyAircraft. OnBuyingAircraftFinished
 * then either shows an error and closes the popup, or stores the result on the manager and
 * advances the slide. A hub list request fills in the hub when the manager has no hub name yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class TutoElement17 : ATutoElement
{
    /// <summary>
    /// Init plays forward every UITweener found on this object.
    /// </summary>
    public GameObject _bubble;

    private GameObject _top = null;
    private GameObject _Price = null;
    /// <summary>
    /// The sliders, handles and inputs share one index order, Eco, Aff, First, Cargo, as their
    /// child paths name them, so index 3 is always the cargo slot.
    /// </summary>
    private GameObject[] _sliders = null;
    private GameObject[] _tirettes = null;
    private UIInput[] _inputs = null;
    private UILabel _name = null;
    private UILabel _nbrAircraft = null;
    private GameObject _hub = null;
    private GameObject _validateBtn = null;
    /// <summary>
    /// _nbrSieges, _poidMax, _aircraftPrice, _aircraftAmcoins, _aircraftId and _title are copied
    /// from the manager's saved aircraft in Init, before SetParams reads them.
    /// </summary>
    private int _nbrSieges = 0;
    private float[] _steps = null;
    private float[] _weigths = null;
    /// <summary>
    /// _sieges is handed to AircraftConfigTools.Instance.Init. The same array instance is later
    /// sent with the purchase request and put into the bad-connection error table.
    /// </summary>
    private int[] _sieges = null;
    private float _poidMax = 0.0f;
    private int _aircraftNbr = 0;
    private int _aircraftId = 0;
    private int _aircraftAmcoins = 0;
    private double _aircraftPrice = 0;
    /// <summary>
    /// _aircraftPrice is the unit price, while _aircraftAmount is the discounted total for the
    /// chosen count, computed by CalculReduction.
    /// </summary>
    private double _aircraftAmount = 0;
    private string _aircraftName = null;
    private string _title = null;

    private GameObject _buyPopup = null;
    private GameObject _loadSprite = null;
    private GameObject _yesBtn = null;
    private GameObject _noBtn = null;

    public TweenScale WarningAnim;
    /// <summary>
    /// Awake sets this so the static NotifyMaxSiege can reach the live component; the last instance
    /// to wake replaces any earlier one.
    /// </summary>
    private static TutoElement17 instance;

    public override int _serverStep
    {
        get
        {
            return 12;
        }
    }

    public override int _positionStep
    {
        get
        {
            return 17;
        }
    }

    private void Awake()
    {
        instance = this;
        // OnDestroy removes this handler. It rewrites the texts that depend on the language.
        LocalizationManager.OnLocalizeEvent += LocalizeEvent;
    }

    private void SetParams()
    {
        this._sieges = new int[4];
        // _steps and _weigths each hold four entries in the slider order.
        this._steps = new float[] { 1, 1.8f, 4.2f, 0 };
        this._weigths = new float[] { 0.1f, 0.125f, 0.15f, 1.0f };
        this._aircraftName = "default";
        this._aircraftNbr = 1;
        this._sliders = new GameObject[] { transform.Find("Sliders/ScrollEco").gameObject, transform.Find("Sliders/ScrollAff").gameObject, transform.Find("Sliders/ScrollFirst").gameObject, transform.Find("Sliders/ScrollCargo").gameObject };
        this._top = transform.Find("Top").gameObject;
        this._tirettes = new GameObject[] { this._top.transform.Find("Tirettes/Eco").gameObject, this._top.transform.Find("Tirettes/Aff").gameObject, this._top.transform.Find("Tirettes/First").gameObject, this._top.transform.Find("Tirettes/Cargo").gameObject };
        this._inputs = new UIInput[] { transform.Find("Sliders/ScrollEco/Value").GetComponent<UIInput>(), transform.Find("Sliders/ScrollAff/Value").GetComponent<UIInput>(), transform.Find("Sliders/ScrollFirst/Value").GetComponent<UIInput>(), transform.Find("Sliders/ScrollCargo/Value").GetComponent<UIInput>() };
        this._Price = transform.Find("Price").GetChild(0).gameObject;
        this._name = transform.Find("Name").GetChild(0).GetComponentInChildren<UILabel>();
        this._nbrAircraft = transform.Find("NbrAircraft").GetChild(0).GetComponentInChildren<UILabel>();
        this._hub = transform.Find("Hub").gameObject;
        this._validateBtn = transform.Find("Valider").gameObject;

        this._buyPopup = transform.FindChild("BuyPanel").gameObject;
        this._loadSprite = this._buyPopup.transform.FindChild("Loading").gameObject;
        this._yesBtn = this._buyPopup.transform.FindChild("YES").gameObject;
        this._noBtn = this._buyPopup.transform.FindChild("NO").gameObject;

        EventDelegate.Add(transform.Find("Name/Sprite").GetComponent<UIInput>().onSubmit, SetAircraftName);
        EventDelegate.Add(transform.Find("NbrAircraft/Sprite").GetComponent<UIInput>().onSubmit, SetAircraftNbr);
        EventDelegate.Add(transform.Find("Valider").GetComponent<UIEventTrigger>().onClick, OpenBuyAircraft);
        EventDelegate.Add(this._noBtn.GetComponent<UIEventTrigger>().onClick, ClosePopupConfirmationBuy);
        EventDelegate.Add(this._yesBtn.GetComponent<UIEventTrigger>().onClick, ConfimationAchat);

        UILabel _title_label = transform.Find("TitleIco").GetComponentInChildren<UILabel>();
        // The title is appended to the label's existing text, so the prefab supplies the start of
        // the heading.
        _title_label.text += " " + this._title;
        // The count is 1 here, and CalculReduction yields a zero discount for a single aircraft,
        // so this undiscounted product equals the amount computed further down. The AC part
        // appears only when the aircraft costs amcoins.
        this._Price.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this._aircraftPrice * this._aircraftNbr, false, false) + " $" + (this._aircraftAmcoins > 0 ? " + " + AMTools.FormatNumberWithSpace(this._aircraftAmcoins * this._aircraftNbr, false, false) + " AC" : string.Empty);

        this.transform.Find("WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = "[575D69]" + ScriptLocalization.Get("Popup/PopupTuto17/WomanRating/Label");

        // Without cargo the cargo slot is hidden. An aircraft with zero seats instead hides the
        // three passenger slots and swaps the aircraft picture for the cargo one.
        if (!API_AM_Info.HasCargo)
        {
            this._sliders[3].SetActive(false);
            this._tirettes[3].SetActive(false);
        }
        if (this._nbrSieges == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                this._sliders[i].SetActive(false);
                this._tirettes[i].SetActive(false);
            }
            this._top.transform.Find("Avion").gameObject.SetActive(false);
            this._top.transform.Find("Cargo").gameObject.SetActive(true);
        }
        this.CalculReduction();
        AircraftConfigTools.Instance.Init(this._sliders, this._nbrSieges, this._poidMax, this._weigths, this._sieges, this._steps, this._tirettes, this._inputs);
        StartCoroutine(AircraftConfigTools.Instance.StartTirettes());
    }

    private void OnHubsRequestFinished(APIJSON.HUBS.HubsRequest hubsRequest)
    {
        APIJSON.HUBS.Hubs[] hubs = hubsRequest.hubs;
        // Only the first hub returned is used. Its id goes to the manager and later into
        // RequestBuyAircraft.
        this._myManager._hubId = hubs[0].id;
        string _label = hubs[0].name;
        char[] delimitersSpace = { ' ' };
        // Only the first space-separated word of the hub name is shown, so "Paris Orly" displays
        // as "Paris".
        string[] words = _label.Split(delimitersSpace);
        this._hub.transform.Find("Close").GetComponentInChildren<UILabel>().text = words[0];
        AMTools.DestroyIndicator(this._hub.transform.Find("LoaderPrefab").gameObject);

        // Both handlers are removed once the list arrives, so later hub responses do not reach
        // this slide.
        AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionHubs;
    }

    private void HandleOnBadConnectionHubs()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashTable = new Hashtable();
        hashTable.Add("Request", "AllHubs");
        errorHandler.OpenError(hashTable);
    }

    public void SetAircraftName()
    {
        this._aircraftName = transform.Find("Name/Sprite").GetComponent<UIInput>().value;
    }

    /// <summary>
    /// Returns a percentage that rises linearly by one point per band, over 1–3, 3–7, 7–12, 12–16,
    /// 16–22 and 22–30, from 0 up to 6; above 30 it returns 10. For example, 5 aircraft falls in
    /// the 3–7 band with y going from 1 to 2, so the slope is 0.25, the intercept is 1 − 0.25·3 =
    /// 0.25, and the result is 0.25·5 + 0.25 = 1.5.
    /// </summary>
    private double getAircraftQuantityDiscount()
    {
        Vector4 quantityParams = Vector4.zero;
        float aQuant = 0;
        float bQuant = 0;
        if (this._aircraftNbr <= 3)
        {
            quantityParams.w = 1;   //Xmin
            quantityParams.x = 3;   //Xmax
            quantityParams.y = 0;   //Ymin
            quantityParams.z = 1;   //Ymax
        }
        else if (this._aircraftNbr <= 7)
        {
            quantityParams.w = 3;
            quantityParams.x = 7;
            quantityParams.y = 1;
            quantityParams.z = 2;
        }
        else if (this._aircraftNbr <= 12)
        {
            quantityParams.w = 7;
            quantityParams.x = 12;
            quantityParams.y = 2;
            quantityParams.z = 3;
        }
        else if (this._aircraftNbr <= 16)
        {
            quantityParams.w = 12;
            quantityParams.x = 16;
            quantityParams.y = 3;
            quantityParams.z = 4;
        }
        else if (this._aircraftNbr <= 22)
        {
            quantityParams.w = 16;
            quantityParams.x = 22;
            quantityParams.y = 4;
            quantityParams.z = 5;
        }
        else if (this._aircraftNbr <= 30)
        {
            quantityParams.w = 22;
            quantityParams.x = 30;
            quantityParams.y = 5;
            quantityParams.z = 6;
        }
        else
        {
            return 10;
        }
        // The line runs through (w, y) and (x, z). One aircraft in the first band gives slope 0.5
        // and intercept −0.5, so its discount is 0.
        aQuant = (quantityParams.z - quantityParams.y) / (quantityParams.x - quantityParams.w);
        bQuant = quantityParams.y - ((quantityParams.z - quantityParams.y) / (quantityParams.x - quantityParams.w)) * quantityParams.w;
        float quantityDiscountF = aQuant * this._aircraftNbr + bQuant;
        // The result is rounded to two decimals in single precision.
        quantityDiscountF = Mathf.Round(quantityDiscountF * 100) / 100;
        return quantityDiscountF;
    }

    /// <summary>
    /// Uses the same piecewise-linear scheme, keyed on unit price: one point per band, from 0 at a
    /// price of 1 up to 10 at 7,500,000,000, and 10 beyond that. A unit price of 100,000,000 sits
    /// in the first band and yields (100,000,000 − 1)/(225,000,000 − 1), rounded to 0.44.
    /// </summary>
    private double getAircraftPriceDiscount()
    {
        // The band bounds are stored in float Vector4 fields, so the slope is computed in single
        // precision before it is widened to double.
        Vector4 priceParams = Vector4.zero;
        double aPrice = 0;
        double bPrice = 0;
        if (this._aircraftPrice <= 225000000)
        {
            priceParams.w = 1;
            priceParams.x = 225000000;
            priceParams.y = 0;
            priceParams.z = 1;
        }
        else if (this._aircraftPrice <= 487000000)
        {
            priceParams.w = 225000000;
            priceParams.x = 487000000;
            priceParams.y = 1;
            priceParams.z = 2;
        }
        else if (this._aircraftPrice <= 750000000)
        {
            priceParams.w = 487000000;
            priceParams.x = 750000000;
            priceParams.y = 2;
            priceParams.z = 3;
        }
        else if (this._aircraftPrice <= 1050000000)
        {
            priceParams.w = 750000000;
            priceParams.x = 1050000000;
            priceParams.y = 3;
            priceParams.z = 4;
        }
        else if (this._aircraftPrice <= 1425000000)
        {
            priceParams.w = 1050000000;
            priceParams.x = 1425000000;
            priceParams.y = 4;
            priceParams.z = 5;
        }
        else if (this._aircraftPrice <= 2250000000)
        {
            priceParams.w = 1425000000;
            priceParams.x = 2250000000;
            priceParams.y = 5;
            priceParams.z = 6;
        }
        else if (this._aircraftPrice <= 3150000000)
        {
            priceParams.w = 2250000000;
            priceParams.x = 3150000000;
            priceParams.y = 6;
            priceParams.z = 7;
        }
        else if (this._aircraftPrice <= 4800000000)
        {
            priceParams.w = 3150000000;
            priceParams.x = 4800000000;
            priceParams.y = 7;
            priceParams.z = 8;
        }
        else if (this._aircraftPrice <= 6000000000)
        {
            priceParams.w = 4800000000;
            priceParams.x = 6000000000;
            priceParams.y = 8;
            priceParams.z = 9;
        }
        else if (this._aircraftPrice <= 7500000000)
        {
            priceParams.w = 6000000000;
            priceParams.x = 7500000000;
            priceParams.y = 9;
            priceParams.z = 10;
        }
        else
        {
            return 10;
        }
        aPrice = (priceParams.z - priceParams.y) / (priceParams.x - priceParams.w);
        bPrice = priceParams.y - ((priceParams.z - priceParams.y) / (priceParams.x - priceParams.w)) * priceParams.w;
        double priceDiscountF = aPrice * this._aircraftPrice + bPrice;
        priceDiscountF = Mathf.Round((float)priceDiscountF * 100) / 100;
        return priceDiscountF;
    }

    /// <summary>
    /// Combines both discounts: the larger one counts in full and the other at half. The sum is
    /// rounded to two decimals, capped at 5 percent, and applied to price times count. The price
    /// discount applies only when buying more than one aircraft. For 5 aircraft at 100,000,000: 1.5
    /// + 0.44/2 = 1.72, so the amount is 500,000,000 × 0.9828 = 491,400,000.
    /// </summary>
    private void CalculReduction()
    {
        float discountMax = 5;
        double discount = 0;
        double aircraftQuantityDiscount = this.getAircraftQuantityDiscount();
        double aircraftPriceDiscount;
        if (this._aircraftNbr > 1)
            aircraftPriceDiscount = this.getAircraftPriceDiscount();
        else
            aircraftPriceDiscount = 0;

        if (aircraftQuantityDiscount > aircraftPriceDiscount)
        {
            discount = aircraftQuantityDiscount + aircraftPriceDiscount / 2;
        }
        else
        {
            discount = aircraftPriceDiscount + aircraftQuantityDiscount / 2;
        }
        discount = System.Math.Round(discount * 100) / 100;
        // 30 aircraft alone give a quantity discount of 6, so at that count the cap of 5 always
        // applies.
        if (discount > discountMax)
            discount = discountMax;

        this._aircraftAmount = this._aircraftPrice * this._aircraftNbr * (1 - discount / 100);
    }

    public void SetAircraftNbr()
    {
        // A non-numeric entry makes TryParse store 0, which the next branch turns into 1. The
        // count is clamped to 1–30 and written back into the input, so "45" becomes 30.
        System.Int32.TryParse(transform.Find("NbrAircraft/Sprite").GetComponent<UIInput>().value, out this._aircraftNbr);
        if (this._aircraftNbr < 1)
        {
            transform.Find("NbrAircraft/Sprite").GetComponent<UIInput>().value = "1";
            this._aircraftNbr = 1;
        }
        else if (this._aircraftNbr > 30)
        {
            transform.Find("NbrAircraft/Sprite").GetComponent<UIInput>().value = "30";
            this._aircraftNbr = 30;
        }
        this.CalculReduction();
        // Unlike the label set in SetParams, this shows the discounted amount. The amcoins part is
        // multiplied by the count and is not discounted.
        this._Price.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this._aircraftAmount, false, false) + " $" + (this._aircraftAmcoins > 0 ? " + " + AMTools.FormatNumberWithSpace(this._aircraftAmcoins * this._aircraftNbr, false, false) + " AC" : string.Empty);
    }

    /// <summary>
    /// Fills the popup by replacing the #AIRCRAFTPRICE, #AMCOINS, #AIRCRAFTNBR and #TITLE
    /// placeholders in localized templates. LocalizeEvent rebuilds the same texts when the language
    /// changes.
    /// </summary>
    public void OpenBuyAircraft()
    {
        this._buyPopup.GetComponent<TweenScale>().PlayForward();

        string _priceText = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price").Replace("#AIRCRAFTPRICE", AMTools.FormatNumberWithSpace(this._aircraftAmount, false, false));
        if (this._aircraftAmcoins > 0)
        {
            _priceText += ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price2").Replace("#AMCOINS", AMTools.FormatNumberWithSpace((this._aircraftAmcoins * this._aircraftNbr), false, false));
        }
        this._buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = _priceText;

        string _actionText = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Action").Replace("#AIRCRAFTNBR", this._aircraftNbr.ToString());
        _actionText = _actionText.Replace("#TITLE", this._title);
        this._buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _actionText;

        this._buyPopup.SetActive(true);
    }

    /// <summary>
    /// Yes and No are hidden and the loader shown while the request is pending; DisableBuyingPopup
    /// restores them. The response is handled by OnBuyingAircraftFinished.
    /// </summary>
    public void ConfimationAchat()
    {
        this._loadSprite.SetActive(true);
        this._yesBtn.SetActive(false);
        this._noBtn.SetActive(false);

        AM.API.User.OnBadConnection += HandleOnBadConnectionAchat;
        AM.API.Aircrafts.RequestBuyAircraft(this._aircraftId, this._aircraftNbr, this._aircraftName, this._sieges, this._myManager._hubId);
    }

    public void ClosePopupConfirmationBuy()
    {
        // The panel is deactivated and its buttons reset only after the tween's duration, so the
        // reverse animation can finish first.
        this._buyPopup.GetComponent<TweenScale>().PlayReverse();
        StartCoroutine(DisableBuyingPopup(this._buyPopup.GetComponent<UITweener>().duration));
    }

    private void OnBuyingAircraftFinished(APIJSON.AIRCRAFTS.BoughtAircraft boughtAircraft)
    {
        AM.API.User.OnBadConnection -= HandleOnBadConnectionAchat;
        // Status 0 is a failure. A message containing notEnoughMoney gets the localized text, any
        // other message shows the server's full error, and the popup then closes itself after 1.5
        // seconds.
        if (boughtAircraft.status == 0)
        {
            this._loadSprite.SetActive(false);
            GameObject _error = this._buyPopup.transform.Find("Error").gameObject;
            if (boughtAircraft.message.Contains("notEnoughMoney"))
            {
                _error.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupTuto17/Error1");
            }
            else
                _error.GetComponent<UILabel>().text = boughtAircraft.fullErrorMessage;
            _error.SetActive(true);
            StartCoroutine(this.CloseConfirmationPopup());
        }
        else
        {
            // On success, resources are requested again, and the bought aircraft and its in-game
            // date are stored on the manager, where TutoElement19 reads them.
            AM.API.Finance.RequestResources();
            DateTime dt = boughtAircraft.GetInGameDateTime();
            this._myManager._boughtAircraft = boughtAircraft;

            this._myManager._dt = dt;
            AM.API.Aircrafts.OnBuyAircraftRequestFinished -= OnBuyingAircraftFinished;
            AM.API.Hubs.OnHubsRequestFinished -= OnHubsRequestFinished;
            this._myManager.GoToNextSlide(true);
        }
    }

    private IEnumerator CloseConfirmationPopup()
    {
        yield return new WaitForSeconds(1.5f);

        this.ClosePopupConfirmationBuy();
    }

    private void HandleOnBadConnectionAchat()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashTable = new Hashtable();
        hashTable.Add("Request", "AchatAvion");
        // Carries the same arguments that ConfimationAchat passes to RequestBuyAircraft, keyed by
        // name.
        hashTable.Add("aircraftId", this._aircraftId);
        hashTable.Add("quantity", this._aircraftNbr);
        hashTable.Add("name", this._aircraftName);
        hashTable.Add("values", this._sieges);
        hashTable.Add("hubId", this._myManager._hubId);
        errorHandler.OpenError(hashTable);
    }

    /// <summary>
    /// Returns the popup to its starting state: error and loader hidden, Yes and No visible, panel
    /// deactivated.
    /// </summary>
    private IEnumerator DisableBuyingPopup(float duration)
    {
        yield return new WaitForSeconds(duration);

        this._buyPopup.transform.Find("Error").gameObject.SetActive(false);
        this._loadSprite.SetActive(false);
        this._yesBtn.SetActive(true);
        this._noBtn.SetActive(true);

        this._buyPopup.SetActive(false);
    }

    public override void Init()
    {
        base.Init();
        // These fields must be set before SetParams, which reads the title, seat count, payload,
        // price and amcoins.
        APIJSON.AIRCRAFTS.Aircraft a = this._myManager._aircraftSave;
        BugHandler.SetCurrentPosition("Achat d'avion(Configuration)");

        this._nbrSieges = a.seatsNbr;
        this._poidMax = (float)a.payload;
        this._title = a.manufacturer.name.ToUpper() + " / " + a.name;
        this._aircraftPrice = a.price.final;
        this._aircraftAmcoins = a.price.amcoins;
        this._aircraftId = a.id;
        this.SetParams();

        UITweener[] _tweens = this._bubble.GetComponents<UITweener>();
        foreach (UITweener _tween in _tweens)
        {
            _tween.PlayForward();
        }

        // The hub list is fetched only when the manager has no hub name yet. Its first hub then
        // fills the label and _hubId.
        if (this._myManager._hubName == string.Empty)
        {
            AM.API.Aircrafts.OnBuyAircraftRequestFinished += OnBuyingAircraftFinished;
            AM.API.Hubs.OnHubsRequestFinished += OnHubsRequestFinished;
            AM.API.User.OnBadConnection += HandleOnBadConnectionHubs;
            AM.API.Hubs.RequestHubs();
        }
    }

    public override void Action()
    {
        Debug.Log("Tuto17");
        this._myManager.GoToNextSlide(true);
    }

    /// <summary>
    /// Stores the chosen aircraft in the manager's _aircraftSave, the field Init reads, then
    /// advances the slide.
    /// </summary>
    public void Select(APIJSON.AIRCRAFTS.Aircraft aircraft)
    {
        Debug.Log("Select");
        this._myManager._aircraftSave = aircraft;
        this._myManager.GoToNextSlide(true);
    }

    private void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

    private void LocalizeEvent()
    {
        this.transform.Find("WaitingRating/Woman/Sprite/Label").GetComponent<UILabel>().text = "[575D69]" + ScriptLocalization.Get("Popup/PopupTuto17/WomanRating/Label");

        string _priceText = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price").Replace("#AIRCRAFTPRICE", AMTools.FormatNumberWithSpace(this._aircraftAmount, false, false));
        if (this._aircraftAmcoins > 0)
        {
            _priceText += ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price2").Replace("#AMCOINS", AMTools.FormatNumberWithSpace((this._aircraftAmcoins * this._aircraftNbr), false, false));
        }
        this._buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = _priceText;

        string _actionText = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Action").Replace("#AIRCRAFTNBR", this._aircraftNbr.ToString());
        _actionText = _actionText.Replace("#TITLE", this._title);
        this._buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = _actionText;
    }

    /// <summary>
    /// Starts the warning only when its tween is at rest at the start (factor about 0), so a call
    /// during a running warning does not restart it. WaitBeforeClosingWarning reverses it after 5
    /// seconds.
    /// </summary>
    public static void NotifyMaxSiege()
    {
        if (Mathf.Approximately(instance.WarningAnim.tweenFactor, 0))
        {
            instance.WarningAnim.PlayForward();
            instance.StartCoroutine(instance.WaitBeforeClosingWarning());
        }
    }

    private IEnumerator WaitBeforeClosingWarning()
    {
        yield return new WaitForSeconds(5f);
        WarningAnim.PlayReverse();
    }
}
