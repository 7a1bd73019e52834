/*
 * Wraps the player's services endpoints: the services overview, one category, claiming a service
 * bonus and the full services tree. Each public call adds the access token to a URL under the
 * player id, sends it through API_Request and handles the reply in a method of this component.
 * That method raises a C# event and reports timing or failure through AM. After a successful
 * overview or bonus reply it also asks the agenda API for ended agenda events before parsing. On
 * an unauthorized reply the token is refreshed and the call repeated with values kept in
 * passedParams.
 */
using System;
using System.Collections;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;
using APIJSON.SERVICES;
using APIJSON.GLOBAL;

public class API_AM_SERVICES : MonoBehaviour {
    /// <summary>
    /// Start times per request kind for the durations sent through AM.SendEvent; a second call of
    /// the same kind before the first replies overwrites its start.
    /// </summary>
    private float requestStartServices;
    private float requestStartServicesCategory;
    private float sendStartServicesBonus;

    public event OnServicesFinishedHandler OnServicesRequestFinished;
    public delegate void OnServicesFinishedHandler(JSONNode json);

    public event OnServicesCategoryFinishedHandler OnServicesCategoryRequestFinished;
    public delegate void OnServicesCategoryFinishedHandler(ServicesCategory servicesCategory);

    public event OnServiceBonusSendFinishedHandler OnServiceBonusSendFinished;
    public delegate void OnServiceBonusSendFinishedHandler(JSONNode json);

    public void RequestServices()
    {
        RequestServicesRoutine();
    }


    void RequestServicesRoutine()
    {
        requestStartServices = Time.time;
        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/services?access_token=");

        Debug.Log("Services :" + AccessTokenUrl.Split('?')[0]);


        var Request = new API_Request(UnityWebRequest.Get(AccessTokenUrl), this, HandleServicesDelegate);
    }

    /// <summary>
    /// RequestEndedAgendaEvents is called before the body is parsed, so the agenda request goes out
    /// even if a subscriber throws; the node is passed on without a status check. The timing event
    /// is named with a trailing space, so anything matching it must use that exact string.
    /// </summary>
    void HandleServicesDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            AM.API.Agenda.RequestEndedAgendaEvents();
            JSONNode node = JSON.Parse(response.responseMessage);
                
            ServicesRequestFinished(node);
            AM.SendEvent("Services ", Time.time - requestStartServices);
        }
        else
        {
            Debug.Log("Error in RequestServicesRoutine:" + response.responseMessage);
            AM.RequestFailed("Services", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    RequestServices();
                });
            }
        }
    }

    void ServicesRequestFinished(JSONNode json)
    {
        if (OnServicesRequestFinished != null)
        {
            OnServicesRequestFinished(json);
        }
    }

    public void RequestServicesCategory(string cat)
    {
        RequestServicesCategoryRoutine(cat);
    }


    /// <summary>
    /// The category goes into the path as given, e.g. cat x gives .../services/x?access_token=, and
    /// is kept in passedParams for the retry.
    /// </summary>
    void RequestServicesCategoryRoutine(string cat)
    {
        requestStartServicesCategory = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/services/" + cat + "?access_token=");

        Debug.Log("ServicesCategory : " + AccessTokenUrl.Split('?')[0]);

        Hashtable passedParams = new Hashtable();
        passedParams.Add("cat", cat);

        var Request = new API_Request(UnityWebRequest.Get(AccessTokenUrl), this, HandleServicesCategoryDelegate, passedParams);
    }

    void HandleServicesCategoryDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            // JsonUtility fills only fields declared on ServicesCategory, and no status check is
            // made before subscribers receive it.
            ServicesCategory servicesCategory = JsonUtility.FromJson<ServicesCategory>(response.responseMessage);
                
            ServicesCategoryRequestFinished(servicesCategory);
            AM.SendEvent("ServicesCategory", Time.time - requestStartServicesCategory);
        }
        else
        {
            Debug.Log("Error in RequestServicesCategoryRoutine:" + response.responseMessage);
            AM.RequestFailed("ServicesCategory", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    // The retry calls the routine directly, which does the same work as the public
                    // RequestServicesCategory and takes a new start time.
                    RequestServicesCategoryRoutine(passedParams["cat"].ToString());
                });
            }
        }
    }

    void ServicesCategoryRequestFinished(ServicesCategory servicesCategory)
    {
        if (OnServicesCategoryRequestFinished != null)
        {
            OnServicesCategoryRequestFinished(servicesCategory);
        }
    }

    public void SendServicesBonus(string bonusId)
    {
        SendServicesBonusRoutine(bonusId);
    }

    /// <summary>
    /// serviceBonusId is the only POST field and is also the key the handler reads back for the
    /// retry.
    /// </summary>
    void SendServicesBonusRoutine(string bonusId)
    {
        sendStartServicesBonus = Time.time;
        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/services/bonus?access_token=");

        Debug.Log("Services bonus : " + AccessTokenUrl.Split('?')[0] + "\nserviceBonusId : " + bonusId);

        Hashtable passedParams = new Hashtable();
        passedParams.Add("serviceBonusId", bonusId);

        var Request = new API_Request(
            UnityWebRequest.Post(AccessTokenUrl, AM.CreateFormLegacy(passedParams)),
            this,
            HandleServicesBonusDelegate,
            passedParams);
    }

    /// <summary>
    /// As with the overview, ended agenda events are requested before the reply is parsed and
    /// passed on unchecked; failures are reported with the sent params.
    /// </summary>
    void HandleServicesBonusDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            AM.API.Agenda.RequestEndedAgendaEvents();
            JSONNode node = JSON.Parse(response.responseMessage);
                
            ServiceBonusSendFinished(node);
            AM.SendEvent("ServicesBonus", Time.time - sendStartServicesBonus);
        }
        else
        {
            Debug.Log("Error in SendServicesBonusRoutine:" + response.responseMessage);
            AM.RequestFailed("SendServicesBonusRoutine", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    SendServicesBonus(passedParams["serviceBonusId"].ToString());
                });
            }
        }
    }


    void ServiceBonusSendFinished(JSONNode json)
    {
        if (OnServiceBonusSendFinished != null)
        {
            OnServiceBonusSendFinished(json);
        }
    }

    public delegate void OnServicesFullTreeRequestFinishedHandler(APIJSON.SERVICES_3_0.ServicesFullTreeResult servicesFullTreeResult);
    public event OnServicesFullTreeRequestFinishedHandler OnServicesFullTreeRequestFinished;

    /// <summary>
    /// Times itself with a local start captured by the lambda and deserializes into the
    /// SERVICES_3_0 result type; unauthorized replies refresh the token and call this method again
    /// with a new URL.
    /// </summary>
    public void RequestServicesFullTree()
    {
		float start = Time.time;
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/services/tree" + "?access_token=");
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				APIJSON.SERVICES_3_0.ServicesFullTreeResult result = JsonUtility.FromJson<APIJSON.SERVICES_3_0.ServicesFullTreeResult>(response.responseMessage);
				if (OnServicesFullTreeRequestFinished != null) OnServicesFullTreeRequestFinished(result);
				AM.SendEvent("ServicesFullTree", Time.time - start);
			}
			else
			{
				AM.RequestFailed("ServicesFullTree", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestServicesFullTree());
			}
		});
    }
}
