/*
 * Drives the cockpitASous feature: it requests a play result, the rules, an exchange, a second
 * exchange offer and the validation of an ad view, each as a separate call to the player's
 * cockpitASous endpoints. Each request is sent through API_Request, and its delegate parses the
 * response and raises the matching event. The rules response is handed on as a raw SimpleJSON
 * node, while the other responses are parsed with JsonUtility into typed APIJSON.COCKPITASOUS
 * objects. Both exchange calls raise the same exchange event. On an unauthorized response, each
 * handler refreshes the token and calls its own public method again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System;
using SimpleJSON;

public class API_AM_COCKPITASOUS : MonoBehaviour
{
	public delegate void OnCockpitASousExchangeRequestFinishedHandler (APIJSON.COCKPITASOUS.Exchange exchangeResult);

	public delegate void OnCockpitASousResultRequestFinishedHandler (APIJSON.COCKPITASOUS.PlayResults playResults);

	public delegate void OnCockpitASousRulesRequestFinishedHandler (JSONNode json);

	public delegate void OnCockpitASousValidateAdsRequestFinishedHandler (APIJSON.COCKPITASOUS.ValidateAds validateAds);

	public event OnCockpitASousResultRequestFinishedHandler OnCockpitASousResultRequestFinished;

	public event OnCockpitASousRulesRequestFinishedHandler OnCockpitASousRulesRequestFinished;

	public event OnCockpitASousExchangeRequestFinishedHandler OnCockpitASousExchangeRequestFinished;

	public event OnCockpitASousValidateAdsRequestFinishedHandler OnCockpitASousValidateAdsRequestFinished;

	public void RequestCockpitASousResult ()
	{
		RequestCockpitASousResultRoutine ();
	}

	/// <summary>
	/// Posts to the play endpoint. The form carries only the fixed field ping=pong, so the request
	/// itself has no play-specific data.
	/// </summary>
	private void RequestCockpitASousResultRoutine ()
	{
		string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/cockpitASous/play?access_token=");


		WWWForm form = new WWWForm ();
		form.AddField ("ping", "pong");
		API_Request request = new API_Request (UnityWebRequest.Post (url, form), this, HandleCockpitASousResultDelegate);

	}

	/// <summary>
	/// On OK, logs the body, parses it into PlayResults, notifies listeners and then sends the
	/// analytics event. On failure, starts a token refresh when the response is unauthorized, and
	/// always logs and reports the error.
	/// </summary>
	private void HandleCockpitASousResultDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			
			Debug.Log(response.responseMessage);
			APIJSON.COCKPITASOUS.PlayResults playResults = JsonUtility.FromJson<APIJSON.COCKPITASOUS.PlayResults> (response.responseMessage);
			CockpitASousResultRequestFinished (playResults);

			AM.SendEvent ("CockpitASous Play", -1);

		} else {
			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestCockpitASousResult ();
				});
			}
			Debug.Log ("Error in RequestCockpitASousResultRoutine:" + response.responseMessage);
			AM.RequestFailed ("RequestCockpitASousResultRoutine", response.responseMessage);
		}
	}

	private void CockpitASousResultRequestFinished (APIJSON.COCKPITASOUS.PlayResults playResults)
	{
		if (OnCockpitASousResultRequestFinished != null)
			OnCockpitASousResultRequestFinished (playResults);
	}

	public void RequestCockpitASousRules ()
	{
		RequestCockpitASousRulesRoutine ();
	}

	private void RequestCockpitASousRulesRoutine ()
	{
		string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/cockpitASous/rules?access_token=");
		Debug.Log ((url ?? string.Empty).Split ('?') [0]);
		API_Request request = new API_Request (UnityWebRequest.Get (url), this, HandleCockpitASousRulesDelegate);
	}

	/// <summary>
	/// The rules body is parsed with SimpleJSON rather than JsonUtility, and listeners receive the
	/// JSONNode tree as it is.
	/// </summary>
	private void HandleCockpitASousRulesDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			
			Debug.Log(response.responseMessage);
			string str = response.responseMessage;
			JSONNode json = JSON.Parse(str);
			CockpitASousRulesRequestFinished (json);

			AM.SendEvent ("CockpitASous Rules", -1);

		} else {
			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestCockpitASousRules ();
				});
			}
			Debug.Log ("Error in RequestCockpitASousRulesRoutine:" + response.responseMessage);
			AM.RequestFailed ("CockpitASousRules", response.responseMessage);
		}
	}

	private void CockpitASousRulesRequestFinished (JSONNode json)
	{
		if (OnCockpitASousRulesRequestFinished != null)
			OnCockpitASousRulesRequestFinished (json);
	}

	public void RequestCockpitASousExchange ()
	{
		RequestCockpitASousExchangeRoutine ();
	}

	private void RequestCockpitASousExchangeRoutine ()
	{

		string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/cockpitASous/exchange?access_token=");
		WWWForm form = new WWWForm ();
		form.AddField ("ping", "pong");
		API_Request request = new API_Request (UnityWebRequest.Post (url, form), this, HandleCockpitASousExchangeDelegate);

	}

	/// <summary>
	/// Handles the response to the first exchange. RequestCockpitASousExchange2 raises the same
	/// OnCockpitASousExchangeRequestFinished event, so listeners cannot tell the two apart from the
	/// event.
	/// </summary>
	private void HandleCockpitASousExchangeDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			
			APIJSON.COCKPITASOUS.Exchange exchange = JsonUtility.FromJson<APIJSON.COCKPITASOUS.Exchange> (response.responseMessage);
			CockpitASousExchangeRequestFinished (exchange);

			AM.SendEvent ("CockpitASous Exchange", -1);

		} else {
			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestCockpitASousExchange ();
				});
			}
			Debug.Log ("Error in RequestCockpitASousExchangeRoutine:" + response.responseMessage);
			AM.RequestFailed ("CockpitASousExchange", response.responseMessage);
		}
	}

	private void CockpitASousExchangeRequestFinished (APIJSON.COCKPITASOUS.Exchange exchange)
	{
		if (OnCockpitASousExchangeRequestFinished != null)
			OnCockpitASousExchangeRequestFinished (exchange);
	}

	public void RequestCockpitASousValidateAds ()
	{
		RequestCockpitASousValidateAdsRoutine ();
	}

	/// <summary>
	/// Signs the ad-validation post with a hash of the local time as "yyyy-MM-dd HH:mm:ss", a fixed
	/// string and the player id, in that order. The same time string is sent as transactionDate,
	/// which lets the receiver rebuild the hashed array.
	/// </summary>
	private void RequestCockpitASousValidateAdsRoutine ()
	{
		string url = AM.API.User.CheckAccessToken (API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/cockpitASous/validateAds?access_token=");

		string[] strings = {
			DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"),
			"VALIDATE_ADS_SALT_PLACEHOLDER",
			API_AM_Info._id_player + ""
		};

		Hashtable hashtable = new Hashtable ();
		hashtable.Add ("transactionDate", strings [0]);
		hashtable.Add ("hash", AMTools.HashStringArray (strings));

		Debug.Log ("COCKPIT ADS:" + (url ?? string.Empty).Split ('?') [0]);

		// The hashtable serves both as the form content and as the passed parameters, so a failure
		// report includes the exact transactionDate and hash that were sent.
		API_Request request = new API_Request (UnityWebRequest.Post (url, AM.CreateFormLegacy (hashtable)), this, HandleCockpitASousValidateAdsDelegate, hashtable);
	}

	private void HandleCockpitASousValidateAdsDelegate (API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK) {
			
			Debug.Log ("RETURN ADS CAS:" + response.responseMessage);
			APIJSON.COCKPITASOUS.ValidateAds validateAds = JsonUtility.FromJson<APIJSON.COCKPITASOUS.ValidateAds> (response.responseMessage);
			CockpitASousValidateAdsRequestFinished (validateAds);

			AM.SendEvent ("CockpitASous Validate Ads", -1);

		} else {
			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestCockpitASousValidateAds();
				});
			}
			Debug.Log ("Error in RequestCockpitASousValidateAdsRoutine:" + response.responseMessage);
			AM.RequestFailed ("CockpitASousValidateAds", response.responseMessage, passedParams);
		}
	}

	private void CockpitASousValidateAdsRequestFinished (APIJSON.COCKPITASOUS.ValidateAds validateAds)
	{
		if (OnCockpitASousValidateAdsRequestFinished != null)
			OnCockpitASousValidateAdsRequestFinished (validateAds);
	}

	// The second exchange offer of the rules
	public void RequestCockpitASousExchange2()
	{
		// A local start time is captured by the lambda, so each call measures its own duration
		// instead of sharing a field.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/cockpitASous/exchange" + "?access_token=");
		// exchange=2 selects the second offer; the first exchange call posts only ping=pong.
		Hashtable form = new Hashtable { { "exchange", 2 } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.COCKPITASOUS.Exchange result = JsonUtility.FromJson<APIJSON.COCKPITASOUS.Exchange>(response.responseMessage);
				CockpitASousExchangeRequestFinished(result);
				AM.SendEvent("CockpitASousExchange2", Time.time - start);
			}
			else
			{
				AM.RequestFailed("CockpitASousExchange2", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestCockpitASousExchange2());
			}
		});
	}
}
