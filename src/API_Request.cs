using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

public class API_Request
{


	public UnityWebRequest request;

	API_Response response;
	public const int TIMEOUT = 18; // Tempsà partir duquel on autorise le retry -> afin de ne pas avoir un timeout au dela demandé par l'user


	public IEnumerator TimeoutProcess;
	public delegate void ActionDelegate(API_Response response, Hashtable passedParams = null);
	private ActionDelegate myCallback;
	public MonoBehaviour myContext;

	public Hashtable myPassedParams;

	private bool canRetry;

	// The newer wrappers' form: a request name (for their logs) and a progress flag come first and last
	public API_Request(string name, UnityWebRequest request, MonoBehaviour context, ActionDelegate callback, Hashtable passingParams = null, bool reportProgress = false)
		: this(request, context, callback, passingParams) { }

	public API_Request(UnityWebRequest request, MonoBehaviour context, ActionDelegate callback, Hashtable passingParams = null)
	{
		this.request = request;
		canRetry = true; // the first timeout sends the request once more, the second one fails
		myCallback = callback;
		myContext = context;
		this.myPassedParams = passingParams;


		TimeoutProcess = WaitForTimeout();
		myContext.StartCoroutine(TimeoutProcess);


		// -------- Switch to response
		response = new API_Response(callback, this);

		myContext.StartCoroutine(WaitRequest(this.request, this.request.Send()));
	}

	IEnumerator WaitRequest(UnityWebRequest sent, AsyncOperation www)
	{
		yield return www;
		if (sent == request) // an attempt replaced by Retry ends unheard
			myContext.StartCoroutine(response.WaitOneFrame());
	}

	/**
     * Relance la requête
     */
	public void Retry()
	{
		request.Abort();
		canRetry = false;
		TimeoutProcess = WaitForTimeout();
		myContext.StartCoroutine(TimeoutProcess);
		request = new UnityWebRequest(request.url, request.method, new DownloadHandlerBuffer(), request.uploadHandler);
		myContext.StartCoroutine(WaitRequest(request, request.Send()));
	}

	/**
     * Retry puis timeout
     */
	IEnumerator WaitForTimeout()
	{
		yield return new WaitForSeconds((float)TIMEOUT);

		if (canRetry)
		{//premier timeout atteint on retente
			Retry();
			yield break; // the retry's own timeout takes over
		}
		else
		{
			Debug.Log("Request progress:" + request.downloadProgress);
			myCallback(new API_Response("Reached the defined timeout", API_Response.State.ERROR, 408), myPassedParams);
			Abort();    // deuxieme timeout atteint on stoppe
		}

		TimeoutProcess = null;
	}

	/**
     * Termine la requête
     */
	public void Abort()
	{

		if (request != null && (!request.isDone || TimeoutProcess != null)) // one that ended without a status still waits for its timeout's retry
		{
			myContext.StopCoroutine(TimeoutProcess);
			request.Abort();
		}
	}

}
