using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON.AIRLINE;

public class API_AM_AIRLINE : MonoBehaviour
{
    
	public delegate void OnAirlineInfoRequestFinishedHandler(string json);
	public event OnAirlineInfoRequestFinishedHandler OnAirlineInfoRequestFinished;
	private float requestStartTimeAirlineInfos;

	public void RequestAirlineInfos (string timestamp = null)
    {
		RequestAirlineInfosRoutine (API_AM_Info._id_player, timestamp);
	}

	public void RequestAirlineInfos (int id, string timestamp = null) {
		RequestAirlineInfosRoutine (id, timestamp);
	}

	void RequestAirlineInfosRoutine (int id, string timestamp = null)
    {
        requestStartTimeAirlineInfos = Time.time;
		string uri;
		if(string.IsNullOrEmpty(timestamp)) {
			uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + id + "/airline?access_token=");
		}
		else {
			uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + id + "/airline/" + timestamp + "?access_token=");
		}

		Debug.Log ("airline : " + uri);
        Hashtable formsParams = new Hashtable();
        formsParams.Add("timestamp", timestamp);
        formsParams.Add("id", id);

        API_Request airlineProfileRequest = new API_Request(UnityWebRequest.Get(uri), this, HandleAirlineInfoDelegate, formsParams);
    }

    void HandleAirlineInfoDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            AirlineInfoRequestFinished(response.responseMessage);
            AM.SendEvent("Airline", Time.time - requestStartTimeAirlineInfos);
        }
        else
        {
            Debug.Log("Error in RequestAirlineInfosRoutine:" + response.responseMessage);
            AM.RequestFailed("Airline", response.responseMessage);
            if (response.isUnauthorized())
            {
                if (passedParams["timestamp"] != null)
                {
                    AM.API.User.Refresh(() =>
                    {
                        RequestAirlineInfos((int)passedParams["id"], passedParams["timestamp"].ToString());
                    });
                }
                else
                {
                    AM.API.User.Refresh(() =>
                    {
                        RequestAirlineInfos((int)passedParams["id"]);
                    });
                }
            }
        }
    }

	void AirlineInfoRequestFinished(string json) {
		if (OnAirlineInfoRequestFinished != null) {
			OnAirlineInfoRequestFinished (json);
		}
	}
}
