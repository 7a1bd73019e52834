/*
 * Lets the player configure and confirm the purchase or rental of one aircraft model, then send
 * the order to the server and hand the delivery to the waiting list. InitWithParams copies the
 * aircraft data from the hashtable into fields and asks for the hub list, and SetParameters uses
 * those fields to wire the buttons and fill the labels. The seat controls are handed to
 * AircraftConfigTools, which is given the shared _sieges array. The buy branch prices the order
 * through CalculReduction, which combines a quantity discount and a price discount. Confirming
 * subscribes to the buy or rent response and to bad-connection events, and Close unsubscribes from
 * them all.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System.Linq;

public class AircraftBuyingParameters : AMPopup {

	/// <summary>
	/// Set in Start so that the static SetNewHub can reach the open popup; it is null until Start
	/// has run.
	/// </summary>
	public static AircraftBuyingParameters _instance;

    [SerializeField]
    private GameObject _hubNamePrefab;

    [SerializeField]
	private GameObject _top;

    [SerializeField]
	private GameObject _Price;

    [SerializeField]
	private GameObject _ClassicHelp;

    [SerializeField]
	private GameObject _Reduction;

    [SerializeField]
	private GameObject BuyModeObject;

	//Les inputs pour l'avion personnalisé
	[SerializeField]
	private GameObject[] _sliders;

	[SerializeField]
	private GameObject[] _tirettes;

	[SerializeField]
	private UIInput[] _inputs;

	[SerializeField]
	private UILabel _name;

	[SerializeField]
	private UILabel _nbrAircraft;

	[SerializeField]
	private GameObject _hub;

	public GameObject _validateBtn;

	private int _nbrSieges;

    /// <summary>
    /// Passed unchanged to AircraftConfigTools.Init along with _weigths; this class never reads
    /// them itself.
    /// </summary>
    private float[] _steps;
    private float[] _weigths;

    /// <summary>
    /// Four slots, handed to AircraftConfigTools.Init and read again when the order is sent, when
    /// the bad-connection retry parameters are built and when switching back to buy mode.
    /// </summary>
    private int[] _sieges;

	private float _poidMax;

    private int _hubId;

    /// <summary>
    /// Compared with _aircraftCat before confirming: a hub category below the aircraft category
    /// opens the warning panel first.
    /// </summary>
    private int _hubCat;

    private int _aircraftCat;

	private int _aircraftNbr;
	private int _aircraftId;

	private int _aircraftAmcoins;

	private float _aircraftPrice;
	/// <summary>
	/// Total of price times count. CalculReduction first sets it to the gross total and then to the
	/// discounted total, which the labels show.
	/// </summary>
	private double _aircraftAmount;

	private string _aircraftName;

	private string _title;

    private string _hubName;

    //Confirmation panel
    [SerializeField]
	private GameObject _buyPopup;

	[SerializeField]
	private GameObject _warningPopup;

	[SerializeField]
	private GameObject _loadSprite;

	[SerializeField]
	private GameObject _yesBtn;


	[SerializeField]
	private GameObject _noBtn;

	/// <summary>
	/// Only SetAircraftNbr assigns it, so until the count input is first submitted it stays 0 in
	/// the reduction texts.
	/// </summary>
	private float discountRate;

	private bool _classic;

    private bool _hasLicense;

    /// <summary>
    /// Set by SetNewHub. When true, OnHubsRequestFinished keeps _hubId instead of defaulting to the
    /// first hub. It is also passed to the waiting list after a successful order.
    /// </summary>
    public bool newHub = false;

    private Texture2D _planeTexture;

    /// <summary>
    /// Eco, business, first and cargo values of the rental offer, in that order, used to preset the
    /// seat sliders in rental mode.
    /// </summary>
    private float[] _rentInfos;

    /// <summary>
    /// Null unless the aircraft is also available for rent, so the rental slider and rental texts
    /// only work when InitWithParams built it.
    /// </summary>
    private RentalPlane rentalPlane;

    private List<GameObject> LocationModeObjects = new List<GameObject>();


	/// <summary>
	/// Registers the instance for SetNewHub and subscribes to language changes; OnDestroy removes
	/// the language subscription.
	/// </summary>
	void Start()
	{
		_instance = this;

        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	/// <summary>
	/// Reads _title, _aircraftPrice, _nbrSieges, _classic, _hasLicense and rentalPlane, which
	/// InitWithParams fills, so before that it would show default values. Every path adds
	/// delegates, so running it twice would bind the buttons twice.
	/// </summary>
	public override void SetParameters()
	{
		base.SetParameters();

        _rentInfos = new float[4];

        _sieges = new int[4];

        // Handed to AircraftConfigTools.Init below; the four entries line up with the four
        // sliders.
        _steps = new float[] {1, 1.8f, 4.2f, 0 };
        _weigths = new float[] {0.1f, 0.125f, 0.15f, 1f };

		_aircraftName = "default";

		_aircraftNbr = 1;

        _loadingContainer = this.gameObject;

        // Objects that are shown only in rental mode and hidden in buy mode, the counterpart of
        // BuyModeObject.
        LocationModeObjects = new List<GameObject>() { _top.transform.Find("Location").gameObject, this.transform.Find("RentalMode").gameObject };

        //name inputs delegate
        EventDelegate.Add(this.transform.Find("Name/Sprite").GetComponent<UIInput>().onSubmit, new EventDelegate.Callback(this.SetAircraftName));

		//aircraft number input delegate
		EventDelegate.Add(this.BuyModeObject.transform.Find("NbrAircraft/Sprite").GetComponent<UIInput>().onSubmit, new EventDelegate.Callback(this.SetAircraftNbr));

		//close button delegate
		EventDelegate.Add(this.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
		{
            AMPopupManager.ClosePopup();
        }));

        //buy button delegate
        if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
        {
            EventDelegate.Add(this.transform.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                OpenRentAircraft(true);
            }));

            EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ConfimationRent));

            // A fixed rental rebind of the warning YES button. OpenWarningPanel clears it and
            // re-adds its own handler each time the panel opens.
            EventDelegate.Add(_warningPopup.transform.Find("YES").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                CloseWarningPanel();
                OpenRentAircraft(false);
            }));
        }
        else
        {
            EventDelegate.Add(this.transform.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                OpenBuyAircraft(true);
            }));

            EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ConfimationAchat));
        }
        EventDelegate.Add(_warningPopup.transform.FindChild("NO").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(CloseWarningPanel));
        EventDelegate.Add(_noBtn.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ClosePopupConfirmationBuy));

        // The help button is bound only if a TutoClassic exists in the scene. It is visible only
        // for a classic aircraft the player has no license for.
        EventDelegate.Add(_ClassicHelp.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback((FindObjectOfType<TutoClassic>() as TutoClassic).Display));

        if (_classic == true && _hasLicense == false)
        {
            _ClassicHelp.SetActive(true);
        }
        else
        {
            _ClassicHelp.SetActive(false);
        }

        UILabel title = this.transform.Find("TitleIco").GetComponentInChildren<UILabel>();
		title.text += " " + _title;

        // Gross price for the current count (1 at this point), plus AM Coins times count when the
        // aircraft is classic and unlicensed.
        _Price.GetComponent<UILabel>().text = ((double)_aircraftPrice * _aircraftNbr).FormatNumberWithSpace()+ " $"+ ((_classic==true&&_hasLicense==false)?" + "+(_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace()+" AM Coins (Classic)":string.Empty);

        if (API_AM_Info.HasCargo == false)
        {
            _sliders[3].SetActive(false);
            _tirettes[3].SetActive(false);
        }

        // With no seats only the cargo slider stays; the first three sliders and their handles are
        // hidden and the top switches to the cargo picture.
        if (_nbrSieges == 0)
        {
            for (int i=0;i<3;i++)
            {
                _sliders[i].SetActive(false);
                _tirettes[i].SetActive(false);
            }

            this._top.transform.Find("Avion").gameObject.SetActive(false);
            this._top.transform.Find("Cargo").gameObject.SetActive(true);
        }

        // Called for its effect on _aircraftAmount; with the count at 1 the discount comes out 0.
        CalculReduction();

        PlaneAcquisitionTypeStaticHandler.Init(transform.Find("Slider").GetComponent<UISlider>(), true);

        AircraftConfigTools.Instance.Init(_sliders, _nbrSieges, _poidMax, _weigths, _sieges, _steps, _tirettes, _inputs);

        // The buy/rent slider is shown only when a rental offer exists; otherwise the popup stays
        // in buy mode only.
        if(rentalPlane != null)
        {
            transform.Find("Slider").gameObject.SetActive(true);

            _rentInfos[0] = rentalPlane._planeSeats.eco;
            _rentInfos[1] = rentalPlane._planeSeats.buisness;
            _rentInfos[2] = rentalPlane._planeSeats.first;
            _rentInfos[3] = rentalPlane._planeSeats.cargo;

            UISlider wslider = (UISlider)transform.Find("RentalMode/Infos/TitleDuration/ScrollDuration").GetComponent<UISlider>();
            UILabel weekTF = (UILabel)transform.Find("RentalMode/Infos/TitleDuration/ScrollDuration/Value").GetComponent<UILabel>();
            UILabel totalTF = (UILabel)transform.Find("RentalMode/Infos/TitleCout/Value").GetComponent<UILabel>();

            UILabel cautionTF = (UILabel)transform.Find("RentalMode/Infos/Caution/Value").GetComponent<UILabel>();
            UILabel rentTF = (UILabel)transform.Find("RentalMode/Infos/Loyer/Value").GetComponent<UILabel>();

            UILabel priceTF = (UILabel)transform.Find("RentalMode/Price/Value").GetComponent<UILabel>();

            PlaneAcquisitionTypeStaticHandler.InitWeekSelection(wslider, rentalPlane._contractDurationMax, rentalPlane._rentPerWeek, rentalPlane._guaranteePrice, weekTF, rentTF, totalTF);

            // The first payment shown is the guarantee plus one week of rent, for example 500 000
            // + 20 000 = 520 000 $.
            totalTF.text = (rentalPlane._guaranteePrice + rentalPlane._rentPerWeek).FormatNumberWithSpace() + " $";
            cautionTF.text = ((float)rentalPlane._guaranteePrice).FormatNumberWithSpace() + " $";
            rentTF.text = ((float)rentalPlane._rentPerWeek).FormatNumberWithSpace() + " $";
            priceTF.text = ((float)rentalPlane._guaranteePrice+(float)rentalPlane._rentPerWeek).FormatNumberWithSpace() + " $";

            if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
            {
                BuyModeObject.SetActive(false);
                LocationModeObjects.ForEach(x => x.SetActive(true));
                StartCoroutine(AircraftConfigTools.Instance.StartTirettes(_rentInfos));
            }
        }
        else
            transform.Find("Slider").gameObject.SetActive(false);

        // Checked again after the rental block, so buy mode is set up whether or not a rental
        // offer exists. The sliders are started with null rather than rental values.
        if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy)
        {
            BuyModeObject.SetActive(true);
            LocationModeObjects.ForEach(x => x.SetActive(false));
            StartCoroutine(AircraftConfigTools.Instance.StartTirettes(null));
        }

        // These subscriptions last until Close or a successful order removes them.
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += PlaneAcquisitionTypeStaticHandler_OnChangedToRental;

    }

    /// <summary>
    /// Rebinds Valider and YES to the rental path, shows the rental objects and restarts the
    /// sliders from the offer's seat values. The Unity null check on _yesBtn skips rebinding if the
    /// button is already destroyed.
    /// </summary>
    private void PlaneAcquisitionTypeStaticHandler_OnChangedToRental()
    {
        if(_yesBtn)
        {
            transform.Find("Valider").GetComponent<UIEventTrigger>().onClick.Clear();
            _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(this.transform.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                OpenRentAircraft(true);
            }));

            EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ConfimationRent));
        }
        BuyModeObject.SetActive(false);
            LocationModeObjects.ForEach(x => x.SetActive(true));

            StartCoroutine(AircraftConfigTools.Instance.StartTirettes(_rentInfos, true));
        AircraftConfigTools.Instance.EnableSeatText();
    }

    /// <summary>
    /// Reverse of the rental switch: it rebinds to the buy path and restarts the sliders from the
    /// current _sieges values, converted to floats.
    /// </summary>
    private void PlaneAcquisitionTypeStaticHandler_OnChangedToBuy()
    {
        if(_yesBtn)
        {
            transform.Find("Valider").GetComponent<UIEventTrigger>().onClick.Clear();
            _yesBtn.GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(this.transform.Find("Valider").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                OpenBuyAircraft(true);
            }));

            EventDelegate.Add(_yesBtn.GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(ConfimationAchat));
        }
         

        AircraftConfigTools.Instance.DisableSeatText();
            BuyModeObject.SetActive(true);
            LocationModeObjects.ForEach(x => x.SetActive(false));

            StartCoroutine(AircraftConfigTools.Instance.StartTirettes(_sieges.Select(x => (float)x).ToArray(), true));

    }

    /// <summary>
    /// Needs Start to have run, because it goes through _instance. It must run before the hub list
    /// arrives to change which hub is labelled.
    /// </summary>
    public static void SetNewHub(int hubId)
    {
        _instance._hubId = hubId;
        _instance.newHub = true;
    }

	/// <summary>
	/// Copies the aircraft data into fields and builds a RentalPlane when the aircraft can also be
	/// rented. It then subscribes to the buy, rent and hub responses and requests the hubs, which
	/// arrive in OnHubsRequestFinished.
	/// </summary>
	public override void InitWithParams(Hashtable hash)
	{
        if (_indicator == null)
        {
            _indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, gameObject, 1f);
        }

        APIJSON.AIRCRAFTS.Aircraft a = hash["aircraft"] as APIJSON.AIRCRAFTS.Aircraft;
        Texture2D texture = hash["planeTexture"] as Texture2D;

        _loading = true;

        // The hub key must be present: ToString on a missing entry throws. Its value is matched
        // against the first word of each hub name.
        _hubName = hash["hub"].ToString();

		BugHandler.SetCurrentPosition("Achat d'avion(Configuration)");

        _planeTexture = texture;

		_nbrSieges = a.seatsNbr;
		_poidMax = (float)a.payload;

        // For example "BOEING / 737 (CLASSIC)". The manufacturer is upper-cased, and the suffix is
        // added only for classic aircraft.
        _title = a.manufacturer.name.ToUpper()+ " / " + a.name +(a.isClassic==true?" (CLASSIC)":String.Empty);

		_aircraftPrice = a.price.final;
		_aircraftAmcoins = a.price.amcoins;
		_aircraftId = a.id;
        _aircraftCat = a.category;
        _classic = a.isClassic;
        _hasLicense = a.hasLicence;

        if (a.isAlsoAvailableForRent == true)
        {
            APIJSON.AIRCRAFTS.AircraftRetailerOffer offer = a.aircraftRetailerOffer;

            rentalPlane = new RentalPlane(offer.aircraftRetailerOfferId, new Demand(offer.seats.eco, offer.seats.bus, offer.seats.first, offer.payload), offer.rentPerWeek, offer.guaranteePrice, offer.isFullCargo, offer.contractDurationMax);
        }

        base.InitWithParams(hash);
		_loading = true;

		//Mise en place des events de réponses du serveur
		AM.API.Aircrafts.OnBuyAircraftRequestFinished += this.OnBuyingAircraftFinished;
        AM.API.Aircrafts.OnRentAircraftRequestFinished += this.OnRentingAircraftFinished;
        AM.API.Hubs.OnHubsRequestFinished += this.OnHubsRequestFinished;

        AM.API.Hubs.RequestHubs();

		_refresh = false;
		_loading = false;
        // Removed again at the end of OnHubsRequestFinished, so it only covers the hub request.
        AM.API.User.OnBadConnection += HandleOnBadConnectionHubs;

	}

	/// <summary>
	/// Fills the hub dropdown with one clickable label per hub, chooses the hub shown as selected
	/// and removes the loaders.
	/// </summary>
	void OnHubsRequestFinished(APIJSON.HUBS.HubsRequest hubsRequest)
	{
		APIJSON.HUBS.Hubs[] hubs = hubsRequest.hubs;

		GameObject grid = _hub.transform.Find("Open/ScrollView/Grid").gameObject;

		for(int i = 0; i < hubs.Length; ++i)
		{
			// This local GameObject hides the bool field of the same name; the field is reached
			// through this.newHub below.
			GameObject newHub = NGUITools.AddChild(grid, _hubNamePrefab) as GameObject;

            string rawhubName = hubs[i].name;

            // Only the first space-separated word is shown and compared. Two hubs sharing a first
            // word would look the same.
            string[] words = rawhubName.Split(new char[] { ' ' });

            newHub.GetComponent<UILabel>().text = words[0];
			// Selects the hub passed in the hashtable. Because it runs inside the loop, a later
			// match still wins over the first-hub default set at index 0.
			if(_hubName != null && _hubName == words[0])
			{
				this.SelectHub(words[0], hubs[i].id, hubs[i].category);
			}


			// Even rows switch on their first child, which gives alternating rows.
			if(i % 2 == 0)
			{
				newHub.transform.GetChild(0).gameObject.SetActive(true);
			}

			// NGUI binds the method by name, and the three parameter slots follow SelectHub's
			// order: label, id, category.
			EventDelegate action = new EventDelegate(this, "SelectHub");
			action.parameters[0].value = words[0];
			action.parameters[1].value = hubs[i].id;
			action.parameters[2].value = hubs[i].category;

			EventDelegate.Add(newHub.GetComponent<UIEventTrigger>().onClick, action);

			// With no new hub, the first hub in the list becomes the default selection and sets
			// both id and category. With a new hub, only the label of the hub whose id matches is
			// updated.
			if( i == 0 && !this.newHub)
			{
                this._hubId = hubs[i].id;
                _hubCat = hubs[i].category;
				this._hub.transform.Find("Close").GetComponentInChildren<UILabel>().text = words[0];
			}
            else if (this.newHub && _hubId == hubs[i].id)
                this._hub.transform.Find("Close").GetComponentInChildren<UILabel>().text = words[0];
		}

		grid.GetComponent<UIGrid>().Reposition();
        AMTools.DestroyIndicator(this._hub.transform.Find("LoaderPrefab").gameObject);

        if (_indicator != null)
        {
            AMTools.DestroyIndicator(_indicator.transform.parent.gameObject);
        }


        EventDelegate.Add(this._hub.transform.Find("Close").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(this.ShowHub));


        AM.API.User.OnBadConnection -= HandleOnBadConnectionHubs;
    }

	/// <summary>
	/// Opens the hub list and hides the validate button, so no order can be sent until SelectHub
	/// runs.
	/// </summary>
	public void ShowHub()
	{
		_hub.transform.Find("Close").gameObject.SetActive(false);
		_hub.transform.Find("Open").gameObject.SetActive(true);
		_validateBtn.SetActive(false);
    }

    /// <summary>
    /// Stores the chosen hub's id and category for the category check and the request, then closes
    /// the list and shows the validate button again.
    /// </summary>
    public void SelectHub(string str, int hubId, int cat)
	{
		this._hubId = hubId;
        _hubCat = cat;

        _hub.transform.Find("Open").gameObject.SetActive(false);
		_hub.transform.Find("Close").gameObject.SetActive(true);
		_hub.transform.Find("Close").GetComponentInChildren<UILabel>().text = str;

		_validateBtn.SetActive(true);
	}

	/// <summary>
	/// Unless a refresh is in progress, the error handler gets the request name "AllHubs", which it
	/// can use to retry the hub request.
	/// </summary>
	void HandleOnBadConnectionHubs()
	{
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable();

		if(!_refresh)
		{
            param.Add("Request", "AllHubs");
        }

        errorHandler.OpenError(param);
	}

    public void SetAircraftName()
	{
        _aircraftName = transform.Find("Name/Sprite").GetComponent<UIInput>().value;
	}

    /// <summary>
    /// Linear interpolation of a percentage inside count brackets. In the vector, w and x are the
    /// lower and upper count and y and z are the percentages at those bounds. For 5 aircraft the
    /// bracket is 3..7 and 1..2%: a = 1/4 = 0.25 and b = 1 − 0.75 = 0.25, giving 1.5%. One aircraft
    /// gives 0, three give 1, thirty give 6, and above 30 it jumps to a flat 10.
    /// </summary>
    private float getAircraftQuantityDiscount()
    {
        Vector4 myVector = Vector4.zero;
        float quantityDiscount = 0;
        float a = 0, b = 0;

        if (_aircraftNbr < 0)
            return 0;
        else if (_aircraftNbr <= 3)
        {
            myVector.w = 1; myVector.x = 3; myVector.y = 0; myVector.z = 1;
        }
        else if (_aircraftNbr <= 7)
        {
            myVector.w = 3; myVector.x = 7; myVector.y = 1; myVector.z = 2;
        }
        else if (_aircraftNbr <= 12)
        {
            myVector.w = 7; myVector.x = 12; myVector.y = 2; myVector.z = 3;
        }
        else if (_aircraftNbr <= 16)
        {
            myVector.w = 12; myVector.x = 16; myVector.y = 3; myVector.z =4;
        }
        else if (_aircraftNbr <= 22)
        {
            myVector.w = 16; myVector.x = 22; myVector.y = 4; myVector.z = 5;
        }
        else if (_aircraftNbr <= 30)
        {
            myVector.w = 22; myVector.x = 30; myVector.y = 5; myVector.z =  6;
        }
        else
        {
            return 10;
        }

        //y = ax + b
        a = (myVector.z - myVector.y) / (myVector.x - myVector.w);
        b = myVector.y - a * myVector.w;

        quantityDiscount = a * _aircraftNbr + b;
        quantityDiscount = Mathf.Round(quantityDiscount * 100f) / 100f;
        return quantityDiscount;
    }

    /// <summary>
    /// Same interpolation over the total amount in dollars, giving 0–10% up to 7.5 billion and a
    /// flat 10 above. For 250 000 000, the 225M..487M bracket gives 1 + 25/262 ≈ 1.095, which
    /// rounds to 1.1.
    /// </summary>
    private float getAircraftPriceDiscount()
    {
        Vector4 myVector = Vector4.zero;
        float priceDiscount = 0;
        float a = 0, b = 0;

        if(_aircraftAmount <= 225000000)
        {
            myVector.w = 1; myVector.x = 225000000; myVector.y = 0; myVector.z = 1;
        }
        else if (_aircraftAmount <= 487000000)
        {
            myVector.w = 225000000; myVector.x = 487000000; myVector.y = 1; myVector.z = 2;
        }
        else if (_aircraftAmount <= 750000000)
        {
            myVector.w = 487000000; myVector.x = 750000000; myVector.y = 2; myVector.z = 3;
        }
        else if (_aircraftAmount <= 1050000000)
        {
            myVector.w = 750000000; myVector.x = 1050000000; myVector.y = 3; myVector.z = 4;
        }
        else if (_aircraftAmount <= 1425000000)
        {
            myVector.w = 1050000000; myVector.x = 1425000000; myVector.y = 4; myVector.z = 5;
        }
        else if (_aircraftAmount <= 2250000000)
        {
            myVector.w = 1425000000; myVector.x = 2250000000; myVector.y = 5; myVector.z = 6;
        }
        else if (_aircraftAmount <= 3150000000)
        {
            myVector.w = 2250000000; myVector.x = 3150000000; myVector.y = 6; myVector.z = 7;
        }
        else if (_aircraftAmount <= 4800000000)
        {
            myVector.w = 3150000000; myVector.x = 4800000000; myVector.y = 7; myVector.z = 8;
        }
        else if (_aircraftAmount <= 6000000000)
        {
            myVector.w = 4800000000; myVector.x = 6000000000; myVector.y = 8; myVector.z = 9;
        }
        else if (_aircraftAmount <= 7500000000)
        {
            myVector.w = 6000000000; myVector.x = 7500000000; myVector.y = 9; myVector.z = 10;
        }
        else
        {
            return 10;
        }

        //y = ax + b
        a = (myVector.z - myVector.y) / (myVector.x - myVector.w);
        b = myVector.y - a * myVector.w;

        priceDiscount = a * (float)_aircraftAmount + b;
        priceDiscount = Mathf.Round(priceDiscount * 100f) / 100f;
        return priceDiscount;

    }

    /// <summary>
    /// The larger of the two discounts counts fully and the smaller counts half. The sum is rounded
    /// to two decimals and capped at AircraftBuyingList.maxDiscount. For example, 5 aircraft at 50
    /// 000 000 give 1.5 + 1.1/2 = 2.05%, and the total is 250 000 000 × 0.9795 = 244 875 000.
    /// </summary>
    private float CalculReduction()
    {
        float maxDiscount = AircraftBuyingList.maxDiscount;
        float discountPercent = 0;

        _aircraftAmount = _aircraftPrice * _aircraftNbr;

        float quantityDiscount = getAircraftQuantityDiscount();
        // A single aircraft gets no price discount, and its quantity discount is also 0, so its
        // discount is always 0.
        float priceDiscount = _aircraftNbr>1? getAircraftPriceDiscount():0;

        if (quantityDiscount > priceDiscount)
        {
            discountPercent = quantityDiscount + priceDiscount / 2;
        }
        else
        {
            discountPercent = priceDiscount + quantityDiscount / 2;
        }

        discountPercent = Mathf.Round(discountPercent * 100f) / 100f;

        if (discountPercent > maxDiscount)
            discountPercent = maxDiscount;

        print("discountRate = " + discountPercent);

        _aircraftAmount = _aircraftPrice * _aircraftNbr * (1 - discountPercent / 100);

        return discountPercent;

    }

    /// <summary>
    /// Reads the count input. Unparsable text makes TryParse yield 0, which is clamped to 1, and
    /// values above 30 are clamped to 30 and written back, so "45" becomes 30. It then reprices and
    /// refreshes the price and reduction labels.
    /// </summary>
    public void SetAircraftNbr()
	{
		int.TryParse(transform.Find("BuyMode/NbrAircraft/Sprite").GetComponent<UIInput>().value, out _aircraftNbr);

		if(_aircraftNbr < 1)
		{
			transform.Find("BuyMode/NbrAircraft/Sprite").GetComponent<UIInput>().value = "1";
			_aircraftNbr = 1;
		}
		else if(_aircraftNbr > 30)
		{
			transform.Find("BuyMode/NbrAircraft/Sprite").GetComponent<UIInput>().value = "30";
			_aircraftNbr = 30;
		}

        discountRate = CalculReduction();

        if (_classic == true&&_hasLicense==false)
        {
            _ClassicHelp.SetActive(true);
        }
        else
        {
            _ClassicHelp.SetActive(false);
        }

        // The reduction text is shown only for more than one aircraft, because one aircraft always
        // has 0%.
        if(_aircraftNbr > 1)
        {
            _Price.GetComponent<UILabel>().text = _aircraftAmount.FormatNumberWithSpace() + " $ " + ((_classic == true && _hasLicense == false) ? " + " + (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace() + " AM Coins (Classic)" : String.Empty);
            _Reduction.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Reduction").Replace("#PERCENT", discountRate.ToString() );
        }
        else
        {
            _Price.GetComponent<UILabel>().text = _aircraftAmount.FormatNumberWithSpace() + " $"+ ((_classic == true && _hasLicense == false) ? " + " + (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace() + " AM Coins (Classic)" : String.Empty);
            _Reduction.GetComponent<UILabel>().text = String.Empty;
        }

	}

    /// <summary>
    /// With checkCat true and a hub category below the aircraft's, it opens the warning instead;
    /// the warning's YES calls back here with checkCat false to skip the check. Otherwise it fills
    /// the confirmation popup with the discounted total, any AM Coins and the count and title.
    /// </summary>
    public void OpenBuyAircraft(bool checkCat = true)
    {
        print("hub cat : " + _hubCat.ToString() + " // avion cat : " + _aircraftCat.ToString());

        if (_hubCat < _aircraftCat && checkCat == true)
        {
            OpenWarningPanel(true);
        }
        else
        {
            _buyPopup.GetComponent<TweenScale>().PlayForward();

            string newstring = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price").Replace("#AIRCRAFTPRICE", "\n"+_aircraftAmount.FormatNumberWithSpace() );
            if (_aircraftAmcoins > 0&&_hasLicense==false)
            {
                newstring+= ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price2").Replace("#AMCOINS", (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace());
            }
            _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = newstring;

            string text = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Action").Replace("#AIRCRAFTNBR", _aircraftNbr.ToString());
            text = text.Replace("#TITLE", _title);

            _buyPopup.SetActive(true);

            _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = text;
        }
    }

    /// <summary>
    /// Rental version of OpenBuyAircraft. The price shown is the guarantee plus one week of rent,
    /// so it uses rentalPlane and needs a rental offer.
    /// </summary>
    public void OpenRentAircraft(bool checkCat = true)
    {
        if (_hubCat < _aircraftCat && checkCat == true)
        {
            OpenWarningPanel(false);
        }
        else
        {
            _buyPopup.GetComponent<TweenScale>().PlayForward();

            string newstring = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price").Replace("#AIRCRAFTPRICE", "\n" + (rentalPlane._guaranteePrice + rentalPlane._rentPerWeek).FormatNumberWithSpace() );
            if (_aircraftAmcoins > 0&&_hasLicense==false)
            {
                newstring+= ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price2").Replace("#AMCOINS", (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace());
            }
            _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = newstring;

            string text;

            // A week selection of 0 uses the unlimited-contract text, and its week count is the
            // static maximum contract duration.
            if (PlaneAcquisitionTypeStaticHandler.currentWeekSelection == 0)
            {
                text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/BuyPanel/ActionUnlimited").Replace("#AIRCRAFTNBR", _aircraftNbr.ToString());
            }
            else
            {
                text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/BuyPanel/Action").Replace("#AIRCRAFTNBR", _aircraftNbr.ToString());
            }
            text = text.Replace("#TITLE", _title);
            if (PlaneAcquisitionTypeStaticHandler.currentWeekSelection == 0)
            {
                text = text.Replace("#WEEKNBR", PlaneAcquisitionTypeStaticHandler.maxDurationContractStatic.ToString());
            }
            else
            {
                text = text.Replace("#WEEKNBR", PlaneAcquisitionTypeStaticHandler.currentWeekSelection.ToString());
            }

            _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = text;

            _buyPopup.SetActive(true);
        }

    }

    /// <summary>
    /// Clears the YES handlers before adding the one for this mode, so only one continuation runs;
    /// NO keeps the CloseWarningPanel binding made in SetParameters.
    /// </summary>
    private void OpenWarningPanel(bool isBuy)
    {
        _warningPopup.GetComponent<TweenScale>().PlayForward();

        _warningPopup.transform.Find("YES").gameObject.SetActive(true);
        _warningPopup.transform.Find("NO").gameObject.SetActive(true);

        _warningPopup.transform.FindChild("YES").GetComponent<UIEventTrigger>().onClick.Clear();

        if (isBuy)
        {
            _warningPopup.transform.FindChild("Action").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/WarningPanel/ActionBuy");
            EventDelegate.Add(_warningPopup.transform.FindChild("YES").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                CloseWarningPanel();
                OpenBuyAircraft(false);
            }));
        }          
        else
        {
            _warningPopup.transform.FindChild("Action").GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/WarningPanel/ActionRent");
            EventDelegate.Add(_warningPopup.transform.FindChild("YES").GetComponent<UIEventTrigger>().onClick, new EventDelegate.Callback(() =>
            {
                CloseWarningPanel();
                OpenRentAircraft(false);
            }));
        }
    }

    private void CloseWarningPanel()
    {
        _warningPopup.transform.Find("YES").gameObject.SetActive(false);
        _warningPopup.transform.Find("NO").gameObject.SetActive(false);
        _warningPopup.GetComponent<TweenScale>().PlayReverse();
    }

	/// <summary>
	/// Swaps the YES/NO buttons for the loader so the order cannot be sent twice. It sends the buy
	/// request with the current count, name, _sieges and hub. The reply arrives in
	/// OnBuyingAircraftFinished.
	/// </summary>
	public void ConfimationAchat()
	{
		_loadSprite.SetActive(true);
		_yesBtn.SetActive(false);
		_noBtn.SetActive(false);

        // A mean ping above 7 starts the slow-connection timer. The response handler stops it if
        // the reply comes first.
        if (API_AM_NETWORK.GetMeanPingTime() >7f)
        {
            waitConnectionRoutine = WaitRequest();
            StartCoroutine(waitConnectionRoutine);
        }

        AM.API.Aircrafts.RequestBuyAircraft(_aircraftId, _aircraftNbr, _aircraftName, _sieges, _hubId);

        AM.API.User.OnBadConnection += HandleOnBadConnectionAchat;
	}

    /// <summary>
    /// Same flow as ConfimationAchat for a rental. It sends the offer id and the selected week
    /// count, and the reply arrives in OnRentingAircraftFinished.
    /// </summary>
    public void ConfimationRent()
    {
        _loadSprite.SetActive(true);
        _yesBtn.SetActive(false);
        _noBtn.SetActive(false);

        if (API_AM_NETWORK.GetMeanPingTime() > 7f)
        {
            waitConnectionRoutine = WaitRequest();
            StartCoroutine(waitConnectionRoutine);
        }

        AM.API.Aircrafts.RequestRentAircraft(rentalPlane._aircraftRetailerOfferId, _aircraftName, PlaneAcquisitionTypeStaticHandler.currentWeekSelection, _hubId);

        // A rental connection failure also goes to HandleOnBadConnectionAchat, so the retry
        // parameters it builds are the buy ones.
        AM.API.User.OnBadConnection += HandleOnBadConnectionAchat;
    }

    /// <summary>
    /// Holds the running WaitRequest so the response handlers can stop it; WaitRequest resets it to
    /// null when it ends.
    /// </summary>
    IEnumerator waitConnectionRoutine = null;

    /// <summary>
    /// After 4 seconds with the ping still above 7, or after 7 seconds in total otherwise, it hides
    /// the price and action texts and shows the connection error. This happens unless a response
    /// handler stopped the routine first.
    /// </summary>
    private IEnumerator WaitRequest()
    {
        yield return new WaitForSeconds(4f);

        if(API_AM_NETWORK.GetMeanPingTime() >7)
        {
            GameObject error = _buyPopup.transform.Find("ErrorConnection").gameObject;
            _buyPopup.transform.FindChild("Price").gameObject.SetActive(false);
            _buyPopup.transform.FindChild("Action").gameObject.SetActive(false);
            error.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Error");
        }
        else
        {
            yield return new WaitForSeconds(3f);

            GameObject error = _buyPopup.transform.Find("ErrorConnection").gameObject;
            _buyPopup.transform.FindChild("Price").gameObject.SetActive(false);
            _buyPopup.transform.FindChild("Action").gameObject.SetActive(false);
            error.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Error");
        }

        waitConnectionRoutine = null;
    }

    /// <summary>
    /// Plays the close tween and resets the popup once the tween's duration has passed.
    /// </summary>
    public void ClosePopupConfirmationBuy()
    {
		_buyPopup.GetComponent<TweenScale>().PlayReverse();

		StartCoroutine(DisableBuyingPopup(_buyPopup.GetComponent<UITweener>().duration));
	}

    /// <summary>
    /// Status 0 means failure: it shows an error and closes the confirmation after 1.5 seconds. On
    /// success it refreshes the agenda and finances and stores the returned events. One event goes
    /// to the waiting list as a new delivery; any other count is passed to FinishLastDelivery. It
    /// then drops the mode handlers and closes every popup.
    /// </summary>
    private void OnBuyingAircraftFinished(APIJSON.AIRCRAFTS.BoughtAircraft boughtAircraft)
	{
        Debug.Log(boughtAircraft);


        if (waitConnectionRoutine != null)
            StopCoroutine(waitConnectionRoutine);

		if(boughtAircraft.status == 0)
		{
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");

            _loadSprite.SetActive(false);

			GameObject error = _buyPopup.transform.Find("Error").gameObject;
            // A message containing "notEnoughMoney" gets the localized text; any other failure
            // shows the server's full error message.
            if (boughtAircraft.message.Contains("notEnoughMoney"))
            {
                error.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Error2");
            }
            else
            {
                error.GetComponent<UILabel>().text = boughtAircraft.fullErrorMessage;
            }

            error.SetActive(true);

            StartCoroutine(CloseConfirmationPopup());
		}
		else
		{

            AM.API.Agenda.RequestEndedAgendaEvents();
            AM.API.Finance.RequestResources();

            DateTime localTime = boughtAircraft.GetInGameDateTime();

            API_AM_Info.lastEventNode = boughtAircraft.events;

            API_AM_Info.lastEventServerDate = localTime;

            Debug.Log(boughtAircraft.events[0].id);

            if (boughtAircraft.events.Length == 1)
            {
                // The newHub flag travels with the event id, so the waiting list knows the
                // aircraft is headed to a hub set by SetNewHub.
                WaitingListMover.instance.AddToAvionNewHub(boughtAircraft.events[0].id, newHub);
                if (!WaitingListMover.instance.isOpened)
                    WaitingListMover.instance.OpenDrawer();
                AM.API.WaitingList.RefreshWaitingList();
                WaitingListMover.instance.showDetailPanel = true;
            }
            else
            {
                WaitingListMover.FinishLastDelivery(API_AM_Info.lastEventNode, API_AM_Info.lastEventServerDate);
            }

            PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
            PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
            AMPopupManager.CloseAllPopupWithoutAnimation(true);
        }

        // Runs on both branches, so the bad-connection handler covers one request only.
        AM.API.User.OnBadConnection -= HandleOnBadConnectionAchat;

    }

    /// <summary>
    /// Same outcome handling as OnBuyingAircraftFinished, except that a success does not request
    /// the ended agenda events.
    /// </summary>
    private void OnRentingAircraftFinished(APIJSON.AIRCRAFTS.RentedAircraft rentedAircraft)
    {
        if (waitConnectionRoutine != null)
            StopCoroutine(waitConnectionRoutine);

        if (rentedAircraft.status == 0)
        {
            AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");

            _loadSprite.SetActive(false);

            GameObject error = _buyPopup.transform.Find("Error").gameObject;
            if (rentedAircraft.message.Contains("notEnoughMoney"))
            {
                error.GetComponent<UILabel>().text = ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Error2");
            }
            else
            {
                error.GetComponent<UILabel>().text = rentedAircraft.fullErrorMessage;
            }

            error.SetActive(true);

            StartCoroutine(CloseConfirmationPopup());
        }
        else
        {
            AM.API.Finance.RequestResources();

            DateTime localTime = rentedAircraft.GetInGameDateTime();

            API_AM_Info.lastEventNode = rentedAircraft.events;

            API_AM_Info.lastEventServerDate = localTime;

            if (rentedAircraft.events.Length == 1)
            {
                WaitingListMover.instance.AddToAvionNewHub(rentedAircraft.events[0].id, newHub);
                if (!WaitingListMover.instance.isOpened)
                    WaitingListMover.instance.OpenDrawer();
                AM.API.WaitingList.RefreshWaitingList();
                WaitingListMover.instance.showDetailPanel = true;
            }
            else
            {
                WaitingListMover.FinishLastDelivery(API_AM_Info.lastEventNode, API_AM_Info.lastEventServerDate);
            }

            PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
            PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
            AMPopupManager.CloseAllPopupWithoutAnimation(true);
        }

        AM.API.User.OnBadConnection -= HandleOnBadConnectionAchat;

    }

    /// <summary>
    /// Gives the player 1.5 seconds to read the error before the confirmation popup closes.
    /// </summary>
    private IEnumerator CloseConfirmationPopup()
    {
        yield return new WaitForSeconds(1.5f);
		this.ClosePopupConfirmationBuy();
    }


    /// <summary>
    /// Unless a refresh is in progress, it passes the full buy request to the error handler,
    /// including aircraft id, count, name, _sieges and hub, so the order can be sent again.
    /// </summary>
    void HandleOnBadConnectionAchat()
    {
		ErrorHandler errorHandler = MainRouter.ErrorHandler;
		Hashtable param = new Hashtable();

		if(!_refresh)
		{
            param.Add("Request", "AchatAvion");
            param.Add("aircraftId", _aircraftId);
            param.Add("quantity", _aircraftNbr);
            param.Add("name", _aircraftName);
            param.Add("values", _sieges);
            param.Add("hubId", _hubId);
        }

        errorHandler.OpenError(param);
    }

    /// <summary>
    /// Removes every subscription made in SetParameters, InitWithParams and the confirmations, so
    /// responses that arrive after closing do not reach this popup.
    /// </summary>
    public override void Close()
	{
		BugHandler.SetCurrentPosition("Achat d'avion(Liste des avions)");

        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
        AM.API.Aircrafts.OnBuyAircraftRequestFinished -= this.OnBuyingAircraftFinished;
        AM.API.Aircrafts.OnRentAircraftRequestFinished -= this.OnRentingAircraftFinished;
        AM.API.Hubs.OnHubsRequestFinished -= this.OnHubsRequestFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionHubs;
        AM.API.User.OnBadConnection -= HandleOnBadConnectionAchat;
    }
   
    /// <summary>
    /// Waits for the close tween and then restores the popup to its first state: error hidden,
    /// loader off, YES/NO back and the popup inactive.
    /// </summary>
    private IEnumerator DisableBuyingPopup(float duration)
	{
		yield return new WaitForSeconds(duration);
        _buyPopup.transform.Find("Error").gameObject.SetActive(false);
        _loadSprite.SetActive(false);
		_yesBtn.SetActive(true);
		_noBtn.SetActive(true);
		_buyPopup.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the price and confirmation texts in the new language from the stored values. For
	/// more than one aircraft the reduction sentence is put into the price label itself.
	/// </summary>
	void LocalizeEvent()
	{
        if (_aircraftNbr > 1)
        {
            _Price.GetComponent<UILabel>().text = _aircraftAmount.FormatNumberWithSpace() + " $ " + ScriptLocalization.Get("Popup/PopupAchatAvionsSetting/Reduction").Replace("#PERCENT", discountRate.ToString()) + ((_classic == true && _hasLicense == false) ? " + " + (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace() + " AM Coins (Classic)" : String.Empty);
        }
        else
        {
            _Price.GetComponent<UILabel>().text = _aircraftAmount.FormatNumberWithSpace() + " $" + ((_classic == true && _hasLicense == false) ? " + " + (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace() + " AM Coins (Classic)" : String.Empty);
        }

        string newstring = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price").Replace("#AIRCRAFTPRICE", _aircraftAmount.FormatNumberWithSpace() );
        if (_aircraftAmcoins > 0)
        {
            newstring += ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Price2").Replace("#AMCOINS", (_aircraftAmcoins * _aircraftNbr).FormatNumberWithSpace());
        }
        _buyPopup.transform.FindChild("Price").GetComponent<UILabel>().text = newstring;

        string text = ScriptLocalization.Get("Popup/PopupTuto17/BuyPanel/Action").Replace("#AIRCRAFTNBR", _aircraftNbr.ToString());
        text = text.Replace("#TITLE", _title);

        _buyPopup.transform.FindChild("Action").GetComponent<UILabel>().text = text; 
    }

    /// <summary>
    /// Pairs with the subscription in Start, so a destroyed popup no longer receives language
    /// changes.
    /// </summary>
    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
    }

}
