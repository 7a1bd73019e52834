using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON.AUDIT;

public class API_AM_AUDIT : MonoBehaviour
{
    
	public delegate void OnSendNewAuditFinishedHandler(InternalAuditResult internalAuditResult);
	public event OnSendNewAuditFinishedHandler OnSendNewAuditRequestFinished;
    public float requestStartAudit;
	public void SendNewAudit(string lineId)
    {
        SendNewAuditRoutine(lineId);
    }

    void SendNewAuditRoutine(string lineId)
    {
        requestStartAudit = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/audit/internal/new/" + lineId + "?access_token=");
        Debug.Log("SendMessage: " + uri);
        Hashtable formsParams = new Hashtable();
        formsParams.Add("lineId", lineId);

        API_Request message_request = new API_Request(
                      UnityWebRequest.Post(uri, AM.CreateFormLegacy(formsParams)), this, HandleNewAuditDelegate, formsParams);
    }

    void HandleNewAuditDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            InternalAuditResult internalAuditResult = JsonUtility.FromJson<APIJSON.AUDIT.InternalAuditResult>(response.responseMessage);
            Debug.Log(internalAuditResult);
            SendNewAuditRequestFinished(internalAuditResult);
            AM.SendEvent("Audit", Time.time - requestStartAudit);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("Audit", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    SendNewAudit(passedParams["lineId"].ToString());
                });
            }
        }
    }

    void SendNewAuditRequestFinished(InternalAuditResult internalAuditResult)
    {
        if (OnSendNewAuditRequestFinished != null)
        {
            OnSendNewAuditRequestFinished(internalAuditResult);
        }
    }

    public delegate void OnSendNewExternalAuditFinishedHandler(APIJSON.AUDIT.ExternalAuditLineResult auditExternLineHub);
    public event OnSendNewExternalAuditFinishedHandler OnSendNewExternalAuditRequestFinished;
    public void SendNewExternalAudit(string lineId, string _hubId)
    {
        SendNewExternalAuditRoutine(lineId, _hubId);
    }
    void SendNewExternalAuditRoutine(string lineId, string _hubId)
    {
        requestStartAudit = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/audit/external/new/" + lineId + "/" + _hubId + "?access_token=");
        Debug.Log("SendMessage: " + uri);
        Hashtable formsParams = new Hashtable();
        formsParams.Add("airportId", lineId);
        formsParams.Add("hubId", _hubId);
        API_Request message_request = new API_Request(
                      UnityWebRequest.Post(uri, AM.CreateFormLegacy(formsParams)), this, HandleNewExternalAuditDelegate, formsParams);
    }

    void HandleNewExternalAuditDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            APIJSON.AUDIT.ExternalAuditLineResult auditExternLineHub = JsonUtility.FromJson<APIJSON.AUDIT.ExternalAuditLineResult>(response.responseMessage);
            SendNewExternalAuditRequestFinished(auditExternLineHub);
            AM.SendEvent("ExternalAudit", Time.time - requestStartAudit);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("ExternalAudit", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    SendNewExternalAudit(passedParams["airportId"].ToString(), passedParams["hubId"].ToString());
                });
            }
        }
    }

    void SendNewExternalAuditRequestFinished(APIJSON.AUDIT.ExternalAuditLineResult auditExternLineHub)
    {
        if (OnSendNewExternalAuditRequestFinished != null)
        {
            OnSendNewExternalAuditRequestFinished(auditExternLineHub);
        }
    }

    public delegate void OnSendNewHubExternalAuditFinishedHandler(ExternalAuditHubResult externalAuditHubResult);
    public event OnSendNewHubExternalAuditFinishedHandler OnSendNewHubExternalAuditRequestFinished;

    public void SendNewExternalAudit(string airportId)
    {
        SendNewExternalAuditRoutine(airportId);
    }
    void SendNewExternalAuditRoutine(string airportId)
    {
        requestStartAudit = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/audit/external/new/" + airportId + "?access_token=");
        Debug.Log("SendMessage: " + uri);
        Hashtable formsParams = new Hashtable();
        formsParams.Add("airportId", airportId);
        API_Request message_request = new API_Request(
                      UnityWebRequest.Post(uri, AM.CreateFormLegacy(formsParams)), this, HandleSendNewExternalAuditDelegate, formsParams);
    }

    void HandleSendNewExternalAuditDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            ExternalAuditHubResult externalAuditHubResult = JsonUtility.FromJson<ExternalAuditHubResult>(response.responseMessage);
            Debug.Log(response.responseMessage);
            SendNewHubExternalAuditRequestFinished(externalAuditHubResult);
            AM.SendEvent("ExternalAudit", Time.time - requestStartAudit);
        }
        else
        {
            Debug.Log(response.responseMessage);
            AM.RequestFailed("ExternalAudit", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    SendNewExternalAudit(passedParams["airportId"].ToString());
                });
            }
        }
    }

    void SendNewHubExternalAuditRequestFinished(ExternalAuditHubResult externalAuditHubResult)
    {
        if (OnSendNewHubExternalAuditRequestFinished != null)
        {
            OnSendNewHubExternalAuditRequestFinished(externalAuditHubResult);
        }
    }
}
