/*
 * Wraps the maintenance server endpoints: the Bob game's rules, play and end of game, the
 * incidents history, the automatic maintenance thresholds and the maintenance book. Each public
 * method builds a path or form and hands it to the base APIHandler. It passes a callback that
 * gives the typed answer to HandleResponse along with a delegate that repeats the same call with
 * the same arguments. The answer then comes back through this class's event for that endpoint.
 * Each endpoint has its own request-start field, so different endpoints never share one. Two calls
 * to the same endpoint before the first answers do share that field.
 */
using System.Collections;
using UnityEngine;
using APIJSON.MAINTENANCE;

// AM.API.Maintenance: the Bob maintenance game, the incidents history, automatic maintenance and the maintenance book.
public class API_AM_MAINTENANCE : APIHandler
{
	public delegate void OnBobRulesLoadedHandler(BobRulesResult bobRulesResult);
	public delegate void OnBobPlayLoadedHandler(BobPlayResult bobPlayResult);
	public delegate void OnBobEndGameLoadedHandler(BobEndGameResult bobEndGameResult);
	public delegate void OnBobEndGameTimeOutHandler();
	public delegate void OnIncidentsLoadedHandler(IncidentHistoryResult incidentHistoryResult);
	public delegate void OnMaintenanceAutoLoadedHandler(MaintenanceAutoResult maintenanceAutoResult);
	public delegate void OnMaintenanceAutoPostedHandler(PostMaintenanceAutoDone maintenanceAutoPostResult);
	public delegate void OnMaintenanceBookLoadedHandler(MaintenanceBookResult maintenanceBookResult);

	public event OnBobRulesLoadedHandler OnBobRulesLoaded;
	public event OnBobPlayLoadedHandler OnBobPlayLoaded;
	public event OnBobEndGameLoadedHandler OnBobEndGameLoaded;
	public event OnBobEndGameTimeOutHandler OnBobEndGameTimeOut;
	public event OnIncidentsLoadedHandler OnIncidentsLoaded;
	public event OnMaintenanceAutoLoadedHandler OnMaintenanceAutoLoaded;
	public event OnMaintenanceAutoPostedHandler OnMaintenanceAutoPosted;
	public event OnMaintenanceBookLoadedHandler OnMaintenanceBookLoaded;

	const string API_NAME = "MAINTENANCE_";

	/// <summary>
	/// Each field is passed by ref so the base can write it when a request starts. The callback
	/// reads the field itself when the answer arrives, not a copy taken at call time.
	/// </summary>
	float requestStartBobRules;
	float requestStartBobPlay;
	float requestStartBobEndGame;
	float requestStartIncidents;
	float requestStartMaintenanceAuto;
	float requestStartPostMaintenanceAuto;
	float requestStartMaintenanceBook;

	public void GetBobRules()
	{
		// The method group GetBobRules is the repeat delegate, since the call takes no arguments.
		StartGetRequest("/maintenance/bob/rules", ref requestStartBobRules, API_NAME + "BobRules", (response, passedParams) =>
			HandleResponse<BobRulesResult>(response, passedParams, r => OnBobRulesLoaded?.Invoke(r), GetBobRules, "BobRules", requestStartBobRules));
	}

	public void PlayBob(bool hadAd)
	{
		WWWForm form = new WWWForm();
		// Booleans go to the server as 1 or 0, here and in every form below.
		form.AddField("hadAd", hadAd ? 1 : 0);
		StartPostRequest("/maintenance/bob/play", form, ref requestStartBobPlay, API_NAME + "BobPlay", (response, passedParams) =>
			HandleResponse<BobPlayResult>(response, passedParams, r => OnBobPlayLoaded?.Invoke(r), () => PlayBob(hadAd), "BobPlay", requestStartBobPlay));
	}

	public void BobEndGame(int bonusPoints, int obstaclePoints, int multiplier, int amCoins, bool repairBonusTaken)
	{
		WWWForm form = new WWWForm();
		form.AddField("bonusPoints", bonusPoints);
		form.AddField("obstaclePoints", obstaclePoints);
		form.AddField("multiplier", multiplier);
		form.AddField("amCoins", amCoins);
		form.AddField("repairBonus", repairBonusTaken ? 1 : 0);
		StartPostRequest("/maintenance/bob/end", form, ref requestStartBobEndGame, API_NAME + "BobEndGame", (response, passedParams) =>
		{
			// A 408 answer raises OnBobEndGameTimeOut and skips HandleResponse, so the repeat
			// delegate is never used for a timeout.
			if (response.responseCode == (int)System.Net.HttpStatusCode.RequestTimeout)
				OnBobEndGameTimeOut?.Invoke();
			else
				HandleResponse<BobEndGameResult>(response, passedParams, r => OnBobEndGameLoaded?.Invoke(r),
					() => BobEndGame(bonusPoints, obstaclePoints, multiplier, amCoins, repairBonusTaken), "BobEndGame", requestStartBobEndGame);
		});
	}

	public void GetIncidentsHistory(int page, int lineId, System.DateTime date)
	{
		StartGetRequest("/maintenance/incidents/" + lineId + "/" + page + "?date=" + date.ToString("yyyy-MM-dd"), ref requestStartIncidents, API_NAME + "Incidents", (response, passedParams) =>
			HandleResponse<IncidentHistoryResult>(response, passedParams, r => OnIncidentsLoaded?.Invoke(r), () => GetIncidentsHistory(page, lineId, date), "IncidentsHistory", requestStartIncidents));
	}

	/// <summary>
	/// Always sends aircraftId, and adds "&amp;date=" only when a date is given. It shares the
	/// start field and OnIncidentsLoaded with the other overload, so listeners cannot tell which
	/// overload answered.
	/// </summary>
	public void GetIncidentsHistory(int page, int lineId, System.DateTime? date, int aircraftId) { StartGetRequest("/maintenance/incidents/" + lineId + "/" + page + "?aircraftId=" + aircraftId + (date.HasValue ? "&date=" + date.Value.ToString("yyyy-MM-dd") : ""), ref requestStartIncidents, API_NAME + "Incidents", (response, passedParams) => HandleResponse<IncidentHistoryResult>(response, passedParams, r => OnIncidentsLoaded?.Invoke(r), () => GetIncidentsHistory(page, lineId, date, aircraftId), "IncidentsHistory", requestStartIncidents)); }

	public void GetMaintenanceAuto()
	{
		StartGetRequest("/maintenance/auto", ref requestStartMaintenanceAuto, API_NAME + "Auto", (response, passedParams) =>
			HandleResponse<MaintenanceAutoResult>(response, passedParams, r => OnMaintenanceAutoLoaded?.Invoke(r), GetMaintenanceAuto, "MaintenanceAuto", requestStartMaintenanceAuto));
	}

	// One threshold (percent of wear) and its switch for each check: A, C, D
	public void PostMaintenanceAuto(float checkA, bool checkAEnabled, float checkC, bool checkCEnabled, float checkD, bool checkDEnabled)
	{
		WWWForm form = new WWWForm();
		// The server gets whole percents: Mathf.RoundToInt turns 72.6 into 73. The repeat delegate
		// keeps the unrounded floats, so a retry rounds them the same way again.
		form.AddField("checkA", Mathf.RoundToInt(checkA));
		form.AddField("checkAEnabled", checkAEnabled ? 1 : 0);
		form.AddField("checkC", Mathf.RoundToInt(checkC));
		form.AddField("checkCEnabled", checkCEnabled ? 1 : 0);
		form.AddField("checkD", Mathf.RoundToInt(checkD));
		form.AddField("checkDEnabled", checkDEnabled ? 1 : 0);
		StartPostRequest("/maintenance/auto", form, ref requestStartPostMaintenanceAuto, API_NAME + "PostAuto", (response, passedParams) =>
			HandleResponse<PostMaintenanceAutoDone>(response, passedParams, r => OnMaintenanceAutoPosted?.Invoke(r),
				() => PostMaintenanceAuto(checkA, checkAEnabled, checkC, checkCEnabled, checkD, checkDEnabled), "PostMaintenanceAuto", requestStartPostMaintenanceAuto));
	}

	public void GetMaintenanceBook()
	{
		StartGetRequest("/maintenance/book", ref requestStartMaintenanceBook, API_NAME + "Book", (response, passedParams) =>
			HandleResponse<MaintenanceBookResult>(response, passedParams, r => OnMaintenanceBookLoaded?.Invoke(r), GetMaintenanceBook, "MaintenanceBook", requestStartMaintenanceBook));
	}
}
