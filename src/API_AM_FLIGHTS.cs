/*
 * Requests the player's current flights and the flights linked to one accounting entry, and raises
 * events with the parsed results. The current-flights call runs a watchdog coroutine beside the
 * request: it polls every frame and, once API_AM_Info.globalTimeout seconds have passed without an
 * answer, stops the request coroutine and raises the failure event. Each handler clears the shared
 * FlightRoutine field, which is what ends the watchdog. Unauthorized responses trigger
 * AM.API.User.Refresh with a callback that repeats the same request.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using APIJSON.FLIGHT;
using APIJSON.FLIGHT.FLIGHT_DETAIL_1_17;

public class API_AM_FLIGHTS : MonoBehaviour
{
	#region Current Flights
	public delegate void OnFlightsFinishedHandler(CurrentFlight currentFlights);
	public event OnFlightsFinishedHandler OnFlightsRequestFinished;

	public delegate void OnFlightsFailedHandler();
	public event OnFlightsFailedHandler OnFlightsRequestFailed;
    private float requestStartFlights;

    public void RequestFlights()
    {
		FlightRoutine = RequestFlightsRoutine();
		StartCoroutine(FlightRoutine);
		StartCoroutine(JobKiller());
    }

	/// <summary>
	/// Time.time when the current watchdog started, reset on every RequestFlights call.
	/// </summary>
	float TimeOut;
	IEnumerator JobKiller()
	{
		TimeOut = Time.time;
		// The loop lasts only while FlightRoutine is non-null, so either response handler clearing
		// it ends the watchdog on the next frame.
		while(FlightRoutine != null){
			yield return null;
			// With a timeout of 10 and a start at 3.0, the first frame after 13.0 stops the
			// request and raises the failure event.
			if(Time.time-TimeOut > API_AM_Info.globalTimeout && FlightRoutine != null)
			{
				StopCoroutine( FlightRoutine);
				FlightRoutine = null;
				FlightsRequestFailed ();
				yield break;
			}

		}
	}

	/// <summary>
	/// Stays non-null from RequestFlights until a handler or the watchdog clears it; it marks the
	/// current-flights request as still pending.
	/// </summary>
	IEnumerator FlightRoutine;
    IEnumerator RequestFlightsRoutine()
    {
        requestStartFlights = Time.time;

        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/current?access_token=");
        Debug.Log("Current Flights:" + url);

        API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleFlightsDelegate);
        yield return null;
    }

    void HandleFlightsDelegate(API_Response response, Hashtable passedParams)
    {
		// Clearing this first lets the watchdog stop before any result or failure event is raised.
		FlightRoutine = null;
        if (response.state == API_Response.STATE.OK)
        {
            Debug.Log(response.responseMessage);

			CurrentFlight json = JsonUtility.FromJson<CurrentFlight>(response.responseMessage);
			FlightsRequestFinished(json);
            AM.SendEvent("Flights", Time.time - requestStartFlights);
        }
        else
        {
            Debug.Log("Error in RequestFlightsRoutine:" + response.responseMessage);
            AM.RequestFailed("Flights", response.responseMessage);

            if (response.isUnauthorized())
            {
				AM.API.User.Refresh(() => { this.RequestFlights(); });
				return;
			}
			// Reached only for failures that are not unauthorized, so no failure event is raised
			// while a refresh retry is under way.
			FlightsRequestFailed();
        }
    }

    void FlightsRequestFinished(global::APIJSON.FLIGHT.CurrentFlight currentFlights)
    {
        if (OnFlightsRequestFinished != null)
            OnFlightsRequestFinished.Invoke(currentFlights);
    }

	void FlightsRequestFailed()
	{
		if (OnFlightsRequestFailed != null)
			OnFlightsRequestFailed.Invoke();
	}

	public delegate void OnFlightsFromAccountingHandler(APIJSON.FLIGHT.FlightDetail.FlightFromAccounting currentFlights);
	public event OnFlightsFromAccountingHandler OnFlightsFromAccounting;
	public void RequestFlightsFromAccounting(long accountingId)
	{
		StartCoroutine(RequestFlightsFromAccountingRoutine(accountingId));
	}

	IEnumerator RequestFlightsFromAccountingRoutine(long accountingId)
	{
		requestStartFlights = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/flight/fromAccounting?accountingId=" + accountingId + "&access_token=");
		Debug.Log("FLights from accounting:" + url);

		Hashtable passedParams = new Hashtable();
		passedParams.Add("accountingId", accountingId);

		API_Request request = new API_Request(UnityEngine.Networking.UnityWebRequest.Get(url), this, HandleFlightsFromAccountingDelegate, passedParams);
		yield return null;
	}

	void HandleFlightsFromAccountingDelegate(API_Response response, Hashtable passedParams)
	{
		// This clears the same FlightRoutine field, so a pending current-flights watchdog also
		// ends when this answer arrives.
		FlightRoutine = null;
		if (response.state == API_Response.STATE.OK)
		{
			Debug.Log(response.responseMessage);

			APIJSON.FLIGHT.FlightDetail.FlightFromAccounting json = JsonUtility.FromJson<APIJSON.FLIGHT.FlightDetail.FlightFromAccounting>(response.responseMessage);
			FlightsFromAccounting(json);
			AM.SendEvent("Flights", Time.time - requestStartFlights);
		}
		else
		{
			Debug.Log("Error in RequestFlightsRoutine:" + response.responseMessage);
			AM.RequestFailed("Flights", response.responseMessage);

			if (response.isUnauthorized())
			{
				// The id was stored as a boxed long, so the (long) cast unboxes it for the
				// repeated call.
				AM.API.User.Refresh(() => { this.RequestFlightsFromAccounting((long)passedParams["accountingId"]); });
				return;
			}
		}
	}

	void FlightsFromAccounting(APIJSON.FLIGHT.FlightDetail.FlightFromAccounting currentFlights)
	{
		if (OnFlightsFromAccounting != null)
			OnFlightsFromAccounting.Invoke (currentFlights);
	}
    #endregion
}
