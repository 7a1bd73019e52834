/*
 * Wraps the player's research endpoints on the game server: the research budget, the research list
 * and trees, buying a research item, the budget split for the mafia screen, and resetting
 * research. Each public call builds a URL from the base URL and player id and passes it through
 * the user API to add the access token. It then hands a UnityWebRequest to API_Request together
 * with a handler method on this component. On a successful reply the handler parses it, raises the
 * matching C# event and reports timing or failure through AM. On an unauthorized reply every
 * handler asks the user API to refresh the token and then repeats the public call with values kept
 * in the passed Hashtable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
using APIJSON.RESEARCH;
using APIJSON.GLOBAL;

public class API_AM_RESEARCH : MonoBehaviour
{
    /// <summary>
    /// Time.time values taken when each kind of request starts; the handlers subtract them to
    /// report request duration through AM.SendEvent. There is one field per request kind, so a
    /// second request of the same kind started before the first replies overwrites the start, and
    /// the first reply then reports the shorter span.
    /// </summary>
    private float requestStartResearch;
    private float requestStartResearchTree;
    private float requestStartResearchToBuy;
    private float requestStartMafia;
    private float requestStartBudgetMafia;

    /// <summary>
    /// Raised with true after the server accepts a research budget and with false when it answers
    /// with status 0; it is not raised when the request itself fails, only after the retried
    /// request replies.
    /// </summary>
    public event OnSendRBSuccesfulHandler OnSendRBSuccesful;
    public delegate void OnSendRBSuccesfulHandler(bool success);

    public event OnResearchRequestFinishedHandler OnResearchRequestFinished;
    public delegate void OnResearchRequestFinishedHandler(JSONNode json);

    public event OnResearchTreeRequestFinishedHandler OnResearchTreeRequestFinished;
    public delegate void OnResearchTreeRequestFinishedHandler(ResearchTreeSlug researchTreeSlug);

    public event OnSendResearchToBuyFinishedHandler OnSendResearchToBuyFinished;
    public delegate void OnSendResearchToBuyFinishedHandler(JSONNode node);

    public event OnMafiaRequestedHandler OnMafiaRequested;
    public delegate void OnMafiaRequestedHandler(MafiaResult node);

    public event OnMafiaBudgetSetHandler OnMafiaBudgetSet;
    public delegate void OnMafiaBudgetSetHandler(BaseMessage node);

    public event OnResearchResetRequestFinishedHandler OnResearchResetRequestFinished;
    public delegate void OnResearchResetRequestFinishedHandler(BaseMessage message);

    public void SendRB(int budget)
    {
        SendResearchBudgetRoutine(budget);
    }

    void SendResearchBudgetRoutine(int budget)
    {

        // CheckAccessToken receives the URL ending in access_token= and returns the string used
        // for the request; only the part before '?' is logged, so the token itself does not reach
        // the log.
        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/airline/researchbudget?access_token=");

        Debug.Log("Send ResearchBudget:" + AccessTokenUrl.Split('?')[0]);
        Debug.Log("With budget:" + budget);

        // The same Hashtable is both the POST form and the context handed back to the handler, so
        // the retry after a token refresh can read amount again; the int stored here unboxes
        // directly with the (int) cast there.
        Hashtable passedParams = new Hashtable();
        passedParams.Add("amount", budget);
        // ckey is a hash over the budget, the player id, the current timestamp and a constant from
        // API_AM_Info, in that order, so changing the order or the string form of any element
        // changes the key; the timestamp field is read by a separate TimeStamp call.
        passedParams.Add("ckey", AMTools.HashStringArray(new string[] { budget.ToString(), API_AM_Info._id_player.ToString(), AMTools.TimeStamp().ToString(), API_AM_Info.NOT_YOUR_BUSINESS }));
        passedParams.Add("timestamp", AMTools.TimeStamp());

        // The request object is not stored; its reply arrives later through
        // HandleResearchBudgetDelegate together with passedParams.
        var Request = new API_Request(UnityWebRequest.Post(AccessTokenUrl, AM.CreateFormLegacy(passedParams)), this, HandleResearchBudgetDelegate, passedParams);
    }

    /// <summary>
    /// A transport-level success can still carry status 0 in the JSON body, which counts as a
    /// rejection: the server message is reported with the sent params and subscribers get false.
    /// Any other status sends ResearchBudgetModified with -1 where other calls pass a duration,
    /// since this request keeps no start time.
    /// </summary>
    void HandleResearchBudgetDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            JSONNode node = JSON.Parse(response.responseMessage);

            if (node["status"].AsInt == 0)
            {
                AM.RequestFailed("SendResearchBudgetRoutine", node["message"].Value, passedParams);
                SendRBSuccesful(false);
            }
            else
            {
                AM.SendEvent("ResearchBudgetModified", -1);
                SendRBSuccesful(true);
            }
        }
        else
        {
            Debug.Log("Error in SendResearchBudgetRoutine:" + response.responseMessage);
            AM.RequestFailed("SendResearchBudgetRoutine", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                // After the token refresh the budget is resent from the stored amount, which
                // builds a fresh URL with the new token.
                AM.API.User.Refresh(delegate ()
                {
                    SendRB((int)passedParams["amount"]);
                });
            }
        }
    }


    /// <summary>
    /// The null check skips raising the event when nothing is subscribed; the other raise helpers
    /// below follow the same pattern.
    /// </summary>
    void SendRBSuccesful(bool success)
    {
        if (OnSendRBSuccesful != null)
        {
            OnSendRBSuccesful(success);
        }
    }

    public void RequestResearch()
    {
        RequestResearchRoutine();
    }


    /// <summary>
    /// Starts the timer read by HandleResearchDelegate; the GET carries no params, so the retry
    /// just calls RequestResearch again.
    /// </summary>
    void RequestResearchRoutine()
    {
        requestStartResearch = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research?access_token=");

        Debug.Log("Research:" + AccessTokenUrl.Split('?')[0]);

        var Request = new API_Request(UnityWebRequest.Get(AccessTokenUrl), this, HandleResearchDelegate);
    }

    /// <summary>
    /// The body is parsed with SimpleJSON and passed on as is, with no status check here, so
    /// subscribers must read the status themselves.
    /// </summary>
    void HandleResearchDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            JSONNode node = JSON.Parse(response.responseMessage);

            ResearchRequestFinised(node);
            AM.SendEvent("Research", Time.time - requestStartResearch);
        }
        else
        {
            Debug.Log("Error in RequestResearchRoutine:" + response.responseMessage);
            AM.RequestFailed("Research", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    RequestResearch();
                });
            }
        }
    }

    void ResearchRequestFinised(JSONNode json)
    {
        if (OnResearchRequestFinished != null)
        {
            OnResearchRequestFinished(json);
        }
    }


    public void RequestResearchTree(string slug)
    {
        RequestResearchTreeRoutine(slug);
    }


    /// <summary>
    /// The slug is inserted into the path as given, e.g. slug x gives
    /// .../research/tree/x?access_token=; it is kept in passedParams so the retry can rebuild the
    /// same URL.
    /// </summary>
    void RequestResearchTreeRoutine(string slug)
    {
        requestStartResearchTree = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/tree/" + slug + "?access_token=");

        Debug.Log("ResearchTree:" + AccessTokenUrl.Split('?')[0]);

        Hashtable passedParams = new Hashtable();
        passedParams.Add("slug", slug);

        var Request = new API_Request(UnityWebRequest.Get(AccessTokenUrl), this, HandleResearchTreeDelegate, passedParams);
    }

    /// <summary>
    /// Uses Unity's JsonUtility into a ResearchTreeSlug rather than SimpleJSON, so only fields
    /// declared on that type are filled, and no status check is made before subscribers receive it.
    /// </summary>
    void HandleResearchTreeDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            ResearchTreeSlug researchTreeSlug = JsonUtility.FromJson<ResearchTreeSlug>(response.responseMessage);
                
            ResearchTreeRequestFinised(researchTreeSlug);
            AM.SendEvent("ResearchTree", Time.time - requestStartResearchTree);
        }
        else
        {
            Debug.Log("Error in RequestResearchTreeRoutine:" + response.responseMessage);
            AM.RequestFailed("ResearchTree", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    RequestResearchTree(passedParams["slug"].ToString());
                });
            }
        }
    }

    void ResearchTreeRequestFinised(ResearchTreeSlug researchTreeSlug)
    {
        if (OnResearchTreeRequestFinished != null)
        {
            OnResearchTreeRequestFinished(researchTreeSlug);
        }
    }

    public void SendResearchToBuy(string itemId)
    {
        SendResearchToBuyRoutine(itemId);
    }

    /// <summary>
    /// Posts itemId as the only form field; the same table returns to the handler, which reads
    /// itemId back for the retry after a token refresh.
    /// </summary>
    void SendResearchToBuyRoutine(string itemId)
    {
        requestStartResearchToBuy = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/buy?access_token=");

        Debug.Log("Send ResearchToBuy: " + AccessTokenUrl.Split('?')[0]);
        Debug.Log("With id :" + itemId);

        Hashtable passedParams = new Hashtable();
        passedParams.Add("itemId", itemId);

        var Request = new API_Request(
            UnityWebRequest.Post(AccessTokenUrl, AM.CreateFormLegacy(passedParams)),
            this,
            HandleResearchToBuyDelegate,
            passedParams);
    }

    /// <summary>
    /// As with the research list, the parsed node goes to subscribers without a status check, and
    /// the timing event follows the subscriber call.
    /// </summary>
    void HandleResearchToBuyDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            JSONNode node = JSON.Parse(response.responseMessage);
                
            SendResearchToBuyFinished(node);
            AM.SendEvent("ResearchToBuy", Time.time - requestStartResearchToBuy);
        }
        else
        {
            Debug.Log("Error in SendResearchToBuyRoutine:" + response.responseMessage);
            AM.RequestFailed("SendResearchToBuyRoutine", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    SendResearchToBuy(passedParams["itemId"].ToString());
                });
            }
        }
    }

    void SendResearchToBuyFinished(JSONNode node)
    {
        if (OnSendResearchToBuyFinished != null)
        {
            OnSendResearchToBuyFinished(node);
        }
    }





    void MafiaRequested(MafiaResult node)
    {
        if (OnMafiaRequested != null)
        {
            OnMafiaRequested(node);
        }
    }

    /// <summary>
    /// Unlike most entry points, this one builds the request directly and logs nothing;
    /// SetMafiaBudget uses the same research/mafia path with POST, while this is a GET.
    /// </summary>
    public void RequestMafia()
    {
        requestStartMafia = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/mafia?access_token=");

        var Request = new API_Request(UnityWebRequest.Get(AccessTokenUrl), this, HandleMafiaDelegate);
    }

    /// <summary>
    /// With status 0 the server message is reported and OnMafiaRequested is not raised, so
    /// subscribers only hear of nonzero results; the timing event is sent before subscribers run.
    /// </summary>
    void HandleMafiaDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            MafiaResult node = JsonUtility.FromJson<MafiaResult>(response.responseMessage);

            if (node.status == 0)
            {
                AM.RequestFailed("GetMafia", node.message);
            }
            else
            {
                AM.SendEvent("GetMafia", Time.time - requestStartMafia);
                MafiaRequested(node);
            }
        }
        else
        {
            Debug.Log("Error in RequestMafia:" + response.responseMessage);
            AM.RequestFailed("RequestMafia", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    RequestMafia();
                });
            }
        }
    }

    void MafiaBudgetSet(BaseMessage node)
    {
        if (OnMafiaBudgetSet != null)
        {
            OnMafiaBudgetSet(node);
        }
    }

    /// <summary>
    /// budget is sent as researchDollars and TCBudget as travelCards; both stay in passedParams so
    /// the retry after a token refresh resends the same pair with the int casts.
    /// </summary>
    public void SetMafiaBudget(int budget, int TCBudget)
    {

        requestStartBudgetMafia = Time.time;

        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/mafia?access_token=");

        Hashtable passedParams = new Hashtable();
        Debug.Log("Budget RD:" + budget);
        Debug.Log("Budget TC:" + TCBudget);
        passedParams.Add("researchDollars", budget);
        passedParams.Add("travelCards", TCBudget);

        var Request = new API_Request(
            UnityWebRequest.Post(AccessTokenUrl, AM.CreateFormLegacy(passedParams)),
            this,
            HandleMafiaBudgetDelegate,
            passedParams);
    }

    /// <summary>
    /// Both status branches raise OnMafiaBudgetSet with the parsed message, so subscribers must
    /// check its status; status 0 is also reported as a failure, and only a nonzero status sends
    /// the timing event.
    /// </summary>
    void HandleMafiaBudgetDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            BaseMessage node = JsonUtility.FromJson<BaseMessage>(response.responseMessage);
            if (node.status == 0)
            {
                AM.RequestFailed("SetMafiaBudget", node.message);
                MafiaBudgetSet(node);
            }
            else
            {
                AM.SendEvent("SetMafiaBudget", Time.time - requestStartBudgetMafia);

                MafiaBudgetSet(node);
            }
        }
        else
        {
            Debug.Log("Error in SetMafiaBudget:" + response.responseMessage);
            AM.RequestFailed("SetMafiaBudget", response.responseMessage, passedParams);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    SetMafiaBudget((int)passedParams["researchDollars"], (int)passedParams["travelCards"]);
                });
            }
        }
    }



    public void RequestResearchReset()
    {
        RequestResearchResetRoutine();
    }

    /// <summary>
    /// The POST body is a form with one fixed field, ping=pong; no player data is sent beyond the
    /// id in the path and the token in the URL.
    /// </summary>
    void RequestResearchResetRoutine()
    {
        string AccessTokenUrl = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/reset?access_token=");

        Debug.Log("Research reset :" + AccessTokenUrl.Split('?')[0]);

        WWWForm form = new WWWForm();
        form.AddField("ping", "pong");

        var Request = new API_Request(UnityWebRequest.Post(AccessTokenUrl, form), this, HandleResearchResetDelegate);
    }

    /// <summary>
    /// The raw reply is logged before JsonUtility parses it into a BaseMessage, which subscribers
    /// receive whatever its status; no timing event is sent for resets.
    /// </summary>
    void HandleResearchResetDelegate(API_Response response, Hashtable passedParams)
    {
        if (response.state == API_Response.State.Success)
        {
            Debug.Log(response.responseMessage);
            BaseMessage message = JsonUtility.FromJson<BaseMessage>(response.responseMessage);

            ResearchResetRequestFinised(message);
        }
        else
        {
            Debug.Log("Error in RequestResearchRoutine:" + response.responseMessage);
            AM.RequestFailed("Research", response.responseMessage);

            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(delegate ()
                {
                    RequestResearchReset();
                });
            }
        }
    }

    void ResearchResetRequestFinised(BaseMessage message)
    {
        if (OnResearchResetRequestFinished != null)
        {
            OnResearchResetRequestFinished(message);
        }
    }

    /// <summary>
    /// Full tree requests keep their start time in a local captured by the lambda instead of a
    /// field, so overlapping calls each report their own duration.
    /// </summary>
    public delegate void OnResearchFullTreeRequestFinishedHandler(ResearchTreeSlug researchTreeRequest);
    public event OnResearchFullTreeRequestFinishedHandler OnResearchFullTreeRequestFinished;

    public void RequestResearchFullTree()
    {
		float start = Time.time;
		// Same path as RequestResearchTree without a slug segment:
		// .../research/tree?access_token=.
		string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/research/tree" + "?access_token=");
		// The reply handler is an inline lambda; on an unauthorized failure it refreshes the token
		// and calls this method again, which builds a new URL and takes a new start time.
		new API_Request(UnityWebRequest.Get(url), this, (response, passedParams) =>
		{
			if (response.state == API_Response.State.OK)
			{
				ResearchTreeSlug result = JsonUtility.FromJson<ResearchTreeSlug>(response.responseMessage);
				if (OnResearchFullTreeRequestFinished != null) OnResearchFullTreeRequestFinished(result);
				AM.SendEvent("ResearchFullTree", Time.time - start);
			}
			else
			{
				AM.RequestFailed("ResearchFullTree", response.responseMessage);
				if (response.isUnauthorized())
					AM.API.User.Refresh(() => RequestResearchFullTree());
			}
		});
    }
}
