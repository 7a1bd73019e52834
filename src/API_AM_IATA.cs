/*
 * Wraps the staff IATA endpoints of a remote API as request/response pairs built on APIHandler.
 * Each operation follows the same path. A public Request method calls a private Routine, which
 * starts a GET or POST with a path, a per-operation float field passed by ref, a request name and
 * a handler. The handler passes the response to HandleResponse with a typed result class, a
 * completion callback and an action that re-issues the same call. The completion callback then
 * raises a public event. Arguments needed to rebuild a call travel in a Hashtable that is handed
 * to the start method and comes back to the handler, so callers subscribe to an event and then
 * call the matching Request method.
 */
using System.Collections;
using UnityEngine;

public class API_AM_IATA : APIHandler
{
	/// <summary>
	/// Prefix shared by every request name below, so each name reads as "IATA_" followed by the
	/// operation, for example "IATA_Hire".
	/// </summary>
	private const string API_NAME = "IATA_";

	#region Request Name

	/// <summary>
	/// Each name is passed as the third argument of its operation's StartGetRequest or
	/// StartPostRequest call, and each operation uses its own name.
	/// </summary>
	private const string requestDashboardName = API_NAME + "Dashboard";
    private const string requestHireName = API_NAME + "Hire";
    private const string requestTrainName = API_NAME + "Train";
    private const string requestRetrainName = API_NAME + "Retrain";
    private const string requestRetireName = API_NAME + "Retire";
    private const string requestRetireAutoName = API_NAME + "RetireAuto";
    private const string requestWorkersRepartitionName = API_NAME + "WorkersRepartition";
    private const string requestWorkersRepartitionHubName = API_NAME + "WorkersRepartitionHub";
    private const string requestWorkersRepartitionLineName = API_NAME + "WorkersRepartitionLine";
    private const string requestWorkersRepartitionAircraftName = API_NAME + "WorkersRepartitionAircraft";
    #endregion

    #region Request handlers

    /// <summary>
    /// Each operation has one field, and no two operations share one. It is passed by ref to the
    /// start call so that call can store a value in it. The matching handler later passes its
    /// current value to HandleResponse.
    /// </summary>
    private float requestIATADashboard;
    private float requestHire;
    private float requestTrain;
    private float requestRetrain;
    private float requestRetire;
    private float requestRetireAuto;
    private float requestIATAWorkersRepartition;
    private float requestIATAWorkersRepartitionHub;
    private float requestIATAWorkersRepartitionLine;
    private float requestIATAWorkersRepartitionAircraft;

    #endregion


    #region Dashboard


    /// <summary>
    /// Only forwards to the routine. The handler also passes this method along as the action that
    /// re-issues the dashboard request.
    /// </summary>
    public void RequestDashboard()
    {
        RequestDashboardRoutine();
    }

    private void RequestDashboardRoutine()
    {
        // A GET with no parameters, so no Hashtable is passed and the re-issue action needs no
        // arguments.
        StartGetRequest("/staff/iata/dashboard", ref requestIATADashboard, requestDashboardName,
            HandleDashboardDelegate);
    }

    private void HandleDashboardDelegate(API_Response response,
        Hashtable passedParams)
    {
        // The type argument selects the result class the response is read into, and
        // "IATADashboard" is the key passed with it. The last argument is the field's value at the
        // moment the response is handled.
        HandleResponse<APIJSON.IATA.DashboardResult>(response,
            passedParams,
            DashboardRequestFinished,
            RequestDashboard,
            "IATADashboard",
            requestIATADashboard);
    }

    public delegate void OnDashboardFinishedHandler(APIJSON.IATA.DashboardResult dashboard);

    public event OnDashboardFinishedHandler OnDashboardRequestFinished;

    private void DashboardRequestFinished(APIJSON.IATA.DashboardResult dashboard)
    {
        // Raised only when someone is subscribed; with no subscriber the parsed result goes
        // nowhere.
        if (OnDashboardRequestFinished != null) OnDashboardRequestFinished(dashboard);
    }

    #endregion


    public delegate void OnHireFinishedHandler(APIJSON.IATA.HireResult hireResult);

    public event OnHireFinishedHandler OnHireRequestFinished;
    #region Hire

    /// <summary>
    /// Subscribe to OnHireRequestFinished before calling, because the result reaches callers only
    /// through that event.
    /// </summary>
    public void RequestHire(long totalWorkersToHire)
    {
        RequestHireRoutine(totalWorkersToHire);
    }

    private void RequestHireRoutine(long totalWorkersToHire)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();
        // Stored as a long because the handler unboxes it with (long). Changing the parameter type
        // to int would make the re-issue action throw InvalidCastException.
        passedParams.Add("totalWorkersToHire", totalWorkersToHire);

        // The same Hashtable supplies the form fields and is passed through to the handler, so the
        // re-issue action reads back exactly the count that was sent.
        StartPostRequest("/staff/iata/hire",
            AM.CreateFormLegacy(passedParams), ref requestHire, requestHireName,
            HandleHireDelegate, passedParams);
    }

    private void HandleHireDelegate(API_Response response,
           Hashtable passedParams)
    {
        // The lambda rebuilds the call from the hashtable, so a hire of 25 workers re-issues
        // RequestHire(25).
        HandleResponse<APIJSON.IATA.HireResult>(response,
            passedParams,
            HireRequestFinished,
            () => { RequestHire((long)passedParams["totalWorkersToHire"]); },
            "IATAHire",
            requestHire);
    }

    private void HireRequestFinished(APIJSON.IATA.HireResult hireResult)
    {
        if (OnHireRequestFinished != null) OnHireRequestFinished(hireResult);
    }

    #endregion


    #region Train


    /// <summary>
    /// The course id is sent as its own field, while the base course id and worker count are packed
    /// together into one encoded field.
    /// </summary>
    public void RequestTrain(int courseId, APIJSON.IATA.IATACourses baseTrainingCourse, long workerToTrain)
    {
        RequestTrainRoutine(courseId, baseTrainingCourse, workerToTrain);
    }

    private void RequestTrainRoutine(int courseId, APIJSON.IATA.IATACourses baseTrainingCourse, long workerToTrain)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();

        // Setting values
        passedParams.Add("courseId", courseId);

        // Workers data format: {"basecourseid":workerNumber}
        string totalWorkers = "{\""+ baseTrainingCourse.id + "\":" + workerToTrain + "}";

        // For a base course with id 4 and 30 workers, the string is {"4":30}. It is passed through
        // AMTools.Base64Encode and sent as the single field workerToBeTrained.
        passedParams.Add("workerToBeTrained", AMTools.Base64Encode(totalWorkers));

        // Creating a new hashtable to transfer baseTrainingCourse and courseId to HandleTrainDelegate
        Hashtable hashtableToTransfer = new Hashtable();
        // A second Hashtable is needed because the form one holds only the encoded string. The
        // re-issue action needs the original course object and count, and unboxes courseId as int
        // and workerToTrain as long, matching the types stored here.
        hashtableToTransfer.Add("courseId", courseId);
        hashtableToTransfer.Add("baseTrainingCourse", baseTrainingCourse);
        hashtableToTransfer.Add("workerToTrain", workerToTrain);

        // The form is built from passedParams, while hashtableToTransfer is what
        // HandleTrainDelegate receives.
        StartPostRequest("/staff/iata/training",
            AM.CreateFormLegacy(passedParams), ref requestTrain, requestTrainName,
            HandleTrainDelegate, hashtableToTransfer);
    }

    private void HandleTrainDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.TrainResult>(response,
            passedParams,
            TrainRequestFinished,
            () =>
            {
                // Re-issuing goes back through the routine, so the worker string is rebuilt and
                // re-encoded from the stored course object.
                RequestTrain((int)passedParams["courseId"],
                        (APIJSON.IATA.IATACourses)passedParams["baseTrainingCourse"],
                        (long)passedParams["workerToTrain"]);
            },
            "IATATrain",
            requestTrain);
    }

    public delegate void OnTrainFinishedHandler(APIJSON.IATA.TrainResult trainResult);

    public event OnTrainFinishedHandler OnTrainRequestFinished;

    private void TrainRequestFinished(APIJSON.IATA.TrainResult trainResult)
    {
        // Subscribers receive the parsed TrainResult; with none attached it is dropped.
        if (OnTrainRequestFinished != null) OnTrainRequestFinished(trainResult);
    }

    #endregion


    #region Retrain


    /// <summary>
    /// Has the same shape as training, but the worker string is sent under workerToBeRetrained and
    /// the course id given here under "courseId".
    /// </summary>
    public void RequestRetrain(int courseFromId, APIJSON.IATA.IATACourses baseTrainingCourse, long workerToTrain)
    {
        RequestRetrainRoutine(courseFromId, baseTrainingCourse, workerToTrain);
    }

    private void RequestRetrainRoutine(int courseFromId, APIJSON.IATA.IATACourses baseTrainingCourse, long workerToTrain)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();

        // Setting values
        passedParams.Add("courseId", courseFromId);

        // Workers data format: {"basecourseid":workerNumber}
        string totalWorkers = "{\"" + baseTrainingCourse.id + "\":" + workerToTrain + "}";

        // Uses the same {"id":count} format as training; for example, id 4 and 10 workers gives
        // {"4":10} before encoding.
        passedParams.Add("workerToBeRetrained", AMTools.Base64Encode(totalWorkers));

        Hashtable hashtableToTransfer = new Hashtable();
        // Stored under "courseId" rather than a key of its own. The handler's lambda reads that
        // key back and passes it in as courseFromId.
        hashtableToTransfer.Add("courseId", courseFromId);
        hashtableToTransfer.Add("baseTrainingCourse", baseTrainingCourse);
        hashtableToTransfer.Add("workerToTrain", workerToTrain);

        StartPostRequest("/staff/iata/retrain",
            AM.CreateFormLegacy(passedParams), ref requestRetrain, requestRetrainName,
            HandleRetrainDelegate, hashtableToTransfer);
    }

    private void HandleRetrainDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.RetrainResult>(response,
            passedParams,
            RetrainRequestFinished,
            () =>
            {
                // The int and long unboxes match the types stored in the routine; changing either
                // parameter type would break this cast.
                RequestRetrain((int)passedParams["courseId"],
                        (APIJSON.IATA.IATACourses)passedParams["baseTrainingCourse"],
                        (long)passedParams["workerToTrain"]);
            },
            "IATARetrain",
            requestRetrain);
    }

    public delegate void OnRetrainFinishedHandler(APIJSON.IATA.RetrainResult retrainResult);

    public event OnRetrainFinishedHandler OnRetrainRequestFinished;

    private void RetrainRequestFinished(APIJSON.IATA.RetrainResult retrainResult)
    {
        if (OnRetrainRequestFinished != null) OnRetrainRequestFinished(retrainResult);
    }

    #endregion


    public delegate void OnRetireFinishedHandler(APIJSON.IATA.RetireResult retireResult);

    public event OnRetireFinishedHandler OnRetireRequestFinished;
    #region Retire

    /// <summary>
    /// Unlike train and retrain, the worker count is sent as a plain form field rather than packed
    /// into an encoded string.
    /// </summary>
    public void RequestRetire(int courseToId, long staffToBeRetired)
    {
        RequestRetireRoutine(courseToId, staffToBeRetired);
    }

    private void RequestRetireRoutine(int courseToId, long staffToBeRetired)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();

        // Setting values
        passedParams.Add("courseId", courseToId);
        // Stored as a long for the (long) unbox in the handler; courseId must likewise stay an
        // int.
        passedParams.Add("staffToBeRetired", staffToBeRetired);

        // passedParams serves both as the form source and as the hashtable returned to the
        // handler.
        StartPostRequest("/staff/iata/retire",
            AM.CreateFormLegacy(passedParams), ref requestRetire, requestRetireName,
            HandleRetireDelegate, passedParams);
    }

    private void HandleRetireDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.RetireResult>(response,
            passedParams,
            RetireRequestFinished,
            () =>
            {
                // Rebuilds the same retire call from the two stored values.
                RequestRetire((int)passedParams["courseId"],
                        (long)passedParams["staffToBeRetired"]);
            },
            "IATARetire",
            requestRetire);
    }

    private void RetireRequestFinished(APIJSON.IATA.RetireResult retireResult)
    {
        if (OnRetireRequestFinished != null) OnRetireRequestFinished(retireResult);
    }

    #endregion


    public delegate void OnRetireAutoFinishedHandler(APIJSON.GLOBAL.BaseMessage message);

    public event OnRetireAutoFinishedHandler OnRetireAutoRequestFinished;
    #region Retire auto


    /// <summary>
    /// Takes no arguments, so the handler uses RequestRetireAuto itself as the re-issue action.
    /// </summary>
    public void RequestRetireAuto()
    {
        RequestRetireAutoRoutine();
    }

    private void RequestRetireAutoRoutine()
    {
        WWWForm form = new WWWForm();
        // The form carries only this fixed field. No hashtable is built and no caller data is
        // sent.
        form.AddField("ping", "pong");

        StartPostRequest("/staff/iata/retire/auto",
            form, ref requestRetireAuto, requestRetireAutoName,
            HandleRetireAutoDelegate);
    }

    private void HandleRetireAutoDelegate(API_Response response,
          Hashtable passedParams)
    {
        // The result is read as the shared BaseMessage type rather than an IATA-specific one.
        HandleResponse<APIJSON.GLOBAL.BaseMessage>(response,
            passedParams,
            RetireAutoRequestFinished,
            RequestRetireAuto,
            "IATARetireAuto",
            requestRetireAuto);
    }

    private void RetireAutoRequestFinished(APIJSON.GLOBAL.BaseMessage message)
    {
        // Subscribers get only the BaseMessage returned for the automatic retire.
        if (OnRetireAutoRequestFinished != null) OnRetireAutoRequestFinished(message);
    }

    #endregion


    public delegate void OnWorkersRepartitionFinishedHandler(APIJSON.IATA.WorkersRepartitionResult result);

    public event OnWorkersRepartitionFinishedHandler OnWorkersRepartitionRequestFinished;
    #region Workers repartition


    /// <summary>
    /// Unlike the three requests below, this one takes no page or filter.
    /// </summary>
    public void RequestWorkersRepartition()
    {
        RequestWorkersRepartitionRoutine();
    }

    private void RequestWorkersRepartitionRoutine()
    {
        // No hashtable is passed, matching the argument-free re-issue action in the handler.
        StartGetRequest("/staff/iata/worker/repartition", ref requestIATAWorkersRepartition, requestWorkersRepartitionName,
            HandleWorkersRepartitionDelegate);
    }

    private void HandleWorkersRepartitionDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.WorkersRepartitionResult>(response,
            passedParams,
            WorkersRepartitionRequestFinished,
            RequestWorkersRepartition,
            "IATAWorkersRepartition",
            requestIATAWorkersRepartition);
    }

    private void WorkersRepartitionRequestFinished(APIJSON.IATA.WorkersRepartitionResult result)
    {
        if (OnWorkersRepartitionRequestFinished != null) OnWorkersRepartitionRequestFinished(result);
    }

    #endregion


    public delegate void OnWorkersRepartitionHubFinishedHandler(APIJSON.IATA.WorkersRepartitionHubResult result);

    public event OnWorkersRepartitionHubFinishedHandler OnWorkersRepartitionHubRequestFinished;
    #region Workers repartition hub

    /// <summary>
    /// The page goes into the path and the filter into the sort query. For example, page 2 with
    /// filter "name" requests /staff/iata/workers/hub/repartition/2?sort=name.
    /// </summary>
    public void RequestWorkersRepartitionHub(string filter, int page)
    {
        RequestWorkersRepartitionHubRoutine(filter, page);
    }

    private void RequestWorkersRepartitionHubRoutine(string filter, int page)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();
        // Setting values
        passedParams.Add("filter", filter);
        // Both values are also kept in the hashtable, because the GET itself carries no body from
        // which the handler could rebuild the call.
        passedParams.Add("page", page);

        // The filter is appended as given; this method applies no encoding to it.
        StartGetRequest("/staff/iata/workers/hub/repartition/"+page+"?sort="+filter,
            ref requestIATAWorkersRepartitionHub, requestWorkersRepartitionHubName,
            HandleWorkersRepartitionHubDelegate, passedParams);
    }

    private void HandleWorkersRepartitionHubDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.WorkersRepartitionHubResult>(response,
            passedParams,
            WorkersRepartitionHubRequestFinished,
            () =>
            {
                // The page must come back as an int for the unbox, and the filter is read back
                // through ToString.
                RequestWorkersRepartitionHub(passedParams["filter"].ToString(), (int)passedParams["page"]);
            },
            "IATAWorkersRepartitionHub",
            requestIATAWorkersRepartitionHub);
    }

    private void WorkersRepartitionHubRequestFinished(APIJSON.IATA.WorkersRepartitionHubResult result)
    {
        if (OnWorkersRepartitionHubRequestFinished != null) OnWorkersRepartitionHubRequestFinished(result);
    }

    #endregion


    #region Workers repartition line

    public delegate void OnWorkersRepartitionLineFinishedHandler(APIJSON.IATA.WorkersRepartitionLineResult result);

    public event OnWorkersRepartitionLineFinishedHandler OnWorkersRepartitionLineRequestFinished;

    /// <summary>
    /// Works like the hub request but hits the line path and reports through
    /// OnWorkersRepartitionLineRequestFinished.
    /// </summary>
    public void RequestWorkersRepartitionLine(string filter, int page)
    {
        RequestWorkersRepartitionLineRoutine(filter, page);
    }

    private void RequestWorkersRepartitionLineRoutine(string filter, int page)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();
        // Setting values
        passedParams.Add("filter", filter);
        passedParams.Add("page", page);

        // Page 1 with filter "name" produces /staff/iata/workers/line/repartition/1?sort=name.
        StartGetRequest("/staff/iata/workers/line/repartition/" + page + "?sort=" + filter,
            ref requestIATAWorkersRepartitionLine, requestWorkersRepartitionLineName,
            HandleWorkersRepartitionLineDelegate, passedParams);
    }

    private void HandleWorkersRepartitionLineDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.WorkersRepartitionLineResult>(response,
            passedParams,
            WorkersRepartitionLineRequestFinished,
            () =>
            {
                // Re-issues with the stored filter and page, so a repeated call asks for the same
                // page.
                RequestWorkersRepartitionLine(passedParams["filter"].ToString(), (int)passedParams["page"]);
            },
            "IATAWorkersRepartitionLine",
            requestIATAWorkersRepartitionLine);
    }

    private void WorkersRepartitionLineRequestFinished(APIJSON.IATA.WorkersRepartitionLineResult result)
    {
        if (OnWorkersRepartitionLineRequestFinished != null) OnWorkersRepartitionLineRequestFinished(result);
    }

    #endregion


    #region Workers repartition aircraft

    public delegate void OnWorkersRepartitionAircraftFinishedHandler(APIJSON.IATA.WorkersRepartitionAircraftResult result);

    public event OnWorkersRepartitionAircraftFinishedHandler OnWorkersRepartitionAircraftRequestFinished;

    /// <summary>
    /// Works like the hub and line requests but hits the aircraft path and reports through
    /// OnWorkersRepartitionAircraftRequestFinished.
    /// </summary>
    public void RequestWorkersRepartitionAircraft(string filter, int page)
    {
        RequestWorkersRepartitionAircraftRoutine(filter, page);
    }

    private void RequestWorkersRepartitionAircraftRoutine(string filter, int page)
    {
        // Creating the passed hashtable
        Hashtable passedParams = new Hashtable();
        // Setting values
        passedParams.Add("filter", filter);
        passedParams.Add("page", page);

        // The page is placed in the path and the filter after "?sort=", in the same layout as the
        // hub and line requests.
        StartGetRequest("/staff/iata/workers/aircraft/repartition/" + page + "?sort=" + filter,
            ref requestIATAWorkersRepartitionAircraft, requestWorkersRepartitionAircraftName,
            HandleWorkersRepartitionAircraftDelegate, passedParams);
    }

    private void HandleWorkersRepartitionAircraftDelegate(API_Response response,
          Hashtable passedParams)
    {
        HandleResponse<APIJSON.IATA.WorkersRepartitionAircraftResult>(response,
            passedParams,
            WorkersRepartitionAircraftRequestFinished,
            () =>
            {
                // The unbox to int relies on the page having been stored as an int in the routine.
                RequestWorkersRepartitionAircraft(passedParams["filter"].ToString(), (int)passedParams["page"]);
            },
            "IATAWorkersRepartitionAircraft",
            requestIATAWorkersRepartitionAircraft);
    }

    private void WorkersRepartitionAircraftRequestFinished(APIJSON.IATA.WorkersRepartitionAircraftResult result)
    {
        // As with every event here, nothing is raised when no handler is attached.
        if (OnWorkersRepartitionAircraftRequestFinished != null) OnWorkersRepartitionAircraftRequestFinished(result);
    }

    #endregion
}
