/*
 * Drives the server's welcome sequence, one endpoint per step: the initial GET, the company, CEO
 * and secretary sends of step 1, then step 2, step 9 and the end. Each step's public entry calls a
 * routine that stamps the start time, builds the player's URL through CheckAccessToken and starts
 * an API_Request, whose handler parses the reply with SimpleJSON, raises the step's event and logs
 * elapsed time to analytics. On failure the handler reports through AM.RequestFailed and, for a
 * 202 code, refreshes the session and calls the public entry again. API_Request runs coroutines on
 * this component, so it must stay active until replies arrive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;
public class API_AM_WELCOME : MonoBehaviour {

	
	/// <summary>
	/// Each holds Time.time from the last start of its request; only the success branch of the
	/// matching handler reads it, to report elapsed seconds.
	/// </summary>
	float requestStartWelcome;
	float sendStartWelcomeStep1Company;
	float sendStartWelcomeStep1Ceo;
	float sendStartWelcomeStep1Secretary;
	float requestStartWelcomeStep2;
	float requestStartWelcomeStep9;
	float requestStartWelcomeEnd;

	public delegate void OnWelcomeFinishedHandler(JSONNode json);
	/// <summary>
	/// Raised only when at least one listener is attached; steps with no listener still send their
	/// analytics event.
	/// </summary>
	public event OnWelcomeFinishedHandler OnWelcomeRequestFinished;

	/// <summary>
	/// The refresh callbacks call this public entry again, so a retry restamps the start time and
	/// sends a brand-new request.
	/// </summary>
	public void RequestWelcome()
	{
		RequestWelcomeRoutine();
	}

	void RequestWelcomeRoutine()
	{
		requestStartWelcome = Time.time;
		// The URL ends in an empty access_token parameter; CheckAccessToken returns the string
		// that is actually requested.
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome?access_token=");
		Debug.Log("Welcome : " + request);
		// The constructor sends at once and arms an 18-second timeout; the handler runs one frame
		// after completion, or gets a 408 ERROR response when a retried attempt also times out,
		// and is never called when the finished request carries status 0.
		API_Request AMAPI = new API_Request(UnityWebRequest.Get(request), this, HandleWelcomeDelegate);
	}
	void HandleWelcomeDelegate(API_Response response, Hashtable passedParams)
	{
		// OK only comes from an HTTP 200 without transport error; every other code, the timeout
		// response included, lands in the else branch.
		if (response.state == API_Response.State.OK)
		{

			JSONNode json = JSON.Parse(response.responseMessage);

			WelcomeRequestFinished(json);
			// Elapsed time is Time.time now minus the stamp: a start at 12.0 s and a reply at 12.8
			// s report 0.8 under Requested:Welcome.
			AM.SendEvent("Welcome", Time.time - requestStartWelcome);
		}
		else
		{
			Debug.Log("Error in RequestWelcomeRoutine:" + response.responseMessage);
			AM.RequestFailed("Welcome", response.responseMessage);
			// True only for response code 202; a refresh then reruns the public entry, and a
			// further 202 repeats the cycle, with no count kept here.
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					RequestWelcome();
				});
			}
		}
	}

	void WelcomeRequestFinished(JSONNode json)
	{
		if (OnWelcomeRequestFinished != null)
		{
			OnWelcomeRequestFinished(json);
		}
	}

	// etape 1 : SEND

	public delegate void OnWelcomeStep1CompanyFinishedHandler(APIJSON.WELCOME.Company json);
	public event OnWelcomeStep1CompanyFinishedHandler OnWelcomeStep1CompanySendFinished;

	public void SendWelcomeStep1Company(string _name)
	{
		SendWelcomeStep1CompanyRoutine(_name);
	}

	void SendWelcomeStep1CompanyRoutine(string _name)
	{
		sendStartWelcomeStep1Company = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/step1/company?access_token=");
		Debug.Log("Send Welcome company : " + request + " &CompName : " + _name);
		Hashtable dataHash = new Hashtable();
		// These keys are both the posted field names and what the unauthorized retry reads back
		// from passedParams, so they must stay in step.
		dataHash.Add("companyName", _name);
		// dataHash comes back to the handler as passedParams, on success, failure and timeout
		// alike.
		API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, AM.CreateFormLegacy(dataHash)), this, HandleWelcomeStep1CompanyDelegate, dataHash);
	}
	void HandleWelcomeStep1CompanyDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{
			JSONNode json = JSON.Parse(response.responseMessage);
			WelcomeStep1CompanySendFinished(json);
			AM.SendEvent("WelcomeStep1Company", Time.time - sendStartWelcomeStep1Company);
		}
		else
		{
			Debug.Log("Error in SendWelcomeStep1CompanyRoutine:" + response.responseMessage);
			// Each parameter is added to the error report, except keys containing password.
			AM.RequestFailed("WelcomeStep1Company", response.responseMessage, passedParams);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					// Rebuilds the call from the company name saved in dataHash.
					SendWelcomeStep1Company(passedParams["companyName"].ToString());
				});
			}
		}
	}

	void WelcomeStep1CompanySendFinished(JSONNode json)
	{
		if (OnWelcomeStep1CompanySendFinished != null)
		{
			// The node is written back to text and read by JsonUtility into Company; reply fields
			// the type does not declare are dropped.
			OnWelcomeStep1CompanySendFinished(JsonUtility.FromJson<APIJSON.WELCOME.Company>(json.ToString()));
		}
	}


	// ETAPE 1 : CEO 

	public delegate void OnWelcomeStep1CeoFinishedHandler(JSONNode json);
	public event OnWelcomeStep1CeoFinishedHandler OnWelcomeStep1CeoSendFinished;

	public void SendWelcomeStep1Ceo(string _name, string _avatar)
	{
		SendWelcomeStep1CeoRoutine(_name, _avatar);
	}

	void SendWelcomeStep1CeoRoutine(string _name, string _avatar)
	{
		sendStartWelcomeStep1Ceo = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/step1/ceo?access_token=");
		Debug.Log("Send Welcome Ceo : " + request + " Vals : name : " + _name + " avatar : " + _avatar);
		Hashtable dataHash = new Hashtable();
		dataHash.Add("ceoName", _name);
		dataHash.Add("ceoAvatar", _avatar);
		// Name and avatar go as two fields of one form; both must be present in passedParams for
		// the retry.
		API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, AM.CreateFormLegacy(dataHash)), this, HandleWelcomeStep1CeoDelegate, dataHash);
	}
	void HandleWelcomeStep1CeoDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{
			JSONNode json = JSON.Parse(response.responseMessage);
			WelcomeStep1CeoSendFinished(json);
			AM.SendEvent("WelcomeStep1Ceo", Time.time - sendStartWelcomeStep1Ceo);
		}
		else
		{
			Debug.Log("Error in SendWelcomeStep1CeoRoutine:" + response.responseMessage);
			AM.RequestFailed("WelcomeStep1Ceo", response.responseMessage, passedParams);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					SendWelcomeStep1Ceo(passedParams["ceoName"].ToString(), passedParams["ceoAvatar"].ToString());
				});
			}
		}
	}

	void WelcomeStep1CeoSendFinished(JSONNode json)
	{
		if (OnWelcomeStep1CeoSendFinished != null)
		{
			// This event passes the raw node, not a typed object.
			OnWelcomeStep1CeoSendFinished(json);
		}
	}


	// ETAPE 1 : SECRETAIRE


	public delegate void OnWelcomeStep1SecretaryFinishedHandler(JSONNode json);
	public event OnWelcomeStep1SecretaryFinishedHandler OnWelcomeStep1SecretarySendFinished;

	public void SendWelcomeStep1Secretary(string _name, string _avatar)
	{
		SendWelcomeStep1SecretaryRoutine(_name, _avatar);
	}

	void SendWelcomeStep1SecretaryRoutine(string _name, string _avatar)
	{
		sendStartWelcomeStep1Secretary = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/step1/secretary?access_token=");
		Debug.Log("Send Welcome Secretary : " + request + " Vals : name : " + _name + " avatar : " + _avatar);
		Hashtable dataHash = new Hashtable();
		dataHash.Add("secretaryName", _name);
		dataHash.Add("secretaryAvatar", _avatar);
		// Same shape as the CEO send, with secretary keys.
		API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, AM.CreateFormLegacy(dataHash)), this, HandleWelcomeStep1SecretaryDelegate, dataHash);
	}
	void HandleWelcomeStep1SecretaryDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{
			JSONNode json = JSON.Parse(response.responseMessage);
			WelcomeStep1SecretarySendFinished(json);
			AM.SendEvent("WelcomeStep1Secretary", Time.time - sendStartWelcomeStep1Secretary);
		}
		else
		{
			Debug.Log("Error in SendWelcomeStep1SecretaryRoutine:" + response.responseMessage);
			AM.RequestFailed("WelcomeStep1Secretary", response.responseMessage, passedParams);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					SendWelcomeStep1Secretary(passedParams["secretaryName"].ToString(), passedParams["secretaryAvatar"].ToString());
				});
			}
		}
	}

	void WelcomeStep1SecretarySendFinished(JSONNode json)
	{
		if (OnWelcomeStep1SecretarySendFinished != null)
		{
			OnWelcomeStep1SecretarySendFinished(json);
		}
	}



	// STEP 2


	public delegate void OnWelcomeStep2FinishedHandler(APIJSON.WELCOME.Step2 json);
	public event OnWelcomeStep2FinishedHandler OnWelcomeStep2RequestFinished;

	public void RequestWelcomeStep2()
	{
		RequestWelcomeStep2Routine();
	}

	void RequestWelcomeStep2Routine()
	{
		requestStartWelcomeStep2 = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/step2?access_token=");
		Debug.Log("Welcome step 2 : " + request);
		API_Request AMAPI = new API_Request(UnityWebRequest.Get(request), this, HandleWelcomeStep2Delegate);
	}
	void HandleWelcomeStep2Delegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{

			JSONNode json = JSON.Parse(response.responseMessage);

			WelcomeStep2RequestFinished(json);
			AM.SendEvent("WelcomeStep2", Time.time - requestStartWelcomeStep2);
		}
		else
		{
			Debug.Log("Error in RequestWelcomeStep2Routine:" + response.responseMessage);
			// Step 2 is a parameterless GET, so the report lists no entries.
			AM.RequestFailed("WelcomeStep2", response.responseMessage, null);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					RequestWelcomeStep2();
				});
			}
		}
	}

	void WelcomeStep2RequestFinished(JSONNode json)
	{
		if (OnWelcomeStep2RequestFinished != null)
		{
			// Typed as Step2 through the same text round trip as the company reply.
			OnWelcomeStep2RequestFinished(JsonUtility.FromJson<APIJSON.WELCOME.Step2>(json.ToString()));
		}
	}


    // STEP 9 
    // similar to end

    public delegate void OnWelcomeStep9FinishedHandler(APIJSON.WELCOME.Step9 json);
	public event OnWelcomeStep9FinishedHandler OnWelcomeStep9RequestFinished;

	public void RequestWelcomeStep9()
	{
		RequestWelcomeStep9Routine();
	}

	void RequestWelcomeStep9Routine()
	{
		requestStartWelcomeStep9 = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/step9?access_token=");
		Debug.Log("Welcome step 9 : " + request);
        WWWForm form = new WWWForm();
        // No user data goes with this POST; the only field is the fixed ping/pong pair.
        form.AddField("ping", "pong");

        API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, form), this, HandleWelcomeStep9Delegate);
	}
	void HandleWelcomeStep9Delegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{

			JSONNode json = JSON.Parse(response.responseMessage);

			WelcomeStep9RequestFinished(json);
			AM.SendEvent("WelcomeStep9", Time.time - requestStartWelcomeStep9);
		}
		else
		{
			Debug.Log("Error in RequestWelcomeStep9Routine:" + response.responseMessage);
			AM.RequestFailed("WelcomeStep9", response.responseMessage, null);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					RequestWelcomeStep9();
				});
			}
		}
	}

	void WelcomeStep9RequestFinished(JSONNode json)
	{
		// Without a listener the typed conversion is skipped entirely.
		if (OnWelcomeStep9RequestFinished != null)
		{
			OnWelcomeStep9RequestFinished(JsonUtility.FromJson<APIJSON.WELCOME.Step9>(json.ToString()));
		}
	}

	// END ------------------------

	public delegate void OnWelcomeEndFinishedHandler(APIJSON.GLOBAL.BaseMessage json);
	public event OnWelcomeEndFinishedHandler OnWelcomeEndRequestFinished;

	public void RequestWelcomeEnd()
	{
		RequestWelcomeEndRoutine();
	}

	void RequestWelcomeEndRoutine()
	{
		requestStartWelcomeEnd = Time.time;
		string request = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/welcome/end?access_token=");
		Debug.Log("Welcome end : " + request);
        WWWForm form = new WWWForm();
        // Posts the same fixed one-field form as step 9.
        form.AddField("ping", "pong");

        API_Request AMAPI = new API_Request(UnityWebRequest.Post(request, form), this, HandleWelcomeEndDelegate);
	}
	void HandleWelcomeEndDelegate(API_Response response, Hashtable passedParams)
	{
		if (response.state == API_Response.State.OK)
		{

			JSONNode json = JSON.Parse(response.responseMessage);

			WelcomeEndRequestFinished(json);
			AM.SendEvent("WelcomeEnd", Time.time - requestStartWelcomeEnd);
		}
		else
		{
			Debug.Log("Error in RequestWelcomeEndRoutine:" + response.responseMessage);
			// A failed end request is reported like the others; with a 202 it is resent after the
			// refresh.
			AM.RequestFailed("WelcomeEnd", response.responseMessage, null);
			if (response.isUnauthorized())
			{
				AM.API.User.Refresh(delegate {
					RequestWelcomeEnd();
				});
			}
		}
	}

	void WelcomeEndRequestFinished(JSONNode json)
	{
		if (OnWelcomeEndRequestFinished != null)
		{
			// The end reply is read as a BaseMessage.
			OnWelcomeEndRequestFinished(JsonUtility.FromJson<APIJSON.GLOBAL.BaseMessage>(json.ToString()));
		}
	}
}
