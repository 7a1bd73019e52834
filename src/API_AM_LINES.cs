/*
 * Sends the player's airline line requests to the game server and hands the parsed replies to
 * listeners through C# events. The requests cover paged and complete line lists, one line, price
 * changes and price simulations, lines that can be opened from a hub for a country, opening and
 * closing a line, a line's flights, optimized lines and line efficiency. Each request method
 * builds a URL through AM.API.User.CheckAccessToken and passes an API_Request a handler and a
 * Hashtable of its arguments. On OK the handler parses the body, raises the matching event and
 * reports the elapsed time with AM.SendEvent. On failure it calls AM.RequestFailed, and if the
 * reply is unauthorized it refreshes the user and replays the same public method with the
 * arguments read back from the Hashtable.
 */
using UnityEngine;
using System.Collections;
using APIJSON;
using UnityEngine.Networking;
using SimpleJSON;
using APIJSON.LINE;

public class API_AM_LINES : MonoBehaviour
{
    /// <summary>
    /// Each event is raised only after an OK reply, through a helper that checks for subscribers
    /// first. A failed request raises no event, so listeners get no callback for an error.
    /// </summary>
    public delegate void OnLinesFinishedHandler(LinesProfileResult linesProfileResult);
    public event OnLinesFinishedHandler OnLinesRequestFinished;

    /// <summary>
    /// Raised only by the single-call RequestAllLines() overload. The per-hub RequestAllLines(int)
    /// overload reports its merged pages through OnLinesRequestFinished instead.
    /// </summary>
    public delegate void OnAllLinesFinishedHandler(LinesProfileResult linesProfileResult);
    public event OnAllLinesFinishedHandler OnAllLinesRequestFinished;

    public delegate void OnLineFinishedHandler(LineProfileResult lineProfileResult);
    public event OnLineFinishedHandler OnLineRequestFinished;

    public delegate void OnLineSimulationFinishedHandler(SimulationResult simulationResult);
    public event OnLineSimulationFinishedHandler OnLineSimulationRequestFinished;

    public delegate void OnLineSuperSimulationFinishedHandler(SimulationResult simulationResult);
    public event OnLineSuperSimulationFinishedHandler OnLineSuperSimulationRequestFinished;

    public delegate void OnLinesCountryFinishedHandler(OpenHubLine openHubLine);
    public event OnLinesCountryFinishedHandler OnLinesCountryRequestFinished;

    /// <summary>
    /// Opening and closing deliver the reply as an untyped SimpleJSON node rather than a
    /// JsonUtility class, so subscribers read its fields by key.
    /// </summary>
    public delegate void OnLineOpenedHandler(JSONNode json);
    public event OnLineOpenedHandler OnLineOpened;

    public delegate void OnLineClosedHandler(JSONNode json);
    public event OnLineClosedHandler OnLineClosed;

    public delegate void OnShowFlightEndedHandler(APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult json);
    public event OnShowFlightEndedHandler OnShowFlightEnded;

    /// <summary>
    /// Start times used to compute the durations passed to AM.SendEvent. requestStartLine is
    /// written by several different request kinds, so when these overlap, the duration sent
    /// reflects the most recent start among them.
    /// </summary>
    float requestStartLines = 0, requestStartLine = 0, requestStartOpenLine = 0, requestStartLineFlights = 0;

    /// <summary>
    /// Starts a paged list request and supersedes any earlier one still pending. Stopping the
    /// coroutine does not recall an HTTP request already handed to API_Request; the handler drops
    /// such late replies by comparing request ids.
    /// </summary>
    public void RequestLines(int hub, int page, string orderby = "iataAsc", string destinationIATA = "")
    {
        if (RequestLinesCoroutine != null)
        {
            stopCoroutine = true;
            StopCoroutine(RequestLinesCoroutine);
            RequestLinesCoroutine = null;
        }

        // The id is stored in the request's Hashtable and compared in HandleLinesDelegate. For
        // example, after two quick calls the id is 2, so the first call's reply, which carries 1,
        // is ignored.
        linesRequestId++;
        RequestLinesCoroutine = RequestLinesRoutine(hub, page, orderby, destinationIATA);
        StartCoroutine(RequestLinesCoroutine);
    }

    /// <summary>
    /// Coroutine, cancel flag and id counter for the paged list request only; none of the other
    /// request kinds use them.
    /// </summary>
    IEnumerator RequestLinesCoroutine;
    bool stopCoroutine;
    int linesRequestId;
    
    /// <summary>
    /// Builds the paged list URL and sends it, then yields once and ends. The coroutine only wraps
    /// the send; the reply arrives later in HandleLinesDelegate.
    /// </summary>
    IEnumerator RequestLinesRoutine(int hub, int page, string orderby = "iataAsc", string destinationIATA = "")
    {
        requestStartLines = Time.time;
        string url;
        // A hub of 0 leaves out the hubId filter. The sort and destinationIata parameters are
        // always sent, with destinationIata empty when no destination is given.
        if (hub == 0)
            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/" + page + "?sort="+orderby+ "&destinationIata=" + destinationIATA + "&access_token=");
        else
            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/" + page + "?hubId=" + hub + "&sort=" + orderby + "&destinationIata=" + destinationIATA + "&access_token=");

        Debug.Log("Lines: " + url);

        // Carries the call's arguments so the unauthorized path can replay RequestLines, plus the
        // id used to recognize stale replies.
        Hashtable hashForm = new Hashtable();
        hashForm.Add("hub", hub);
        hashForm.Add("page", page);
        hashForm.Add("orderby", orderby);
        hashForm.Add("destinationIATA", destinationIATA);
        hashForm.Add("requestId", linesRequestId);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleLinesDelegate, hashForm);
        yield return null;
    }

    

    void HandleLinesDelegate(API_Response response, Hashtable passedParams)
    {
        // Marks the reply stale when a newer RequestLines call has raised linesRequestId since
        // this request was sent. A stale reply is neither delivered nor reported, whether it
        // succeeded or failed.
        stopCoroutine = (int)passedParams["requestId"] != linesRequestId;
        if (response.state == API_Response.State.OK && !stopCoroutine)
        {
            LinesProfileResult linesProfileResult = JsonUtility.FromJson<LinesProfileResult>(response.responseMessage);
            if (!stopCoroutine) LinesRequestFinished(linesProfileResult);
            AM.SendEvent("LinesPages", Time.time - requestStartLines);
        }
        else
        {
            if (!stopCoroutine)
            {
                Debug.Log("Error in RequestLinesRoutine:" + response.responseMessage);
                AM.RequestFailed("LinesPages", response.responseMessage, null);
                if (response.isUnauthorized())
                {
                    // After the token refresh, the lambda replays the call with the stored
                    // arguments, which gives it a fresh request id.
                    if (!stopCoroutine) AM.API.User.Refresh(() => {
                        RequestLines((int)passedParams["hub"], (int)passedParams["page"], passedParams["orderby"].ToString(), passedParams["destinationIATA"].ToString());
                    });
                }
            }
        }

        // Runs after every reply, current or stale, resetting the flag and the coroutine
        // reference.
        stopCoroutine = false;
        RequestLinesCoroutine = null;
    }

    void LinesRequestFinished(LinesProfileResult linesProfileResult)
    {
        if (OnLinesRequestFinished != null) OnLinesRequestFinished(linesProfileResult);
    }

    /// <summary>
    /// Removes every subscriber of OnLinesRequestFinished. This includes listeners waiting for the
    /// merged result of RequestAllLines(int), which reports through the same event.
    /// </summary>
    public void ClearLinesRequestEvent()
    {
        OnLinesRequestFinished = null;
    }

    /// <summary>
    /// Collects every page of lines for one hub (0 for all hubs) by fetching page 1 and then the
    /// rest. The merged result is delivered through OnLinesRequestFinished.
    /// </summary>
    public void RequestAllLines(int hub)
    {
        RequestAllLinesRoutine(hub);
    }

    /// <summary>
    /// Gets every line in one call to the lines/all endpoint and delivers the result through
    /// OnAllLinesRequestFinished.
    /// </summary>
    public void RequestAllLines()
    {
        RequestAllLinesRoutine();
    }

    /// <summary>
    /// Page 1 is fetched first because its paging block gives the page count that drives the
    /// remaining requests.
    /// </summary>
    void RequestAllLinesRoutine(int hub)
    {
        requestStartLines = Time.time;
        string url;
        if (hub == 0)
            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/1?access_token=");
        else
            url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/1?hubId=" + hub + "&access_token=");

        Debug.Log("Lines: " + url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("hub", hub);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleAllLineDelegate, hashForm);
    }
    
    /// <summary>
    /// Page 1's result becomes the container that the other pages are merged into. For example,
    /// with pageCount 3 the counter is set to 1, pages 2 and 3 are requested at the same time, and
    /// each reply calls AddLines on the page-1 object. The waiter finishes once the counter reaches
    /// 3. Pages are merged in the order their replies arrive.
    /// </summary>
    void HandleAllLineDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            LinesProfileResult linesProfileResult = JsonUtility.FromJson<LinesProfileResult>(response.responseMessage);

            int nbpages = linesProfileResult.paging.pageCount;

            // With one page or none, no further requests are sent, and the waiter's loop condition
            // is false at once, so page 1 is delivered in the next coroutine step.
            if (nbpages > 1)
            {
                nbLineLoaded = 1;
                string url;
                for (int i = 2; i <= nbpages; i++)
                {
                    if ((int)passedParams["hub"] == 0)
                        url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/" + i + "?access_token=");
                    else
                        url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/" + i + "?hubId=" + (int)passedParams["hub"] + "&access_token=");
                    Hashtable hashForm = new Hashtable();
                    // Every sub-request carries a reference to the same page-1 result, so each
                    // handler appends into the one shared object.
                    hashForm.Add("linesProfileResult", linesProfileResult);
                    API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleAllLineSubDelegate, hashForm);
                }
            }
            StartCoroutine(WaitBeforeFinishLineAllRequest(nbpages, linesProfileResult));
        }
        else
        {
            Debug.Log("Error in RequestLinesRoutine:" + response.responseMessage);
            AM.RequestFailed("LinesPages", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    RequestAllLines((int)passedParams["hub"]);
                });
            }
        }
    }

    /// <summary>
    /// Counts the pages handled so far in a multi-page RequestAllLines(int) run, page 1 included.
    /// It is one counter per component, set back to 1 whenever a run with more than one page
    /// starts.
    /// </summary>
    int nbLineLoaded;

    /// <summary>
    /// Merges one extra page into the shared result. The counter is incremented even when the page
    /// fails, so the waiter still finishes; the failed page's lines are then missing, and that page
    /// is not retried after an unauthorized reply.
    /// </summary>
    void HandleAllLineSubDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            LinesProfileResult linesProfileResult = JsonUtility.FromJson<LinesProfileResult>(response.responseMessage);
            ((LinesProfileResult)passedParams["linesProfileResult"]).AddLines(linesProfileResult.lines);
        }
        else
        {
            Debug.Log("Error in RequestLinesRoutine:" + response.responseMessage);
        }
        nbLineLoaded++;
    }

    /// <summary>
    /// Polls once per frame until every page has been counted, then delivers the merged result. The
    /// duration is measured from the page-1 request and is reported under the same LinesPages name
    /// as the paged request.
    /// </summary>
    IEnumerator WaitBeforeFinishLineAllRequest(int nbpages, LinesProfileResult linesProfileResult)
    {
        while (nbLineLoaded < nbpages && nbpages > 1)
        {
            yield return null;
        }

        LinesRequestFinished(linesProfileResult);
        AM.SendEvent("LinesPages", Time.time - requestStartLines);
    }



    /// <summary>
    /// Unlike the per-hub overload, this makes a single request with no paging and no hub filter.
    /// </summary>
    void RequestAllLinesRoutine()
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/lines/all?access_token=");

        Debug.Log("Line all : " + url);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleRequestAllLinesDelegate, null);
    }

    void HandleRequestAllLinesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            LinesProfileResult linesProfileResult = JsonUtility.FromJson<LinesProfileResult>(response.responseMessage);
            AllLinesRequestFinished(linesProfileResult);
            AM.SendEvent("Lines", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log("Error in RequestAllLinesRoutine:" + response.responseMessage);
            AM.RequestFailed("Lines", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    RequestAllLines();
                });
            }
        }
    }

    void AllLinesRequestFinished(LinesProfileResult linesProfileResult)
    {
        if (OnAllLinesRequestFinished != null) OnAllLinesRequestFinished(linesProfileResult);
    }

    public void RequestLine(string lineId)
    {
        RequestLineRoutine(lineId);
    }

    /// <summary>
    /// values must hold at least four entries, in the order economy, business, first and cargo.
    /// Fewer entries throw an IndexOutOfRangeException when the form is built.
    /// </summary>
    public void SendLinePrice(string lineId, string[] values)
    {
        SendLinePriceRoutine(lineId, values);
    }

    void RequestLineRoutine(string lineId)
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/" + lineId + "?access_token=");
        Debug.Log("Line:" + url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineId);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleLineDelegate, hashForm);
    }
    
    void HandleLineDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            LineProfileResult lineProfileResult = JsonUtility.FromJson<LineProfileResult>(response.responseMessage);
            LineRequestFinished(lineProfileResult);
            AM.SendEvent("Line", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log("Error in RequestLineRoutine:" + response.responseMessage);
            AM.RequestFailed("Line", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    RequestLine(passedParams["lineId"].ToString());
                });
            }
        }
    }

    /// <summary>
    /// Posts the four prices for a line. The reply is parsed as a LineProfileResult and delivered
    /// through OnLineRequestFinished, the same event that RequestLine uses, so listeners receive
    /// the updated line.
    /// </summary>
    void SendLinePriceRoutine(string lineId, string[] values)
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/price?access_token=");

        Debug.Log("SendMessage: " + url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineId);
        hashForm.Add("priceEco", values[0]);
        hashForm.Add("priceBus", values[1]);
        hashForm.Add("priceFirst", values[2]);
        hashForm.Add("priceCargo", values[3]);

        // The same Hashtable serves as the POST form body and as the stored arguments for a
        // replay.
        API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hashForm)), this, HandleSendLinePriceDelegate, hashForm);
    }

    void HandleSendLinePriceDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            LineProfileResult lineProfileResult = JsonUtility.FromJson<LineProfileResult>(response.responseMessage);
            LineRequestFinished(lineProfileResult);
            AM.SendEvent("ChangeLinePrices", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("ChangeLinePrices", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                // The original array is not kept, so the four prices are rebuilt from the stored
                // form in the same order before resending.
                string[] values = new string[4] { passedParams["priceEco"].ToString(), passedParams["priceBus"].ToString(), passedParams["priceFirst"].ToString(), passedParams["priceCargo"].ToString() };
                AM.API.User.Refresh(() => {
                    SendLinePrice(passedParams["lineId"].ToString(), values);
                });
            }
        }
    }

    void LineRequestFinished(LineProfileResult lineProfileResult)
    {
        if (OnLineRequestFinished != null) OnLineRequestFinished(lineProfileResult);
    }

    public void SendLineSimulation(string lineId, string[] values)
    {
        SendLineSimulationRoutine(lineId, values);
    }

    /// <summary>
    /// Sends the same form as a price change to the simulation endpoint. The reply is parsed as a
    /// SimulationResult and delivered through OnLineSimulationRequestFinished instead of updating
    /// the line.
    /// </summary>
    void SendLineSimulationRoutine(string lineId, string[] values)
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/price/simulation?access_token=");

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineId);
        hashForm.Add("priceEco", values[0]);
        hashForm.Add("priceBus", values[1]);
        hashForm.Add("priceFirst", values[2]);
        hashForm.Add("priceCargo", values[3]);

        Debug.Log("SendMessage: " + url + " form : " + lineId + ", " + values[0] + ", " + values[1] + ", " + values[2] + ", " + values[3]);

        API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hashForm)), this, HandleSendLineSimulationDelegate, hashForm);
    }

    void HandleSendLineSimulationDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            SimulationResult simulationResult = JsonUtility.FromJson<SimulationResult>(response.responseMessage);
            LineSimulationRequestFinished(simulationResult);
            Debug.Log(response.responseMessage);
            AM.SendEvent("Simulation", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("Simulation", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                // Rebuilds the price array from the stored form so that the replay after a refresh
                // sends the same simulation.
                string[] values = new string[4] { passedParams["priceEco"].ToString(), passedParams["priceBus"].ToString(), passedParams["priceFirst"].ToString(), passedParams["priceCargo"].ToString() };
                AM.API.User.Refresh(() => {
                    SendLineSimulation(passedParams["lineId"].ToString(), values);
                });
            }
        }
    }

    void LineSimulationRequestFinished(SimulationResult simulationResult)
    {
        if (OnLineSimulationRequestFinished != null) OnLineSimulationRequestFinished(simulationResult);
    }


    public void SendLineSuperSimulation(string lineId, string[] values)
    {
        SendLineSuperSimulationRoutine(lineId, values);
    }

    /// <summary>
    /// Same form and flow as SendLineSimulationRoutine, but aimed at the supersimulation endpoint.
    /// The result goes to its own event and is reported as SuperSimulation.
    /// </summary>
    void SendLineSuperSimulationRoutine(string lineId, string[] values)
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/price/supersimulation?access_token=");

        Debug.Log("SendMessage: " + url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineId);
        hashForm.Add("priceEco", values[0]);
        hashForm.Add("priceBus", values[1]);
        hashForm.Add("priceFirst", values[2]);
        hashForm.Add("priceCargo", values[3]);

        API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hashForm)), this, HandleSendLineSuperSimulationDelegate, hashForm);
    }

    void HandleSendLineSuperSimulationDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            SimulationResult simulationResult = JsonUtility.FromJson<SimulationResult>(response.responseMessage);
            LineSuperSimulationRequestFinished(simulationResult);
            Debug.Log(response.responseMessage);
            AM.SendEvent("SuperSimulation", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("SuperSimulation", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                string[] values = new string[4] { passedParams["priceEco"].ToString(), passedParams["priceBus"].ToString(), passedParams["priceFirst"].ToString(), passedParams["priceCargo"].ToString() };
                AM.API.User.Refresh(() => {
                    SendLineSuperSimulation(passedParams["lineId"].ToString(), values);
                });
            }
        }
    }

    void LineSuperSimulationRequestFinished(SimulationResult simulationResult)
    {
        if (OnLineSuperSimulationRequestFinished != null) OnLineSuperSimulationRequestFinished(simulationResult);
    }

    public void RequestLinesCountry(int hubId, int countryId)
    {
        RequestLinesCountryRoutine(hubId, countryId);
    }

    /// <summary>
    /// Both ids form part of the URL path. The Hashtable key is spelled countyId, and the replay at
    /// the unauthorized branch reads it back under that same key.
    /// </summary>
    void RequestLinesCountryRoutine(int hubId, int countyId)
    {
        requestStartLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/open/" + hubId + '/' + countyId + "?access_token=");

        Debug.Log("Line all : " + url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("hubId", hubId);
        hashForm.Add("countyId", countyId);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleLinesCountryDelegate, hashForm);
    }

    void HandleLinesCountryDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            // The reply is parsed as an OpenHubLine and delivered through
            // OnLinesCountryRequestFinished.
            OpenHubLine openHubLine = JsonUtility.FromJson<OpenHubLine>(response.responseMessage);

            LinesCountryRequestFinished(openHubLine);
            AM.SendEvent("LineCountry", Time.time - requestStartLine);
        }
        else
        {
            Debug.Log("Error in RequestLinesCountryRoutine:" + response.responseMessage);
            AM.RequestFailed("LineCountry", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    RequestLinesCountry((int)passedParams["hubId"], (int)passedParams["countyId"]);
                });
            }
        }
    }

    void LinesCountryRequestFinished(OpenHubLine openHubLine)
    {
        if (OnLinesCountryRequestFinished != null) OnLinesCountryRequestFinished(openHubLine);
    }

    public void OpenLine(int hubId, string IATA)
    {
        OpenLineRoutine(hubId, IATA);
    }
    /// <summary>
    /// Posts the hub id and destination IATA code as a form. The IATA code is stored under the key
    /// iata, which the replay reads back.
    /// </summary>
    void OpenLineRoutine(int hubId, string IATA)
    {
        requestStartOpenLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/open?access_token=");

        Debug.Log("Line Open : " + url + " params: "+hubId+" & "+ IATA);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("hubId", hubId);
        hashForm.Add("iata", IATA);


        API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hashForm)), this, HandleOpenLineDelegate, hashForm);
    }

    void HandleOpenLineDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            // Parsed with SimpleJSON rather than JsonUtility, so no fixed reply class is required.
            JSONNode json = JSON.Parse(response.responseMessage);

            LineOpened(json);
            AM.SendEvent("LineOpened", Time.time - requestStartOpenLine);
        }
        else
        {
            Debug.Log("Error in OpenLineRoutine:" + response.responseMessage);
            AM.RequestFailed("LineOpened", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    OpenLine((int)passedParams["hubId"], passedParams["iata"].ToString());
                });
            }
        }
    }

    void LineOpened(JSONNode json)
    {
        if (OnLineOpened != null) OnLineOpened(json);
    }

    public void CloseLine(string lineID)
    {
        CloseLineRoutine(lineID);
    }


    /// <summary>
    /// Posts the line id to the close endpoint. It writes requestStartOpenLine, the same start time
    /// OpenLine uses, so an open and a close running together share one start time.
    /// </summary>
    void CloseLineRoutine(string lineID)
    {
        requestStartOpenLine = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/close?access_token=");

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineID);

        API_Request request = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hashForm)), this, HandleCloseLineDelegate, hashForm);
    }

    void HandleCloseLineDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            JSONNode json = JSON.Parse(response.responseMessage);

            LineClosed(json);
            AM.SendEvent("LineClosed", Time.time - requestStartOpenLine);
        }
        else
        {
            Debug.Log("Error in CloseLineRoutine:" + response.responseMessage);
            AM.RequestFailed("LineClosed", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    CloseLine(passedParams["lineId"].ToString());
                });
            }
        }
    }

    void LineClosed(JSONNode json)
    {
        if (OnLineClosed != null) OnLineClosed(json);
    }

    /***********************  Show Flights ****************************/
    public void ShowFlight(string lineID, string timestamp, int page)
    {
        ShowFlightsRoutine(lineID, timestamp, page);
    }

    /// <summary>
    /// The line id, timestamp string and page number all go into the URL path. The Hashtable keeps
    /// them so that an unauthorized reply can replay the same page.
    /// </summary>
    void ShowFlightsRoutine(string lineID, string timestamp, int page)
    {
        requestStartLineFlights = Time.time;
        string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/" + lineID + "/showFlights/"+ timestamp + "/"+page+"?access_token=");
        Debug.Log(url);

        Hashtable hashForm = new Hashtable();
        hashForm.Add("lineId", lineID);
        hashForm.Add("timestamp", timestamp);
        hashForm.Add("page", page);

        API_Request request = new API_Request(UnityWebRequest.Get(url), this, HandleShowFlightsDelegate, hashForm);
        
    }

    void HandleShowFlightsDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.OK)
        {
            // The reply is parsed into the flight detail type and delivered through
            // OnShowFlightEnded.
            APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult showFlightsResult = JsonUtility.FromJson<APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult>(response.responseMessage);
            ShowFLightEnded(showFlightsResult);
            AM.SendEvent("ShowFlightsOnLine", Time.time - requestStartLineFlights);
        }
        else
        {
            Debug.Log("Error in ShowFlightsRoutine:" + response.responseMessage);
            AM.RequestFailed("ShowFlightsOnLine", response.responseMessage, null);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => {
                    ShowFlight(passedParams["lineId"].ToString(), passedParams["timestamp"].ToString(), (int)passedParams["page"]);
                });
            }
        }
    }

    void ShowFLightEnded(APIJSON.FLIGHT.FlightDetail.Line_ShowFlightsResult json)
    {
        if (OnShowFlightEnded != null) OnShowFlightEnded(json);
    }

    /// <summary>
    /// These two events are raised directly inside the request lambdas below, not through separate
    /// helper methods.
    /// </summary>
    public delegate void OnAllLinesOptimizedGotHandler(APIJSON.BFA_LINE.RouteListResult json);
    public event OnAllLinesOptimizedGotHandler OnAllLinesOptimizedGot;
    public delegate void OnLineEfficiencyFinishedHandler(LineEfficiencyResult result);
    public event OnLineEfficiencyFinishedHandler OnLineEfficiencyFinished;

    /// <summary>
    /// The start time is a local that the lambda captures, so each call measures its own duration
    /// and is not affected by the shared timing fields. The lambda also captures hubId, which lets
    /// an unauthorized reply replay the request without a Hashtable.
    /// </summary>
    public void RequestAllLinesOptimized(int hubId)
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/bfa/lines?hubId=" + hubId + "&access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.BFA_LINE.RouteListResult result = JsonUtility.FromJson<APIJSON.BFA_LINE.RouteListResult>(response.responseMessage);
				if (OnAllLinesOptimizedGot != null) OnAllLinesOptimizedGot(result);
				AM.SendEvent("AllLinesOptimized", Time.time - start);
			}
			else
			{
				// This failure report passes no parameters. As with the other requests, only an
				// unauthorized reply triggers a refresh and retry; other errors just end the
				// request.
				AM.RequestFailed("AllLinesOptimized", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestAllLinesOptimized(hubId));
			}
		});
    }

    /// <summary>
    /// The line id is an int here, while the other line requests take it as a string. Timing and
    /// replay work as in RequestAllLinesOptimized, through a captured start time and the captured
    /// lineId.
    /// </summary>
    public void RequestLineEfficiency(int lineId)
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/line/" + lineId + "/efficiency" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				LineEfficiencyResult result = JsonUtility.FromJson<LineEfficiencyResult>(response.responseMessage);
				if (OnLineEfficiencyFinished != null) OnLineEfficiencyFinished(result);
				AM.SendEvent("LineEfficiency", Time.time - start);
			}
			else
			{
				AM.RequestFailed("LineEfficiency", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestLineEfficiency(lineId));
			}
		});
    }
}
