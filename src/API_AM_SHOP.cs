/*
 * Wraps the game server's shop endpoints: listing shop offers, recording store purchases, listing
 * and enabling workshop offers, and listing and buying card holders. Each public method builds a
 * URL under the player's id, passes it through AM.API.User.CheckAccessToken, and hands a
 * UnityWebRequest, a handler and, where needed, a Hashtable of its arguments to API_Request. The
 * handler parses the JSON reply into an APIJSON type, raises the matching event if anyone
 * subscribed, and reports the call through AM.SendEvent. On failure every handler logs through
 * AM.RequestFailed and, if the reply is unauthorized, refreshes the user and repeats the public
 * call from the saved arguments.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON;
using static AM; // AM is the API root class
using Facebook.Unity;

/// <summary>
/// The public methods return nothing, so callers subscribe to the events below to get parsed
/// results; this MonoBehaviour is passed to each API_Request along with the handler.
/// </summary>
public class API_AM_SHOP : MonoBehaviour
{
	/// <summary>
	/// Time.time at the start of the latest request of each kind, subtracted in the handler to
	/// report latency; a second request before the first reply overwrites it, so both replies
	/// measure from the later start.
	/// </summary>
	float requestStartShopOffers;
	float requestStartShopOfferPurchase;
	float requestStartWorkshopOffers;
	float requestStartWorkshopOfferPurchase;

	//event declarations
	public delegate void OnShopOffersFinishedHandler(APIJSON.SHOP.AMCTC.AMCTC offers);
	public event OnShopOffersFinishedHandler OnShopOffersRequestFinished;

	/// <summary>
	/// isSwitch echoes the flag given to SendShopOfferPurchase, so listeners can tell requests that
	/// posted only offerId from full store purchases.
	/// </summary>
	public delegate void OnShopOfferPurchaseFinishedHandler(APIJSON.GLOBAL.BaseMessage message, bool isSwitch);
	public event OnShopOfferPurchaseFinishedHandler OnShopOfferPurchaseRequestFinished;

	/// <summary>
	/// Raised only when a purchase request fails with response code 408 and is not unauthorized.
	/// </summary>
	public delegate void OnShopPurchaseTimedOutHandler(bool isSwitch);
	public event OnShopPurchaseTimedOutHandler OnShopPurchaseTimedOut;

	public delegate void OnWorkshopOffersRequestFinishedHandler(APIJSON.SHOP.WORKSHOP.Workshop wk);
	public event OnWorkshopOffersRequestFinishedHandler OnWorkshopOffersRequestFinished;

	public delegate void OnWorkshopOfferPurchaseFinishedHandler(APIJSON.SHOP.WORKSHOP.WorkshopEnabled wkEnabled);
	public event OnWorkshopOfferPurchaseFinishedHandler OnWorkshopOfferPurchaseFinished;

	public delegate void OnCardHolderRequestFinishedHandler(APIJSON.SHOP.CARDHOLDER.CardHolderList cardHolder);
	public event OnCardHolderRequestFinishedHandler OnCardHolderRequestFinished;

	public delegate void OnCardHolderBuyRequestFinishedHandler(APIJSON.SHOP.CARDHOLDER.CardHolderBuy cardHolderBuy);
	public event OnCardHolderBuyRequestFinishedHandler OnCardHolderBuyRequestFinished;
	//

	public void RequestShopOffers(string type) {
        RequestShopOffersRoutine(type);
	}

	private void RequestShopOffersRoutine(string type) {
		requestStartShopOffers = Time.time;
		// The URL ends with an empty access_token= and is passed through CheckAccessToken on the
		// next line; type is appended to the path unchanged.
		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/offers/"+type+"?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);
		Debug.Log ("Shop offers : " + uri);
		Hashtable passedParams = new Hashtable();
		// type is kept so the unauthorized branch of the handler can repeat the request after a
		// refresh.
		passedParams.Add("type", type);
		// The request object is not kept; the reply arrives only through HandleShopOffersDelegate.
		API_Request request = new API_Request(UnityWebRequest.Get(uri), this, HandleShopOffersDelegate, passedParams);
	}

	void HandleShopOffersDelegate(API_Response response, Hashtable passedParams){
		if (response.state == API_Response.eStates.ok) {
			var offers = JsonUtility.FromJson<APIJSON.SHOP.AMCTC.AMCTC> (response.responseMessage);
			// Listeners are called before the timing event is sent.
			ShopOffersRequestFinished (offers);
		    AM.SendEvent ("ShopOffers", Time.time - requestStartShopOffers);
		} else {
			Debug.Log ("Error in RequestShopOffersRoutine:" + response.responseMessage);
			AM.RequestFailed ("ShopOffers", response.responseMessage);

			if (response.isUnauthorized()) {
				AM.API.User.Refresh (() => {
					// The retry goes through the public method, so it sets a new start time.
					RequestShopOffers (passedParams ["type"].ToString ());
				});
			}
		}
	}

	void ShopOffersRequestFinished(APIJSON.SHOP.AMCTC.AMCTC offers){
		if (OnShopOffersRequestFinished != null) {
			OnShopOffersRequestFinished(offers);
		}
	}
    /// <summary>
    /// Time.time of the last accepted purchase call, used by the three-second throttle below.
    /// </summary>
    float lastTimePurchase;
	// Newer callers give the transaction's date itself (milliseconds since 1970, as dt).
	public void SendShopOfferPurchase(string _id, string _price, System.DateTime date, string _trId, string _currency, string json, bool isSwitch = false) => SendShopOfferPurchase(_id, _price, (long)(date.ToUniversalTime() - new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds, _trId, _currency, json, isSwitch);

	public void SendShopOfferPurchase(string _id, string _price, long dt, string _trId, string _currency, string json, bool isSwitch = false) {

        // Throttle: if a call was accepted at 10.0, a call at 12.5 is dropped silently (2.5 is not
        // over 3) and one at 13.5 is sent; a dropped call raises no event.
        if (Time.time - lastTimePurchase > 3)
        {
            lastTimePurchase = Time.time;
            SendShopOfferPurchaseRoutine(_id, _price, dt, _trId, _currency, json, isSwitch);
        }
	}

	void SendShopOfferPurchaseRoutine(string _id, string _price, long dt, string _trId, string _currency, string json, bool isSwitch = false) {
        

        requestStartShopOfferPurchase = Time.time;
        // Turns dt back into a UTC date; only its yyyy-MM-dd day is sent, so dt 86,400,000 becomes
        // "1970-01-02" whatever the time of day.
        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        epoch = epoch.AddMilliseconds(dt);


        // Debug string joining the purchase fields with runs of slashes plus a hash; it goes into
        // passedParams and appears only in the failure reports. Its hash array holds no offer id,
        // unlike ckey.
        string test = _trId + "///////////" + epoch.ToString("yyyy-MM-dd") + "/////////////" + _price + "//////////" + _currency + "//////////" + _id + "///////////" + AMTools.HashStringArray(new string[] {_price, API_AM_Info._id_player.ToString(), _trId, epoch.ToString("yyyy-MM-dd"), API_AM_Info.NOT_YOUR_BUSINESS});
		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/offer/purchase?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);
		Debug.Log("Shop offer purchase : " + uri);
		Debug.Log(epoch.ToString("yyyy-MM-dd"));

        var form = new WWWForm();
        form.AddField("offerId", _id);

        // With isSwitch true the form carries only offerId and no store data.
        if (!isSwitch)
        {
            // ht mirrors the form fields and is handed to AMTools.CallBackFunction with the
            // ArgumentNullException type argument; the form fields are added inside the lambda, so
            // they reach the request only when that helper runs it.
            var ht = new Dictionary<string, object>();
            ht.Add("price", _price);
            ht.Add("transactionDate", epoch.ToString("yyyy-MM-dd"));
            ht.Add("transactionId", _trId);
            ht.Add("currency", _currency);
            ht.Add("deviceId", API_AM_Info._deviceId);
            // ckey hashes price, player id, offer id, transaction id, date and NOT_YOUR_BUSINESS
            // in that order, the same array used for the form's ckey.
            ht.Add("ckey", AMTools.HashStringArray(new string[] { _price, API_AM_Info._id_player.ToString(), _id, _trId, epoch.ToString("yyyy-MM-dd"), (API_AM_Info.NOT_YOUR_BUSINESS) }));
            ht.Add("store", "Play");
            ht.Add("receipt", json);

            AMTools.CallBackFunction<ArgumentNullException>("API_AM_SHOP:SendShopOfferPurchaseRoutine", null, ht, () =>
            {
                // Null strings become empty form values here, while the ckey hash a few lines down
                // still receives the raw values.
                form.AddField("price", _price ?? string.Empty);
                form.AddField("transactionDate", epoch.ToString("yyyy-MM-dd"));
                form.AddField("transactionId", _trId ?? string.Empty);
                form.AddField("currency", _currency ?? string.Empty);
                form.AddField("deviceId", API_AM_Info._deviceId);
                form.AddField("ckey", AMTools.HashStringArray(new string[] { _price, API_AM_Info._id_player.ToString(), _id, _trId, epoch.ToString("yyyy-MM-dd"), (API_AM_Info.NOT_YOUR_BUSINESS) }));
                form.AddField("store", "Play");
                form.AddField("receipt", json ?? string.Empty);

            });
        }
        // Every argument is saved so the handler can log it, send analytics and rebuild the call
        // after a refresh; dt is boxed as long and unboxed with (long) in the retry.
        Hashtable passedParams = new Hashtable();
		passedParams.Add ("epoch", epoch);
        passedParams.Add("isSwitch", isSwitch);
		passedParams.Add ("_id", _id);
		passedParams.Add ("_price", _price);
		passedParams.Add ("_currency", _currency);
		passedParams.Add ("_trId", _trId);
		passedParams.Add ("debugTransaction", test);
		passedParams.Add ("json", json);
		passedParams.Add ("dt", dt);
		// Posts the WWWForm as a form-encoded body; the reply goes to HandleSendShopOfferDelegate.
		API_Request request = new API_Request (UnityWebRequest.Post(uri,form), this, HandleSendShopOfferDelegate, passedParams);
        
	}


	void HandleSendShopOfferDelegate(API_Response response, Hashtable passedParams){
		string headers = string.Empty;
		// Each link is checked so a reply without a request or headers still gets reported, with
		// an empty header string.
		if (response.myAPIRequest != null && response.myAPIRequest.request != null && response.myAPIRequest.request.GetResponseHeaders() != null) {

			foreach (KeyValuePair<string, string> dic in response.myAPIRequest.request.GetResponseHeaders()) {

				// Each header adds "Key:Value///", e.g. "Content-Type:application/json///".
				headers = headers +  string.Empty+ dic.Key + ":" + dic.Value + "///";
			}
		}
		// Sent before the state check, so every reply, successful or not, is reported with its
		// date, player id and transaction id.
		AM.SendInfoToGA ("SendShopOfferPurchaseRoutine info", "TransactionDate:" + ((DateTime)passedParams ["epoch"]).ToString ("yyyy-MM-dd") + "AirlineID:" + API_AM_Info._id_player.ToString () + " and transactionID:" + passedParams ["_trId"].ToString () + " with headers "+headers);
		if (response.state == API_Response.eStates.ok) {
			Debug.Log (response.responseMessage);
			SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse (response.responseMessage);
            // Raised before the status check, so listeners also receive replies whose status is
            // not 1 and must read the status themselves.
            ShopOfferPurchaseRequestFinished(json, (bool)passedParams["isSwitch"]);
            AM.SendEvent("ShopOfferPurchase", Time.time - requestStartShopOfferPurchase);
			// Status 1 marks an accepted purchase; only then are the Facebook, OneSignal and
			// GameAnalytics events sent, and only for non-switch calls.
			if (json ["status"].AsInt == 1) {

                //IF NOT SWITCH
                if (!(bool)passedParams["isSwitch"])
                {
                    if (FB.IsInitialized)
                    {
                        
                        float f = -1;

                        var fbdic = new Dictionary<string, object>();
                        fbdic["ID"] = passedParams["_id"].ToString();
                        fbdic["deviceId"] = API_AM_Info._deviceId;
                        fbdic["airlineID"] = API_AM_Info._id_player;
                        fbdic["price"] = passedParams["_price"].ToString();
                        fbdic["currency"] = passedParams["_currency"].ToString();

                        // The Facebook purchase is logged only if the price string parses as a
                        // float; otherwise nothing is sent to Facebook.
                        if (float.TryParse(passedParams["_price"].ToString(), out f))
                        {
                            FB.LogPurchase(f, passedParams["_currency"].ToString(),fbdic);
                        }
                    }

                    OneSignal.SendTag("Purchase", passedParams["_id"].ToString());
                    // The price is sent to GameAnalytics in hundredths: "2.5" becomes 250.
                    GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(passedParams["_currency"].ToString(), (int)(double.Parse(passedParams["_price"].ToString()) * 100), "InApp", passedParams["_id"].ToString(), "Shop");
                }

            } else {
                // Any status other than 1 is reported with the server's message and the debug
                // transaction string.
                AM.RequestFailed("SendShopOfferPurchaseRoutine with status 0", json["message"].Value + "for airline:" + API_AM_Info._id_player + " with debugTransaction:" + passedParams["debugTransaction"].ToString());
            }
		} else {
			Debug.Log ("Error in SendShopOfferPurchaseRoutine:" + response.responseMessage);
            AM.RequestFailed("SendShopOfferPurchaseRoutine with server error", "For airline:" + API_AM_Info._id_player + " with debugTransaction:" + passedParams["debugTransaction"].ToString());
            Debug.Log("Got Error response with this error code :" + response.responseCode+" and this message:"+response.responseMessage);
            // Unauthorized replies refresh and resend; a 408 raises the timeout event instead; any
            // other error is only logged and reported.
            if (response.isUnauthorized()) {
                AM.API.User.Refresh(() => {
					SendShopOfferPurchase(passedParams ["_id"].ToString (), passedParams ["_price"].ToString (), (long)passedParams ["dt"], passedParams ["_trId"].ToString (), passedParams ["_currency"].ToString (), passedParams ["json"].ToString (),false );
				});
			}
            else if(response.responseCode == 408)
            {
                //timed out
                ShopOfferTimedOut((bool)passedParams["isSwitch"]);
            }
        }
	}

	/// <summary>
	/// The SimpleJSON node is turned back into text so JsonUtility can fill a BaseMessage.
	/// </summary>
	void ShopOfferPurchaseRequestFinished(SimpleJSON.JSONNode json, bool isSwitch){
		if (OnShopOfferPurchaseRequestFinished != null) {
			OnShopOfferPurchaseRequestFinished(JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(json.ToString()), isSwitch);
		}
	}

    void ShopOfferTimedOut(bool isSwitch)
    {
        if(OnShopPurchaseTimedOut != null)
        {
            OnShopPurchaseTimedOut(isSwitch);
        }
    }

	public void RequestWorkshopOffers() {
		RequestWorkshopOffersRoutine();
	}

	void RequestWorkshopOffersRoutine() {
		requestStartWorkshopOffers = Time.time;

		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/workshop/offers?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);
		Debug.Log("Workshop offers : " + uri);


		// No parameters are saved, since the retry needs none.
		API_Request request = new API_Request (UnityWebRequest.Get (uri), this, HandleWorkshopOffersDelegate);
	}

	void HandleWorkshopOffersDelegate(API_Response response, Hashtable passedParams){
		if (response.state == API_Response.eStates.ok) {
			var wk = JsonUtility.FromJson<APIJSON.SHOP.WORKSHOP.Workshop> (response.responseMessage);
			WorkshopOffersRequestFinished (wk);
		    AM.SendEvent ("WorkshopOffers", Time.time - requestStartWorkshopOffers);

		} else {
			Debug.Log ("Error in RequestWorkshopOffersRoutine:" + response.responseMessage);
			AM.RequestFailed ("WorkshopOffers", response.responseMessage);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestWorkshopOffers ();
				});
			}
		}
	}

	void WorkshopOffersRequestFinished(APIJSON.SHOP.WORKSHOP.Workshop wk){
		if (OnWorkshopOffersRequestFinished != null) {
			OnWorkshopOffersRequestFinished(wk);
		}
	}

	/// <summary>
	/// Enables a workshop bonus; isSpecial and the optional hubId are posted with it, and
	/// isGiftBonus is posted as false.
	/// </summary>
	public void SendWorkshopOfferPurchase(string id, bool isSpecial, string hubId = null) {
		SendWorkshopOfferPurchaseRoutine(id, isSpecial, false, hubId);
	}

	/// <summary>
	/// Uses the same endpoint with isGiftBonus true and isSpecialBonus false.
	/// </summary>
	public void SendGift(string id, string hubId = null) {
		SendWorkshopOfferPurchaseRoutine (id, false, true, hubId);
	}

	void SendWorkshopOfferPurchaseRoutine(string _id, bool isSpecial, bool isGift, string hubId = null) {
		requestStartWorkshopOfferPurchase = Time.time;
		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/workshop/enable?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);
		Debug.Log("Workshop offer purchase : " + uri);
		Debug.Log(_id);
		Debug.Log("IS SPECIAL:" + isSpecial);

        // The Hashtable both becomes the POST form through AM.CreateFormLegacy and travels to the
        // handler; booleans are stored as the strings "true" and "false".
        Hashtable passedParams = new Hashtable();
        passedParams.Add("bonusId", _id);
        passedParams.Add("isSpecialBonus", isSpecial? "true" : "false");
        passedParams.Add("isGiftBonus", isGift ? "true" : "false");
        // hubId is omitted when null, so the retry's "as string" read gives null again.
        if (hubId != null)
        {
            passedParams.Add("hubId", hubId);
        }

        API_Request request = new API_Request (UnityWebRequest.Post(uri, AM.CreateFormLegacy (passedParams)), this, HandleWorkshopOfferPurchaseDelegate, passedParams);

	}

	void HandleWorkshopOfferPurchaseDelegate(API_Response response, Hashtable passedParams){
		if (response.state == API_Response.eStates.ok) {
			Debug.Log (response.responseMessage);
			var wkEnabled = JsonUtility.FromJson<APIJSON.SHOP.WORKSHOP.WorkshopEnabled> (response.responseMessage);
			SendWorkshopOfferPurchaseFinished (wkEnabled);
		    AM.SendEvent ("WorkshopOfferPurchase", Time.time - requestStartWorkshopOfferPurchase);

		} else {
			Debug.Log ("Error in SendWorkshopOfferPurchaseRoutine:" + response.responseMessage);
			// The posted parameters are included in the failure report.
			AM.RequestFailed ("WorkshopOfferPurchase", response.responseMessage, passedParams);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					// The retry rebuilds the arguments from the saved strings, taking isSpecial as
					// true only when the stored value equals "true".
					SendWorkshopOfferPurchase (Convert.ToString (passedParams ["bonusId"]), (string)passedParams ["isSpecialBonus"] == "true", passedParams ["hubId"] as string);
				});
			}
		}
	}

	void SendWorkshopOfferPurchaseFinished(APIJSON.SHOP.WORKSHOP.WorkshopEnabled wkEnabled){
		if (OnWorkshopOfferPurchaseFinished != null) {
			OnWorkshopOfferPurchaseFinished(wkEnabled);
		}
	}

	public void SendCardHolderRequest(){
		SendCardHolderRequestRoutine ();
	}

	/// <summary>
	/// No start time is stored for card holder calls; their event reports -1 in place of a
	/// duration.
	/// </summary>
	void SendCardHolderRequestRoutine(){
		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/cardHolder?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);


		API_Request request = new API_Request (UnityWebRequest.Get (uri), this, HandleSendCardHolderDelegate);
	}
		
	void HandleSendCardHolderDelegate(API_Response response, Hashtable passedParams){
		if (response.state == API_Response.eStates.ok) {
			Debug.Log (response.responseMessage);
			var cardHolder = JsonUtility.FromJson<APIJSON.SHOP.CARDHOLDER.CardHolderList> (response.responseMessage);
			OnSendCardHolderRequestFinished (cardHolder);
			// Reported under the same name as the buy request.
			AM.SendEvent ("Buy CardHolder", -1);
		} else {

			// The refresh is scheduled first, and the failure is still logged and reported even
			// when a retry follows.
			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					SendCardHolderRequest ();
				});
			}
		
			Debug.Log ("Error in Buy CardHolder:" + response.responseMessage);
			AM.RequestFailed ("Buy CardHolder", response.responseMessage);
		}
	}

	void OnSendCardHolderRequestFinished(APIJSON.SHOP.CARDHOLDER.CardHolderList cardHolder){
		if (OnCardHolderRequestFinished != null) {
			OnCardHolderRequestFinished (cardHolder);
		}
	}
		
	public void SendCardHolderBuyRequest(int cardHolderId){
		SendCardHolderBuyRequestRoutine (cardHolderId);
	}

	void SendCardHolderBuyRequestRoutine(int cardHolderId){
		string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/cardHolder/buy?access_token=";
		uri = AM.API.User.CheckAccessToken (uri);
		Hashtable passedParams = new Hashtable();
		// The id is boxed into the Hashtable, which becomes the form and returns to the handler,
		// where the retry unboxes it with (int).
		passedParams.Add ("cardHolderId", cardHolderId);
		API_Request request = new API_Request (UnityWebRequest.Post(uri, AM.CreateFormLegacy (passedParams)), this, HandleSendCardHolderBuyDelegate, passedParams);
	}

	void HandleSendCardHolderBuyDelegate(API_Response response, Hashtable passedParams){
		if (response.state == API_Response.eStates.ok) {
			var cardHolderBuy = JsonUtility.FromJson<APIJSON.SHOP.CARDHOLDER.CardHolderBuy> (response.responseMessage);
			OnSendCardHolderBuyRequestFinished (cardHolderBuy);
			AM.SendEvent ("Buy CardHolder", -1);
		} else {

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					SendCardHolderBuyRequest ((int)passedParams ["cardHolderId"]);
				});
			}

			Debug.Log ("Error in Buy CardHolder:" + response.responseMessage);
			AM.RequestFailed ("Buy CardHolder", response.responseMessage, passedParams);
		}
	}
		
	void OnSendCardHolderBuyRequestFinished(APIJSON.SHOP.CARDHOLDER.CardHolderBuy cardHolderBuy){
		if (OnCardHolderBuyRequestFinished != null) {
			OnCardHolderBuyRequestFinished (cardHolderBuy);
		}
	}
}
