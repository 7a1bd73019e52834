/*
 * Shows one aircraft's details in a popup and handles selling or returning it. InitWithParams
 * picks an id and calls one of the opening methods, which show a loading indicator and request the
 * aircraft. OnDetailAircraftRequestFinished then stores the returned profile in currentAircraft
 * and fills the widgets from it. Flag and plane pictures come from CacheHandler either at once or
 * later through the CheckFor callbacks, matched by cached file names. A sale runs
 * OpenSellAircraft, then ConfirmationVente, then OnSellingAircraftFinished, while WaitRequest
 * shows a connection message when the ping stays high; Close removes the API and cache handlers,
 * and LocalizeEvent redraws texts after a language change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using APIJSON.AIRCRAFTS;
using UnityEngine;
        
/// <summary>
/// Popup behaviour built on AMPopup; _indicator, _loading, _loadingContainer and PrefabLoading are
/// inherited and used by the openers and the reply handler.
/// </summary>
public class AircraftDetailUpdater : AMPopup {

	/// <summary>
	/// Header widget whose UISprite shows the category icon; its Title child holds the name label
	/// and the Flag texture.
	/// </summary>
	[SerializeField]
	private GameObject titleIco;

	[SerializeField]
	private GameObject ageAvion;

	[SerializeField]
	private GameObject cargo;

	[SerializeField]
	private GameObject chargeUtile;

	[SerializeField]
	private GameObject dateAchat;

	[SerializeField]
	private GameObject heuresVol;

	[SerializeField]
	private GameObject nombreVols;

	/// <summary>
	/// Holds the UITexture that gets the plane picture, either straight from cache or later from
	/// CheckForPlaneTexture.
	/// </summary>
	[SerializeField]
	private GameObject planeTexture;

	[SerializeField]
	private GameObject prixAchat;

	[SerializeField]
	private GameObject rentabilite;

	[SerializeField]
	private GameObject resultatCumule;

	[SerializeField]
	private GameObject sieges;

	[SerializeField]
	private GameObject utilization;

	[SerializeField]
	private GameObject venteAvion;

	[SerializeField]
	private GameObject reconfigAvion;

	/// <summary>
	/// Confirmation panel for the sale; its Action, Price, Error and ErrorConnection children are
	/// looked up by name, and its TweenScale opens and closes it.
	/// </summary>
	[SerializeField]
	private GameObject sellPanel;

	/// <summary>
	/// Spinner shown while a sale request is pending, hidden again on failure or when the panel
	/// resets.
	/// </summary>
	[SerializeField]
	private GameObject loadSprite;

	[SerializeField]
	private GameObject yesBtn;

	[SerializeField]
	private GameObject noBtn;

	/// <summary>
	/// Aircraft id sent to the detail and sale requests and reused for the flights popup and error
	/// dialogs.
	/// </summary>
	private int id;

	/// <summary>
	/// Set only by the two-argument string opener and reset to null once the details are drawn.
	/// </summary>
	private string lineID;

	/// <summary>
	/// Last started instance, read by the static UpdateUse.
	/// </summary>
	private static AircraftDetailUpdater instance;

	/// <summary>
	/// Cache key of the awaited plane picture; CheckForPlaneTexture ignores cache events for other
	/// names.
	/// </summary>
	private string cachedPlaneTextureName;

	private string cachedFlagTextureName;

	/// <summary>
	/// Running WaitRequest routine, kept so a sale reply can stop it; WaitRequest sets it back to
	/// null when it ends.
	/// </summary>
	private IEnumerator waitConnectionRoutine;

	/// <summary>
	/// Profile from the last detail reply; it stays null until the first reply, which is why
	/// LocalizeEvent checks it.
	/// </summary>
	private AircraftProfile currentAircraft;

	/// <summary>
	/// Formatted age number kept so LocalizeEvent can rebuild the label with the new unit word.
	/// </summary>
	private string aircraftAge;

	private int totalSieges;

	/// <summary>
	/// In-game date from the detail reply, turned into a timestamp by GoToFlights.
	/// </summary>
	private DateTime currentDate;
    private static EventDelegate.Callback ams;

	/// <summary>
	/// Registers as the static instance and follows language changes until OnDestroy.
	/// </summary>
	private void Start() {
		instance = this;
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	/// <summary>
	/// Wires the buttons: sale, reconfigure, flights and planning under Plane, the Yes/No buttons
	/// of the sell panel, and Close, which closes the top popup through AMPopupManager.
	/// </summary>
	public override void SetParameters () {
		base.SetParameters();

		this._loadingContainer = this.gameObject;
		
		EventDelegate.Add(transform.Find("Plane/Vente-Rendre").GetComponent<UIEventTrigger>().onClick, this.OpenSellAircraft);
		EventDelegate.Add(transform.Find("Plane/Reconfigurer").GetComponent<UIButton>().onClick, this.GoToReconfig);
		EventDelegate.Add(transform.Find("Plane/Flights").GetComponent<UIButton>().onClick, this.GoToFlights);
		EventDelegate.Add(transform.Find("Plane/Planning").GetComponent<UIButton>().onClick, this.GoToPlanning);
		
		EventDelegate.Add(noBtn.GetComponent<UIEventTrigger>().onClick, this.ClosePopupConfirmationSell);
		EventDelegate.Add(yesBtn.GetComponent<UIEventTrigger>().onClick, this.ConfirmationVente);
		
		EventDelegate.Add(transform.Find("Close").GetComponent<UIEventTrigger>().onClick, delegate() {
			AMPopupManager.ClosePopup();
		});
	}

	/// <summary>
	/// Accepts either an int under intid or id, or a numeric string under stringid with an optional
	/// lineID.
	/// </summary>
	public override void InitWithParams (Hashtable hash){
        base.InitWithParams(hash);

        // intid wins over id when both are set, and the boxed value must be an int or the cast
        // throws. With neither key, stringid is tried; with none of the three, nothing is
        // requested.
        if((hash["intid"] ?? hash["id"])!=null)
            this.OpenAircraftDetail(((int)(hash["intid"] ?? hash["id"])));
        else if(hash["stringid"]!=null)
        {
            if (hash["lineID"] == null)
            {
                // The opener runs int.Parse on this string, so a non-numeric value such as "12a"
                // throws there.
                this.OpenAircraftDetailString(hash["stringid"].ToString());
            }
            else
            {
                this.OpenAircraftDetailString(hash["stringid"].ToString(), hash["lineID"].ToString());
            }
        }
	}

	/// <summary>
	/// Stores the id and asks the API for details; the reply arrives in
	/// OnDetailAircraftRequestFinished.
	/// </summary>
	public void OpenAircraftDetail (int id) {
		
		// The guard avoids spawning a second indicator; it is kept in _indicator so Close and the
		// reply handler can destroy it.
		if (this._indicator == null) {
            this._indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1f, 11000);
		}
		BugHandler.SetCurrentPosition("Détail d'un avion");
		this.id = id;
		this._loading = true;
		
		// Removing before adding keeps repeated opens from registering the reply handler twice.
		AM.API.Aircrafts.OnDetailAircraftRequestFinished -= this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.OnDetailAircraftRequestFinished += this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.RequestDetailAircraft(this.id);

		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
	}

	/// <summary>
	/// Same steps as OpenAircraftDetail, but the id arrives as a string.
	/// </summary>
	public void OpenAircraftDetailString (string id) {
		
		if (this._indicator == null) {
            this._indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1f, 11000);
		}
		BugHandler.SetCurrentPosition("Détail d'un avion");
		this.id = int.Parse(id);
		this._loading = true;
		
		AM.API.Aircrafts.OnDetailAircraftRequestFinished -= this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.OnDetailAircraftRequestFinished += this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.RequestDetailAircraft(this.id);

		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
	}

	/// <summary>
	/// Also keeps lineID, forces a garbage collection and registers the sale reply handler before
	/// requesting details.
	/// </summary>
	public void OpenAircraftDetailString (string id, string lineID) {
		
		if (this._indicator == null) {
            this._indicator = AMTools.SpawnLoadingPrefab(PrefabLoading, this.gameObject, 1f, 11000);
		}
		BugHandler.SetCurrentPosition("Détail d'un avion");
		this.id = int.Parse(id);
		this.lineID = lineID;
		GC.Collect();
		
		this._loading = true;
		
		AM.API.Aircrafts.OnDetailAircraftRequestFinished -= this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.OnDetailAircraftRequestFinished += this.OnDetailAircraftRequestFinished;
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= this.OnSellingAircraftFinished;
		AM.API.Aircrafts.OnSellAircraftRequestFinished += this.OnSellingAircraftFinished;
		
		AM.API.Aircrafts.RequestDetailAircraft(this.id);


		AM.API.User.OnBadConnection += this.HandleOnBadConnection;
	}

	/// <summary>
	/// Opens the shared error dialog, passing the request name AircraftDetail and the id in a
	/// Hashtable.
	/// </summary>
	private void HandleOnBadConnection(){
		ErrorHandler MainErrorHandler = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		hash.Add("Request", "AircraftDetail");
		hash.Add("id", this.id);
		MainErrorHandler.OpenError(hash);
		
	}


	/// <summary>
	/// Undoes the subscriptions made by the openers, the texture lookups and the sale. Removing a
	/// handler that was never added has no effect on a C# event, so each one is removed without
	/// checks.
	/// </summary>
	public override void Close () {
		if (this._indicator != null) {
            // Destroys the indicator's parent object, not the indicator alone.
            AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
		}

		AM.API.Aircrafts.OnDetailAircraftRequestFinished -= this.OnDetailAircraftRequestFinished;

        CacheHandler.OnTextureCached -= this.CheckForFlagTexture;
        CacheHandler.OnTextureCached -= this.CheckForPlaneTexture;

		AM.API.User.OnBadConnection -= this.HandleOnBadConnection;
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= this.OnSellingAircraftFinished;
		AM.API.User.OnBadConnection -= this.HandleOnBadConnectionVente;
	}

	/// <summary>
	/// Handles the detail reply: stores the profile and in-game date, asks for ended agenda events,
	/// then draws the popup inside the delegate passed to AMTools.CallBackFunction.
	/// </summary>
	private void OnDetailAircraftRequestFinished (AircraftId aircraftId) {
		AM.API.Agenda.RequestEndedAgendaEvents();
		this.currentAircraft = aircraftId.profile;
		currentDate = aircraftId.GetInGameDateTime();

        AMTools.CallBackFunction<NullReferenceException>("OnDetailAircraftRequestFinished", gameObject,
            new Dictionary<string, object> { { "titleIco", titleIco } },

            delegate {
                #region titleIco
		this.titleIco.GetComponent<UISprite>().spriteName = "cat" + this.currentAircraft.model.category;
		// The title reads model / aircraft name - hub prefix /, where the prefix is the hub name
		// before its first '-': "ABC-Town" gives "ABC".
		this.titleIco.transform.Find("Title").GetComponent<UILabel>().text = this.currentAircraft.model.name + " / " + this.currentAircraft.name + " - " + this.currentAircraft.hub.name.Split('-')[0] + "/ ";
		
		//Texture drapeau
		String flagPath = this.currentAircraft.hub.flagPath;
		// The flag cache key is the last path segment with its query dropped and .png added when
		// missing: "x/y/fr?v=2" gives "fr.png", and "x/y/fr.png?v=2" stays "fr.png".
		flagPath = WWW.UnEscapeURL(flagPath);
		String[] tab = flagPath.Split('/');
		flagPath = tab[tab.Length-1];
		String[] tab2 = flagPath.Split('?');
		if(tab2[0].Contains("png")){
			flagPath = tab2[0];
		}else{
			flagPath = tab2[0] + ".png";
		}
		
		// Remembered so CheckForFlagTexture can pick this download out of the other cache events.
		this.cachedFlagTextureName = flagPath;
		Texture2D flagTexture;
		if (CacheHandler.IsItemExisting(flagPath, out flagTexture)) {
			this.titleIco.transform.Find("Title/Flag").GetComponent<UITexture>().mainTexture = flagTexture;
		} else {
			// On a miss, subscribes to the cache event and then asks the cache to fetch the full
			// flagPath under the short key.
			CacheHandler.OnTextureCached += this.CheckForFlagTexture;
			CacheHandler.AddToCache(this.currentAircraft.hub.flagPath, flagPath, false, true);
		}
		
		this.titleIco.GetComponent<UIWidget>().alpha = 1;
                #endregion
		
		//Texture avion
		String planePath = this.currentAircraft.skins.picturePath;
		planePath = WWW.UnEscapeURL(planePath);
		tab = planePath.Split('/');
		
		// The plane key joins the last two segments: "x/a320/blue?v=1" gives "a320-blue.png". The
		// path needs at least two segments for this indexing.
		planePath = tab[tab.Length-2] + "-" + tab[tab.Length-1];
		tab2 = planePath.Split('?');
		if(tab2[0].Contains("png")){
			planePath = tab2[0];
		}else{
			planePath = tab2[0] + ".png";
		}
		
		this.cachedPlaneTextureName = planePath;
		Texture2D planeTexture;
		// systemMemorySize is in megabytes. Above 512 the cached picture is used as it is;
		// otherwise the resizing lookup is used.
		if ((SystemInfo.systemMemorySize > 512) ? CacheHandler.IsItemExisting(planePath, out planeTexture) : CacheHandler.IsItemExistingThenResize(planePath, out planeTexture)) {
            this.planeTexture.GetComponent<UITexture>().mainTexture = planeTexture;
		} else {
			// On a miss, the download is requested and CheckForPlaneTexture sets the picture when
			// it arrives.
			CacheHandler.AddToCache(this.currentAircraft.skins.picturePath, planePath, false, true);
			CacheHandler.OnTextureCached += this.CheckForPlaneTexture;
		}

                #region Dates

		//Date d'achat
		DateTime purchase = AMTools.GetDateTime(this.currentAircraft.purchasedAt.date);
		Transform child = this.dateAchat.transform.Find("Date");
		// The date is zero-padded as day/month/year, so day 3 of month 2 gives 03/02 followed by
		// the four-digit year.
		child.GetComponent<UILabel>().text = purchase.Day.ToString("00") + "/" + purchase.Month.ToString("00") + "/" + purchase.Year.ToString("0000");
		
		UISprite spriteGood = this.dateAchat.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		// The sprite gets the width left after both label widths are taken from the value label's
		// x position: x 300, caption 120 and value 80 give 100. The stat rows below and
		// LocalizeEvent repeat this formula.
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		// age
		child = this.ageAvion.transform.Find("Age");
		// The age number gets the localized WeekDays/Month word appended.
		this.aircraftAge = AMTools.FormatNumberWithSpace(this.currentAircraft.age,false,false);
		child.GetComponent<UILabel>().text = this.aircraftAge + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Month");
		
		spriteGood = this.ageAvion.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);

                #endregion

                #region Avion


		//heures de vol
		child = this.heuresVol.transform.Find("Time");
		child.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this.currentAircraft.flightStats.hours,false,false);
		spriteGood = this.heuresVol.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		// nombre vols
		child = this.nombreVols.transform.Find("Nombre");
		child.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this.currentAircraft.flightStats.count,false,false);
		spriteGood = this.nombreVols.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		//prix d'achat
		child = this.prixAchat.transform.Find("Prix");
		child.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this.currentAircraft.price,false,false) + " $";
		spriteGood = this.prixAchat.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		// resultat cumulé
		child = this.resultatCumule.transform.Find("Resultat");
		child.GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(this.currentAircraft.benefits,false,false) + " $";
		spriteGood = this.resultatCumule.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		// utilization
		child = this.utilization.transform.Find("Percent");
		// Utilization is printed raw here, while UpdateUse rounds it later.
		child.GetComponent<UILabel>().text = this.currentAircraft.utilization + " %";
		spriteGood = this.utilization.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
                #endregion

                #region Boutons Locales
		child = this.venteAvion.transform.Find("Label");
		// Rentals get Label1 and owned aircraft get Label2; the reconfigure label below picks its
		// Rent variant the same way.
		if(this.currentAircraft.isRental){
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Vente_Rendre/Label1");
		}else{
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Vente_Rendre/Label2");
		}
		
		child = this.reconfigAvion.transform.Find("Label");
		if(this.currentAircraft.isRental){
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/ReconfigurerRent/Label");
		}else{
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Reconfigurer/Label");
		}
		
		#endregion
		
		//Charge utile
		child = this.chargeUtile.transform.Find("Background");
		// Load is the seat counts weighted 0.1, 0.125 and 0.15, plus payload, divided by the model
		// payload. For example, 100, 20 and 10 seats with payload 5 on a model payload of 50 give
		// 19, shown as "19.00", and a bar at 0.38.
		float totalLoadedWeight = this.currentAircraft.seats.eco*0.1f + this.currentAircraft.seats.business*0.125f + this.currentAircraft.seats.first*0.15f  + (float)this.currentAircraft.payload;
		float maxLoadable = (float)this.currentAircraft.model.payload;
		float value1 = totalLoadedWeight/maxLoadable;
		child.GetComponent<UIProgressBar>().value = value1;
		child.GetComponentInChildren<UILabel>().text = totalLoadedWeight.ToString("00.00");
		child.GetComponent<UIProgressBar>().ForceUpdate();

                #region Sieges
		child = this.sieges.transform;
		this.totalSieges = this.currentAircraft.model.seatsNbr;
		Debug.Log("totalSieges : " + this.totalSieges);
		// A model without seats hides the whole seat row and leaves its bars untouched.
		if(this.totalSieges==0){
			child.gameObject.SetActive(false);
		}else{
			
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Sieges").Replace("XXX",this.totalSieges.ToString());
			int eco = this.currentAircraft.seats.eco;
			int biz = this.currentAircraft.seats.business;
			int fir = this.currentAircraft.seats.first;
			// The rates are cumulative, each adding its class to the previous one, with business
			// seats weighted 1.8 and first 4.2. With 100 seats, 60 eco, 10 business and 5 first
			// give 0.6, 0.78 and 0.99.
			float ecoRate = (float)eco / (float)this.totalSieges;
			float bizRate = ecoRate + biz*1.8f / this.totalSieges;
			float firRate = bizRate + fir*4.2f / this.totalSieges; 
			
			Transform childEco = child.Find("BackgroundEco");
			// A class with no seats hides its label child and sets its bar to 0; ForceUpdate
			// redraws the bar at once.
			childEco.GetChild(0).gameObject.SetActive(eco>0);
			if(eco>0){
				childEco.GetComponent<UIProgressBar>().value = ecoRate;
				childEco.GetComponentInChildren<UILabel>().text = eco.ToString();
			}else{
				childEco.GetComponent<UIProgressBar>().value = 0;
			}
			childEco.GetComponent<UIProgressBar>().ForceUpdate();
			
			Transform childBiz = child.Find("BackgroundBusiness");
			childBiz.GetChild(0).gameObject.SetActive(biz>0);
			if(biz>0){
				childBiz.GetComponent<UIProgressBar>().value = bizRate;
				Debug.Log("THIS IS TEMP:" + childBiz.name);
				childBiz.GetComponentInChildren<UILabel>().text = biz.ToString();
			}else{
				childBiz.GetComponent<UIProgressBar>().value = 0;
			}
			childBiz.GetComponent<UIProgressBar>().ForceUpdate();
			
			Transform childFir = child.Find("BackgroundFirst");
			childFir.GetChild(0).gameObject.SetActive(fir>0);
			if(fir>0){
				childFir.GetComponent<UIProgressBar>().value = firRate;
				childFir.GetComponentInChildren<UILabel>().text = fir.ToString();
			}else{
				childFir.GetComponent<UIProgressBar>().value = 0;
			}
			childFir.GetComponent<UIProgressBar>().ForceUpdate();
		}
		
		// Without seats, the cargo row is shifted by -26 on HD and by -13 otherwise.
		if (this.totalSieges == 0) {
			if (AMTools.isHD) {
				this.cargo.GetComponent<UIAnchor>().pixelOffset.y = -26;
			} else {
				this.cargo.GetComponent<UIAnchor>().pixelOffset.y = -13;
			}
		}
                #endregion

                #region Cargo

		// The cargo row appears only when API_AM_Info.HasCargo is set. Its bar is payload over the
		// model payload, so 5 of 50 gives 0.1.
		if (!API_AM_Info.HasCargo) {
			this.cargo.SetActive(false);
		} else {
			this.cargo.SetActive(true);
			value1 = (float)this.currentAircraft.payload/maxLoadable;
			child = this.cargo.transform;
			child.Find("BackgroundCargo").GetComponent<UIProgressBar>().value = value1;
			child.Find("BackgroundCargo").GetComponentInChildren<UILabel>().text = this.currentAircraft.payload.ToString();
		}

                #endregion
                #region Rentabilité

		// Rentability maps onto the bars at half scale: 50 gives 0.25 on both, and 150 gives 0.75
		// on the main bar while TopBackground stops at 0.5. Values below 0 pin both bars at 0.
		float rentValue = this.currentAircraft.rentability;
		
		//indicateur
		Transform childIndicator = this.rentabilite.transform.Find("BackgroundRentabilite");
		childIndicator.GetComponent<UIProgressBar>().value = Mathf.Clamp(rentValue/2/100,0,1);
		Transform middleRent = childIndicator.Find("TopBackground");
		middleRent.GetComponent<UIProgressBar>().value = Mathf.Clamp(rentValue/2/100,0,0.5f);
		
		//valeur
		Transform childValue = childIndicator.Find("Indicator/Value");
		childValue.GetComponent<UILabel>().text = rentValue.ToString("0.00") + " %";

                #endregion


		// Reveals the Plane panel and ends the loading state once the drawing is done.
		this.transform.Find("Plane").GetComponent<UIPanel>().alpha = 1;
		if (this._indicator != null) {
            AMTools.DestroyIndicator(this._indicator.transform.parent.gameObject);
		}
		this._loading = false;
		
		if (!string.IsNullOrEmpty(lineID)) {
            lineID = null;
		}
            }
        );
	}

	/// <summary>
	/// Cache callback for the flag: it acts only on the awaited name, then unsubscribes so later
	/// downloads are ignored.
	/// </summary>
	private void CheckForFlagTexture (string itemName, Texture2D texture) {
		if (itemName == this.cachedFlagTextureName) {
			this.titleIco.transform.Find("Title/Flag").GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= this.CheckForFlagTexture;
		}
	}

	/// <summary>
	/// Acts only on the awaited name and unsubscribes after the match. The resize threshold here is
	/// 1024 MB, not the 512 MB used for the cache lookup.
	/// </summary>
	private void CheckForPlaneTexture (string itemName, Texture2D texture) {
		if (itemName == this.cachedPlaneTextureName) {
			//SI CA MEM EST INFERIEUR A 1 Go, on reduit la taille de la texture
			if (SystemInfo.systemMemorySize < 1024) {
				Debug.Log("Low Memory Device, reducing plane size");
				AMTools.ResizeTexture(ref texture);
			}
			this.planeTexture.GetComponent<UITexture>().mainTexture = texture;
			CacheHandler.OnTextureCached -= this.CheckForPlaneTexture;
		}
	}



	#region Vente Avion
	/// <summary>
	/// Fills the confirmation text, replacing #NAME with model / name and #PRICE with the guarantee
	/// for rentals or the sell price otherwise. It then plays the scale tween and shows the panel.
	/// </summary>
	public void OpenSellAircraft(){
		this.sellPanel.GetComponent<TweenScale>().PlayForward();
		string myConcat = string.Empty;
		if(this.currentAircraft.isRental){
			myConcat = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Action");
		}else{
			myConcat = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Action2");
		}
		myConcat = myConcat.Replace("#NAME",this.currentAircraft.model.name + " / " + this.currentAircraft.name);
		myConcat = myConcat.Replace("#PRICE",AMTools.FormatNumberWithSpace(this.currentAircraft.isRental ? this.currentAircraft.guarantee : this.currentAircraft.sellPrice));
		
		this.sellPanel.transform.FindChild("Action").GetComponent<UILabel>().text = myConcat;
		this.sellPanel.SetActive(true);
	}
	
	/// <summary>
	/// Plays the tween backwards and resets the panel once the tween's duration has passed.
	/// </summary>
	public void ClosePopupConfirmationSell(){
		this.sellPanel.GetComponent<TweenScale>().PlayReverse();
		StartCoroutine(DisableSellingPopup(this.sellPanel.GetComponent<UITweener>().duration));
	}
	
	/// <summary>
	/// Locks the panel by turning the spinner on and hiding Yes/No, then sends the sale request.
	/// When the mean ping is above 7, WaitRequest starts so a slow connection gets a message.
	/// </summary>
	public void ConfirmationVente(){
		//On affiche le logo de chargement
		this.loadSprite.SetActive(true);
		this.yesBtn.SetActive(false);
		this.noBtn.SetActive(false);
		if(API_AM_NETWORK.GetMeanPingTime() > 7){
			this.waitConnectionRoutine = this.WaitRequest();
			StartCoroutine(this.waitConnectionRoutine);
		}
		
		// Registered again with remove-then-add, because OnSellingAircraftFinished unsubscribes
		// itself after each reply.
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= this.OnSellingAircraftFinished;
		AM.API.Aircrafts.OnSellAircraftRequestFinished +=  this.OnSellingAircraftFinished;
		AM.API.Aircrafts.RequestSellAircraft((int)this.id);
		AM.API.User.OnBadConnection += this.HandleOnBadConnectionVente;
	}
	
	/// <summary>
	/// With _refresh set, the hash stays empty and the dialog receives no request name or id.
	/// </summary>
	private void HandleOnBadConnectionVente(){
		ErrorHandler MainErrorHandler = MainRouter.ErrorHandler;
		Hashtable hash = new Hashtable();
		if(!this._refresh){
			hash.Add("Request", "VenteAvion");
			hash.Add("aircraftId",this.id);
		}
		MainErrorHandler.OpenError(hash);
		
	}

	/// <summary>
	/// Static hook that rewrites the utilization row of the last started popup; instance is set
	/// only in Start. The percent is rounded, so 72.6 gives "73 %", and the sprite width is the
	/// anchor's x offset minus the label width.
	/// </summary>
	public static void UpdateUse(float percent) {
		if (instance.utilization != null) {
			Transform util = instance.utilization.transform.Find("Percent");
			util.GetComponent<UILabel>().text = Mathf.RoundToInt(percent).ToString() + " %";
			
			UISprite spriteGood = instance.utilization.transform.Find("Sprite").GetComponentInChildren<UISprite>();
			spriteGood.width = (int)(util.GetComponent<UIAnchor>().pixelOffset.x - util.GetComponent<UILabel>().width);
		}
	}

    /// <summary>
    /// Stops the slow-connection routine first so its message cannot land after the outcome. Status
    /// 0 plays the error sound, shows the server message in Error and closes the panel after 1.5 s.
    /// Any other status refreshes resources, refreshes the Aircrafts List popup if it is loaded,
    /// and closes this popup.
    /// </summary>
    private void OnSellingAircraftFinished(APIJSON.AIRCRAFTS.SoldAircraft soldAircraft)
	{
        Debug.Log(soldAircraft);
		if(this.waitConnectionRoutine != null){
			StopCoroutine(this.waitConnectionRoutine);
		}
		if(soldAircraft.status == 0){
			//Ca ne c'est pas bien passé
			AudioManager.Instance.PlayOneShot("event:/Feedbacks/wrong");
			this.loadSprite.SetActive(false);
			
			GameObject error = this.sellPanel.transform.Find("Error").gameObject;
			error.GetComponent<UILabel>().text = soldAircraft.message;
			error.SetActive(true);
			
			StartCoroutine(this.CloseConfirmationPopup());
			
		}else{
			//On redirige a ma liste d'avions !
			
			AM.API.Finance.RequestResources();
			AM.API.User.OnBadConnection -= this.HandleOnBadConnectionVente;
			if(AMPopupManager.instance.GetLoadedPopup("Aircrafts List")!=null){
				AMPopupManager.instance.GetLoadedPopup("Aircrafts List").popupObject.GetComponent<AircraftsListUpdater>().RefreshAircraftList();
			}
			AMPopupManager.ClosePopup();
			
		}
		// The sale handler is removed in both outcomes, so a new attempt depends on
		// ConfirmationVente adding it again.
		AM.API.Aircrafts.OnSellAircraftRequestFinished -= this.OnSellingAircraftFinished;
	}
	
	/// <summary>
	/// Leaves the error visible for 1.5 seconds before closing the panel.
	/// </summary>
	private IEnumerator CloseConfirmationPopup() {
		yield return new WaitForSeconds(1.5f);
		
		this.ClosePopupConfirmationSell();
	}
	
	/// <summary>
	/// Runs after the closing tween and restores the panel's starting state: error hidden, spinner
	/// off, both buttons back and the panel inactive.
	/// </summary>
	private IEnumerator DisableSellingPopup(float duration) {
		
		yield return new WaitForSeconds(duration);
		
		GameObject error = this.sellPanel.transform.Find("Error").gameObject;
		error.SetActive(false);
		this.loadSprite.SetActive(false);
		this.yesBtn.SetActive(true);
		this.noBtn.SetActive(true);
		this.sellPanel.SetActive(false);
	}
	
	/// <summary>
	/// After 4 s, a ping still above 7 shows the ErrorConnection text at once. Otherwise the
	/// routine waits 3 s more and shows the same text, unless the sale reply has stopped it first.
	/// Both paths hide Price and Action.
	/// </summary>
	private IEnumerator WaitRequest(){
		yield return new WaitForSeconds(4f);
		if(API_AM_NETWORK.GetMeanPingTime()>7){
			
			GameObject error = this.sellPanel.transform.Find("ErrorConnection").gameObject;
			this.sellPanel.transform.FindChild("Price").gameObject.SetActive(false);
			this.sellPanel.transform.FindChild("Action").gameObject.SetActive(false);
			if(this.currentAircraft.isRental){
				error.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Error3");
			}else{
				error.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Error3");
			}
			
		}else{
			yield return new WaitForSeconds(3f);
			
			GameObject error = this.sellPanel.transform.Find("ErrorConnection").gameObject;
			this.sellPanel.transform.FindChild("Price").gameObject.SetActive(false);
			this.sellPanel.transform.FindChild("Action").gameObject.SetActive(false);
			if(this.currentAircraft.isRental){
				error.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Error3");
			}else{
				error.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Error3");
			}
			
		}
		
		// Marks the routine as finished for OnSellingAircraftFinished.
		this.waitConnectionRoutine = null;
	}
	#endregion



	/// <summary>
	/// Opens the flights popup with the id and the stored in-game date as a timestamp string.
	/// </summary>
	public void GoToFlights() {
		Hashtable hash = new Hashtable ();
		hash.Add ("aircraftID", this.id.ToString ());
		hash.Add ("timestamp", AMTools.TimeStamp(this.currentDate).ToString());
		AMPopupManager.instance.OpenPopupWithParams("Vols Aircraft", hash);
	}
	
	/// <summary>
	/// Passes the whole profile object rather than an id.
	/// </summary>
	public void GoToReconfig() {
		Hashtable hash = new Hashtable ();
		hash.Add ("profile", currentAircraft);
		AMPopupManager.instance.OpenPopupWithParams("Aircraft Reconfig", hash);
	}
	
	/// <summary>
	/// Uses the profile's own id rather than the stored id field.
	/// </summary>
	public void GoToPlanning() {
		Hashtable hash = new Hashtable ();
		hash.Add ("planeId", this.currentAircraft.id);
		AMPopupManager.instance.OpenPopupWithParams("Line Agenda", hash);
	}


	/// <summary>
	/// Rebuilds the localized texts and recomputes the stat sprite widths, since new words change
	/// the label widths those depend on. Before any detail reply, currentAircraft is null and the
	/// rental-dependent sale label falls back to the owned variant.
	/// </summary>
	private void LocalizeEvent() {
        
		Transform child = this.ageAvion.transform.Find("Age");
		child.GetComponent<UILabel>().text = this.aircraftAge + " " + I2.Loc.ScriptLocalization.Get("WeekDays/Month");
		
		child = this.venteAvion.transform.Find("Label");
		if (this.currentAircraft != null && this.currentAircraft.isRental) {
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Vente_Rendre/Label1");
		} else {
			child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Vente_Rendre/Label2");
		}
		
		child = this.sieges.transform;
		if (this.totalSieges != 0) child.GetComponent<UILabel>().text = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/Plane/Sieges").Replace("XXX",this.totalSieges.ToString());
		
		// Starts from the current text, so the Action label is left as it is when no aircraft is
		// loaded.
		string myConcat = this.sellPanel.transform.FindChild("Action").GetComponent<UILabel>().text;
		if (this.currentAircraft != null) {
			if (this.currentAircraft.isRental) {
				myConcat = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Action");
			} else {
				myConcat = I2.Loc.ScriptLocalization.Get("Popup/PopupDetailAvion/SellPanel/Action2");
			}
			myConcat = myConcat.Replace("#NAME", this.currentAircraft.model.name + " / " + this.currentAircraft.name);
			myConcat = myConcat.Replace("#PRICE", AMTools.FormatNumberWithSpace(this.currentAircraft.isRental ? this.currentAircraft.guarantee : this.currentAircraft.sellPrice));
		}

		this.sellPanel.transform.FindChild("Action").GetComponent<UILabel>().text = myConcat;
		
		child = this.dateAchat.transform.Find("Date");
		UISprite spriteGood = this.dateAchat.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		child = this.ageAvion.transform.Find("Age");
		spriteGood = this.ageAvion.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		child = this.heuresVol.transform.Find("Time");
		spriteGood = this.heuresVol.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		child = this.nombreVols.transform.Find("Nombre");
		spriteGood = this.nombreVols.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		
		child = this.prixAchat.transform.Find("Prix");
		spriteGood = this.prixAchat.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		child = this.resultatCumule.transform.Find("Resultat");
		spriteGood = this.resultatCumule.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
		
		child = this.utilization.transform.Find("Percent");
		spriteGood = this.utilization.transform.Find("Sprite").GetComponentInChildren<UISprite>();
		spriteGood.width = (int)(child.localPosition.x - child.parent.GetComponent<UILabel>().width - child.GetComponent<UILabel>().width);
	}

	/// <summary>
	/// Removes the handler from the static localization event so it stops calling into a destroyed
	/// popup.
	/// </summary>
	private void OnDestroy() {
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

}
