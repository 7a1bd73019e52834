/*
 * Sends GET requests to three loading endpoints and turns each successful JSON reply into a typed
 * object. For each reply it saves resources, checks achievements, raises a finished event and
 * sends the elapsed time to AM.SendEvent. Loading2 carries the Loading1 object through its
 * Hashtable parameters, so its subscribers get both results together. Unauthorized replies hand a
 * request method to AM.API.User.Refresh. The two loading calls raise error events for other
 * failures. Notification reacts only to code 408.
 */
using System.Collections;
using UnityEngine;

public class API_AM_LOADING : APIHandler
{
	private const string API_NAME = "LOADING_";
	
	#region Request Name

	private const string RequestLoading1Name = API_NAME + "Loading1";
	private const string RequestLoading2Name = API_NAME + "Loading2";
	private const string RequestNotificationName = API_NAME + "Notification";
	#endregion
	
	#region Request handlers

	/// <summary>
	/// Each field is passed by ref to StartGetRequest, and its handler subtracts it from Time.time
	/// to get the duration. For example, a stored 12.5 and a reply handled at 14.0 report 1.5.
	/// </summary>
	private float _requestLoading1Time;
	private float _requestLoading2Time;
	private float _requestNotificationTime;
	#endregion
	
	#region Load

	#region Loading1

	public void RequestLoading1()
	{
		StartGetRequest("/loading/1?deviceId=" + API_AM_Info._deviceId, ref _requestLoading1Time, 
			RequestLoading1Name, HandleLoading1Delegate);
	}

	private void HandleLoading1Delegate(API_Response response,
		Hashtable passedParams)
	{
		if (response.state == API_Response.State.SUCCESS)
		{
			// JsonUtility maps the reply into the fields of Loading1.
			var loading1 = JsonUtility.FromJson<APIJSON.LOADING.Loading1>(response.responseMessage);
			// Resources are saved and achievements checked before the event fires, so subscribers
			// run after both steps.
			ResourcesUpdater.SaveResources(loading1);
			ObjectiveManager.CheckForAchievements(loading1);
			Loading1RequestFinished(loading1);
			AM.SendEvent("Loading1", Time.time - _requestLoading1Time);
			AppsFlyer.trackRichEvent( "af_login", new System.Collections.Generic.Dictionary<string, string>() );
		}
		else
		{
			AM.RequestFailed("Loading1", response.responseMessage);
			if (response.IsUnauthorized())
			{
				// RequestLoading1 is handed to the refresh as its callback.
				AM.API.User.Refresh(RequestLoading1);
			}
			else
			{
				// Any failure that is not unauthorized, whatever its code, goes to
				// OnLoading1TimedOut as a BaseMessage holding the response code and message.
				Loading1TimeoutOrUnknownError(new APIJSON.GLOBAL.BaseMessage(response.responseCode,
					response.responseMessage));
			}
		}
	}
	public delegate void OnLoading1FinishedHandler(APIJSON.LOADING.Loading1 loading1);

	public event OnLoading1FinishedHandler OnLoading1RequestFinished;

	private void Loading1RequestFinished(APIJSON.LOADING.Loading1 loading1)
	{
		// The null check covers the case where nobody has subscribed, since raising an event with
		// no handlers would throw.
		if (OnLoading1RequestFinished != null) OnLoading1RequestFinished(loading1);
	}

	public delegate void OnLoading1TimedOutOrUnknownErrorHandler(APIJSON.GLOBAL.BaseMessage baseMessage);

	public event OnLoading1TimedOutOrUnknownErrorHandler OnLoading1TimedOut;

	private void Loading1TimeoutOrUnknownError(APIJSON.GLOBAL.BaseMessage baseMessage)
	{
		if (OnLoading1TimedOut != null) OnLoading1TimedOut(baseMessage);
	}

	#endregion
	#region Loading2

	public void RequestLoading2(APIJSON.LOADING.Loading1 loading1)
	{
		// The key "loading1" must match the lookup in HandleLoading2Delegate.
		var passedParams = new Hashtable { { "loading1", loading1 } };
		StartGetRequest("/loading/2", ref _requestLoading2Time, 
			RequestLoading2Name, HandleLoading2Delegate, passedParams);
	}

	private void HandleLoading2Delegate(API_Response response,
		Hashtable passedParams)
	{
		if (response.state == API_Response.State.SUCCESS)
		{
			var loading2 = JsonUtility.FromJson<APIJSON.LOADING.Loading2>(response.responseMessage);
			ResourcesUpdater.SaveResources(loading2);
			ObjectiveManager.CheckForAchievements(loading2);
			// This cast takes the Loading1 object stored by RequestLoading2 out of the Hashtable,
			// so OnLoading2RequestFinished receives both results.
			var loading1 = (APIJSON.LOADING.Loading1) passedParams["loading1"];
			Loading2RequestFinished(loading1, loading2);
			AM.SendEvent("Loading2", Time.time - _requestLoading2Time);
		}
		else
		{
			AM.RequestFailed("Loading2", response.responseMessage);
			if (response.IsUnauthorized())
			{
				AM.API.User.Refresh(RequestLoading1);
			}
			else
			{
				Loading2TimeoutOrUnknownError(new APIJSON.GLOBAL.BaseMessage(response.responseCode,
					response.responseMessage));
			}
		}
	}

	public delegate void OnLoading2FinishedHandler(APIJSON.LOADING.Loading1 loading1, APIJSON.LOADING.Loading2 loading2);

	public event OnLoading2FinishedHandler OnLoading2RequestFinished;

	private void Loading2RequestFinished(APIJSON.LOADING.Loading1 loading1, APIJSON.LOADING.Loading2 loading2)
	{
		if (OnLoading2RequestFinished != null) OnLoading2RequestFinished(loading1, loading2);
	}

	public delegate void OnLoading2TimeoutOrUnknownErrorHandler(APIJSON.GLOBAL.BaseMessage baseMessage);

	public event OnLoading2TimeoutOrUnknownErrorHandler OnLoading2Error;

	private void Loading2TimeoutOrUnknownError(APIJSON.GLOBAL.BaseMessage baseMessage)
	{
		if (OnLoading2Error != null) OnLoading2Error(baseMessage);
	}

	#endregion
	#endregion
	
	#region Notification

	public void RequestNotification()
	{
		RequestNotificationRoutine();
	}

	private void RequestNotificationRoutine()
	{
		// The query always sends mobileOS=android; no other value is chosen here.
		var endPoint = "/loading/notification?deviceId=" + API_AM_Info._deviceId + "&mobileOS=";
		endPoint += "android";
		StartGetRequest(endPoint, ref _requestNotificationTime, 
			RequestNotificationName, HandleNotificationDelegate);
	}

	private void HandleNotificationDelegate(API_Response response,
		Hashtable passedParams)
	{
		if (response.state == API_Response.State.SUCCESS)
		{
			var notification = JsonUtility.FromJson<APIJSON.LOADING.Notification>(
				response.responseMessage);
			ResourcesUpdater.SaveResources(notification);
			ObjectiveManager.CheckForAchievements(notification);
			NotificationRequestFinished(notification);
			AM.SendEvent("Notification", Time.time - _requestNotificationTime);
		}
		else
		{
			// After this log call, failures that are neither unauthorized nor 408 raise no event.
			AM.RequestFailed("Notification", response.responseMessage);
			if (response.IsUnauthorized())
			{
				// RequestNotification is handed to the refresh as its callback.
				AM.API.User.Refresh(RequestNotification);
			}
			else if (response.responseCode == 408)
			{
				// Code 408 means Request Timeout in HTTP. Here it is reported through
				// BadConnection rather than through an event on this class.
				AM.API.User.BadConnection();
			}
		}
	}

	public delegate void OnNotificationFinishedHandler(APIJSON.LOADING.Notification notification);
	
	public event OnNotificationFinishedHandler OnNotificationRequestFinished;

	private void NotificationRequestFinished(APIJSON.LOADING.Notification notification)
	{
		if (OnNotificationRequestFinished != null) OnNotificationRequestFinished(notification);
	}
	#endregion
}
