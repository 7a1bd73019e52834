/*
 * Fetches an airline profile with a GET request and lets players report an airline with a POST
 * request. The profile is fetched for the current player or for a given id, optionally at a
 * timestamp segment. The JSON reply is parsed into an Airline and raised through
 * OnAirlineInfoRequestFinished, and the elapsed time goes to AM.SendEvent. Report raises
 * OnReportSuccess or OnReportFailure with the number of reports left. On an unauthorized reply,
 * both paths refresh the user token and then send the same request again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON.AIRLINE;

public class API_AM_AIRLINE : MonoBehaviour
{
    
	public delegate void OnAirlineInfoRequestFinishedHandler(Airline airline);
	public event OnAirlineInfoRequestFinishedHandler OnAirlineInfoRequestFinished;
	/// <summary>
	/// Start time of the latest airline request. It is one field for all calls, so if requests
	/// overlap, the last one started sets the time that is measured.
	/// </summary>
	private float requestStartTimeAirlineInfos;

	/// <summary>
	/// Uses API_AM_Info._id_player as the airline id.
	/// </summary>
	public void RequestAirlineInfos (string timestamp = null)
    {
		RequestAirlineInfosRoutine (API_AM_Info._id_player, timestamp);
	}

	public void RequestAirlineInfos (int id, string timestamp = null) {
		RequestAirlineInfosRoutine (id, timestamp);
	}

	void RequestAirlineInfosRoutine (int id, string timestamp = null)
    {
        // The handler subtracts this value from Time.time to get the duration it reports.
        requestStartTimeAirlineInfos = Time.time;
		string uri;
		// If timestamp is null or empty, the URL has no timestamp segment. For example, id 42 with
		// timestamp "abc" gives BASE_URL/42/airline/abc?access_token=.
		if(string.IsNullOrEmpty(timestamp)) {
			uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + id + "/airline?access_token=");
		}
		else {
			uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + id + "/airline/" + timestamp + "?access_token=");
		}

		Debug.Log ("airline : " + uri);
        // Id and timestamp travel with the request, so the handler can retry with the same values
        // after a token refresh.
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
                // A stored empty timestamp is not null, so it is passed on to the retry, which
                // then takes the URL path without a timestamp.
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
		// If there are no subscribers, the JSON is never parsed.
		if (OnAirlineInfoRequestFinished != null) {
			OnAirlineInfoRequestFinished (JsonUtility.FromJson<Airline>(json));
		}
	}

	public delegate void OnReportSuccessHandler(int reportsLeft);
	public event OnReportSuccessHandler OnReportSuccess;
	public delegate void OnReportFailureHandler(string responseMessage, int reportsLeft);
	public event OnReportFailureHandler OnReportFailure;

	// The newer names of the airline info request
	public void RequestAirlineInfo(string timestamp = null) { RequestAirlineInfos(timestamp); }

	/// <summary>
	/// Always requests the airline with no timestamp.
	/// </summary>
	public void RequestAirlineInfo(int id) { RequestAirlineInfos(id); }

	// Reports an airline for the reasons ticked (the profile's reporting options, in order)
	public void Report(int airlineId, bool reason1, bool reason2, bool reason3)
	{
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/airline/" + airlineId + "/report" + "?access_token=");
		// The flags are sent as 1 or 0. For example, (true, false, true) sends reason1=1,
		// reason2=0, reason3=1.
		Hashtable form = new Hashtable { { "reason1", reason1 ? 1 : 0 }, { "reason2", reason2 ? 1 : 0 }, { "reason3", reason3 ? 1 : 0 } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				ReportResponse result = JsonUtility.FromJson<ReportResponse>(response.responseMessage);
				// A status of 1 means the report was accepted. Any other status raises
				// OnReportFailure with the server's error text and remaining count.
				if (result.status == 1) { if (OnReportSuccess != null) OnReportSuccess(result.reportsLeft); }
				else if (OnReportFailure != null) OnReportFailure(result.fullErrorMessage, result.reportsLeft);
				AM.SendEvent("Report", Time.time - start);
			}
			else
			{
				AM.RequestFailed("Report", response.responseMessage);
				// An unauthorized reply resends the report with the same arguments after the
				// refresh. Other failures raise OnReportFailure with a reportsLeft of -1.
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => Report(airlineId, reason1, reason2, reason3));
				else
					if (OnReportFailure != null) OnReportFailure(response.responseMessage, -1);
			}
		});
	}
}
