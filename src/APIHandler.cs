/*
 * Base MonoBehaviour for API clients. Subclasses call StartGetRequest or StartPostRequest with a
 * path. A coroutine then waits on an internet check, builds the URL under a player id and hands
 * the UnityWebRequest, callback and passingParams to a new API_Request. The subclasses' callbacks
 * pass the response to HandleResponse, which parses the JSON into a BaseMessage type, updates
 * resources and achievements, runs the success delegate and reports timing. On failure it either
 * refreshes the token and runs a retry callback or falls back to the shared error handling.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
// using AIECSYS;
using APIJSON.GLOBAL;

public abstract class APIHandler : MonoBehaviour 
{
	public string VersionCode
	{
		get
		{
			return AM.API_INSTANCE.GetVersionCode();
		}
	}

	public string Version
	{
		get
		{
			return AM.API_INSTANCE.GetVersion();
		}
	}
		
	protected void StartGetRequest(string path, ref float requestStart, string requestName, API_Request.ActionDelegate callback, Hashtable passingParams = null, bool reportProgress = false, int id = -1, bool invertIdAndPath = false)
	{
		StartCoroutine(MakeGetRequest(path, requestStart, requestName, callback, passingParams, reportProgress, id, invertIdAndPath));
	}

	IEnumerator MakeGetRequest (string path, float requestStart, string requestName, API_Request.ActionDelegate callback, Hashtable passingParams, bool reportProgress, int id, bool invertIdAndPath)
	{
		requestStart = Time.time;
		string url = MakeURL(path, id, invertIdAndPath);
			// If the check leaves internetReachable false, no API_Request is created, so the
			// callback for this request is never called.
			yield return AM.API.Network.CheckInternet(true);
			if (API_AM_Info.internetReachable)
			{
				new API_Request(
					requestName, UnityWebRequest.Get(url), this, callback, passingParams, reportProgress);
			}
	}

	protected void StartPostRequest(string path, WWWForm form, ref float requestStart, string requestName, API_Request.ActionDelegate callback, Hashtable passingParams = null, bool reportProgress = false, int id = -1, bool invertIdAndPath = false)
	{
		StartCoroutine(MakePostRequest (path, form, requestStart, requestName, callback, passingParams, reportProgress, id, invertIdAndPath));
	}

	IEnumerator MakePostRequest (string path, WWWForm form, float requestStart, string requestName, API_Request.ActionDelegate callback, Hashtable passingParams, bool reportProgress, int id, bool invertIdAndPath) 
	{
		requestStart = Time.time;
		string url = MakeURL(path, id, invertIdAndPath);
			yield return AM.API.Network.CheckInternet(true);
			if (API_AM_Info.internetReachable)
			{
				new API_Request(requestName, UnityWebRequest.Post(url, form), this, callback,passingParams , reportProgress);
			}
	}

	private string MakeURL(string path, int id, bool invertIdAndPath)
	{
		// The access_token key must join any query string already in the path:
		// "/shop/skin/history/2?&orderBy=id" gets "&", while "/bfa/aircraft/skin" gets "?".
		string param = path.Contains("?")?"&":"?";
		// An id of -1 means the current player's id.
		int cid = (id == -1) ? API_AM_Info._id_player : id;
		// Example: id -1, player 9, path "/shop/skin/buy" gives "/9/shop/skin/buy"; with
		// invertIdAndPath set it gives "/shop/skin/buy/9".
		string fullPath = (invertIdAndPath ? path + "/" + cid : "/" + cid + path);
		
		// The URL ends with an empty access_token value, and whatever CheckAccessToken returns is
		// used as the final URL.
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + fullPath + param + "access_token=");

		return url;
	}

	/// <summary>
	/// Returns true only when the response state is success and, if checkStatus is set, the parsed
	/// status is 1. In that case resources and achievements are updated before myDelegate runs, and
	/// the time elapsed since requestStart is sent with eventName.
	/// </summary>
	protected static bool HandleResponse<T>(API_Response response, Hashtable passedParams, Action<T> myDelegate, Action refreshCallback, string eventName, float requestStart, Hashtable requestFailedParams = null, bool checkStatus = false, Action<T> failureDelegate = null) where T : BaseMessage
    {
		if (response.state == API_Response.RESPONSE_SUCCESS)
		{
			T result = JsonUtility.FromJson<T>(response.responseMessage);
			if (!checkStatus || result.status == 1)
			{
				ResourcesUpdater.SaveResources((APIJSON.GLOBAL.BaseMessage)result);
				
				ObjectiveManager.CheckForAchievements((APIJSON.GLOBAL.BaseMessage)result);

				if (myDelegate != null)
					myDelegate(result);

				AM.SendEvent(eventName, Time.time - requestStart);
				return true;
			}
			else
			{
				// A parsed body whose status is not 1 reaches failureDelegate with the parsed
				// object and is reported together with requestFailedParams.
				if (failureDelegate != null)
					failureDelegate(result);

				AM.RequestFailed(eventName, response.responseMessage, requestFailedParams);
				return false;
			}
		}
		else 
		{
			// An unauthorized response starts a token refresh that then runs refreshCallback,
			// which in the subclasses reissues the same request; with a null callback nothing is
			// retried.
			if (response.IsUnauthorized())
			{
				if (refreshCallback != null)
					AM.API.User.Refresh(refreshCallback);
			}
			else 
			{
				AM.BasicErrorManagement(response);
				
				// Other transport failures have no parsed body, so failureDelegate receives null.
				if (failureDelegate != null)
					failureDelegate(null);
			}
		}

		// Both transport-failure branches end here, so they are reported without
		// requestFailedParams.
		AM.RequestFailed(eventName, response.responseMessage);
		return false;
	}
}
