/*
 * Holds the outcome of one API_Request. It is either built directly from a message, state and
 * code, as the request's timeout does with ERROR and 408, or bound to a request and a callback.
 * After the send completes, WaitOneFrame waits a frame and reads the status and body of the
 * request's current UnityWebRequest into state, responseCode and responseMessage. It then stops
 * the pending timeout and calls the callback, but only when a status arrived.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class API_Response
{

	API_Request.ActionDelegate myCallback;

	public List<byte> myDatas;

	/// <summary>
	/// SUCCESS, Success and success are aliases of OK, so comparing against any of them matches the
	/// same value.
	/// </summary>
	public enum State { OK, ERROR, SUCCESS = OK, Success = OK, success = OK };
	// Names that other versions of the wrappers test the state with
	public const State RESPONSE_SUCCESS = State.OK;
	public static class STATE { public const State OK = State.OK; }
	public static class States { public const State Success = State.OK; }
	public static class eStates { public const State ok = State.OK; }
	public static class ResponseState { public const State OK = State.OK; }

	public API_Request myAPIRequest;

	public string responseMessage;
	public State state;
	public int responseCode;

	public API_Response(string responseMessage, State state, int responseCode)
	{
		myDatas = new List<byte>();

		this.responseMessage = responseMessage;
		this.state = state;
		this.responseCode = responseCode;
	}

	public API_Response(API_Request.ActionDelegate callback, API_Request request)
	{
		myDatas = new List<byte>();

		myCallback = callback;
		myAPIRequest = request;
	}


	

	/// <summary>
	/// Decodes the stored bytes as UTF-8; a non-OK state prefixes the code, so 404 with body "nf"
	/// yields "404 - nf".
	/// </summary>
	public string GetTextData()
	{
		if (myDatas == null)
		{
			return string.Empty;
		}

		if (state == State.OK)
		{
			return System.Text.Encoding.UTF8.GetString(myDatas.ToArray());
		}
		else
		{
			return responseCode + " - " + System.Text.Encoding.UTF8.GetString(myDatas.ToArray());
		}

	}
	public void ConstructResponseMessage()
	{

		responseCode = (int)myAPIRequest.request.responseCode;
		// With a transport-level error the body is not copied, and the message starts with a
		// space, e.g. " 0 - x" for error text "x".
		if (myAPIRequest.request.isError)
		{
			Debug.Log("ERROR IN REQUEST");
			state = State.ERROR;
			responseMessage = " " + myAPIRequest.request.responseCode + ((!string.IsNullOrEmpty(myAPIRequest.request.error)) ? (" - " + myAPIRequest.request.error) : string.Empty);
		}
		else
		{

			Debug.Log("NO FATAL ERROR IN REQUEST");
			// Only 200 counts as OK; any other status, including 202, is ERROR with the body kept
			// as the message.
			state = (myAPIRequest.request.responseCode == 200 ? State.OK : State.ERROR);
			myDatas = new List<byte>(myAPIRequest.request.downloadHandler.data);
			responseMessage = (System.Text.Encoding.UTF8.GetString(myAPIRequest.request.downloadHandler.data));
		}
	}

	public bool IsUnauthorized() { return isUnauthorized(); }

	public bool isUnauthorized()
	{
		// Only status 202 is treated as unauthorized here; the waiting-list handlers use this to
		// trigger a user refresh and retry.
		if (responseCode == 202)
		{
			return true;
		}
		return false;
	}

	public IEnumerator WaitOneFrame()
	{

		yield return null;

		ConstructResponseMessage();
		Debug.Log("LoggingDownloadHandler :: CompleteContent - DOWNLOAD COMPLETE! " + myAPIRequest.request.responseCode + " MESSAGE : " + responseMessage);


		// With status 0 the timeout keeps running, so it can resend once and later report a 408
		// failure.
		if (myAPIRequest.TimeoutProcess != null && myAPIRequest.request.responseCode != 0) // no status: the timeout sends it once more, then fails
		{
			myAPIRequest.myContext.StopCoroutine(myAPIRequest.TimeoutProcess);
		}


		if (myCallback != null)
		{
			// Early out if error or error / "reconnect"
			if (myAPIRequest.request.responseCode == 0)
			{
				// A status-0 result never reaches the callback; the timeout path reports it
				// instead.
				yield break;
			}
			else
			{
				myCallback(this, myAPIRequest.myPassedParams);
			}

		}

	}
}
