/*
 * Fetches the continent and country data for a slug from the player's continent endpoint, raises
 * OnCountryRequestFinished with the parsed Continents, and reports how long the request took. The
 * slug rides along with the request, so an unauthorized response can refresh the token and ask for
 * the same slug again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_COUNTRY : MonoBehaviour {
	private float requestStartCountry;
	/// <summary>
	/// Start time of the latest country request, read back in HandleCountryDelegate to compute the
	/// reported duration.
	/// </summary>
	private float requestStartDetailCountry;

	public delegate void OnCountryFinishedHandler(APIJSON.COUNTRY.Continents continents);
	public event OnCountryFinishedHandler OnCountryRequestFinished;

	public void RequestCountry(string _slug) {
		RequestCountryRoutine (_slug);
	}
	
	private void RequestCountryRoutine(string _slug) {

		requestStartDetailCountry = Time.time;

		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/continent/" + _slug + "?access_token=");
		Debug.Log((url ?? string.Empty).Split('?')[0]);
		Hashtable passingParams = new Hashtable();
		passingParams.Add("_slug", _slug);
		API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleCountryDelegate, passingParams);
		
	}
	
	/// <summary>
	/// On OK, parses the body into Continents, notifies listeners and reports the elapsed time. On
	/// failure, logs and reports the error, and on an unauthorized response refreshes the token
	/// before requesting the same slug again.
	/// </summary>
	private void HandleCountryDelegate(API_Response response, Hashtable passedParams) {
		if(response.state == API_Response.State.OK) {
			APIJSON.COUNTRY.Continents countries = JsonUtility.FromJson<APIJSON.COUNTRY.Continents> (response.responseMessage);
            CountryRequestFinished(countries);

			AM.SendEvent ("Country", Time.time - requestStartDetailCountry);


		} else {
			Debug.Log ("Error in RequestCountryRoutine:" + response.responseMessage);
			AM.RequestFailed ("Country", response.responseMessage);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestCountry (passedParams ["_slug"].ToString ());
				});
			}
		}
	}
	
	private void CountryRequestFinished(APIJSON.COUNTRY.Continents continents) {
		if(OnCountryRequestFinished != null) {
			OnCountryRequestFinished(continents);
		}
	}
}
