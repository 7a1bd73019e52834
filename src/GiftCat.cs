/*
 * Shows the boutique's gifts tab. Display looks up the timer, picture and label widgets, wires the
 * mini-game, workshop, sponsorship and popup buttons, and requests gifts while the object stays
 * inactive. When the response arrives, the handler fills the countdown, loads the gift picture
 * through CacheHandler and binds the collect button. It then reactivates the object and drops its
 * own subscription, so it runs once per request. Collecting either sends the gift at once or, for
 * aircraft, first loads hubs and waits for the hub popup's validation button, while LateUpdate
 * counts the timers down every frame.
 */
using UnityEngine;
using System.Collections;
using System;
using APIJSON.GIFTS;
using static AM; // AM is the API root class
using I2.Loc;
using APIJSON.SHOP;
using APIJSON.SHOP.WORKSHOP;

[System.Serializable]
public class SpecialSubCatButton
{
    public UIButton button;
    public string subCat;
}

public class GiftCat : AMPopupCat 
{
	[SerializeField]
    private GameObject valisePanel;
    [SerializeField]
    private GameObject casPanel;
    [SerializeField]
    private GameObject atelierPanel;
    [SerializeField]
    private GameObject sponsorPanel;

	[SerializeField]
	private UITexture giftTexture;
	[SerializeField]
	private UILabel giftLabel;
	[SerializeField]
	private UILabel date;
	/// <summary>
	/// Cache key of the picture last requested; CheckForGiftTexture compares each newly cached name
	/// against it.
	/// </summary>
	private string logoName;
	private TimeSpan timeGift;
	/// <summary>
	/// Stays false until the gift response is handled, so LateUpdate does not tick or print timers
	/// before timeGift has been computed.
	/// </summary>
	private bool isGiftLoaded;

	public static GiftCat instance;

	/// <summary>
	/// Workshop category reused to handle bad connections and purchase success when a gift is sent.
	/// </summary>
	public WorkshopCat wksCat;

    private TimeSpan timeSponsorship;
    private UILabel dateSponsorship;

    public override void SetParams() 
	{
		base.SetParams ();
    }

    public override void Display (AMPopup parent, Hashtable catParams)
	{
		instance = this;
		
		base.Display (parent, catParams);
		
        // Kept hidden until AM_API_Gifts_OnGiftsRequestFinished reactivates it after the response.
        gameObject.SetActive(false);
        ((BoutiqueUpdater)this.parent).PopupTitle.text = ScriptLocalization.Get("Popup/PopupBoutique/Sprite/Title5");

		// Cleared before any Add so that repeated Display calls do not stack a second
		// LaunchMiniGame handler on the same button.
		rootObject.transform.Find("Games/Valise/NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick.Clear();

		date = rootObject.transform.Find("Cadeau/Timer/Label").GetComponent<UILabel>();
        dateSponsorship = rootObject.transform.Find("Games/Sponsorship/NoClip/TimeRemaining").GetComponent<UILabel>();

        giftTexture = rootObject.transform.Find("Cadeau/Cadeau/NoClip/AtelierItem/AircraftText").GetComponent<UITexture>();
		giftLabel = rootObject.transform.Find("Cadeau/Cadeau/NoClip/AtelierItem/Label").GetComponent<UILabel>();

		if (GameCreator.isAvailable) {
			EventDelegate.Add(rootObject.transform.Find("Games/Valise/NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick, FindObjectOfType<GameCreator>().LaunchMiniGame);
            valisePanel.SetActive(true);
        } else {
			valisePanel.SetActive(false);
		}

        // Both buttons are cleared for the same reason, so reopening the tab leaves exactly the
        // handlers added below.
        casPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick.Clear();
        atelierPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick.Clear();

        EventDelegate.Add(casPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick, () =>  {
						AMPopupManager.instance.OpenPopup ("Cockpit A Sous", true);	});

        EventDelegate.Add(atelierPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick, () => {((BoutiqueUpdater)parent).SelectMenuBtn("Atelier", null);});

        if (SponsorshipUpdater.isEnable)
        {
            sponsorPanel.SetActive(true);

            sponsorPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick.Clear();
            EventDelegate.Add(sponsorPanel.transform.Find("NoClip/PriceButton").GetComponent<UIEventTrigger>().onClick, () =>
            {
                AMPopupManager.instance.OpenPopup("Sponsorship", true);
            });
        }
        else
        {
            sponsorPanel.SetActive(false);
        }

        // Runs after the valise and sponsor panels are toggled so the Games grid lays out the
        // panels that remain.
        rootObject.transform.Find("Games").GetComponent<UIGrid>().Reposition();

        // The reply comes back through OnGiftsRequestFinished, which AddListeners subscribes.
        AM.API.Gifts.RequestGifts ();

    }
	
    public override void CloseCategory()
    {
        base.CloseCategory();
    }
	
    public override void RemoveListeners()
    {
        base.RemoveListeners();

        // parent is only unhooked when set, because a null parent has no handler to remove.
        if (parent != null)
            AM.API.User.OnBadConnection -= parent.HandleOnBadConnection;

        AM.API.User.OnBadConnection -= HandleOnBadGiftConnection;
        AM.API.Gifts.OnGiftsRequestFinished -= AM_API_Gifts_OnGiftsRequestFinished;
    }

    public override void AddListeners()
    {
        base.AddListeners();

        if (parent != null)
            AM.API.User.OnBadConnection += parent.HandleOnBadConnection;

        AM.API.User.OnBadConnection += HandleOnBadGiftConnection;
        AM.API.Gifts.OnGiftsRequestFinished += AM_API_Gifts_OnGiftsRequestFinished;

    }

	void HandleOnBadGiftConnection() 
	{
		MainRouter.ErrorHandler.OpenError (new Hashtable () { { "Request", "Cadeau"}});
	}

	void AM_API_Gifts_OnGiftsRequestFinished (GiftsRequest giftsRequest)
	{
		if (giftsRequest.gift.availability)
		{
			transform.Find("Cadeau").gameObject.SetActive(true);
			DateTime dt = AMTools.GetDateTime(giftsRequest.gift.giftProfile.availableUntil.date);
			// The remaining time is the availability end minus the time returned by GetIrlDateTime
			// from the response, not the device clock. For example, an end of 12:00 against a
			// response time of 09:30 gives 2h30m.
			timeGift = dt - giftsRequest.GetIrlDateTime();

			// French gets J/H/M/S units and any other language D/H/M/S. For example, 1 day 5 h 3
			// min gives a TotalDays of about 1.2, shown as "1J 05H 03M 00S".
			if (LocalizationManager.CurrentLanguage == "French")
				date.text = string.Format("TEMPS RESTANT\n{0:0}J {1:00}H {2:00}M {3:00}S", timeGift.TotalDays, timeGift.Hours, timeGift.Minutes, timeGift.Seconds);
			else
				date.text = string.Format("TIME REMAINING\n{0:0}D {1:00}H {2:00}M {3:00}S", timeGift.TotalDays, timeGift.Hours, timeGift.Minutes, timeGift.Seconds);

            // A non-negative sponsorship span shows its label; a negative one hides it, checking
            // activeSelf first to avoid redundant SetActive calls.
            if (timeSponsorship.TotalMilliseconds >= 0)
            {
                dateSponsorship.gameObject.SetActive(true);
                if (LocalizationManager.CurrentLanguage == "French")
                    dateSponsorship.text = string.Format("TEMPS RESTANT\n{0:0}J {1:00}H {2:00}M {3:00}S", timeSponsorship.TotalDays, timeSponsorship.Hours, timeSponsorship.Minutes, timeSponsorship.Seconds);
                else
                    dateSponsorship.text = string.Format("REMAINING TIME\n{0:0}D {1:00}H {2:00}M {3:00}S", timeSponsorship.TotalDays, timeSponsorship.Hours, timeSponsorship.Minutes, timeSponsorship.Seconds);
            }
            else
            {
                if (dateSponsorship.gameObject.activeSelf)
                    dateSponsorship.gameObject.SetActive(false);
            }

            // Points wksCat's _workshopObj at this gift's item object before any collect can reach
            // OnWorkshopOfferPurchaseSucces.
            wksCat._workshopObj = giftTexture.transform.parent.gameObject;

			// A present aircraft picture marks an aircraft gift. The EventDelegate is bound by
			// method name, and parameters 0 and 1 map to CollectGift's id and isAircraft, so this
			// branch sends true and the default-picture branch sends false.
			if (giftsRequest.gift.giftProfile.picturesPath.aircraft != null)
			{
				LoadTexture(giftsRequest.gift.giftProfile.picturesPath.aircraft);
				EventDelegate collectGift = new EventDelegate(this, "CollectGift");
				collectGift.parameters[0].value = giftsRequest.gift.giftProfile.id;
				collectGift.parameters[1].value = true;
				EventDelegate.Add(transform.Find("Cadeau/Timer/CollectButton").GetComponent<UIEventTrigger>().onClick, collectGift);
			}
			else
			{
				LoadTexture(giftsRequest.gift.giftProfile.picturesPath.defaultPath);
				EventDelegate collectGift = new EventDelegate(this, "CollectGift");
				collectGift.parameters[0].value = giftsRequest.gift.giftProfile.id;
				collectGift.parameters[1].value = false;
				EventDelegate.Add(transform.Find("Cadeau/Timer/CollectButton").GetComponent<UIEventTrigger>().onClick, collectGift);
			}

			giftLabel.text = giftsRequest.gift.giftProfile.label;
		}
		else
		{
			transform.Find("Cadeau").gameObject.SetActive(false);
		}
		// Set even when no gift is available, so LateUpdate starts ticking whichever timers it
		// has.
		isGiftLoaded = true;
        gameObject.SetActive(true);
        // Removes the loading indicator that the parent popup placed while the request was
        // pending.
        AMTools.DestroyIndicator(parent._indicator.transform.parent.gameObject);

        // Unsubscribing here makes the handler run once per gift request, even though AddListeners
        // registered it.
        AM.API.Gifts.OnGiftsRequestFinished -= AM_API_Gifts_OnGiftsRequestFinished;
	}

	/// <summary>
	/// Aircraft gifts open the hub popup in its Loading state and request hubs through the
	/// BoutiqueUpdater handler. The ValidationButton is rebound to call ContinueToGift with
	/// isAircraft true, so delivery waits for the player to confirm a hub. Other gifts skip
	/// straight to ContinueToGift.
	/// </summary>
	void CollectGift(int id, bool isAircraft = false)
	{
		if (isAircraft)
		{
   			((BoutiqueUpdater)parent)._SetHubPopup.GetComponent<TweenScale>().PlayForward();
			((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver").gameObject.SetActive(false);
			((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("Loading").gameObject.SetActive(true);

			EventDelegate trueCollect = new EventDelegate(this, "ContinueToGift");
			trueCollect.parameters[0].value = id;
			trueCollect.parameters[1].value = true;
			
			((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver/ValidationButton").GetComponent<UIEventTrigger>().onClick.Clear();
			EventDelegate.Add(((BoutiqueUpdater)parent)._SetHubPopup.transform.Find("ReadyToDeliver/ValidationButton").GetComponent<UIEventTrigger>().onClick, trueCollect);

			AM.API.Hubs.OnHubsRequestFinished += ((BoutiqueUpdater)parent).AM_API_Hubs_OnHubsRequestFinished;
			AM.API.Hubs.RequestHubs ();
		}
		else
		{
			ContinueToGift(id, isAircraft);
		}
	}

	/// <summary>
	/// Closes the hub popup for aircraft and subscribes the success handler before sending. It
	/// gives wksCat this parent so its bad-connection handler has a popup to act on. It then sends
	/// the gift id with the parent's _hubId and shows the buy popup.
	/// </summary>
	void ContinueToGift(int id, bool isAircraft = false)
	{
		if (isAircraft)
   			((BoutiqueUpdater)parent)._SetHubPopup.GetComponent<TweenScale>().PlayReverse();
		AM.API.Shop.OnWorkshopOfferPurchaseFinished += OnCollectGiftSucess;

		wksCat.parent = parent;
		AM.API.User.OnBadConnection += wksCat.HandleOnBadAtelierPurchaseConnection;
        AM.API.Shop.SendGift(id.ToString(), ((BoutiqueUpdater)parent)._hubId.ToString());

        ((BoutiqueUpdater)parent)._buyPopup.GetComponent<TweenScale>().PlayForward();
        ((BoutiqueUpdater)parent)._buyPopup.SetActive(true);
    }

	/// <summary>
	/// Lets the workshop category apply the purchase result, then hides the gift block so it cannot
	/// be collected twice.
	/// </summary>
	void OnCollectGiftSucess(WorkshopEnabled wkEnabled)
	{
		wksCat.OnWorkshopOfferPurchaseSucces(wkEnabled);
		transform.Find("Cadeau").gameObject.SetActive(false);
	}

	void LateUpdate ()
	{
		if (rootObject != null && isGiftLoaded == true)
		{
			// Subtracts the frame's elapsed time, so the countdown follows the server-based value
			// set when the response arrived.
			timeGift = timeGift.Add (TimeSpan.FromSeconds (-Time.deltaTime));

			// LateUpdate floors the total days, so 1.9 days shows as 01 while the hour field
			// carries the remainder.
			if (LocalizationManager.CurrentLanguage == "French")
				date.text = string.Format ("TEMPS RESTANT\n{0:00}J {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt ((float)timeGift.TotalDays), timeGift.Hours, timeGift.Minutes, timeGift.Seconds);
			else
				date.text = string.Format ("TIME REMAINING\n{0:00}D {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt ((float)timeGift.TotalDays), timeGift.Hours, timeGift.Minutes, timeGift.Seconds);

            // The sponsorship span only ticks while it is at least zero; once negative, its label
            // is hidden.
            if (timeSponsorship.TotalHours >= 0)
            {
                timeSponsorship = timeSponsorship.Add(TimeSpan.FromSeconds(-Time.deltaTime));

                if (LocalizationManager.CurrentLanguage == "French")
                    dateSponsorship.text = string.Format("FAITES-VOUS PARRAINER\n{0:00}J {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt((float)timeSponsorship.TotalDays), timeSponsorship.Hours, timeSponsorship.Minutes, timeSponsorship.Seconds);
                else
                    dateSponsorship.text = string.Format("GET A SPONSOR\n{0:00}D {1:00}H {2:00}M {3:00}S", Mathf.FloorToInt((float)timeSponsorship.TotalDays), timeSponsorship.Hours, timeSponsorship.Minutes, timeSponsorship.Seconds);
            }
            else
            {
                if (dateSponsorship.gameObject.activeSelf)
                    dateSponsorship.gameObject.SetActive(false);
            }
		}
	}

	/// <summary>
	/// Builds a cache key from the last two URL path segments after unescaping. For example,
	/// ".../items/plane.png?v=3" gives "items-plane.png?v=3", then the part before '?',
	/// "items-plane.png". A name without "png" gets ".png" appended. The URL needs at least one '/'
	/// for the two segments to exist.
	/// </summary>
	public void LoadTexture(string url) 
	{
        string _logoName = url;
        _logoName = WWW.UnEscapeURL(_logoName);
		string[] nameSplit = _logoName.Split('/');

		_logoName = nameSplit[nameSplit.Length - 2] + "-" + nameSplit[nameSplit.Length - 1];
		string[] _logoNameDeepSplit = _logoName.Split('?');

		if (_logoNameDeepSplit[0].Contains("png"))
        { 
			_logoName = _logoNameDeepSplit[0];
		} 
        else 
        {
			_logoName = _logoNameDeepSplit[0] + ".png";
		}

		logoName = _logoName;

		Texture2D tex2d;
		// A cached picture is applied at once. Otherwise the name is recorded, CheckForGiftTexture
		// is subscribed, and the download is queued.
		if (CacheHandler.IsItemExisting(_logoName, out tex2d))
		{
			Debug.Log("ITEM EXISTS");
			giftTexture.mainTexture = tex2d;
			giftTexture.MakePixelPerfect();
			// After MakePixelPerfect, the width is forced to 300 on HD screens and 150 elsewhere.
			giftTexture.width = AMTools.isHD ? 300 : 150;
		}
		else
		{
			Debug.Log("ITEM DON'T EXISTS");
			CacheHandler.OnTextureCached += CheckForGiftTexture;
			CacheHandler.AddToCache(url, _logoName, false, true);
		}
	}
	
	/// <summary>
	/// Ignores textures cached under other names and unsubscribes only after its own picture
	/// arrives, applying the same sizing as the cached path.
	/// </summary>
	public void CheckForGiftTexture (string name, Texture2D texture)
	{
		if (logoName == name)
		{
			Debug.Log("Item Found");

			giftTexture.mainTexture = texture;
			giftTexture.MakePixelPerfect();
			
			CacheHandler.OnTextureCached -= CheckForGiftTexture;
			giftTexture.width = AMTools.isHD ? 300 : 150;
		}
	}
}
