/*
 * Drives one aircraft card in the purchase list: it fills labels from an API aircraft record,
 * shows buy or rental pricing, and loads the aircraft picture through the shared texture cache.
 * Awake resolves the child objects that Init later writes to, and Initialisation activates the
 * card before calling Init so that Awake has run first. Texture loading is asynchronous: on a
 * cache miss the card subscribes to the static cache event, takes the first texture whose name
 * matches its own key, and unsubscribes then or on destroy.
 */
using System;
using UnityEngine;

public class AircraftBuyingElement : MonoBehaviour
{
	public int _category;
	public string _name;
	public int _rayon;
	public int _vitesse;
	public int _sieges;
	public int _priceVal;
	public double _chargeUt;
	public bool _isInLineRange;
	public bool _isInCategory;
	public bool _isInAcquisionType;
	public bool _unlocked;
	public double _conso;
	public UILabel _durration;
	public GameObject lockObj;
	public UIEventTrigger goToResearchEvent;
	private GameObject _title;
	private GameObject _carac;
	private GameObject _price;
	private GameObject _texture;
	private GameObject _rentalPrice;
	private int _amc;
	private int _id;
	private APIJSON.AIRCRAFTS.Aircraft _save;
	private string itemName;
	public GameObject ClassicHelp;
	public UILabel labelClassic;
	public UIWidget myWidget;
	public GameObject parent;
	/// <summary>
	/// Shared by all cards and looked up only once, by the first card to wake; Init wires the
	/// classic-aircraft help button to its Display method.
	/// </summary>
	private static TutoClassic tuto;
	public RentalPlane rental;
	private void Awake()
	{
		this._title = base.transform.FindChild("Parent/Title").gameObject;
		this._carac = base.transform.FindChild("Parent/Carac").gameObject;
		this._price = base.transform.FindChild("Parent/Price").gameObject;
		// The rental price block is not looked up during the tutorial, so _rentalPrice stays null
		// there; DisplayBuyMode and Init both guard against that.
		if (!API_AM_Info._isInTuto)
		{
			this._rentalPrice = base.transform.FindChild("Parent/PriceLocation").gameObject;
		}
		this._texture = base.transform.FindChild("Parent/Texture").gameObject;
		// Filter flags start true, so a new card counts as matching every filter until other code
		// clears them.
		this._isInCategory = true;
		this._isInLineRange = true;
		this._isInAcquisionType = true;
		if (AircraftBuyingElement.tuto == null)
		{
			AircraftBuyingElement.tuto = UnityEngine.Object.FindObjectOfType<TutoClassic>();
		}
	}
	private void Init(APIJSON.AIRCRAFTS.Aircraft aircraft)
	{
		this._id = aircraft.id;
		this._amc = aircraft.price.amcoins;
		this._unlocked = aircraft.unlocked;
		this._save = aircraft;
		this._name = aircraft.name;
		this._rayon = aircraft.range;
		this._vitesse = aircraft.speed;
		this._sieges = aircraft.seatsNbr;
		this._chargeUt = aircraft.payload;
		this._category = aircraft.category;
		this._conso = aircraft.consumption;
		this._priceVal = aircraft.price.final;
		this._carac.transform.Find("Rayon").GetChild(0).GetComponentInChildren<UILabel>().text = this._rayon + " KM";
		this._carac.transform.Find("Conso").GetChild(0).GetComponentInChildren<UILabel>().text = this._conso + " L/KM";
		this._carac.transform.Find("Vitesse").GetChild(0).GetComponentInChildren<UILabel>().text = this._vitesse + " KM/H";
		// A seat count of zero marks a cargo aircraft: the row title changes to the cargo text and
		// shows the payload instead of a seat number.
		if (this._sieges == 0)
		{
			this._carac.transform.Find("Sieges").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/BuyingAircraftPrefab/Carac/Cargo");
			this._carac.transform.Find("Sieges").GetChild(0).GetComponentInChildren<UILabel>().text = this._chargeUt.ToString();
		}
		else
		{
			this._carac.transform.Find("Sieges").GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Prefab/BuyingAircraftPrefab/Carac/Sieges");
			this._carac.transform.Find("Sieges").GetChild(0).GetComponentInChildren<UILabel>().text = this._sieges.ToString();
		}
		this._title.GetComponentInChildren<UILabel>().text = aircraft.manufacturer.name.ToUpper() + "\n" + this._name;
		this._price.GetComponentInChildren<UILabel>().text = AMTools.FormatNumberWithSpace(this._priceVal, false, false) + " $";
		this._title.GetComponent<UISprite>().spriteName = "cat" + aircraft.category;
		// Only classic aircraft the player holds no licence for show the help block, whose text
		// puts the amcoins price where the #PRICE token was.
		if (aircraft.isClassic && !aircraft.hasLicence)
		{
			this.ClassicHelp.SetActive(true);
			EventDelegate.Add(this.ClassicHelp.GetComponentInChildren<UIEventTrigger>().onClick, new EventDelegate.Callback(AircraftBuyingElement.tuto.Display));
			this.labelClassic.text = I2.Loc.ScriptLocalization.Get("Prefab/BuyingAircaftPrefab/Classic/Label").Replace("#PRICE", aircraft.price.amcoins.ToString());
		}
		// rental stays null when no rent offer exists, and DisplayRentalMode uses that null to
		// show the card as locked.
		if (!API_AM_Info._isInTuto && aircraft.isAlsoAvailableForRent)
		{
			APIJSON.AIRCRAFTS.AircraftRetailerOffer aircraftRetailerOffer = aircraft.aircraftRetailerOffer;
			this.rental = new RentalPlane(aircraftRetailerOffer.aircraftRetailerOfferId, new Demand(aircraftRetailerOffer.seats.eco, aircraftRetailerOffer.seats.bus, aircraftRetailerOffer.seats.first, aircraftRetailerOffer.payload), aircraftRetailerOffer.rentPerWeek, aircraftRetailerOffer.guaranteePrice, aircraftRetailerOffer.isFullCargo, aircraftRetailerOffer.contractDurationMax);
			this._rentalPrice.transform.Find("LabelCaution").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this.rental._guaranteePrice, false, false) + " $";
			this._rentalPrice.transform.Find("PriceLoyer/LabelLoyer").GetComponent<UILabel>().text = string.Concat(new string[]
			{
				"+ ",
				AMTools.FormatNumberWithSpace(this.rental._rentPerWeek, false, false),
				"$ ",
				I2.Loc.ScriptLocalization.Get("Popup/PopupAchatAvionsList/Rent")
			});
		}
		// Display mode follows the global acquisition type as it is when the card is initialised.
		if (PlaneAcquisitionTypeStaticHandler.planeAcquisitionType == PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental)
		{
			this.DisplayRentalMode();
		}
		else
		{
			this.DisplayBuyMode();
		}
		this.LoadTexture(aircraft.image.hd);
	}
	/// <summary>
	/// The cache key is the last two path segments joined by '-', cut at the first '?', with ".png"
	/// added unless "png" already appears: "a/b/c.jpg?v=1" becomes "b-c.jpg.png". The URL must
	/// contain at least one '/', or indexing array.Length - 2 fails.
	/// </summary>
	public void LoadTexture(string url)
	{
		string text = url;
		text = WWW.UnEscapeURL(text);
		string[] array = text.Split(new char[]
		{
			'/'
		});
		text = array[array.Length - 2] + "-" + array[array.Length - 1];
		string[] array2 = text.Split(new char[]
		{
			'?'
		});
		if (array2[0].Contains("png"))
		{
			text = array2[0];
		}
		else
		{
			text = array2[0] + ".png";
		}
		this.itemName = text;
		Texture2D mainTexture;
		if (CacheHandler.IsItemExisting(text, out mainTexture))
		{
			this._texture.GetComponent<UITexture>().mainTexture = mainTexture;
		}
		else
		{
			// The handler is static and shared by every card, so many cards can be subscribed at
			// once; each one filters by its own itemName in CheckForPlane.
			CacheHandler.OnTextureCached += new CacheHandler.OnTextureCachedHandler(this.CheckForPlane);
			CacheHandler.AddToCache(url, text, false, true);
		}
	}
	/// <summary>
	/// Unsubscribing only on a matching name keeps the card listening while other cards' textures
	/// arrive.
	/// </summary>
	public void CheckForPlane(string name, Texture2D texture)
	{
		if (name == this.itemName)
		{
			this._texture.GetComponent<UITexture>().mainTexture = texture;
			CacheHandler.OnTextureCached -= new CacheHandler.OnTextureCachedHandler(this.CheckForPlane);
		}
	}
	/// <summary>
	/// Removes the subscription when the card is destroyed before its texture arrives, so the
	/// static event keeps no handler for this card.
	/// </summary>
	private void OnDestroy()
	{
		CacheHandler.OnTextureCached -= new CacheHandler.OnTextureCachedHandler(this.CheckForPlane);
	}
	public void Initialisation(APIJSON.AIRCRAFTS.Aircraft aircraft)
	{
		// Activating first makes Unity run Awake on a card that starts inactive, which fills the
		// child references Init depends on.
		base.gameObject.SetActive(true);
		this.Init(aircraft);
	}
	public void OpenAircraftBuyingParameter()
	{
		// Passes the saved API record and the currently shown picture; the cast gives null if the
		// texture is not a Texture2D.
		AircraftBuyingList.OpenAircraftBuyingParameter(this._save, this._texture.GetComponent<UITexture>().mainTexture as Texture2D);
	}
	public void DisplayRentalMode()
	{
		// Without a rental offer, the card keeps its purchase price and shows the lock, but hides
		// its BackgroundR_D child.
		if (this.rental == null)
		{
			this._price.SetActive(true);
			this._rentalPrice.SetActive(false);
			this.lockObj.SetActive(true);
			this.lockObj.transform.Find("BackgroundR_D").gameObject.SetActive(false);
		}
		else
		{
			this._price.SetActive(false);
			this._rentalPrice.SetActive(true);
			this.lockObj.SetActive(false);
			this.lockObj.transform.Find("BackgroundR_D").gameObject.SetActive(true);
		}
	}
	public void DisplayBuyMode()
	{
		if (this._price != null)
		{
			this._price.SetActive(true);
		}
		if (!API_AM_Info._isInTuto && this._rentalPrice != null)
		{
			this._rentalPrice.SetActive(false);
		}
		// In buy mode the lock and its BackgroundR_D child both follow _unlocked, so only locked
		// aircraft show them.
		if (!this._unlocked)
		{
			this.lockObj.SetActive(true);
			this.lockObj.transform.Find("BackgroundR_D").gameObject.SetActive(true);
		}
		else
		{
			this.lockObj.SetActive(false);
			this.lockObj.transform.Find("BackgroundR_D").gameObject.SetActive(false);
		}
	}
}
