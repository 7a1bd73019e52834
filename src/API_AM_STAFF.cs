/*
 * Reads or sets the staff salary on the game server: the parameterless call sends a GET to
 * /staff/salary and the int overload POSTs salaryRate to the same path. Both replies are parsed
 * with SimpleJSON and raised through the one OnSalaryStaffRequestFinished event, so listeners
 * cannot tell which call produced them. On an unauthorized reply the user is refreshed and the
 * same routine repeated, and every failure is also logged and reported through AM.RequestFailed.
 */
using UnityEngine;
using UnityEngine.Networking;
using static AM; // AM is the API root class
using System.Collections;
using APIJSON;

public class API_AM_STAFF : MonoBehaviour {

    //event declarations
    public delegate void OnRequestSalaryStaffFinishedHandler(SimpleJSON.JSONNode json);
    /// <summary>
    /// Listeners get the raw parsed JSON node, not a typed object.
    /// </summary>
    public event OnRequestSalaryStaffFinishedHandler OnSalaryStaffRequestFinished;

    //end event declarations

    public void RequestSalaryStaff() {
        RequestSalaryStaffRoutine();
    }
    public void RequestSalaryStaff(int salaryValue)
    {
        RequestSalaryStaffRoutine(salaryValue);
    }
    void RequestSalaryStaffRoutine() {

        string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/staff/salary?access_token=";
        uri = AM.API.User.CheckAccessToken(uri);



        API_Request request = new API_Request(UnityWebRequest.Get(uri), this, HandleSalaryStaffDelegate);
    }
    void HandleSalaryStaffDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.eStates.ok)
        {
            string jsonString = response.responseMessage;
            SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(jsonString);
            StaffSalaryRequestFinished(json);
            AM.SendEvent ("Staff Salary", -1);
        }
        else
        {
            if (response.isUnauthorized())
            {
				// The routine is called directly, and the failure below is reported even when this
				// retry is scheduled.
				AM.API.User.Refresh(() =>
                {
                    RequestSalaryStaffRoutine();
                });
            }
        Debug.Log ("Error in StaffSalaryRequestFinished:" + response.responseMessage);
        AM.RequestFailed("StaffSalary", response.responseMessage);
        }
    }

    void RequestSalaryStaffRoutine(int salaryValue)
    {

        string uri = API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/staff/salary?access_token=";
        uri = AM.API.User.CheckAccessToken(uri);

        Hashtable passedParams = new Hashtable();
        // The value is boxed into the Hashtable, which becomes the POST form and returns to the
        // handler, where the retry unboxes it with (int).
        passedParams.Add("salaryRate", salaryValue);


        API_Request request = new API_Request(UnityWebRequest.Post(uri, AM.CreateFormLegacy(passedParams)), this, HandleSalaryStaffIntDelegate, passedParams);
    }
    void HandleSalaryStaffIntDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.eStates.ok)
        {
            string jsonString = response.responseMessage;
            SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(jsonString);
            StaffSalaryRequestFinished(json);
        AM.SendEvent ("Staff Salary", -1);
        }
        else
        {
            if (response.isUnauthorized())
            {
				AM.API.User.Refresh(() =>
                {
                    RequestSalaryStaffRoutine((int)passedParams["salaryRate"]);
                });
            }
        Debug.Log ("Error in StaffSalaryRequestFinished:" + response.responseMessage);
        AM.RequestFailed("StaffSalary", response.responseMessage);
        }
    }

    void StaffSalaryRequestFinished(SimpleJSON.JSONNode json)
    {
        if (OnSalaryStaffRequestFinished != null)
        {
            OnSalaryStaffRequestFinished(json);
        }
    }

}
