using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using APIJSON.ALLIANCE;
public class API_AM_ALLIANCE : MonoBehaviour
{
    
	public delegate void OnAllianceProfileFinishedHandler (APIJSON.ALLIANCE.Alliance alliance);
	public event OnAllianceProfileFinishedHandler OnAllianceProfileFinished;
	private float requestStartAllianceProfile;
	public void RequestAllianceProfile() {
		RequestAllianceProfileRoutine ();
	}

	void RequestAllianceProfileRoutine() {

        requestStartAllianceProfile = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alliance?access_token=");
		Debug.Log (uri);

        API_Request allianceProfileRequest = new API_Request(UnityWebRequest.Get(uri), this, HandleAllianceProfileDelegate, null);

	}

	void HandleAllianceProfileDelegate (API_Response response, Hashtable passedParams) {
		if (response.state == API_Response.State.Success) {

			Debug.Log (response.responseMessage);
			APIJSON.ALLIANCE.Alliance alliance = JsonUtility.FromJson<APIJSON.ALLIANCE.Alliance> (response.responseMessage);
			AllianceProfileFinished (alliance);
            AM.SendEvent("AllianceProfile", Time.time - requestStartAllianceProfile);
        } else {
			Debug.Log ("Error in RequestAllianceProfileRoutine:" + response.responseMessage);
            AM.RequestFailed("AllianceProfile", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    RequestAllianceProfile();
                });
            }
        }
	}

	void AllianceProfileFinished(Alliance alliance) {
		if (OnAllianceProfileFinished != null) {
			OnAllianceProfileFinished (alliance);
		}
	}

    public delegate void OnAllianceWallFinishedHandler(APIJSON.ALLIANCE.AllianceWall allianceWall);
    public event OnAllianceWallFinishedHandler OnAllianceWallFinished;

    private float requestStartAllianceWall;
    public void RequestAllianceWall(int page)
    {
        RequestAllianceWallRoutine(page);
    }
    void RequestAllianceWallRoutine(int page)
    {
        requestStartAllianceWall = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alliance/wall/" + page + "?access_token=");
        Hashtable formsParams = new Hashtable();
        formsParams.Add("page", page);
        Debug.Log(uri);
        API_Request allianceProfileRequest = new API_Request(UnityWebRequest.Get(uri), this, HandleAllianceWallDelegate, formsParams);
    }

    void HandleAllianceWallDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            Debug.Log(response.responseMessage);
            APIJSON.ALLIANCE.AllianceWall liste = JsonUtility.FromJson<APIJSON.ALLIANCE.AllianceWall>(response.responseMessage);
            AllianceWallFinished(liste);
            AM.SendEvent("AllianceWall", Time.time - requestStartAllianceWall);
        }
        else
        {
            Debug.Log("Error in RequestAllianceWallRoutine:" + response.responseMessage);
            AM.RequestFailed("AllianceWall", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    RequestAllianceWall((int)passedParams["page"]);
                });
            }
        }
    }

    void AllianceWallFinished(APIJSON.ALLIANCE.AllianceWall allianceWall)
    {
        if (OnAllianceWallFinished != null)
        {
            OnAllianceWallFinished(allianceWall);
        }
    }

    #region publishwall

    public delegate void OnAllianceWallPublishedHandler(APIJSON.ALLIANCE.PublishResult publishResult);
    public event OnAllianceWallPublishedHandler OnAllianceWallPublished;
	private float requestStartAlliancePublishWall;
	public void PublishWallMessage(string message)
    {
        PublishWallMessageRoutine(message);
    }
    void PublishWallMessageRoutine(string message)
    {
        requestStartAlliancePublishWall = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alliance/wall?access_token=");
        Hashtable formsParams = new Hashtable();
        string date = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        
        formsParams.Add("text", message);
        formsParams.Add("date", date);
        formsParams.Add("ckey", AMTools.HashStringArray(new string[]{API_AM_Info._id_player.ToString(), date, API_AM_Info._id_alliance.ToString(), API_AM_Info.NOT_YOUR_BUSINESS}));
        
        API_Request message_request = new API_Request(
                      UnityWebRequest.Post(uri, AM.CreateFormLegacy(formsParams)), this, HandlePublishWallMessageDelegate, formsParams);
    }
	
	void HandlePublishWallMessageDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            AllianceWallPublished(JsonUtility.FromJson<APIJSON.ALLIANCE.PublishResult>(response.responseMessage));
            AM.SendEvent("AllianceWallPublished", Time.time - requestStartAlliancePublishWall);
        }
        else
        {
            Debug.Log("Error in PublishWallMessageRoutine:" + response.responseMessage);
            AM.RequestFailed("AllianceWallPublished", response.responseMessage, passedParams);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    PublishWallMessage(passedParams["text"].ToString());
                });
            }
        }
    }

    void AllianceWallPublished(APIJSON.ALLIANCE.PublishResult publishResult)
    {
        if (OnAllianceWallPublished != null)
        {
            OnAllianceWallPublished(publishResult);
        }
    }
    #endregion

    #region allianceCount
    public delegate void OnAllianceUnreadCountedHandler(APIJSON.ALLIANCE.UnreadResult unreadResult);
    public event OnAllianceUnreadCountedHandler OnAllianceUnreadCounted;

    private float requestStartAllianceCountUnread;

    public void CountUnreadMessage()
    {
        CountUnreadAllianceRoutine();
    }

    public void ReadAllianceMessages()
    {
        ReadAllianceMessagesRoutine();
    }
    void CountUnreadAllianceRoutine()
    {
        requestStartAllianceCountUnread = Time.time;
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alliance/wall/unread?access_token=");
        Debug.Log("UnreadAllince msg: " + uri);
        API_Request message_request = new API_Request(
            UnityWebRequest.Get(uri), this, HandleCountUnreadAllianceDelegate, null);
    }

    void HandleCountUnreadAllianceDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            StartCoroutine(HandleCountUnreadAllianceDelegateRoutine(response));
        }
        else
        {
            Debug.Log("Error in CountUnreadAllianceRoutine:" + response.responseMessage);
            AM.RequestFailed("AllianceUnreadCounted", response.responseMessage);
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() =>
                {
                    CountUnreadMessage();
                });
            }
        }
    }

    IEnumerator HandleCountUnreadAllianceDelegateRoutine(API_Response response)
    {
        while (!ResumeCompagnie.loaded)
        {
            yield return null;
        }
        AllianceUnreadCounted(JsonUtility.FromJson<APIJSON.ALLIANCE.UnreadResult>(response.responseMessage));
        AM.SendEvent("AllianceUnreadCounted", Time.time - requestStartAllianceCountUnread);
        MessageCountUpdater.UpdateText();
    }


    void ReadAllianceMessagesRoutine()
    {
        string uri = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/alliance/wall/unread?access_token=");

        WWWForm formsParams = new WWWForm();
        formsParams.AddField("data", "ping");
        
        API_Request message_request = new API_Request(
                      UnityWebRequest.Post(uri, formsParams), this, HandleReadAllianceMessageDelegate, null);
    }
    void HandleReadAllianceMessageDelegate(API_Response response, Hashtable passedParams)
    {
        CountUnreadMessage();
        MessageCountUpdater.UpdateText();
    }

    void AllianceUnreadCounted(APIJSON.ALLIANCE.UnreadResult unreadResult)
    {
        if (OnAllianceUnreadCounted != null)
        {
            OnAllianceUnreadCounted(unreadResult);
        }
    }
    #endregion
}
