/*
 * Client for the wheel game's rules request (GET) and play request (POST), built on APIHandler.
 * Each response goes through HandleResponse and, on success, raises the matching event; an
 * unauthorized response reissues the same request after a token refresh. A play after an ad posts
 * a timestamp with a hash, while any other play posts a form with only a ping field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
// using AIECSYS;
using APIJSON.WHEELTCGAME;

public class API_AM_WHEELTCGAME : APIHandler
{
	public delegate void OnWheelTCGameRulesFinishedHandler(RulesResult rulesResult);
	public delegate void OnWheelTCGamePlayFinishedHandler(PlayResult playResult);

	#region WheelTCGame request

	const string API_NAME = "WHEELTCGAME_";
	const string requestRulesName = API_NAME + "Rules";
	const string requestPlayName = API_NAME + "Play";
	
	float requestStartTCRules;
	float requestStartTCPlay;

	public void RequestWheelTCGameRules()
	{
		RequestWheelTCGameRulesRoutine();
	}

	private void RequestWheelTCGameRulesRoutine()
	{
		StartGetRequest("/wheelTCGame/rules",
						ref requestStartTCRules, requestRulesName, HandleWheelTCGameRulesDelegate);
	}

	void HandleWheelTCGameRulesDelegate(API_Response response, Hashtable passedParams)
	{
		// The method group itself is the refresh callback, since the rules request needs no stored
		// values.
		HandleResponse<RulesResult>(response, passedParams, WheelTCGameRulesRequestFinished, RequestWheelTCGameRules, "WheelTCGameRules", requestStartTCRules);
	}

	public event OnWheelTCGameRulesFinishedHandler OnWheelTCGameRulesRequestFinished;
	private void WheelTCGameRulesRequestFinished(RulesResult rulesResult)
	{
		OnWheelTCGameRulesRequestFinished?.Invoke(rulesResult);
	}


	public void RequestWheelTCGamePlay(bool hadAd)
	{
		RequestWheelTCGamePlayRoutine(hadAd);
	}

	private void RequestWheelTCGamePlayRoutine(bool hadAd)
	{
		WWWForm form;
		if (hadAd)
		{
			// The hash covers the local time formatted as "yyyy-MM-dd HH:mm:ss", a fixed string
			// and the player id; the same timestamp is sent as transactionDate.
			string[] plainText = new string[3];
			plainText[0] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			plainText[1] = "WHEEL_TC_GAME_SALT_PLACEHOLDER";
			plainText[2] = API_AM_Info._id_player.ToString();

			Hashtable passingParams = new Hashtable();
			passingParams.Add("transactionDate", plainText[0]);
			passingParams.Add("hash", AMTools.HashStringArray(plainText));
			form = AM.CreateFormLegacy(passingParams);
		}
		else
		{
			form = new WWWForm();
			form.AddField("ping", "pong");
		}
		// Only hadAd is kept for the retry, so a retried ad play builds a new timestamp and hash
		// instead of resending the old ones.
		Hashtable passingParams2 = new Hashtable();
		passingParams2.Add("hadAd", hadAd);

		StartPostRequest("/wheelTCGame/play", form, ref requestStartTCPlay,
						 requestPlayName, HandleWheelTCGamePlayDelegate, passingParams2);
	}

	void HandleWheelTCGamePlayDelegate(API_Response response, Hashtable passedParams)
	{
		HandleResponse<PlayResult>(response, passedParams, WheelTCGamePlayRequestFinished, () => { RequestWheelTCGamePlay((bool)passedParams["hadAd"]); }, "WheelTCGamePlay", requestStartTCPlay);
	}

	public event OnWheelTCGamePlayFinishedHandler OnWheelTCGamePlayRequestFinished;
	private void WheelTCGamePlayRequestFinished(PlayResult playResult)
	{
		OnWheelTCGamePlayRequestFinished?.Invoke(playResult);
	}

	#endregion WheelTCGame request
}
