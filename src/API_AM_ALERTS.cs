/*
 * Requests news and alerts for the current player and device with GET requests, and marks alerts
 * as seen with a POST request. Each reply is parsed into NewsResult or AlertResult and handed to
 * subscribers of the matching event. News also reports its duration to AM.SendEvent. After every
 * news reply, whether it succeeded or failed, a coroutine waits until ResumeCompagnie.loaded is
 * true and then calls MessageCountUpdater.UpdateText. When a reply is unauthorized, the news and
 * MarkAsSeen paths refresh the token and resend the request. The alerts path only refreshes the
 * token.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON.ALERTS;

public class API_AM_ALERTS : MonoBehaviour
{
    
	public delegate void OnNewsRequestFinishedHandler(NewsResult newsResult);
	public event OnNewsRequestFinishedHandler OnNewsRequestFinished;
    
	public delegate void OnAlertsRequestFinishedHandler(AlertResult alertResult);
	public event OnAlertsRequestFinishedHandler OnAlertsRequestFinished;

	/// <summary>
	/// Start time of the latest news request. Overlapping requests overwrite it.
	/// </summary>
	private float requestStartNews;
	#region news

	public void RequestNews ()
    {
		RequestNewsRoutine ();
	}

	void RequestNewsRoutine ()
    {
        requestStartNews = Time.time;

		// The news URL is built from the player id, device id and version code, and ends in
		// /android.
		string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/news/" + API_AM_Info._deviceId + "/" + API_AM_Info.VERSION_CODE + "/android?access_token=");

		API_Request newsRequest = new API_Request(UnityWebRequest.Get(uri), this, HandleNewsDelegate, null);

	}

	void HandleNewsDelegate (API_Response response, Hashtable passedParams) {
		if (response.state == API_Response.State.Success) {

			NewsResult newsResult = JsonUtility.FromJson<NewsResult> (response.responseMessage);
			NewsRequestFinished (newsResult);
            AM.SendEvent("News", Time.time - requestStartNews);
        } else {
			Debug.Log ("Error in RequestNewsRoutine:" + response.responseMessage);
            AM.RequestFailed("News", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    RequestNews();
                });
            }
        }
        // This runs after both the success branch and the failure branch, so the message count is
        // refreshed even when the request failed.
        StartCoroutine(HandleNewsRoutine());
    }

    private IEnumerator HandleNewsRoutine()
    {
        // Checks once per frame until the company screen reports that it has loaded, so UpdateText
        // never runs before then.
        while (!ResumeCompagnie.loaded)
        {
            yield return null;
        }
        MessageCountUpdater.UpdateText();
    }

	void NewsRequestFinished (NewsResult newsResult) {
		if (OnNewsRequestFinished != null) {
			OnNewsRequestFinished (newsResult);
		}
	}
	#endregion

	#region alerts
	public void RequestAlerts ()
    {
		RequestAlertsRoutine ();
	}

	void RequestAlertsRoutine ()
    {
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alert/" + API_AM_Info._deviceId + "/" + API_AM_Info.VERSION_CODE + "?access_token=");
		// Logs the URL without the access token query.
		Debug.Log ("Alerts:" + API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alert/" + API_AM_Info._deviceId + "/" + API_AM_Info.VERSION_CODE);

        API_Request alertsRequest = new API_Request(UnityWebRequest.Get(uri), this, HandleAlertsDelegate, null);

	}
	void HandleAlertsDelegate (API_Response response, Hashtable passedParams) {
		if (response.state == API_Response.State.Success) {

			AlertResult alertResult = JsonUtility.FromJson<AlertResult> (response.responseMessage);
			AlertsRequestFinished (alertResult);
		} else {
			Debug.Log ("Error in RequestAlertsRoutine:" + response.responseMessage);
            AM.RequestFailed("Alerts", response.responseMessage);
            if (response.isUnauthorized())
            {
                // No callback is passed, so the alert request is not sent again after the refresh.
                AM.API.User.Refresh();
            }
        }
    }

	void AlertsRequestFinished (AlertResult alertResult) {
		if (OnAlertsRequestFinished != null) {
			OnAlertsRequestFinished (alertResult);
		}
	}
	#endregion

    // The words of the day that the player has seen
    public void MarkAsSeen(System.Collections.Generic.List<int> ids)
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alert/seen" + "?access_token=");
		// The ids are sent as one comma-separated string. For example, [3, 7, 9] becomes "3,7,9",
		// and an empty list sends an empty string.
		Hashtable form = new Hashtable { { "ids", string.Join(",", ids) } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.GLOBAL.BaseMessage result = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage);
				
				AM.SendEvent("AlertsMarkAsSeen", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AlertsMarkAsSeen", response.responseMessage);
				// The retry sends the same list of ids again after the token refresh.
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => MarkAsSeen(ids));
			}
		});
    }
}
