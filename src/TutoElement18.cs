/*
 * Shows the aircraft named by the first event of the event list. Init requests the events, and
 * OnEventFinished requests details for that event's objectid and stores its in-game date on the
 * manager. OnAircraftsFinished then fills the name, category sprite and stats labels, loads the
 * skin picture and reveals the validate button. base.Init runs only once the detail request
 * succeeds. The picture comes from CacheHandler, either at once when it is already cached or later
 * through OnTextureCached.
 */
using System;
using System.Collections;
using UnityEngine;

public class TutoElement18 : ATutoElement {
    [SerializeField]
    private GameObject _stats;
    [SerializeField]
    private GameObject _name;
    [SerializeField]
    private GameObject _texture;

    private string itemName;

    public override int _serverStep
    {
        get
        {
            return 13;
        }
    }

    public override int _positionStep
    {
        get
        {
            return 18;
        }
    }

    void Start () {
	}

    public override void Init()
    {
        AM.API.User.OnBadConnection += HandleOnBadConnection;
        AM.API.Event.OnEventRequestFinished += OnEventFinished;
        AM.API.Event.RequestEvent();
    }

    private void OnEventFinished(APIJSON.EVENT.EventList eventList)
    {
        Debug.Log(eventList);
        // Only a positive status moves on, and only the first event in the list is used.
        if (eventList.status > 0)
        {
            AM.API.Aircrafts.OnDetailAircraftRequestFinished += OnAircraftsFinished;
            AM.API.Aircrafts.RequestDetailAircraft(eventList.list[0].objectid);
            DateTime dt = eventList.GetInGameDateTime();
            this._myManager._dt = dt;
        }
    }

    private void OnAircraftsFinished(APIJSON.AIRCRAFTS.AircraftId aircraftId)
    {
        if (aircraftId.status == 0)
        {
            Debug.Log("Error stauts 0 on tuto18 step13");
        }
        else
        {
            base.Init();
            APIJSON.AIRCRAFTS.AircraftProfile aircraftProfile = aircraftId.profile;
            this._name.GetComponent<UILabel>().text = aircraftProfile.name + " - " + aircraftProfile.model.manufacturer.name + " " + aircraftProfile.model.name;
            // The sprite name is "cat" followed by the model category number.
            this._name.GetComponentInChildren<UISprite>().spriteName = "cat" + aircraftProfile.model.category;
            this._stats.transform.Find("Rayon/Val").GetComponent<UILabel>().text = aircraftProfile.model.range + " KM";
            this._stats.transform.Find("Conso/Val").GetComponent<UILabel>().text = aircraftProfile.model.consumption + " L/KM";
            this._stats.transform.Find("Vitesse/Val").GetComponent<UILabel>().text = aircraftProfile.model.speed + " KM/H";
            // The seats label shows economy, business and first seats added together.
            this._stats.transform.Find("Sieges/Val").GetComponent<UILabel>().text = AMTools.FormatNumberWithSpace(aircraftProfile.seats.eco + aircraftProfile.seats.business + aircraftProfile.seats.first, false, false);
            string _label = aircraftProfile.hub.name;
            char[] delimitersSpace = { ' ' };
            // Only the first space-separated word of the hub name is shown.
            string[] words = _label.Split(delimitersSpace);
            this._stats.transform.Find("Hub/Val").GetComponent<UILabel>().text = words[0];
            this._stats.transform.Find("Name/Val").GetComponent<UILabel>().text = aircraftProfile.name;

            LoadTexture(aircraftProfile.skins.picturePath);
            transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
        }
        // All three handlers are removed whatever the status, so this slide answers each request
        // once.
        AM.API.Aircrafts.OnDetailAircraftRequestFinished -= OnAircraftsFinished;
        AM.API.User.OnBadConnection -= HandleOnBadConnection;
        AM.API.Event.OnEventRequestFinished -= OnEventFinished;
    }

    /// <summary>
    /// Builds the cache key from the last two URL path segments joined by a hyphen, cuts off any
    /// query string, and adds .png when "png" is absent. For example, …/skins/a320.png?v=2 gives
    /// skins-a320.png. The full URL is still what is passed to AddToCache.
    /// </summary>
    public void LoadTexture(string url)
    {
        string var = url;
        var = WWW.UnEscapeURL(var);
        string[] allthefuckingurl = var.Split('/');
        var = allthefuckingurl[allthefuckingurl.Length - 2] + "-" + allthefuckingurl[allthefuckingurl.Length - 1];
        string[] toremove = var.Split('?');
        if (toremove[0].Contains("png"))
        {
            var = toremove[0];
        }
        else
        {

            var = toremove[0] + ".png";
        }
        this.itemName = var;
        Texture2D texture2D;
        if (CacheHandler.IsItemExisting(var, out texture2D))
        {
            this._texture.GetComponent<UITexture>().mainTexture = texture2D;
        }
        else
        {
            CacheHandler.OnTextureCached += CheckForPlane;
            CacheHandler.AddToCache(url, var, false, true);
        }
    }

    /// <summary>
    /// Called for every cached texture. Only the one whose name equals itemName is applied, and the
    /// handler then unsubscribes.
    /// </summary>
    public void CheckForPlane(string name, Texture2D texture)
    {
        if (name == this.itemName)
        {
            this._texture.GetComponent<UITexture>().mainTexture = texture;
            CacheHandler.OnTextureCached -= CheckForPlane;
        }
    }

    private void OnDestroy()
    {
        // Removes the cache handler in case the awaited texture never arrived.
        CacheHandler.OnTextureCached -= CheckForPlane;
    }

    public override void Action()
    {
        Debug.Log("Tuto18");
        this._myManager.GoToNextSlide(true);
    }

    private void HandleOnBadConnection()
    {
        ErrorHandler errorHandler = MainRouter.ErrorHandler;
        Hashtable hashTable = new Hashtable();
        hashTable.Add("Request", "Event");
        errorHandler.OpenError(hashTable);
    }
}
