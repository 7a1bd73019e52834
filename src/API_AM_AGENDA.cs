/*
 * Fetches the player's agenda data from the server and reports it through events. The agenda list
 * is loaded page by page by a coroutine that waits on flags the response delegate sets, storing
 * each page in a shared Agendas object before the finished event fires; an error leads to a
 * session refresh and a fresh start. Ended events, the objective list and routes are single
 * requests whose callbacks raise an event on success and, on an unauthorized answer, refresh and
 * call the same entry again. Ended objectives go through the inherited request helpers.
 */
using System.Collections;
using APIJSON.AGENDA;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_AGENDA : APIHandler
{
    public delegate void OnAgendaAchievmentListRequestFinishedHandler(Agendas agendas);

    public event OnAgendaAchievmentListRequestFinishedHandler OnAgendaAchievementListRequestFinished;

    public delegate void OnRequestEndedAgendaFinishedHandler(AchievementDone achievementDone);

    public event OnRequestEndedAgendaFinishedHandler OnRequestEndedAgendaFinished;

    /// <summary>
    /// isError, continueRequests and breakRequests are written by AgendaAchievementListDelegate and
    /// read by the list coroutine; they are the only link between a response and the loop waiting
    /// for it.
    /// </summary>
    private bool isError;
    private bool continueRequests = false;
    private bool breakRequests = false;

    /// <summary>
    /// This object lives across runs. Each successful page overwrites its own slot, and the whole
    /// object goes to the finished event.
    /// </summary>
    Agendas agendas = new Agendas();
    #region Agenda achievement list
    public void RequestAgendaAchievementList()
    {
        // While in the tutorial the request is skipped, so no list event fires.
        if (!API_AM_Info._isInTuto)
            StartCoroutine(RequestAgendaAchievementListRoutine());
    }
    private void AgendaAchievmentListRequestFinished(Agendas agendas)
    {
        if (OnAgendaAchievementListRequestFinished != null)
        {
           OnAgendaAchievementListRequestFinished(agendas);
        }
    }

    private IEnumerator RequestAgendaAchievementListRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        // Five pages are requested in turn. The index starts at 0 but the path uses index + 1:
        // index 0 asks for /agenda/1 and index 4 for /agenda/5.
        for (int indice = 0; indice < 5; indice++)
        {
            // Reachability is checked once before the loop; if it is false, every pass skips its
            // request and the finished event fires with whatever agendas already holds.
            if (API_AM_Info.internetReachable == true)
            {
                
                var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/agenda/" + (indice + 1) + "?access_token=");

                var passingParams = new Hashtable();
                passingParams.Add("indice", indice);
                Debug.Log(url.Split('?')[0]);

                API_Request request = new API_Request(UnityWebRequest.Get(url), this, AgendaAchievementListDelegate, passingParams);
                // The coroutine waits frame by frame until the delegate sets continueRequests, so
                // only one page request is ever in flight.
                while (!continueRequests)
                {
                    yield return null;
                }
                // The flag is cleared before the next request, otherwise the next wait would end
                // at once.
                continueRequests = false;
                // The delegate sets this after a tutorial agenda or an error. It is cleared here
                // so the next run starts clean.
                if (breakRequests)
                {
                    breakRequests = false;
                    break;
                }
            }
        }

        // After an error the finished event is not raised. Once the session is refreshed the whole
        // five-page run starts again from page 1.
        if (isError)
        {
            isError = false;
            AM.API.User.Refresh(() => RequestAgendaAchievementList());
        }
        else
        {
            AgendaAchievmentListRequestFinished(agendas);
        }
    }

    private void AgendaAchievementListDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.SUCCESS)
        {

            string messageCorrect = response.responseMessage;
            Debug.Log(messageCorrect);
            AgendaBase _deserialized = JsonUtility.FromJson<AgendaBase>(messageCorrect);
            Debug.Log("Achievements:" + _deserialized.agenda.achievementList);
            // The page is stored under the loop index passed through passedParams, not by its
            // position in the response.
            agendas.agendasList[(int)passedParams["indice"]] = _deserialized;
            AM.SendEvent("Agenda Achievement List " + (int)passedParams["indice"],-1);
            this.continueRequests = true;
            // A tutorial agenda ends the run early, so later pages are not requested.
            if (_deserialized.agenda.isTuto)
            {
                this.breakRequests = true;
            }
        }
        else
        {
            Debug.Log("Error in RequestAgendaAchievementListRoutine:" + response.responseMessage);
            AM.RequestFailed("AgendaAchievementList", response.responseMessage);
            // All three flags are set together: the loop wakes up, stops, and then takes the
            // refresh branch.
            this.isError = true;
            this.breakRequests = true;
            this.continueRequests = true;
        }
    }
    #endregion
    #region Agenda end events
    public void RequestEndedAgendaEvents()
    {
        if(!API_AM_Info._isInTuto)
            StartCoroutine(RequestEndedAgendaEventsRoutine());
    }
    private void RequestEndedAgendaFinished(AchievementDone achievementDone)
    {
        if (OnRequestEndedAgendaFinished != null)
        {
            OnRequestEndedAgendaFinished(achievementDone);
        }
    }
    private IEnumerator RequestEndedAgendaEventsRoutine()
    {
        yield return AM.API.Network.CheckInternet();
        // A single GET; the result comes back through OnRequestEndedAgendaFinished.
        if (API_AM_Info.internetReachable == true)
        {
            var url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/agenda/achieved?access_token=");

            API_Request request = new API_Request(UnityWebRequest.Get(url), this, EndedAgendaEventsDelegate);
        }
    }
    private void EndedAgendaEventsDelegate(API_Response response, Hashtable hash)
    {
        if (response.state == API_Response.State.SUCCESS)
        {
            string message = response.responseMessage;
            AchievementDone achievmentDone = JsonUtility.FromJson<AchievementDone>(message);
            RequestEndedAgendaFinished(achievmentDone);
            AM.SendEvent("AgendaEventEnded",-1);
        }
        else
        {
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestEndedAgendaEvents());
            }
            Debug.Log("Error in RequestEndedAgendaEventsRoutine:" + response.responseMessage);
            AM.RequestFailed("AgendaEventEnded", response.responseMessage);
        }
    }
    #endregion

    public delegate void OnAgendaObjectiveListRequestFinishedHandler(Agenda[] agenda);
    public event OnAgendaObjectiveListRequestFinishedHandler OnAgendaObjectiveListRequestFinished;
    public delegate void OnRequestRouteFinishedHandler();
    public event OnRequestRouteFinishedHandler OnRequestRouteFinished;

    // The newer name of the ended objectives' request: new resources saved, ended objectives rewarded (APIHandler.HandleResponse)
    private float requestStartAgendaEndedObjectives;

    public void RequestAgendaEndedObjectives()
    {
        // The start-time field is passed by ref so StartGetRequest can write to it, and the
        // callback reads the field when the response arrives.
        StartGetRequest("/agenda/achieved", ref requestStartAgendaEndedObjectives, "AgendaEndedObjectives", (response, passedParams) =>
            HandleResponse<APIJSON.GLOBAL.BaseMessage>(response, passedParams, null, RequestAgendaEndedObjectives, "AgendaEndedObjectives", requestStartAgendaEndedObjectives));
    }

    public void RequestAgendaObjectiveList()
    {
		// The start time is captured so the event below can report how long the request took.
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/agenda/objectives" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				// The response is parsed as a Loading2 object, and only its agenda array goes to
				// the subscribers.
				APIJSON.LOADING.Loading2 result = JsonUtility.FromJson<APIJSON.LOADING.Loading2>(response.responseMessage);
				if (OnAgendaObjectiveListRequestFinished != null) OnAgendaObjectiveListRequestFinished(result.agenda);
				AM.SendEvent("AgendaObjectiveList", Time.time - start);
			}
			else
			{
				AM.RequestFailed("AgendaObjectiveList", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestAgendaObjectiveList());
			}
		});
    }

    // Tells the server that the player went through a route of the game (objectives that ask for it)
    public void RequestRoute(string route)
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/agenda/route" + "?access_token=");
		// The route name is the only form field.
		Hashtable form = new Hashtable { { "route", route } };
		new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(form)), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.GLOBAL.BaseMessage result = JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(response.responseMessage);
				// Subscribers are told only that the route was accepted; the event carries no
				// data.
				if (OnRequestRouteFinished != null) OnRequestRouteFinished();
				AM.SendEvent("Route", Time.time - start);
			}
			else
			{
				// The failure is reported before the retry is scheduled, so an unauthorized answer
				// is logged once and then retried with the same route.
				AM.RequestFailed("Route", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestRoute(route));
			}
		});
    }
}
