/*
 * Fetches, validates and bulk-validates the player's waiting-list events over the API, and reports
 * each result to subscribers through three public events. Each public call builds an access-token
 * URL and creates an API_Request, whose constructor sends the request at once. Its reply comes
 * back to the matching Handle method: on success the body is parsed, the event is raised and the
 * elapsed time since the stored start time is reported. On a 202 reply, as isUnauthorized reads
 * it, the user is refreshed and the public call is repeated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using APIJSON;
using APIJSON.EVENT;

public class API_AM_WAITINGLIST : MonoBehaviour
{


	float requestStartValidate;
	float requestStartValidateAll;

	public delegate void OnWaitingListRefreshedHandler(EventList eventList);
	public event OnWaitingListRefreshedHandler OnWaitingListRefreshed;

	/// <summary>
	/// Starts at -10 so the very first refresh passes the one-second gate, even at Time.time 0 (0 -
	/// (-10) = 10 &gt; 1).
	/// </summary>
	float requestStartWaitingList = -10;
	public void RefreshWaitingList()
	{
		if (CanRefreshWaitingList())
		{
			RefreshWaitingListRoutine();
		}
	}

	/// <summary>
	/// Allows a new refresh only when more than one second has passed since the last one started.
	/// For example, a start at 5.0 blocks calls until Time.time exceeds 6.0.
	/// </summary>
	public bool CanRefreshWaitingList()
	{
		float timeElapsed = Time.time - requestStartWaitingList;
		if (timeElapsed > 1)
		{
			return true;
		}
		return false;
	}

	void RefreshWaitingListRoutine()
	{

		// The start time is set before sending, so it both arms the throttle and times the round
		// trip reported on success.
		requestStartWaitingList = Time.time;
		Debug.Log("Refresh Waiting List Right now");
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/event?access_token=");
		API_Request AMAPI = new API_Request(UnityWebRequest.Get(request), this, HandleRefreshWaitingListDelegate);
	}
	void HandleRefreshWaitingListDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{

			string responseMessage = response.responseMessage;

			WaitingListRefreshed(JsonUtility.FromJson<EventList>(responseMessage));
			AM.SendEvent("WaitingListRefreshed", Time.time - requestStartWaitingList);
		}
		else
		{
			Debug.Log("Error in RefreshWaitingListRoutine:" + response.responseMessage);
			AM.RequestFailed("WaitingListRefreshed", response.responseMessage);
			if (response.isUnauthorized())
			{
				// The retry goes back through the one-second gate, so it is dropped if the refresh
				// finishes within a second of the failed request's start.
				AM.API.User.Refresh(delegate {
					RefreshWaitingList();
				});
			}
		}
	}

	void WaitingListRefreshed(EventList eventList)
	{
		if (OnWaitingListRefreshed != null)
		{
			if (OnWaitingListRefreshed.GetInvocationList() != null)
			{
				// Logs the method name of each subscriber before invoking them all with the same
				// list.
				foreach (var invoctionDelegate in OnWaitingListRefreshed.GetInvocationList())
				{
					Debug.LogWarning("Should call:" + invoctionDelegate.Method.Name);
				}
			}
			OnWaitingListRefreshed(eventList);
		}
	}

	public void ClearWaitingListEvents()
	{
		// Drops every subscriber at once, including those added by other callers.
		OnWaitingListRefreshed = null;
	}
	public delegate void OnWaitingListValidateMultipleHandler(JSONNode json);
	public event OnWaitingListValidateMultipleHandler OnWaitingListValidateMultiple;

	public void ValidateMultipleTasks(int[] ids)
	{
		ValidateMultipleTasksRoutine(ids);
	}

	void ValidateMultipleTasksRoutine(int[] ids)
	{
		requestStartValidate = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/event/validate?access_token=");
		WWWForm form = new WWWForm();
		Hashtable hashTable = new Hashtable();
		for (int i = 0; i < ids.Length; i++)
		{
			// The form repeats the field "eventId[]" once per id. The hashtable keeps the ids
			// under indexed keys so the failure handler can rebuild the array in order. For ids
			// {4, 9} this gives "eventId[0]"=4 and "eventId[1]"=9; an empty array sends no fields.
			form.AddField("eventId[]", ids[i]);
			hashTable.Add("eventId[" + i + "]", ids[i]);
		}
		// Il est possible d'envoyer un array directement en resource avec le api request en le firant par exemple sous le nom eventId[]. 
		API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, form), this, HandleValidateMultipleTasksDelegate, hashTable);
	}
	void HandleValidateMultipleTasksDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{
			Debug.Log(response.responseMessage);
			WaitingListValidateMultiple(JSON.Parse(response.responseMessage));
			AM.SendEvent("WaitingListValidate", Time.time - requestStartValidate);
		}
		else
		{
			Debug.Log("Error in ValidateMultipleTasksRoutine:" + response.responseMessage);
			AM.RequestFailed("WaitingListValidate", response.responseMessage, passedParams);
			if (response.isUnauthorized())
			{
				// The hashtable holds only the indexed id keys, so its Count equals the number of
				// ids sent and each key from 0 to Count-1 exists.
				int[] ids = new int[passedParams.Count];
				for (int i = 0; i < ids.Length; i++)
				{
					ids[i] = (int)passedParams["eventId[" + i + "]"];
				}
				AM.API.User.Refresh(delegate {
					ValidateMultipleTasks(ids);
				});
			}
		}
	}

	void WaitingListValidateMultiple(JSONNode json)
	{
		if (OnWaitingListValidateMultiple != null)
		{
			OnWaitingListValidateMultiple(json);
		}
	}

	public delegate void OnWaitingListValidateAllHandler(JSONNode json);
	public event OnWaitingListValidateAllHandler OnWaitingListValidateAll;

	public void ValidateAllTasks()
	{
		ValidateAllTasksRoutine();
	}

	void ValidateAllTasksRoutine()
	{
		requestStartValidateAll = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/event/validateall?access_token=");
		WWWForm form = new WWWForm();
		// No ids are sent for this call; the form carries only the fixed "ping"/"pong" field.
		form.AddField("ping", "pong");
		API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, form), this, HandleValidateAllTasksDelegate);
	}
	void HandleValidateAllTasksDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{
			Debug.Log(response.responseMessage);
			WaitingListValidateAll(JSON.Parse(response.responseMessage));
			AM.SendEvent("WaitingListValidateAll", Time.time - requestStartValidateAll);
		}
		else
		{
			Debug.Log("Error in ValidateAllTasksRoutine:" + response.responseMessage);
			AM.RequestFailed("WaitingListValidateAll", response.responseMessage);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					ValidateAllTasks();
				});
			}
		}
	}

	void WaitingListValidateAll(JSONNode json)
	{
		if (OnWaitingListValidateAll != null)
		{
			OnWaitingListValidateAll(json);
		}
	}
}
