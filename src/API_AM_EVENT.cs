/*
 * Fetches the player's event list, raises OnEventRequestFinished with the parsed EventList and
 * reports the request duration. After every response, success or failure, it starts a coroutine
 * that waits until ResumeCompagnie.loaded is true and then refreshes the message count text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_EVENT : MonoBehaviour {
	private float requestStartEvent;

	public delegate void OnEventRequestFinishedHandler(APIJSON.EVENT.EventList eventList);
	public event OnEventRequestFinishedHandler OnEventRequestFinished;
	
	public void RequestEvent() {
		RequestEventRoutine ();
	}
	
	private void RequestEventRoutine() {
		requestStartEvent = Time.time;

		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/event?access_token=");
		Debug.Log((url ?? string.Empty).Split('?')[0]);
		API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleEventDelegate);
		
	}
	
	/// <summary>
	/// On an unauthorized failure, the refresh callback calls RequestEvent again, and that later
	/// response starts one more update coroutine of its own.
	/// </summary>
	private void HandleEventDelegate(API_Response response, Hashtable passedParams) {
		if(response.state == API_Response.State.OK) {
            Debug.Log("RESPONSE FOR EVENT:" + response.responseMessage);
			APIJSON.EVENT.EventList eventList = JsonUtility.FromJson<APIJSON.EVENT.EventList> (response.responseMessage);
            EventRequestFinished(eventList);

			AM.SendEvent ("Event", Time.time - requestStartEvent);

		} else {
			Debug.Log ("Error in RequestEventRoutine:" + response.responseMessage);
			AM.RequestFailed ("Event", response.responseMessage);

			if (response.isUnauthorized ()) {
				AM.API.User.Refresh (() => {
					RequestEvent ();
				});
			}
		}
		StartCoroutine(HandleEventRoutine());
	}
	/// <summary>
	/// Checks ResumeCompagnie.loaded once per frame and calls MessageCountUpdater.UpdateText only
	/// after it becomes true. If the flag never turns true, the coroutine keeps waiting for as long
	/// as this component runs it.
	/// </summary>
	private IEnumerator HandleEventRoutine() {
		while (!ResumeCompagnie.loaded) {
			yield return null;
		}

		MessageCountUpdater.UpdateText();
	}


	private void EventRequestFinished(APIJSON.EVENT.EventList eventList) {
		if(OnEventRequestFinished != null) {
			OnEventRequestFinished(eventList);
		}
	}
}
