/*
 * Reports premium purchases, ad-based unlocks and subscription offers to the game server, and
 * announces each outcome through C# events that other components subscribe to. Each public entry
 * point builds an access-token URL from API_AM_Info and sends a request through API_Request, which
 * later calls one of the private delegates with the response. The payment and offers paths are
 * coroutines: they first wait for AM.API.Network.CheckInternet and only then read
 * API_AM_Info.internetReachable. A failed in-app payment, whether offline, rejected with status 0
 * or a server error, is written to the local SQLite params table. Unauthorized responses trigger a
 * token refresh, and the same public call is issued again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System;
using SimpleJSON;

public class API_AM_BUSINESS : MonoBehaviour
{
	/// <summary>
	/// Time.time when the most recent offers request started. OffersDelegate subtracts it to report
	/// the request duration, so overlapping offers requests all measure from the latest start.
	/// </summary>
	private float requestStartOffers;

	public delegate void OnUnlockWithAdSuccessHandler ();

	public delegate void OnPaymentFailedHandler ();

	public delegate void OnPaymentSuccessfulHandler ();

	public delegate void OnOffersRequestedhandler (APIJSON.BUSINESS.Subscription subscription);

	public delegate void OnPaymentAMCFailedHandler (int status, string message);

	public delegate void OnPaymentAMCSuccessfulHandler (int status, string message);

	public event OnUnlockWithAdSuccessHandler OnUnlockWithAdSuccess;

	public event OnPaymentFailedHandler OnPaymentFailed;

	public event OnPaymentSuccessfulHandler OnPaymentSuccessful;

	public event OnOffersRequestedhandler OnOffersRequested;

	public event OnPaymentAMCFailedHandler OnPaymentAMCFailed;

	public event OnPaymentAMCSuccessfulHandler OnPaymentAMCSuccessful;

	/// <summary>
	/// Raises OnUnlockWithAdSuccess. The GameAnalytics design event sits inside the null check, so
	/// it is sent only when at least one listener is subscribed.
	/// </summary>
	private void UnlockedkWithAdSuccess ()
	{
		if (OnUnlockWithAdSuccess != null) {
			OnUnlockWithAdSuccess ();
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("AdColony:UnlockApplication");
		}
	}

	/// <summary>
	/// Posts a free premium unlock lasting API_AM_Info._unlockDuration hours. The vendor travels in
	/// passingParams so UnlockAdsDelegate can use it for the video log and for a retry.
	/// </summary>
	private void UnlockWithAdRoutine (string vendor)
	{
		// I want to add access_token
		string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/airline/premium?access_token=");

		AM.SendEvent ("AdUnlock" + vendor, -1);

		// Only the part before '?' is logged, so the access_token query is kept out of the
		// console.
		Debug.Log ("Unlock:" + (url ?? string.Empty).Split ('?') [0]);

		//New improved post to unlock with ad.

		Hashtable moreParams = new Hashtable ();
		moreParams.Add ("hours", API_AM_Info._unlockDuration);
		// The value 1 marks this unlock as free, in contrast with a paid premium purchase.
		moreParams.Add ("free", 1);

		Hashtable passingParams = new Hashtable ();
		passingParams.Add ("vendor", vendor);

		API_Request request = new API_Request (UnityWebRequest.Post (url, AM.CreateFormLegacy (moreParams)), this, UnlockAdsDelegate, passingParams);
	}

	/// <summary>
	/// On success, raises the unlock event first and then posts a video-log entry naming the vendor
	/// as partner with amount 0. On an unauthorized failure, refreshes the token and calls
	/// UnlockWithAd again with the same vendor.
	/// </summary>
	private void UnlockAdsDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			UnlockedkWithAdSuccess ();
			// continue with video log
			WWWForm form = new WWWForm ();
			form.AddField ("partner", passedParams ["vendor"].ToString());
			form.AddField ("amount", 0);
			form.AddField ("timestamp", AMTools.TimeStamp());
			string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/videoLog?access_token=");
			// The video-log response goes to UnlockAdsSubDelegate, which takes no action on it, so
			// a failure there does not affect the unlock that was already announced.
			API_Request request = new API_Request (UnityWebRequest.Post (url, form), this, UnlockAdsSubDelegate);
		} else {
			Debug.Log ("Error in UnlockWithAdRoutine:" + response.responseMessage);
			AM.RequestFailed ("Unlock", response.responseMessage);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					UnlockWithAd (passedParams ["vendor"].ToString ());
				});
			}
		}
	}

	private void UnlockAdsSubDelegate (API_Response response, Hashtable passedParams)
	{
	}

	public void UnlockWithAd (string vendor)
	{
		UnlockWithAdRoutine (vendor);
	}

	/// <summary>
	/// The status and message parameters are not forwarded, because OnPaymentFailed takes no
	/// arguments. StorePaymentFailedDatas calls this with empty strings.
	/// </summary>
	private void PaymentFailed (string status, string message)
	{
		if (OnPaymentFailed != null)
			OnPaymentFailed ();
	}

	private void PaymentSuccessful (int status, string message)
	{
		if (OnPaymentSuccessful != null)
			OnPaymentSuccessful ();
	}

	public void SendPayment (string transactionID, string transactionDate, string price, string currency, string json)
	{
		StartCoroutine (SendPaymentRoutine (transactionID, transactionDate, price, currency, json));
	}

	/// <summary>
	/// Raises the payment-failed event first, so the UI updates, and then inserts five key/value
	/// rows into DatabaseHandler._PARAMS. Each row is a two-item list of "key" and "value" columns,
	/// for example ("key","price") and ("value","2.50"). The receipt JSON is stored under the key
	/// "jsoninapp".
	/// </summary>
	private void StorePaymentFailedDatas (string transactionID, string transactionDate, string price, string currency, string json)
	{
		// send payment failed broadcast, so UI update
		PaymentFailed (string.Empty, string.Empty);

		List<List<SQLiteAPIData>> entry = new List<List<SQLiteAPIData>> ();

		List<SQLiteAPIData> set1 = new List<SQLiteAPIData> ();
		set1.Add (new SQLiteAPIData ("key", "transactionID"));
		set1.Add (new SQLiteAPIData ("value", transactionID));
		entry.Add (set1);

		List<SQLiteAPIData> set2 = new List<SQLiteAPIData> ();
		set2.Add (new SQLiteAPIData ("key", "transactionDate"));
		set2.Add (new SQLiteAPIData ("value", transactionDate));
		entry.Add (set2);

		List<SQLiteAPIData> set3 = new List<SQLiteAPIData> ();
		set3.Add (new SQLiteAPIData ("key", "price"));
		set3.Add (new SQLiteAPIData ("value", price));
		entry.Add (set3);

		List<SQLiteAPIData> set4 = new List<SQLiteAPIData> ();
		set4.Add (new SQLiteAPIData ("key", "currency"));
		set4.Add (new SQLiteAPIData ("value", currency));
		entry.Add (set4);

		List<SQLiteAPIData> set5 = new List<SQLiteAPIData> ();
		set5.Add (new SQLiteAPIData ("key", "jsoninapp"));
		set5.Add (new SQLiteAPIData ("value", json));
		entry.Add (set5);

		DatabaseHandler.database.InsertValues (DatabaseHandler._PARAMS, entry);
	}

	/// <summary>
	/// Waits for the internet check to finish, because internetReachable is read only after the
	/// check completes. When online, posts the purchase with a ckey hash. When offline, reports the
	/// failure and stores the transaction locally.
	/// </summary>
	private IEnumerator SendPaymentRoutine (string transactionID, string transactionDate, string price, string currency, string json)
	{
		yield return AM.API.Network.CheckInternet ();

		// A debug string made of the fields joined by slashes and followed by the same hash that
		// is sent as ckey. It appears in logs and failure reports, so the logged hash can be
		// compared with the posted one.
		string debugTransaction = transactionID + "///////////" + transactionDate + "/////////////" + price + "//////////" + currency + "//////////" +
			AMTools.HashStringArray (new string[] {
			price,
			API_AM_Info._id_player.ToString (),
			transactionID,
			transactionDate,
			API_AM_Info.NOT_YOUR_BUSINESS
		});

		if (API_AM_Info.internetReachable) {
			string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/shop/purchase/" + API_AM_Info._deviceId + "?access_token=");	
			Debug.Log ("Payment:" + (url ?? string.Empty).Split ('?') [0]);
			WWWForm form = new WWWForm ();
			Debug.Log (debugTransaction);
			// The hash input order is price, player id, transactionID, transactionDate and then
			// API_AM_Info.NOT_YOUR_BUSINESS. It must match the array used in debugTransaction for
			// the logged value to equal the sent value.
			form.AddField ("ckey", AMTools.HashStringArray (new string[] {
			price,
			API_AM_Info._id_player.ToString (),
			transactionID,
			transactionDate,
			API_AM_Info.NOT_YOUR_BUSINESS
			}));
			form.AddField ("transactionId", transactionID);
			form.AddField ("transactionDate", transactionDate);
			form.AddField ("price", price);
			form.AddField ("currency", currency);
			form.AddField ("offerType", "inApp.purchase.inf");
			form.AddField ("store", "Play");

			form.AddField ("receipt", json);

			// Every payment field is carried to PaymentDelegate, so a rejected or failed response
			// can still be stored in full by StorePaymentFailedDatas.
			Hashtable passingParams = new Hashtable ();
			passingParams.Add ("transactionDate", transactionDate);
			passingParams.Add ("transactionID", transactionID);
			passingParams.Add ("price", price);
			passingParams.Add ("currency", currency);
			passingParams.Add ("json", json);
			passingParams.Add ("debugTransaction", debugTransaction);
			API_Request request = new API_Request (UnityWebRequest.Post (url, form), this, PaymentDelegate, passingParams);
		} else {
			AM.RequestFailed ("SendPaymentRoutine with no internet", "For airline:" + API_AM_Info._id_player + " with debugTransaction:" + debugTransaction);
			StorePaymentFailedDatas (transactionID, transactionDate, price, currency, json);
		}
	}

	/// <summary>
	/// Joins all response headers as "Key:Value///" and sends them to GA before checking the state,
	/// so this info event goes out for every outcome. An OK response with status 0 is handled as a
	/// failure and stored. A server error is stored as well.
	/// </summary>
	private void PaymentDelegate (API_Response response, Hashtable passedParams)
	{
		string headers = string.Empty;
		foreach (var header in response.myAPIRequest.request.GetResponseHeaders()) {
			headers += string.Empty + header.Key + ":" + header.Value + "///";
		}
		AM.SendInfoToGA ("SendPaymentRoutine info", "TransactionDate:" + passedParams ["transactionDate"] + "AirlineID:" + API_AM_Info._id_player + " and transactionID:" + passedParams ["transactionID"] + " with headers " + headers);
		if (response.state == API_Response.State.OK) {
			APIJSON.GLOBAL.BaseMessage resultErrorMessage = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage> (response.responseMessage);

			if (resultErrorMessage.status == 0) {
				Debug.LogError ("Payment Failed with status 0");
				AM.RequestFailed ("SendPaymentRoutine with status 0", resultErrorMessage.message + "for airline:" + API_AM_Info._id_player + " with debugTransaction:" + passedParams ["debugTransaction"]);
				StorePaymentFailedDatas (passedParams ["transactionID"].ToString(), passedParams ["transactionDate"].ToString(), passedParams ["price"].ToString(), passedParams ["currency"].ToString(), passedParams ["json"].ToString());
			} else {
				// A nonzero status counts as success. The listeners are told first, then the
				// OneSignal purchase tag is set and a GameAnalytics business event is recorded.
				PaymentSuccessful (resultErrorMessage.status, resultErrorMessage.message);

				// OneSignal purchase inf (last)
				OneSignal.SendTag("Purchase", "inApp.purchase.inf");

				// GameAnalytics Transaction
				GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(passedParams ["currency"].ToString(), (int)(double.Parse(passedParams["price"].ToString()) * 100), "LifePremium", "inApp.purchase.inf", "Start");
			}
		} else {
			Debug.LogError ("Payment Failed with error " + response.responseMessage);
			AM.RequestFailed ("SendPaymentRoutine with server error", "For airline:" + API_AM_Info._id_player + " with debugTransaction:" + passedParams ["debugTransaction"]);
			StorePaymentFailedDatas (passedParams ["transactionID"].ToString(), passedParams ["transactionDate"].ToString(), passedParams ["price"].ToString(), passedParams ["currency"].ToString(), passedParams ["json"].ToString());
		}
	}

	private void OffersRequested (APIJSON.BUSINESS.Subscription subscription)
	{
		if (OnOffersRequested != null)
			OnOffersRequested (subscription);
	}

	/// <summary>
	/// Records the start time, waits for the internet check, then sends a GET for the subscription
	/// offers. When offline, it hands the situation to AM.API.User.BadConnection and sends no
	/// request.
	/// </summary>
	private IEnumerator RequestOffersRoutine ()
	{
		requestStartOffers = Time.time;

		yield return AM.API.Network.CheckInternet ();

		if (API_AM_Info.internetReachable) {
			string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/subscription?access_token=");

			Debug.Log ("Offers:" + (url ?? string.Empty).Split ('?') [0]);

			API_Request request = new API_Request (UnityWebRequest.Get (url), this, OffersDelegate);
		} else {
			AM.API.User.BadConnection ();
		}
	}

	/// <summary>
	/// On OK, parses the body into a Subscription, raises OnOffersRequested and reports the elapsed
	/// time since requestStartOffers. On an unauthorized failure, refreshes the token and calls
	/// RequestOffers again.
	/// </summary>
	private void OffersDelegate (API_Response response, Hashtable passedParams)
	{

		if (response.state == API_Response.State.OK) {
			APIJSON.BUSINESS.Subscription subscription = JsonUtility.FromJson<APIJSON.BUSINESS.Subscription> (response.responseMessage);
			OffersRequested (subscription);

			AM.SendEvent ("Offers", Time.time - requestStartOffers);
		} else {
			Debug.Log ("Error in RequestOffersRoutine:" + response.responseMessage);
			AM.RequestFailed ("Offers", response.responseMessage);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestOffers ();
				});
			}
		}
	}

	public void RequestOffers ()
	{
		StartCoroutine (RequestOffersRoutine ());
	}

	private void PaymentAMCFailed (int status, string message)
	{
		if (OnPaymentAMCFailed != null)
			OnPaymentAMCFailed (status, message);
	}

	private void PaymentAMCSuccessful (int status, string message)
	{
		if (OnPaymentAMCSuccessful != null)
			OnPaymentAMCSuccessful (status, message);
	}

	/// <summary>
	/// Validates a payment of the given amount. The timestamp is taken once, so the form field and
	/// the hash use the same value. When offline, it raises the failure event with status 2 and a
	/// fixed message and sends nothing.
	/// </summary>
	private IEnumerator SendPaymentAMCRoutine (int id, int amount)
	{
		yield return AM.API.Network.CheckInternet ();

		if (API_AM_Info.internetReachable) {
			string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/subscription/validate?access_token=");

			Debug.Log ("SendPayment:" + (url ?? string.Empty).Split ('?') [0]);
			WWWForm form = new WWWForm ();

			string string_id = id + "";
			Debug.Log ("ID:" + string_id);
			string string_amount = amount + "";
			Debug.Log ("AMOUNT:" + string_amount);
			string string_timestamp = AMTools.TimeStamp () + "";
			Debug.Log ("TIMESTAMP:" + string_timestamp);

			form.AddField ("id", string_id);
			form.AddField ("amount", string_amount);
			form.AddField ("timestamp", string_timestamp);

			// The ckey hash covers amount, player id, timestamp and the API_AM_Info constant, in
			// that order. The id field is posted but is not part of the hash.
			form.AddField (
				"ckey", AMTools.HashStringArray (new string[] {
				amount + "",
				API_AM_Info._id_player.ToString (),
				string_timestamp + "",
				API_AM_Info.NOT_YOUR_BUSINESS
				}));
			Debug.Log(AMTools.HashStringArray (new string[] {
				amount + "",
				API_AM_Info._id_player.ToString (),
				string_timestamp + "",
				API_AM_Info.NOT_YOUR_BUSINESS
				}));
			API_Request request = new API_Request (UnityWebRequest.Post (url, form), this, PaymentAMCDelegate);
		} else {
			PaymentAMCFailed (2, "Probleme de communication avec le serveur");
		}
	}

	/// <summary>
	/// A status of 0 in the parsed BaseMessage raises OnPaymentAMCFailed. Any other status raises
	/// OnPaymentAMCSuccessful, and both pass the server status and message through.
	/// </summary>
	private void PaymentAMCDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			APIJSON.GLOBAL.BaseMessage resultErrorMessage = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage> (response.responseMessage);

			if (resultErrorMessage.status == 0) {
				PaymentAMCFailed (resultErrorMessage.status, resultErrorMessage.message);
			} else {
				PaymentAMCSuccessful (resultErrorMessage.status, resultErrorMessage.message);
			}
		}
	}

	public void SendPaymentAMC (int id, int amount)
	{
		StartCoroutine (SendPaymentAMCRoutine (id, amount));
	}
}
