/*
 * Sends the player's planning requests to the game server and reports each outcome through events.
 * These requests read planning pages or one aircraft's lines, add flights one at a time or in
 * batches, move a flight, delete one flight or all of them, and copy many plannings. Each public
 * method builds a URL from API_AM_Info.BASE_URL and the player id, passes it through
 * AM.API.User.CheckAccessToken, and hands a UnityWebRequest to API_Request with a handler that
 * gets back the Hashtable of parameters given with it. Handlers parse the JSON reply, raise a
 * success or failure event, and report timing through AM.SendEvent or errors through
 * AM.RequestFailed. On an unauthorized reply they ask AM.API.User.Refresh to run the same public
 * call again.
 */
using ResponseState = API_Response.State; // the newer name of the response states
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
public class API_AM_PLANNING : MonoBehaviour
{

    /// <summary>
    /// Raised with the parsed page only when a planning page request succeeds; nothing is raised
    /// when the request errors.
    /// </summary>
    public event OnPlanningFinishedHandler OnPlanningRequestFinished;
    public delegate void OnPlanningFinishedHandler(APIJSON.PLANNING.PlanningTypePage planningTypePage);


    /// <summary>
    /// Raised after HandleAircraftPlanningDelegate has written the aircraft id to
    /// API_AM_Info.currentPlaneDisplayedInPlanning, so listeners already see it updated.
    /// </summary>
    public event OnAircraftPlanningFinishedHandler OnAircraftPlanningFinished;
    public delegate void OnAircraftPlanningFinishedHandler(APIJSON.PLANNING.AircraftPlanning json);

    /// <summary>
    /// Raised only when a single save gets status 1. The FlightInfo is the one given to
    /// SaveAircraftPlanning, carried through the request's Hashtable.
    /// </summary>
    public event OnAircraftPlanningSavedHandler OnAircraftPlanningSaved;
    public delegate void OnAircraftPlanningSavedHandler(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight);

    /// <summary>
    /// Raised when the server answers a single save with a status other than 1; transport errors do
    /// not raise it.
    /// </summary>
    public event OnAircraftPlanningSaveFailedHandler OnAircraftPlanningSaveFailed;
    public delegate void OnAircraftPlanningSaveFailedHandler(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight);

    /// <summary>
    /// Batch counterparts of the save events, raised on status 1 or on any other status. No
    /// FlightInfo is carried because one batch covers several take-off times.
    /// </summary>
    public event OnAircraftPlanningSavedAutoHandler OnAircraftPlanningSavedAuto;
    public delegate void OnAircraftPlanningSavedAutoHandler(APIJSON.PLANNING.PlanningAddAuto planningAdd);
    public event OnAircraftPlanningSaveAutoFailedHandler OnAircraftPlanningSaveAutoFailed;
    public delegate void OnAircraftPlanningSaveAutoFailedHandler(APIJSON.PLANNING.PlanningAddAuto planningAdd);

    /// <summary>
    /// Delete events hand over the raw SimpleJSON reply rather than a typed class, so listeners
    /// read fields such as status and message by key.
    /// </summary>
    public event OnAircraftPlanningDeleteSingleHandler OnAircraftPlanningDeleteSingle;
    public delegate void OnAircraftPlanningDeleteSingleHandler(SimpleJSON.JSONNode json, FlightInfo flight);

    public event OnAircraftPlanningDeleteSingleFailedHandler OnAircraftPlanningDeleteSingleFailed;
    public delegate void OnAircraftPlanningDeleteSingleFailedHandler(SimpleJSON.JSONNode json, FlightInfo flight);

    public event OnAircraftPlanningDeleteAllHandler OnAircraftPlanningDeleteAll;
    public delegate void OnAircraftPlanningDeleteAllHandler(SimpleJSON.JSONNode json);

    public event OnAircraftPlanningDeleteAllFailedHandler OnAircraftPlanningDeleteAllFailed;
    public delegate void OnAircraftPlanningDeleteAllFailedHandler(SimpleJSON.JSONNode json);

    /// <summary>
    /// Time.time when the last planning page request started; the handler subtracts it to report
    /// the duration. Only one start time is kept, so a second request started before the first
    /// returns resets it.
    /// </summary>
    private float requestStartPlanning;
    /// <summary>
    /// The defaults fetch page 1 of type all, giving a path ending in /planning/all/1. This is also
    /// the call the unauthorized retry repeats after a token refresh.
    /// </summary>
    public void RequestPlanning(string type = "all", int page = 1)
    {
        RequestPlanningRoutine(type, page);
    }

    private void RequestPlanningRoutine(string type = "all", int page = 1)
    {
        requestStartPlanning = Time.time;

        // The URL ends with an empty access_token query value and goes through CheckAccessToken
        // each time it is built, including on a retry after refresh.
        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/" + type + "/" + page + "?access_token=");
        
        Debug.Log("Planning:" + siteUrl);
        
        // Type and page are stored so the handler can rebuild the same call; page is stored as a
        // boxed int and must be unboxed as int.
        Hashtable passedParams = new Hashtable();
        passedParams.Add("type", type);
        passedParams.Add("page", page);
        // The request object is not kept; the handler is reached only through the delegate passed
        // here.
        API_Request request = new API_Request(UnityWebRequest.Get(siteUrl), this, HandlePlanningDelegate, passedParams);
    }

    /// <summary>
    /// On success, parses the body into PlanningTypePage with JsonUtility and raises
    /// OnPlanningRequestFinished. On failure, reports the error and, if unauthorized, refreshes the
    /// user and repeats the request with the stored type and page.
    /// </summary>
    private void HandlePlanningDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            Debug.Log(response.responseMessage);
            APIJSON.PLANNING.PlanningTypePage planningTypePage = JsonUtility.FromJson<APIJSON.PLANNING.PlanningTypePage>(response.responseMessage);
            PlanningRequestFinished( planningTypePage );

            // Listeners run before this line, so the reported duration covers the round trip,
            // parsing and the listeners' own work.
            AM.SendEvent("Planning", Time.time - requestStartPlanning);
        }
        else
        {
            Debug.Log("Error in RequestPlanningRoutine:" + response.responseMessage);
            AM.RequestFailed("Planning", response.responseMessage);

            // Only unauthorized errors are retried, and only once Refresh calls back; other errors
            // end here with no event to listeners.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        RequestPlanning(passedParams["type"].ToString(), (int)passedParams["page"]);

                    }
                );
            }
        }
    }

    /// <summary>
    /// The event is invoked only when listeners are attached; with none, the result is dropped.
    /// </summary>
    private void PlanningRequestFinished(APIJSON.PLANNING.PlanningTypePage planningTypePage)
    {
        if (OnPlanningRequestFinished != null)
        {
            OnPlanningRequestFinished(planningTypePage);
        }
    }


    private float requestStartAircraftPlanning;
    public void RequestAircraftPlanning(string aircraftID)
    {
        RequestAircraftPlanningRoutine(aircraftID);
    }

    /// <summary>
    /// aircraftID goes into the path /planning/lines/{aircraftID} and is also kept in the Hashtable
    /// for the handler and for the retry.
    /// </summary>
    private void RequestAircraftPlanningRoutine(string aircraftID)
    {
        requestStartAircraftPlanning = Time.time;

        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/lines/" + aircraftID + "?access_token=");
        Hashtable passedParams = new Hashtable();
        passedParams.Add("aircraftID", aircraftID);
        API_Request request = new API_Request(UnityWebRequest.Get(siteUrl), this, HandleAircraftPlanningDelegate, passedParams);
    }

    private void HandleAircraftPlanningDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            var n = JsonUtility.FromJson<APIJSON.PLANNING.AircraftPlanning>(response.responseMessage);

            // Set before listeners run, so they see the aircraft whose lines were just loaded; a
            // failed request leaves it unchanged.
            API_AM_Info.currentPlaneDisplayedInPlanning = passedParams["aircraftID"].ToString();
            AircraftPlanningFinished( n );

            AM.SendEvent("AircraftPlanning", Time.time - requestStartAircraftPlanning);
        }
        else
        {
            Debug.Log("Error in RequestAircraftPlanningRoutine:" + response.responseMessage);
            AM.RequestFailed("AircraftPlanning", response.responseMessage);


            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        RequestAircraftPlanning(passedParams["aircraftID"].ToString());

                    }
                );
            }
        }
    }

    private void AircraftPlanningFinished(APIJSON.PLANNING.AircraftPlanning json)
    {
        if (OnAircraftPlanningFinished != null)
        {
            OnAircraftPlanningFinished(json);
        }
    }

    /// <summary>
    /// Start time for save timing, shared by the single and batch save routines; the handlers
    /// measure from whichever of the two started last.
    /// </summary>
    private float requestStartSaveAircraftPlanning;
    public void SaveAircraftPlanning(string aircraftID, int takeOffTime, int lineID, FlightInfo flight)
    {
        SaveAircraftPlanningRoutine( aircraftID, takeOffTime, lineID, flight);
    }

    /// <summary>
    /// Posts one take-off time and line id to /planning/add/{aircraftID}.
    /// </summary>
    private void SaveAircraftPlanningRoutine( string aircraftID, int takeOffTime, int lineID, FlightInfo flight)
    {
        requestStartSaveAircraftPlanning = Time.time;

        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/add/" + aircraftID + "?access_token=");

        Debug.Log("Aircraft Save Planning:" + siteUrl);

        Hashtable forminfo = new Hashtable();

        forminfo.Add("takeOffTime", takeOffTime);
        forminfo.Add("lineId", lineID);
        // forminfo holds only the two fields sent to the server. fullInfo also carries aircraftID
        // and the FlightInfo object, which the server never sees but the handler needs to raise
        // events and rebuild the call.
        Hashtable fullInfo = new Hashtable();
        fullInfo.Add("takeOffTime", takeOffTime);
        fullInfo.Add("lineId", lineID);
        fullInfo.Add("aircraftID", aircraftID);
        fullInfo.Add("flight", flight);
        API_Request request = new API_Request(UnityWebRequest.Post(siteUrl, AM.CreateFormLegacy(forminfo)), this, HandleSaveAircraftPlanningDelegate, fullInfo);
    }

    /// <summary>
    /// A transport success is not yet a save success; the JSON status field decides. Status 1
    /// refreshes ended agenda events and raises OnAircraftPlanningSaved. Any other value raises the
    /// failure event and reports the server's message together with the request parameters.
    /// </summary>
    private void HandleSaveAircraftPlanningDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            Debug.Log(response.responseMessage);
            APIJSON.PLANNING.PlanningAdd planningAdd = JsonUtility.FromJson<APIJSON.PLANNING.PlanningAdd>(response.responseMessage);

            if (planningAdd.status == 1)
            {
                // Ended agenda events are requested before listeners are told, so that refresh is
                // already under way when the saved event runs.
                AM.API.Agenda.RequestEndedAgendaEvents();
                AircraftPlanningSaved(planningAdd, (FlightInfo)passedParams["flight"]);
            }
            else
            {
                AircraftPlanningSaveFailed(planningAdd, (FlightInfo)passedParams["flight"]);
                AM.RequestFailed("AircraftPlanningSave", planningAdd.message, passedParams);
            }

            // Timing is reported for both status outcomes, not only for successful saves.
            AM.SendEvent("AircraftPlanningSave", Time.time - requestStartSaveAircraftPlanning);
        }
        else
        {
            Debug.Log("Error in SaveAircraftPlanningRoutine:" + response.responseMessage);
            AM.RequestFailed("AircraftPlanningSave", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        // Each value is cast back to the type it was stored with: aircraftID
                        // through ToString, the boxed ints as int, and the FlightInfo object.
                        SaveAircraftPlanning(passedParams["aircraftID"].ToString(), (int)passedParams["takeOffTime"], (int)passedParams["lineId"], (FlightInfo)passedParams["flight"]);

                    }
                );
            }
        }
    }

    private void AircraftPlanningSaved(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight)
    {
        if (OnAircraftPlanningSaved != null)
        {
            OnAircraftPlanningSaved(planningAdd, flight);
        }
    }

    /// <summary>
    /// Unlike the other event raisers, this one logs an error when no listener is attached.
    /// </summary>
    private void AircraftPlanningSaveFailed(APIJSON.PLANNING.PlanningAdd planningAdd, FlightInfo flight)
    {
        if (OnAircraftPlanningSaveFailed != null)
        {
            OnAircraftPlanningSaveFailed(planningAdd, flight);
        }
        else
        {
            UnityEngine.Debug.LogError("NO LISTENER");
        }
    }

    /// <summary>
    /// Saves several take-off times on one line in a single post to the same
    /// /planning/add/{aircraftID} endpoint that the single save uses.
    /// </summary>
    public void SaveAircraftPlanningAuto(string aircraftID, int[] takeOffTime, int lineID)
    {
        SaveAircraftPlanningAutoRoutine(aircraftID, takeOffTime, lineID);
    }

    private void SaveAircraftPlanningAutoRoutine(string aircraftID, int[] takeOffTime, int lineID)
    {

        requestStartSaveAircraftPlanning = Time.time;

        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/add/" + aircraftID + "?access_token=");

        Debug.Log("Aircraft Save Planning:" + siteUrl);

        // Each time is stored under its own indexed key, plus lineId and aircraftID, so the retry
        // can count the times and read them back. For times {100, 200} the table holds
        // takeOffTime[0], takeOffTime[1], lineId and aircraftID.
        Hashtable passedParams = new Hashtable();

        WWWForm wwwForm = new WWWForm();
        for (int i = 0; i < takeOffTime.Length; i++)
        {
            // Repeating the field name takeOffTime[] sends the times as an array-style form field,
            // one entry per time in array order. An empty array sends no take-off field at all.
            wwwForm.AddField("takeOffTime[]", takeOffTime[i]);
            passedParams.Add("takeOffTime[" + i + "]", takeOffTime[i]);
        }

        wwwForm.AddField("lineId", lineID);
        passedParams.Add("lineId", lineID );

        passedParams.Add("aircraftID", aircraftID);
        
        API_Request request = new API_Request(UnityWebRequest.Post(siteUrl, wwwForm), this, HandleSaveAircarftPlanningAutoDelegate, passedParams);
    }

    /// <summary>
    /// Follows the same status rules as the single save, but the reply is parsed as PlanningAddAuto
    /// and no FlightInfo is passed along.
    /// </summary>
    private void HandleSaveAircarftPlanningAutoDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            Debug.Log(response.responseMessage);
            APIJSON.PLANNING.PlanningAddAuto planningAdd = JsonUtility.FromJson<APIJSON.PLANNING.PlanningAddAuto>(response.responseMessage);

            if (planningAdd.status == 1)
            {
                AM.API.Agenda.RequestEndedAgendaEvents();
                AircraftPlanningSavedAuto(planningAdd);
            }
            else
            {
                AircraftPlanningSaveAutoFailed(planningAdd);
                AM.RequestFailed("AircraftPlanningSaveAuto", planningAdd.message, passedParams);
            }

            AM.SendEvent("AircraftPlanningSaveAuto", Time.time - requestStartSaveAircraftPlanning);
        }
        else
        {
            Debug.Log("Error in SaveAircraftPlanningAutoRoutine:" + response.responseMessage);
            AM.RequestFailed("AircraftPlanningSaveAuto", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                // The stored table has one entry per take-off time plus lineId and aircraftID, so
                // subtracting 2 gives the time count: five entries yield three times, read back in
                // index order. The array is rebuilt before Refresh so the retry closure captures
                // it.
                int[] takeOffTime = new int[passedParams.Count - 2];
                for (int i = 0; i < takeOffTime.Length; i++)
                {
                    takeOffTime[i] = (int)passedParams["takeOffTime[" + i + "]"];
                }
                AM.API.User.Refresh(
                    () =>
                    {
                        SaveAircraftPlanningAuto(passedParams["aircraftID"].ToString(), takeOffTime, (int)passedParams["lineId"]);

                    }
                );
            }
        }
    }

    private void AircraftPlanningSavedAuto(APIJSON.PLANNING.PlanningAddAuto planningAdd )
    {
        if (OnAircraftPlanningSavedAuto != null)
        {
            OnAircraftPlanningSavedAuto(planningAdd);
        }
    }

    private void AircraftPlanningSaveAutoFailed(APIJSON.PLANNING.PlanningAddAuto planningAdd)
    {
        if (OnAircraftPlanningSaveAutoFailed != null)
        {
            OnAircraftPlanningSaveAutoFailed(planningAdd);
        }
    }

    private float requestStartDeleteSingleAircraftPlanning;
    public void DeleteAircraftPlanningSingle(string aircraftID, int flightID, FlightInfo flight)
    {
        DeleteAircraftPlanningSingleRoutine(aircraftID, flightID, flight);
    }

    /// <summary>
    /// flightID is sent as the planning_id form field to /planning/flight/delete/{aircraftID}. The
    /// FlightInfo is never sent; it is only handed back to listeners.
    /// </summary>
    private void DeleteAircraftPlanningSingleRoutine(string aircraftID, int flightID, FlightInfo flight)
    {
        requestStartDeleteSingleAircraftPlanning = Time.time;

        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/flight/delete/" + aircraftID + "?access_token=");

        Debug.Log("Aircraft Delete Single Planning:" + siteUrl);

        Hashtable forminfo = new Hashtable();
        Debug.Log("FLIGHT ID:" + flightID);
        forminfo.Add("planning_id", flightID);

        Hashtable passedParams = new Hashtable();
        passedParams.Add("flightID", flightID);
        passedParams.Add("aircraftID", aircraftID);
        passedParams.Add("flight", flight);
        API_Request request = new API_Request(UnityWebRequest.Post(siteUrl, AM.CreateFormLegacy(forminfo)), this, HandleDeleteAircraftPlanningSingleDelegate, passedParams);
    }

    /// <summary>
    /// Parses the reply with SimpleJSON and reads status as an int. Status 1 raises the
    /// single-delete event; any other value raises the failure event and reports the message field
    /// with the request parameters.
    /// </summary>
    private void HandleDeleteAircraftPlanningSingleDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            var n = SimpleJSON.JSON.Parse(response.responseMessage);

            Debug.Log(n);

            if (n["status"].AsInt == 1)
            {
                AircraftPlanningDeleteSingle(n, (FlightInfo)passedParams["flight"]);
            }
            else
            {
                AircraftPlanningDeleteSingleFailed(n, (FlightInfo)passedParams["flight"]);
                AM.RequestFailed("AircraftPlanningDeleteSingle", n["message"].Value, passedParams);
            }

            AM.SendEvent("AircraftPlanningDeleteSingle", Time.time - requestStartDeleteSingleAircraftPlanning);
        }
        else
        {
            Debug.Log("Error in DeleteAircraftPlanningSingleRoutine:" + response.responseMessage);
            AM.RequestFailed("AircraftPlanningDeleteSingle", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        DeleteAircraftPlanningSingle(passedParams["aircraftID"].ToString(), (int)passedParams["flightID"], (FlightInfo)passedParams["flight"]);

                    }
                );
            }
        }
    }

    private void AircraftPlanningDeleteSingle(SimpleJSON.JSONNode json, FlightInfo flight)
    {
        if (OnAircraftPlanningDeleteSingle != null)
        {
            OnAircraftPlanningDeleteSingle(json, flight);
        }
    }

    private void AircraftPlanningDeleteSingleFailed(SimpleJSON.JSONNode json, FlightInfo flight)
    {
        if (OnAircraftPlanningDeleteSingleFailed != null)
        {
            OnAircraftPlanningDeleteSingleFailed(json, flight);
        }
    }

    private float requestStartDeleteAllAircraftPlanning;
    /// <summary>
    /// Removes every planning line of one aircraft with a plain GET to
    /// /planning/delete/{aircraftID}; no form is sent.
    /// </summary>
    public void DeleteAircraftPlanningAll(string aircraftID)
    {
        DeleteAircraftPlanningAllRoutine(aircraftID);
    }

    private void DeleteAircraftPlanningAllRoutine(string aircraftID)
    {
        requestStartDeleteAllAircraftPlanning = Time.time;

        string siteUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/delete/" + aircraftID + "?access_token=");

        Debug.Log("Aircraft Delete All Planning:" + siteUrl);


        Hashtable passedParams = new Hashtable();
        passedParams.Add("aircraftID", aircraftID);
        API_Request request = new API_Request(UnityWebRequest.Get(siteUrl), this, HandleDeleteAircraftPlanningAllDelegate, passedParams);
    }

    private void HandleDeleteAircraftPlanningAllDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == ResponseState.SUCCESS)
        {
            var n = SimpleJSON.JSON.Parse(response.responseMessage);

            Debug.Log(n);

            // A status other than 1 raises only OnAircraftPlanningDeleteAllFailed; unlike the
            // single delete, nothing goes to AM.RequestFailed in that case.
            if (n["status"].AsInt == 1)
            {
                AircraftPlanningDeleteAll(n);
            }
            else
            {
                AircraftPlanningDeleteAllFailed(n);
            }

            AM.SendEvent("AircraftPlanningDeleteAll", Time.time - requestStartDeleteAllAircraftPlanning);
        }
        else
        {
            Debug.Log("Error in DeleteAircraftPlanningAllRoutine:" + response.responseMessage);
            // RequestFailed gets no parameters here; aircraftID stays in passedParams only for the
            // retry.
            AM.RequestFailed("AircraftPlanningDeleteAll", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(
                    () =>
                    {
                        DeleteAircraftPlanningAll(passedParams["aircraftID"].ToString());

                    }
                );
            }
        }
    }

    private void AircraftPlanningDeleteAll(SimpleJSON.JSONNode json )
    {
        if (OnAircraftPlanningDeleteAll != null)
        {
            OnAircraftPlanningDeleteAll(json);
        }
    }

    private void AircraftPlanningDeleteAllFailed(SimpleJSON.JSONNode json)
    {
        if (OnAircraftPlanningDeleteAllFailed != null)
        {
            OnAircraftPlanningDeleteAllFailed(json);
        }
    }

    /// <summary>
    /// Both move events share one delegate type. The failure event receives a null result when the
    /// request itself failed rather than the server refusing the move.
    /// </summary>
    public delegate void OnAircraftPlanningMovedHandler(APIJSON.PLANNING.PlanningMoveResult planningMoved, FlightInfo flight);
    public event OnAircraftPlanningMovedHandler OnAircraftPlanningMoved;
    public event OnAircraftPlanningMovedHandler OnAircraftPlanningMoveFailed;
    public delegate void OnAircraftPlanningSetManyHandler(APIJSON.GLOBAL.BaseMessage response);
    public event OnAircraftPlanningSetManyHandler OnAircraftPlanningSetMany;

    /// <summary>
    /// Moves one planned flight to a new take-off time. The handler is a lambda that captures the
    /// arguments and a local start time, so the passed Hashtable is not used and each call measures
    /// its own duration.
    /// </summary>
    public void MoveAircraftPlanning(string aircraftID, int takeOffTime, int flightID, FlightInfo flight)
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/move/" + aircraftID + "?access_token=");
		Hashtable form = new Hashtable { { "planning_id", flightID }, { "takeOffTime", takeOffTime } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			// Status 1 raises OnAircraftPlanningMoved; anything else raises
			// OnAircraftPlanningMoveFailed with the parsed result. The duration is reported in
			// both cases.
			if (response.state == API_Response.State.OK)
			{
				APIJSON.PLANNING.PlanningMoveResult result = JsonUtility.FromJson<APIJSON.PLANNING.PlanningMoveResult>(response.responseMessage);
				if (result.status == 1) { if (OnAircraftPlanningMoved != null) OnAircraftPlanningMoved(result, flight); }
				else if (OnAircraftPlanningMoveFailed != null) OnAircraftPlanningMoveFailed(result, flight);
				AM.SendEvent("AircraftPlanningMove", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AircraftPlanningMove", response.responseMessage);
				// An unauthorized reply is retried after refresh without telling listeners. Any
				// other error raises the failure event with a null result, so failure listeners
				// must handle null.
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => MoveAircraftPlanning(aircraftID, takeOffTime, flightID, flight));
				else
					if (OnAircraftPlanningMoveFailed != null) OnAircraftPlanningMoveFailed(null, flight);
			}
		});
    }

    // json: the plannings to copy, as the popup serialized them
    public void SetManyAircraftPlanning(string json)
    {
		// The whole JSON string is posted as one form field named planning to /planning/setMany,
		// with no aircraft id in the path.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/planning/setMany" + "?access_token=");
		Hashtable form = new Hashtable { { "planning", json } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			// Any reply in the OK state is handed to OnAircraftPlanningSetMany as a BaseMessage,
			// whatever its content. There is no failure event, so errors go only to
			// AM.RequestFailed.
			if (response.state == API_Response.State.OK)
			{
				APIJSON.GLOBAL.BaseMessage result = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage);
				if (OnAircraftPlanningSetMany != null) OnAircraftPlanningSetMany(result);
				AM.SendEvent("AircraftPlanningSetMany", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AircraftPlanningSetMany", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => SetManyAircraftPlanning(json));
			}
		});
    }
}
