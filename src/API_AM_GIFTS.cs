/*
 * Fetches the current player's gift availability and raises OnGiftsRequestFinished with the parsed
 * reply. RequestGiftsRoutine stores the start time, and the handler uses it to report elapsed time
 * with its analytics event. An unauthorized reply refreshes the user and requests again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_GIFTS : MonoBehaviour
{
	public delegate void OnGiftsFinishedHandler(APIJSON.GIFTS.GiftsRequest giftsRequest);
	public event OnGiftsFinishedHandler OnGiftsRequestFinished;
	/// <summary>
	/// This holds Time.time from the latest request start. It is overwritten on each call, so
	/// overlapping requests measure from the most recent start.
	/// </summary>
	private float requestStartGift;

	public void RequestGifts()
	{
		RequestGiftsRoutine();
	}
	
	private void RequestGiftsRoutine()
	{
		requestStartGift = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/gifts/availability?access_token=");
        Debug.Log(url);
        API_Request req = new API_Request(UnityWebRequest.Get(url), this, HandleGiftsDelegate);
    }
	

	private void HandleGiftsDelegate(API_Response response, Hashtable passedParams)
	{
        Debug.Log(response.responseMessage);
		if (response.state == API_Response.States.Success) 
		{
			APIJSON.GIFTS.GiftsRequest giftsRequest = JsonUtility.FromJson<APIJSON.GIFTS.GiftsRequest>(response.responseMessage);
			GiftsRequestFinished(giftsRequest);
			// The elapsed value is in seconds: a start at 12.0 and a reply at 12.5 sends 0.5.
			AM.SendEvent("Country", Time.time - requestStartGift);
		}
		else
		{
			Debug.Log("Error in RequestCountryRoutine:" + response.responseMessage);
            AM.RequestFailed("Country", response.responseMessage);
            // Here the failure is reported before the refresh. The retry calls RequestGifts again,
            // which resets requestStartGift.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestGifts());
            }
        }
	}

	private void GiftsRequestFinished(APIJSON.GIFTS.GiftsRequest giftsRequest)
	{
		if (OnGiftsRequestFinished != null)
		{
			OnGiftsRequestFinished(giftsRequest);
		}
	}
}
