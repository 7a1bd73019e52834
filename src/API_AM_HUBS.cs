/*
 * Wraps the server's hub endpoints for the current player: listing hubs, looking up and buying a
 * hub in a country, pricing and selling a hub, the optimized hub list, unfreezing, and frozen-hub
 * details. Each public method builds a URL from API_AM_Info.BASE_URL and API_AM_Info._id_player,
 * passes it through AM.API.User.CheckAccessToken, and hands a GET or POST to API_Request along
 * with a handler. On success the handler deserializes the body, raises the matching C# event and
 * reports the elapsed time through AM.SendEvent. On failure it reports through AM.RequestFailed
 * and, if the answer was unauthorized, asks AM.API.User.Refresh to repeat the same public call
 * with the same arguments.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using APIJSON.HUBS;
// using ModalPanelManager;
using UnityEngine.Networking;

/// <summary>
/// Results reach callers only through the events below. A caller must subscribe before starting the
/// matching request, because a response that arrives with no subscriber is dropped.
/// </summary>
public class API_AM_HUBS : MonoBehaviour
{
	public delegate void OnHubsFinishedHandler(APIJSON.HUBS.HubsRequest hubsRequest);
	public event OnHubsFinishedHandler OnHubsRequestFinished;
	public delegate void OnHubToBuyFinishedHandler(APIJSON.HUBS.HubToBuy hubToBuy);
	public event OnHubToBuyFinishedHandler OnHubToBuyRequestFinished;
	public delegate void OnHubToBuySendFinishedHandler(APIJSON.HUBS.HubBuy hubBuy);
	public event OnHubToBuySendFinishedHandler OnHubToBuySendFinished;
	public delegate void OnGetHubPricesFinishedHandler(SimpleJSON.JSONNode json);
	public event OnGetHubPricesFinishedHandler OnGetHubPricesFinished;
	public delegate void OnSellHubFinishedHandler(SimpleJSON.JSONNode json);
	public event OnSellHubFinishedHandler OnSellHubFinished;
	/// <summary>
	/// Holds one start time per older request kind, shared across calls. If a second request of the
	/// same kind starts before the first answers, the value is overwritten, so the first response's
	/// duration is measured from the later start.
	/// </summary>
	private float requestStartHubs;
	private float requestStartHubToBuy;
	private float sendStartHubToBuy;
	private float requestStartGetHubsPrice;
	private float requestStartSellHub;

	public void RequestHubs()
	{
		RequestHubsRoutine();
	}
	
	private void RequestHubsRoutine()
	{
		// Recorded before sending so the handler can report Time.time minus this as the duration.
		// For example, a request started at 12.0 s and answered at 12.8 s reports 0.8.
		requestStartHubs = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hubs?access_token=");
        Debug.Log(url);
        // No parameter table is passed, so the handler ignores passedParams and the retry simply
        // calls RequestHubs again.
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleHubsDelegate);
    }

	private void HandleHubsDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success) 
		{
			// JsonUtility maps the body onto HubsRequest fields by name. The event is raised
			// before the timing event is sent.
			APIJSON.HUBS.HubsRequest hubsRequest = JsonUtility.FromJson<APIJSON.HUBS.HubsRequest>(response.responseMessage);
			HubsRequestFinished(hubsRequest);
			AM.SendEvent("Hubs", Time.time - requestStartHubs);
		}
		else
		{
			Debug.Log("Error in RequestHubsRoutine:" + response.responseMessage);
            AM.RequestFailed("Hubs", response.responseMessage);
            if (response.isUnauthorized())
            {
                // The callback repeats the whole request, which also resets requestStartHubs.
                AM.API.User.Refresh(() => RequestHubs());
            }
        }
	}

	private void HubsRequestFinished(APIJSON.HUBS.HubsRequest hubsRequest)
	{
		// Invoking an event with no subscribers would throw a NullReferenceException, so each
		// raise helper checks for null and otherwise drops the result.
		if (OnHubsRequestFinished != null)
		{
			OnHubsRequestFinished(hubsRequest);
		}
	}




	// REQUEST HUB TO BUY

	public void RequestHubToBuy(string countryCode)
	{
		RequestHubToBuyRoutine(countryCode);
	}

	private void RequestHubToBuyRoutine(string countryCode)
	{
		requestStartHubToBuy = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hubtobuy/" + countryCode + "?access_token=");
        Debug.Log("Hubs to buy : " + url);

		// countryCode is stored in the table so the handler can read it back from passedParams and
		// rebuild the same request after a token refresh.
		Hashtable hash = new Hashtable();
		hash.Add("countryCode", countryCode);
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleHubToBuyDelegate, hash);
    }
	
	private void HandleHubToBuyDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.HUBS.HubToBuy hubToBuy = JsonUtility.FromJson<APIJSON.HUBS.HubToBuy>(response.responseMessage);
			Debug.Log(response.responseMessage);
			HubToBuyRequestFinished(hubToBuy);
			AM.SendEvent("HubToBuy", Time.time - requestStartHubToBuy);
		}
		else
		{
			Debug.Log("Error in RequestHubToBuyRoutine:" + response.responseMessage);
            AM.RequestFailed("HubToBuy", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestHubToBuy(passedParams["countryCode"].ToString()));
            }
        }
	}

	private void HubToBuyRequestFinished(APIJSON.HUBS.HubToBuy hubToBuy)
	{
		if (OnHubToBuyRequestFinished != null)
		{
			OnHubToBuyRequestFinished(hubToBuy);
		}
	}


	// SEND HUB TO BUY
	
	public void SendHubToBuy(string iata)
	{
		SendHubToBuyRoutine(iata);
	}
	
	private void SendHubToBuyRoutine(string iata)
	{
		sendStartHubToBuy = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/buy?access_token=");
        Debug.Log("Hub buy : " + url);

		Hashtable hash = new Hashtable();
		hash.Add("iata", iata);
        // The same table serves both as the POST form built by AM.CreateFormLegacy and as
        // passedParams for the retry, so the key iata must match what the handler reads.
        API_Request req = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, HandleSendHubToBuyDelegate, hash);
    }

	private void HandleSendHubToBuyDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.HUBS.HubBuy hubBuy = JsonUtility.FromJson<APIJSON.HUBS.HubBuy>(response.responseMessage);
			HubToBuySendFinished(hubBuy);
			AM.SendEvent("BuyTheHub", Time.time - sendStartHubToBuy);
		}
		else
		{
			Debug.Log("Error in SendHubToBuyRoutine:" + response.responseMessage);
            // Unlike the other failure reports in this class, this one also passes the request
            // parameters to AM.RequestFailed.
            AM.RequestFailed("BuyTheHub", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => SendHubToBuy(passedParams["iata"].ToString()));
            }
        }
	}

	private void HubToBuySendFinished(APIJSON.HUBS.HubBuy hubBuy)
	{
		if (OnHubToBuySendFinished != null)
		{
			OnHubToBuySendFinished(hubBuy);
		}
	}



	// GET HUBS PRICES

	public void GetHubPrices(string hubID)
	{
		GetHubPricesRoutine(hubID);
	}
	
	private void GetHubPricesRoutine(string hubID)
	{
		requestStartGetHubsPrice = Time.time;
        // hubID goes into the query string before access_token=, which stays at the end for
        // CheckAccessToken.
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/sell/prices?hubId=" + hubID + "&access_token=");

		Hashtable hash = new Hashtable();
		// The key is hubID here but hubId when selling. Each handler reads back the exact key its
		// own routine wrote.
		hash.Add("hubID", hubID);
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleHubPricesDelegate, hash);
    }

	private void HandleHubPricesDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			// Price and sell results are parsed with SimpleJSON into a JSONNode rather than a
			// typed class, so subscribers read fields from the node by name.
			JSONNode json = JSON.Parse(response.responseMessage);
			Debug.Log(json);
			GetHubPricesFinished(json);
			AM.SendEvent("GetHubPricesRoutine", Time.time - requestStartGetHubsPrice);
		}
		else
		{
			Debug.Log("Error in GetHubPricesRoutine:" + response.responseMessage);
            AM.RequestFailed("GetHubPrices", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => GetHubPrices(passedParams["hubID"].ToString()));
            }
        }
	}
	
	private void GetHubPricesFinished(JSONNode json)
	{
		if (OnGetHubPricesFinished != null)
		{
			OnGetHubPricesFinished(json);
		}
	}



	// SELL HUB
	
	public void SellHub(string hubID, string assignAircraftToHubId)
	{
		SellHubRoutine(hubID, assignAircraftToHubId);
	}
	
	private void SellHubRoutine(string hubID, string assignAircraftToHubId)
	{
		requestStartSellHub = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/sell?access_token=");

		Hashtable hash = new Hashtable();
		// Both values go into the POST form and also serve as the source the handler reads back
		// when it repeats SellHub after a refresh.
		hash.Add("hubId", hubID);
		hash.Add("assignAircraftToHubId", assignAircraftToHubId);
        API_Request req = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, HandleSellHubDelegate, hash);
    }

	private void HandleSellHubDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.States.Success)
		{
			JSONNode json = JSON.Parse(response.responseMessage);
			Debug.Log(json);
			SellHubFinished(json);
			AM.SendEvent("SellTheHub", Time.time - requestStartSellHub);
		}
		else
		{
			Debug.Log("Error in SellHubRoutine:" + response.responseMessage);
            AM.RequestFailed("SellTheHub", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => SellHub(passedParams["hubId"].ToString(), passedParams["assignAircraftToHubId"].ToString()));
            }
        }
	}
	
	private void SellHubFinished(JSONNode json)
	{
		if (OnSellHubFinished != null)
		{
			OnSellHubFinished(json);
		}
	}

	/// <summary>
	/// These four later calls use lambda handlers instead of named handler methods and shared
	/// timing fields.
	/// </summary>
	public delegate void OnAllHubsOptimizedRequestFinishedHandler(APIJSON.BFA_HUBS.HubsListResult hubsRequest);
	public event OnAllHubsOptimizedRequestFinishedHandler OnAllHubsOptimizedRequestFinished;
	public delegate void OnUnfreezeDetailsFinishedHandler(APIJSON.HUBS.UnfreezeDetails unfreezeDetails);
	public event OnUnfreezeDetailsFinishedHandler OnUnfreezeDetailsFinished;
	public delegate void OnUnfreezeFinishedHandler(APIJSON.GLOBAL.BaseMessage response);
	public event OnUnfreezeFinishedHandler OnUnfreezeFinished;
	public delegate void OnFrozenHubFinishedHandler(APIJSON.HUBS.FrozenHub frozenHub);
	public event OnFrozenHubFinishedHandler OnFrozenHubFinished;

	public void RequestAllHubsOptimized()
	{
		// start is a local captured by the lambda, so each call times its own response even when
		// several overlap, unlike the shared fields above.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/bfa/hubs" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.BFA_HUBS.HubsListResult result = JsonUtility.FromJson<APIJSON.BFA_HUBS.HubsListResult>(response.responseMessage);
				if (OnAllHubsOptimizedRequestFinished != null) OnAllHubsOptimizedRequestFinished(result);
				AM.SendEvent("AllHubsOptimized", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AllHubsOptimized", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestAllHubsOptimized());
			}
		});
	}

	public void RequestUnfreezeDetails(int hubId)
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/" + hubId + "/unfreeze" + "?access_token=");
		// The lambda captures hubId and start, so no parameter table is passed and the retry calls
		// RequestUnfreezeDetails(hubId) directly.
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.HUBS.UnfreezeDetails result = JsonUtility.FromJson<APIJSON.HUBS.UnfreezeDetails>(response.responseMessage);
				if (OnUnfreezeDetailsFinished != null) OnUnfreezeDetailsFinished(result);
				AM.SendEvent("UnfreezeDetails", Time.time - start);
			}
			else
			{
				AM.RequestFailed("UnfreezeDetails", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestUnfreezeDetails(hubId));
			}
		});
	}

	public void RequestUnfreeze(int hubId)
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/unfreeze" + "?access_token=");
		// Unlike RequestUnfreezeDetails, the hub id travels in the POST form rather than the URL
		// path. The table is turned into that form by AM.CreateFormLegacy.
		Hashtable form = new Hashtable { { "hubId", hubId } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				// Only a generic BaseMessage comes back, so subscribers receive no hub data from
				// this call.
				APIJSON.GLOBAL.BaseMessage result = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage);
				if (OnUnfreezeFinished != null) OnUnfreezeFinished(result);
				AM.SendEvent("Unfreeze", Time.time - start);
			}
			else
			{
				AM.RequestFailed("Unfreeze", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestUnfreeze(hubId));
			}
		});
	}

	// A frozen hub (a subsidiary): its income, lines, strategies and staff, for the Subsidiary Details popup.
	public void RequestFrozenHub(int hubId)
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/hub/" + hubId + "/frozen" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				// Subscribers to OnFrozenHubFinished receive the details as a typed FrozenHub.
				APIJSON.HUBS.FrozenHub result = JsonUtility.FromJson<APIJSON.HUBS.FrozenHub>(response.responseMessage);
				if (OnFrozenHubFinished != null) OnFrozenHubFinished(result);
				AM.SendEvent("FrozenHub", Time.time - start);
			}
			else
			{
				AM.RequestFailed("FrozenHub", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestFrozenHub(hubId));
			}
		});
	}
}
