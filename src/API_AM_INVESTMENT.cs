/*
 * Wraps the investment endpoints for the current player: the tutorial intro, the current
 * investment state, making a new investment and requesting a refund. Each public method first
 * checks API_AM_Info._isInTuto. The intro runs only inside the tutorial and the other three only
 * outside it; otherwise the call does nothing and raises no event. Each coroutine waits on
 * AM.API.Network.CheckInternet and sends only if API_AM_Info.internetReachable is set. The handler
 * deserializes with JsonUtility, raises the event, and on an unauthorized answer asks
 * AM.API.User.Refresh to repeat the public call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class API_AM_INVESTMENT : MonoBehaviour
{

	public delegate void OnInvestmentIntroLoadedHandler (APIJSON.INVESTMENT.InvestmentStepResult introResult);
	public event OnInvestmentIntroLoadedHandler OnInvestmentIntroLoaded;
	public delegate void OnInvestmentLoadedHandler (APIJSON.INVESTMENT.InvestmentResult result);
	public event OnInvestmentLoadedHandler OnInvestmentLoaded;
	public delegate void OnNewInvestmentDoneHandler (APIJSON.INVESTMENT.InvestmentStepResult result);
	public event OnNewInvestmentDoneHandler OnNewInvestmentDone;
	public delegate void OnInvestmentRefundedHandler (APIJSON.INVESTMENT.InvestmentStepResult result);
	public event OnInvestmentRefundedHandler OnInvestmentRefunded;

	public void RequestInvestmentIntro() {
		if (API_AM_Info._isInTuto) {
			StartCoroutine (RequestInvestmentIntroRoutine ());
		}
	}

	private void InvestmentIntroLoaded(APIJSON.INVESTMENT.InvestmentStepResult introResult)
	{
		if (OnInvestmentIntroLoaded != null) {
			OnInvestmentIntroLoaded (introResult);
		}
	}

	IEnumerator RequestInvestmentIntroRoutine ()
	{
		// If the internet is not reachable the coroutine ends quietly, with no request, no event
		// and no AM.RequestFailed report.
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment/intro?access_token=");
            Debug.Log(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment/intro");
            API_Request req = new API_Request(UnityWebRequest.Get(url), this, EndedInvestmentIntroDelegate);
		}
	}
	
	private void EndedInvestmentIntroDelegate(API_Response response, Hashtable hash)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.INVESTMENT.InvestmentStepResult introResult = JsonUtility.FromJson<APIJSON.INVESTMENT.InvestmentStepResult>(response.responseMessage);
			InvestmentIntroLoaded(introResult);
			// No start time is recorded in this class, so -1 is passed in place of a duration.
			AM.SendEvent("InvestmentIntro", -1);
		}
		else
		{
            // The retry goes back through RequestInvestmentIntro, so it runs only if the player is
            // still in the tutorial when the refresh calls back.
            if (response.isUnauthorized())
            {
                AM.API.User.Refresh(() => RequestInvestmentIntro());
            }
            Debug.Log("Error in InvestmentIntro:"+response.responseMessage);
			AM.RequestFailed("InvestmentIntro", response.responseMessage);
		}
	}

	public void RequestInvestment() {
		if(!API_AM_Info._isInTuto) {
			StartCoroutine (RequestInvestmentRoutine ());
		}
	}

	private void InvestmentLoaded(APIJSON.INVESTMENT.InvestmentResult result)
	{
		if (OnInvestmentLoaded != null) {
			OnInvestmentLoaded (result);
		}
	}

	IEnumerator RequestInvestmentRoutine ()
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment?access_token=");
            Debug.Log(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment");
            API_Request req = new API_Request(UnityWebRequest.Get(url), this, EndedInvestmentDelegate);
		}
	}

	private void EndedInvestmentDelegate(API_Response response, Hashtable hash)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.INVESTMENT.InvestmentResult result = JsonUtility.FromJson<APIJSON.INVESTMENT.InvestmentResult>(response.responseMessage);
			InvestmentLoaded(result);
			AM.SendEvent("Investment", -1);
		}
		else
		{
            if (response.isUnauthorized())
            {
                // The retry through RequestInvestment is skipped if the player has entered the
                // tutorial by the time the refresh calls back.
                AM.API.User.Refresh(() => RequestInvestment());
            }
            Debug.Log("Error in Investment:"+response.responseMessage);
			AM.RequestFailed("Investment", response.responseMessage);
		}
	}

	/// <summary>
	/// A negative percentage, including the default -1, means no percentage is sent. A value of 0
	/// counts as given and is sent.
	/// </summary>
	public void RequestNewInvestment(float percentage = -1) {
		if(!API_AM_Info._isInTuto) {
			StartCoroutine (RequestNewInvestmentRoutine (percentage));
		}
	}

	private void NewInvestmentDone(APIJSON.INVESTMENT.InvestmentStepResult result)
	{
		if (OnNewInvestmentDone != null) {
			OnNewInvestmentDone (result);
		}
	}

	IEnumerator RequestNewInvestmentRoutine (float percentage)
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment/new?access_token=");

			Hashtable hash = new Hashtable ();
			// Without a percentage the form still gets a ping field, so the POST form is never
			// empty. For example, 0.25 sends percentage=0.25, while -1 sends ping=pong.
			if (percentage >= 0) {
				hash.Add ("percentage", percentage);
			} else {
				hash.Add ("ping", "pong");
			}
            // The table serves both as the form and as the passedParams the handler inspects to
            // repeat the call.
            API_Request req = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, EndedNewInvestmentDelegate, hash);
		}
	}

	private void EndedNewInvestmentDelegate(API_Response response, Hashtable hash)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.INVESTMENT.InvestmentStepResult result = JsonUtility.FromJson<APIJSON.INVESTMENT.InvestmentStepResult>(response.responseMessage);
			NewInvestmentDone(result);
			AM.SendEvent("New Investment", -1);
		}
		else
		{
            if (response.isUnauthorized())
            {
                // The key's presence tells whether a percentage was given. Because the value was
                // stored as a boxed float, the unboxing cast matches it, so 0.25 retries as
                // RequestNewInvestment(0.25f), while a missing key retries with the default -1.
                if (hash.ContainsKey("percentage"))
                {
                    AM.API.User.Refresh(() => RequestNewInvestment((float)hash["percentage"]));
                }
                else
                {
                    AM.API.User.Refresh(() => RequestNewInvestment());
                }
            }
            Debug.Log("Error in New Investment:" + response.responseMessage);
            AM.RequestFailed("New Investment", response.responseMessage);
		}
	}

	public void RequestInvestmentRefund(float refundPercentage = -1) {
		if(!API_AM_Info._isInTuto) {
			StartCoroutine (RequestInvestmentRefundRoutine (refundPercentage));
		}
	}

	private void InvestmentRefunded(APIJSON.INVESTMENT.InvestmentStepResult result)
	{
		if (OnInvestmentRefunded != null) {
			OnInvestmentRefunded (result);
		}
	}

	IEnumerator RequestInvestmentRefundRoutine (float refundPercentage)
	{
		yield return AM.API.Network.CheckInternet();
		if (API_AM_Info.internetReachable)
		{
            string url = AM.API.User.CheckAccessToken(API_AM_Info.BASE_URL + "/" + API_AM_Info._id_player + "/investment/refund?access_token=");

			Hashtable hash = new Hashtable ();
			// Follows the same rule as new investments: refundPercentage is sent only when it is 0
			// or more, otherwise the ping placeholder is sent.
			if (refundPercentage >= 0) {
				hash.Add ("refundPercentage", refundPercentage);
			} else {
				hash.Add ("ping", "pong");
			}
            API_Request req = new API_Request(UnityWebRequest.Post(url, AM.CreateFormLegacy(hash)), this, EndedInvestmentRefundDelegate, hash);
        }
	}

	private void EndedInvestmentRefundDelegate(API_Response response, Hashtable hash)
	{
		if (response.state == API_Response.States.Success)
		{
			APIJSON.INVESTMENT.InvestmentStepResult result = JsonUtility.FromJson<APIJSON.INVESTMENT.InvestmentStepResult>(response.responseMessage);
			InvestmentRefunded(result);
			AM.SendEvent("Investment Refunded", -1);
		}
		else
		{
            if (response.isUnauthorized())
            {
                // Mirrors the new-investment retry: it unboxes the stored float, or falls back to
                // the default -1 when the key is absent.
                if (hash.ContainsKey("refundPercentage"))
                {
                    AM.API.User.Refresh(() => RequestInvestmentRefund((float)hash["refundPercentage"]));
                }
                else
                {
                    AM.API.User.Refresh(() => RequestInvestmentRefund());
                }
            }
            Debug.Log("Error in Investment Refunded:" + response.responseMessage);
            AM.RequestFailed("Investment Refunded", response.responseMessage);
		}
	}
}
