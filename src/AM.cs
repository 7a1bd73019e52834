/*
 * Static helpers shared by the API wrappers: failure reporting to the log and GameAnalytics with a
 * global failure event, timing design events, Hashtable-to-form conversion, access to the API
 * instance and an unauthorized test for WWW errors.
 */
using System.Collections;
using UnityEngine;

public static class AM {
	public delegate void OnRequestFailedHandler();
	
	public static API_AM_Instance API_INSTANCE;
	
	public static event OnRequestFailedHandler OnRequestFailed;
	
	/// <summary>
	/// OnRequestFailed fires first, with no arguments; the reported text is then
	/// Error:type:message, the player id, and " /// key : value" for each hash entry whose key does
	/// not contain password (case-sensitive).
	/// </summary>
	public static void RequestFailed(string eventType, string message, Hashtable hash = null) {
		if(OnRequestFailed != null) {
			OnRequestFailed();
		}

		string result = "Error:" + eventType + ":" + message;
		result = result + " ///\\\\\\ AirlineID:" + API_AM_Info._id_player;
		if(hash != null) {
			foreach(DictionaryEntry entry in hash) {
				if(!entry.Key.ToString().Contains("password")) {
					result = result + " /// " + entry.Key + " : " + entry.Value;
				}
			}
		}
		Debug.Log("Submitting Error:" + result);
		GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, result);
	}
	
	// The newer wrappers' failure path: no answer or a timeout is a lost connection (OnBadConnection); the caller reports the rest
	public static void BasicErrorManagement(API_Response response) {
		// 408 is also the code of the response that API_Request builds on its own second timeout.
		if(response.responseCode == 0 || response.responseCode == (int)System.Net.HttpStatusCode.RequestTimeout) {
			API.User.BadConnection();
		}
	}

	public static void SendInfoToGA(string eventType, string message) {
		GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Info, "Info:" + eventType + ":" + message);
	}
	
	public static void SendEvent(string requestedAction, float requestTime = -1) {
		// Any requestTime above -1, zero included, is attached as the event value.
		if(requestTime > -1) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Requested:" + requestedAction, requestTime);
		} else {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Requested:" + requestedAction);
		}
	}
	
	public static API_AM_Instance API {
		get {
			return API_INSTANCE;
		}
		// Assignments through API are discarded; only API_INSTANCE stores the instance.
		set{}
	}

	public static WWWForm CreateFormLegacy(Hashtable hash) {
		WWWForm form = new WWWForm();
		foreach(DictionaryEntry entry in hash) {
			form.AddField(entry.Key.ToString(), entry.Value.ToString());
		}
		return form;
	}
	public static System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection> CreateForm(Hashtable hash) {
		System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection> form = new System.Collections.Generic.List<UnityEngine.Networking.IMultipartFormSection>();
		foreach(DictionaryEntry entry in hash) {
			form.Add(new FormContent(entry.Key.ToString(), entry.Value.ToString()));
		}
		return form;
	}

	public static bool isUnauthorized(this WWW www) {
		if(www.error.Contains("401") || www.error.ToUpper().Contains("UNAUTHORIZED")) {
			return true;
		}
		return false;
	}

}
